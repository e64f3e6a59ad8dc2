// Stand-in for NGUI (2.x): UIFont. It keeps its material, replacement and spacing; it has no glyphs
// (the project has no font art), so labels estimate their printed size themselves.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[HideInInspector][SerializeField] Material mMat;
	[HideInInspector][SerializeField][System.ComponentModel.DefaultValue(null)] UIAtlas mAtlas;
	[HideInInspector][SerializeField][System.ComponentModel.DefaultValue(null)] UIFont mReplacement;
	[HideInInspector][SerializeField] int mSpacingX = 0;

	// The font material is art the project does not have: a blank material stands in for it.
	public Material material
	{
		get
		{
			if (mReplacement != null) return mReplacement.material;
			if (mAtlas != null) return mAtlas.spriteMaterial;
			if (mMat == null) mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mMat;
		}
		set
		{
			if (mReplacement != null) mReplacement.material = value;
			else { mAtlas = null; mMat = value; }
		}
	}

	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			UIFont rep = value;
			if (rep == this) rep = null;
			mReplacement = rep;
		}
	}

	public int horizontalSpacing
	{
		get { return mReplacement != null ? mReplacement.horizontalSpacing : mSpacingX; }
		set { if (mReplacement != null) mReplacement.horizontalSpacing = value; else mSpacingX = value; }
	}
}
