// Stand-in for NGUI (2.x): UIScrollBar. It keeps its scroll value and bar size (each clamped to [0, 1]) and
// notifies onChange when either changes; its alpha is its sprites' alpha (a sprite at zero alpha is hidden).
// There is no dragging and no sprite layout.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	[HideInInspector][SerializeField] UISprite mBG;
	[HideInInspector][SerializeField] UISprite mFG;
	[HideInInspector][SerializeField] float mScroll = 0f;
	[HideInInspector][SerializeField] float mSize = 1f;

	[System.NonSerialized] public OnScrollBarChange onChange;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				if (onChange != null) onChange(this);
			}
		}
	}

	// The game's addition to NGUI: sets the scroll value without notifying onChange.
	public float scrollValueWithOutOnChange
	{
		get { return mScroll; }
		set { mScroll = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize != val)
			{
				mSize = val;
				if (onChange != null) onChange(this);
			}
		}
	}

	// Without sprites a scroll bar reads fully opaque and ignores alpha, as in NGUI.
	public float alpha
	{
		get
		{
			if (mFG == null && mBG == null) return 1f;
			return mFG != null ? mFG.alpha : mBG.alpha;
		}
		set
		{
			if (mFG != null)
			{
				mFG.alpha = value;
				NGUITools.SetActiveSelf(mFG.gameObject, mFG.alpha > 0.001f);
			}
			if (mBG != null)
			{
				mBG.alpha = value;
				NGUITools.SetActiveSelf(mBG.gameObject, mBG.alpha > 0.001f);
			}
		}
	}
}
