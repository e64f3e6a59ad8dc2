// Stand-in for NGUI (2.x): UILabel. It keeps its text, font, colour, effect and line settings; nothing is drawn.
// Without font glyphs its printed size (relativeSize, in font-size units) is estimated from the text.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[HideInInspector][SerializeField] UIFont mFont;
	[HideInInspector][SerializeField] string mText = "";
	[HideInInspector][SerializeField] int mMaxLineWidth = 0;
	[HideInInspector][SerializeField] bool mEncoding = true;
	[HideInInspector][SerializeField] Effect mEffectStyle = Effect.None;
	[HideInInspector][SerializeField] Color mEffectColor = Color.black;

	public UIFont font { get { return mFont; } set { mFont = value; } }

	// NGUI 2.x: setting null or "" clears the text.
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	public override Material material
	{
		get { return mFont != null ? mFont.material : null; }
		set { }
	}

	// Estimated printed size: one unit per line in height; per character 1 unit (CJK) or 0.5 (ASCII) in width.
	// Colour codes ([rrggbb], [-]) are skipped when encoding is on. An empty label measures 1x1, as in NGUI.
	public override Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText)) return new Vector2(1f, 1f);
			string[] lines = mText.Split('\n');
			float width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				for (int i = 0; i < line.Length; i++)
				{
					int skip = mEncoding ? NGUITools.ParseSymbol(line, i) : 0;
					if (skip > 0) { i += skip - 1; continue; }
					w += line[i] < 128 ? 0.5f : 1f;
				}
				width = Mathf.Max(width, w);
			}
			return new Vector2(width, lines.Length);
		}
	}
}
