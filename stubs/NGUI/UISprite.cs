// Stand-in for NGUI (2.x): UISprite and UISlicedSprite. A sprite keeps its atlas and sprite name; the atlas sprite
// (with its outer rectangle) is looked up by name in the atlas, which has no entries unless the code adds them.
using UnityEngine;

public class UISprite : UIWidget
{
	[HideInInspector][SerializeField] UIAtlas mAtlas;
	[HideInInspector][SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { }
	}

	// The atlas entry for spriteName, or the atlas's first sprite when no name is set (NGUI 2.x); null without an atlas.
	public UIAtlas.Sprite GetAtlasSprite()
	{
		if (mAtlas == null) return null;
		if (!string.IsNullOrEmpty(mSpriteName)) return mAtlas.GetSprite(mSpriteName);
		if (mAtlas.spriteList.Count == 0) return null;
		UIAtlas.Sprite first = mAtlas.spriteList[0];
		if (first != null) mSpriteName = first.name;
		return first;
	}

	public virtual void UpdateUVs(bool force) { }

	// Scales the widget to its sprite's pixel size when the atlas knows the sprite.
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp == null || sp.outer.width <= 0f || sp.outer.height <= 0f) return;
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3((float)System.Math.Round(sp.outer.width), (float)System.Math.Round(sp.outer.height), scale.z);
	}
}

public class UISlicedSprite : UISprite
{
	// A sliced sprite is stretched to any size: making it pixel-perfect keeps its scale.
	public override void MakePixelPerfect() { }
}
