using UnityEngine;

// A button: a tap (NGUI's OnClick) raises eventOnClick with the button's index as context, or
// eventOnClickWhileDisabled when the button is disabled (a disabled button still takes taps; its background
// shows the skin's disabled style). Its parts are the Background image list and the caption label.
public class NvUIButton : NvUIBase
{
	[System.Serializable]
	public class ButtonStyle
	{
		public string spriteName = string.Empty;
		public Color color = Color.white;
	}

	// Per background image: the sprite and colour it shows when the button is enabled (normal) and disabled
	// (an empty sprite name keeps the sprite the image shows).
	[System.Serializable]
	public class ButtonSkin
	{
		public ButtonStyle[] normalStyle = new ButtonStyle[0];
		public ButtonStyle[] disabledStyle = new ButtonStyle[0];
	}

	static readonly Color kDisabledColor = Color.grey;

	public int index = 0;
	public bool m_enable = true;
	public NvUIImagelist Background;
	public UILabel m_Caption;
	public ButtonSkin m_skin = new ButtonSkin();

	public event OnElementTriggered eventOnClick;
	public event OnElementTriggered eventOnClickWhileDisabled;

	public Collider buttonCollider
	{
		get { return collider; }
	}

	public bool enable
	{
		get { return m_enable; }
		set { setEnable(value); }
	}

	public string caption
	{
		get { return m_Caption != null ? m_Caption.text : string.Empty; }
		set
		{
			if (m_Caption != null)
			{
				m_Caption.text = value;
			}
		}
	}

	// The skin takes the background's look from the prefab where the inspector left it empty:
	// disabled keeps the sprite shown and draws it grey.
	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		int count = Background != null ? Background.Count : 0;
		if (m_skin == null)
		{
			m_skin = new ButtonSkin();
		}
		m_skin.normalStyle = FillStyles(m_skin.normalStyle, count, false);
		m_skin.disabledStyle = FillStyles(m_skin.disabledStyle, count, true);
	}

	ButtonStyle[] FillStyles(ButtonStyle[] styles, int count, bool disabled)
	{
		if (styles == null)
		{
			styles = new ButtonStyle[0];
		}
		if (styles.Length < count)
		{
			System.Array.Resize(ref styles, count);
		}
		for (int i = 0; i < styles.Length; i++)
		{
			if (styles[i] == null)
			{
				NvUIImage image = Background != null ? Background.getImage(i) : null;
				styles[i] = new ButtonStyle();
				if (disabled)
				{
					styles[i].color = kDisabledColor;
				}
				else if (image != null)
				{
					styles[i].spriteName = image.spriteName;
					styles[i].color = image.spriteColor;
				}
			}
		}
		return styles;
	}

	void ApplyStyles(ButtonStyle[] styles)
	{
		if (Background == null || styles == null)
		{
			return;
		}
		for (int i = 0; i < styles.Length; i++)
		{
			NvUIImage image = Background.getImage(i);
			if (image != null && styles[i] != null)
			{
				if (!string.IsNullOrEmpty(styles[i].spriteName))
				{
					image.spriteName = styles[i].spriteName;
				}
				image.spriteColor = styles[i].color;
			}
		}
	}

	void OnClick()
	{
		if (!m_visible)
		{
			return;
		}
		if (m_enable)
		{
			if (eventOnClick != null)
			{
				eventOnClick(this, index);
			}
		}
		else if (eventOnClickWhileDisabled != null)
		{
			eventOnClickWhileDisabled(this, index);
		}
	}

	public override void setEnable(bool flag)
	{
		m_enable = flag;
		ApplyStyles(flag ? m_skin.normalStyle : m_skin.disabledStyle);
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		if (Background != null)
		{
			Background.setVisible(flag);
		}
		if (m_Caption != null)
		{
			m_Caption.enabled = flag;
		}
	}
}
