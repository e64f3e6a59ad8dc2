using System.Collections.Generic;
using UnityEngine;

// A number drawn with digit sprites (spriteTable: "0".."9", then minus and plus) from the atlas, one sprite per
// character, laid out side by side around the label's centre: a fixed-width label gives each character
// digitWidth, else the width of its atlas sprite. ShowSign puts a plus before positive numbers.
public class NvUINumLabel : NvUIBase
{
	const int kMinus = 10;
	const int kPlus = 11;

	public string[] spriteTable = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "minus", "plus" };
	public UIAtlas atlas;
	public float digitWidth = 24f;
	public float digitHeight = 32f;
	public bool isFixedWidth = true;

	private int m_Value = 0;
	private bool m_ShowSign = false;
	private Color m_NumColor = Color.white;
	private List<UISprite> m_Digits = new List<UISprite>();

	public int Value
	{
		get { return m_Value; }
		set
		{
			m_Value = value;
			Rebuild();
		}
	}

	public bool ShowSign
	{
		get { return m_ShowSign; }
		set
		{
			m_ShowSign = value;
			Rebuild();
		}
	}

	public Color NumColor
	{
		get { return m_NumColor; }
		set
		{
			m_NumColor = value;
			foreach (UISprite digit in m_Digits)
			{
				digit.color = value;
			}
		}
	}

	// Sprite-table indexes of the characters of the value.
	List<int> Characters()
	{
		List<int> chars = new List<int>();
		long v = m_Value;
		if (v < 0)
		{
			chars.Add(kMinus);
			v = -v;
		}
		else if (m_ShowSign && v > 0)
		{
			chars.Add(kPlus);
		}
		foreach (char c in v.ToString())
		{
			chars.Add(c - '0');
		}
		return chars;
	}

	float CharWidth(string spriteName)
	{
		if (!isFixedWidth && atlas != null)
		{
			UIAtlas.Sprite sp = atlas.GetSprite(spriteName);
			if (sp != null && sp.outer.width > 0f)
			{
				return sp.outer.width;
			}
		}
		return digitWidth;
	}

	void Rebuild()
	{
		List<int> chars = Characters();
		while (m_Digits.Count < chars.Count)
		{
			GameObject go = NGUITools.AddChild(gameObject);
			go.name = "digit" + m_Digits.Count;
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.atlas = atlas;
			sprite.depth = 1;
			m_Digits.Add(sprite);
		}

		float total = 0f;
		float[] widths = new float[chars.Count];
		for (int i = 0; i < chars.Count; i++)
		{
			widths[i] = CharWidth(spriteTable[chars[i]]);
			total += widths[i];
		}

		float x = -total * 0.5f;
		for (int i = 0; i < m_Digits.Count; i++)
		{
			UISprite digit = m_Digits[i];
			bool used = i < chars.Count;
			digit.gameObject.active = used;
			if (!used)
			{
				continue;
			}
			digit.atlas = atlas;
			digit.spriteName = spriteTable[chars[i]];
			digit.color = m_NumColor;
			digit.enabled = m_visible;
			digit.transform.localPosition = new Vector3(x + widths[i] * 0.5f, 0f, 0f);
			digit.transform.localScale = new Vector3(widths[i], digitHeight, 1f);
			x += widths[i];
		}
	}

	// Plays the label's animation (the floating damage number) from its start.
	public void PlayBBAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.clip != null)
		{
			anim.Stop();
			anim.Play();
		}
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		foreach (UISprite digit in m_Digits)
		{
			digit.enabled = flag;
		}
	}
}
