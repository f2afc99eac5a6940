/*
 * Keeps its game object active only while a requirement expression holds. Start hides it, builds
 * the requirement, shows it if the check passes and then follows every change of the result. An
 * empty expression leaves it hidden.
 */
using UnityEngine;

public class EnableOnRequirement : MonoBehaviour
{

    public string Requirement = string.Empty;

    private Requirement m_requirement;

    private void Start()
    {
        GameController.OnGameRestart += OnGameRestart;

		gameObject.SetActive(false);

		if (Requirement != string.Empty)
		{
			m_requirement = new Requirement(GameExpression.CreateExpression(Requirement));


			if (m_requirement.Check())
				gameObject.SetActive(true);
			m_requirement.OnRequirementResultChanged += RequirementResultChanged;
		}
    }


    private void OnGameRestart()
    {
        if (m_requirement != null && m_requirement.Check())
        {
            // Switching off and on while the requirement still holds re-runs the disable and
            // enable callbacks of this object's components after a restart.
            gameObject.SetActive(false);

            if (m_requirement.Check())
                gameObject.SetActive(true);
        }
    }

    private void RequirementResultChanged(Requirement requirement)
    {
		gameObject.SetActive (requirement.Check ());
    }
}
