using UnityEngine;

// A UI element that shows without taking part in input: an image, a label, an avatar viewport. Its NGUI widget
// (the UIWidget on its own object, when it has one) is shown and hidden with it.
public class NvUIStatic : NvUIBase
{
	protected UIWidget m_Widget;

	// The NGUI widget this element shows; null when the element draws nothing itself.
	protected virtual UIWidget widget
	{
		get
		{
			if (m_Widget == null)
			{
				UIWidget[] widgets = GetComponents<UIWidget>();
				if (widgets.Length > 0)
				{
					m_Widget = widgets[0];
				}
			}
			return m_Widget;
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		UIWidget w = widget;
		if (w != null)
		{
			w.enabled = flag;
		}
	}
}
