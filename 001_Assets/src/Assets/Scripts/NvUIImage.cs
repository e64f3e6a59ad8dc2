using UnityEngine;

// An image element: the NGUI UISprite on its object (or, on an object that has none, the first one below it).
// Sprite name, atlas and colour are the sprite's; PrevColor keeps the colour it had before the last change.
public class NvUIImage : NvUIStatic
{
	private UISprite m_Sprite;
	private Color m_PrevColor = Color.white;

	public UISprite uiSprite
	{
		get
		{
			if (m_Sprite == null)
			{
				m_Sprite = GetComponent<UISprite>();
				if (m_Sprite == null)
				{
					m_Sprite = GetComponentInChildren<UISprite>();
				}
			}
			return m_Sprite;
		}
	}

	protected override UIWidget widget
	{
		get { return uiSprite; }
	}

	public string spriteName
	{
		get { return uiSprite != null ? uiSprite.spriteName : string.Empty; }
		set
		{
			if (uiSprite != null)
			{
				uiSprite.spriteName = value;
			}
		}
	}

	public UIAtlas atlas
	{
		get { return uiSprite != null ? uiSprite.atlas : null; }
		set
		{
			if (uiSprite != null)
			{
				uiSprite.atlas = value;
			}
		}
	}

	public Color spriteColor
	{
		get { return uiSprite != null ? uiSprite.color : m_PrevColor; }
		set
		{
			if (uiSprite != null)
			{
				m_PrevColor = uiSprite.color;
				uiSprite.color = value;
			}
		}
	}

	// The sprite's colour before the last spriteColor change.
	public Color PrevColor
	{
		get { return m_PrevColor; }
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		if (uiSprite != null)
		{
			m_PrevColor = uiSprite.color;
		}
	}
}
