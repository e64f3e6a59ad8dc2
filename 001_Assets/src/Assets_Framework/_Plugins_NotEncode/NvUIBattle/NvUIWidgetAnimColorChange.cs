using UnityEngine;

// Lets an animation (or code) drive the colour of the NGUI widgets on its object: m_WidgetColor is copied to
// them after each frame's animation whenever it changed.
public class NvUIWidgetAnimColorChange : MonoBehaviour
{
	public Color m_WidgetColor = Color.white;

	private Color m_Applied;
	private bool m_HasApplied = false;

	void LateUpdate()
	{
		if (m_HasApplied && m_Applied == m_WidgetColor)
		{
			return;
		}
		foreach (UIWidget w in GetComponents<UIWidget>())
		{
			w.color = m_WidgetColor;
		}
		m_Applied = m_WidgetColor;
		m_HasApplied = true;
	}
}
