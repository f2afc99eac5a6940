/*
 * A button that applies its color-tint transition to a group of graphics instead of only its
 * target graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button {

	public Graphic[] m_graphics;


	protected Graphic[] Graphics
	{
		get
		{
			// With nothing assigned, it uses every Graphic under the target graphic's parent,
			// including the target and its siblings, and keeps that array for later calls.
			if(m_graphics == null || m_graphics.Length == 0)
				m_graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
			
			return m_graphics;
		}
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		Color tintColor;

		switch (state)
		{
			case SelectionState.Normal:

				tintColor = colors.normalColor;
				break;

			case SelectionState.Highlighted:

				tintColor = colors.highlightedColor;
				break;
			case SelectionState.Pressed:

				tintColor = colors.pressedColor;
				break;
			case SelectionState.Disabled:

				tintColor = colors.disabledColor;
				break;

			default:

				// Any state not listed above tints black.
				tintColor = Color.black;
				break;
		}

		// Inactive buttons skip the transition. Only color tint is supported; any other transition
		// mode throws.
		if (gameObject.activeInHierarchy)
		{
			switch (transition)
			{
				case Transition.ColorTint:

					ColorTween(tintColor * colors.colorMultiplier, instant);
					break;

				default:

					throw new System.NotSupportedException();
			}
		}
	}

	private void ColorTween(Color targetColor, bool instant)
	{
		if (targetGraphic == null)
		{
			return;
		}
		
		foreach (var graph in Graphics)
		{
			// Each graphic fades to the state color over fadeDuration, or at once when instant,
			// ignoring time scale and including alpha.
			graph.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
		}
	}
}
