/*
 * On click, hands ActionConfirmation.Confirm a callback that restarts the game via the
 * GameController singleton, with null as its second argument.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class RestartButton : MonoBehaviour
{
    private Button m_button;

    void Awake()
    {
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        ActionConfirmation.Confirm(() =>
        {
            MonoBehaviourSingleton<GameController>.Instance.RestartGame();
        }, null);
    }
}
