// Stand-in for NGUI (2.x): UITexture, a widget showing one texture. It keeps its texture and material.
using UnityEngine;

public class UITexture : UIWidget
{
	[HideInInspector][SerializeField] Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set
		{
			mTexture = value;
			if (mMat != null) mMat.mainTexture = value;
		}
	}
}
