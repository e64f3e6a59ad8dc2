using UnityEngine;

// An image label showing a text (a skill or buff name over the fighter): Value is the text of its first slot;
// unless isFixedWidth, the background image is stretched along x to the text's printed width (plus the margin
// the prefab has around the text).
public class NvUITextImageLable : NvUIImageLable
{
	public Transform m_Background;
	public bool isFixedWidth = true;

	private float m_Margin = -1f;

	UILabel TextSlot
	{
		get
		{
			foreach (UIWidget slot in m_Slots)
			{
				UILabel label = slot as UILabel;
				if (label != null)
				{
					return label;
				}
			}
			UILabel below = GetComponentInChildren<UILabel>();
			if (below != null)
			{
				m_Slots.Add(below);
			}
			return below;
		}
	}

	static float PrintedWidth(UILabel label)
	{
		return label.relativeSize.x * label.transform.localScale.x;
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		UILabel label = TextSlot;
		if (m_Background != null && label != null)
		{
			m_Margin = Mathf.Max(0f, m_Background.localScale.x - PrintedWidth(label));
		}
	}

	public string Value
	{
		get
		{
			UILabel label = TextSlot;
			return label != null ? label.text : string.Empty;
		}
		set
		{
			UILabel label = TextSlot;
			if (label == null)
			{
				return;
			}
			label.text = value;
			if (!isFixedWidth && m_Background != null)
			{
				Vector3 scale = m_Background.localScale;
				scale.x = PrintedWidth(label) + Mathf.Max(0f, m_Margin);
				m_Background.localScale = scale;
			}
		}
	}
}
