using UnityEngine;

// A text element: the NGUI UILabel on its object (or, on an object that has none, the first one below it).
// A disabled label is drawn grey and gets its font colour back when enabled.
public class NvUILabel : NvUIStatic
{
	static readonly Color kDisabledColor = Color.grey;

	private UILabel m_Label;
	private Color m_FontColor = Color.white;

	public UILabel uiLabel
	{
		get
		{
			if (m_Label == null)
			{
				m_Label = GetComponent<UILabel>();
				if (m_Label == null)
				{
					m_Label = GetComponentInChildren<UILabel>();
				}
			}
			return m_Label;
		}
	}

	protected override UIWidget widget
	{
		get { return uiLabel; }
	}

	public string text
	{
		get { return uiLabel != null ? uiLabel.text : string.Empty; }
		set
		{
			if (uiLabel != null)
			{
				uiLabel.text = value;
			}
		}
	}

	public Color fontColor
	{
		get { return (m_enabled && uiLabel != null) ? uiLabel.color : m_FontColor; }
		set
		{
			m_FontColor = value;
			if (m_enabled && uiLabel != null)
			{
				uiLabel.color = value;
			}
		}
	}

	public Color effectColor
	{
		get { return uiLabel != null ? uiLabel.effectColor : Color.black; }
		set
		{
			if (uiLabel != null)
			{
				uiLabel.effectColor = value;
			}
		}
	}

	public UILabel.Effect effectStyle
	{
		get { return uiLabel != null ? uiLabel.effectStyle : UILabel.Effect.None; }
		set
		{
			if (uiLabel != null)
			{
				uiLabel.effectStyle = value;
			}
		}
	}

	public override void setEnable(bool flag)
	{
		if (uiLabel != null && flag != m_enabled)
		{
			if (flag)
			{
				uiLabel.color = m_FontColor;
			}
			else
			{
				m_FontColor = uiLabel.color;
				uiLabel.color = kDisabledColor;
			}
		}
		base.setEnable(flag);
	}
}
