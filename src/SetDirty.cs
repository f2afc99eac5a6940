using UnityEngine;
using UnityEngine.UI;

public class SetDirty : MonoBehaviour
{
	public Graphic m_graphic;

    void Reset()
	{
		m_graphic = GetComponent<Graphic>();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Forces the graphic to rebuild its mesh every frame.
		m_graphic.SetVerticesDirty();
	}
}
