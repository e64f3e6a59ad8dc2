// Stand-in for NGUI (2.x): UIPanel (clipping and clip range, no draw calls) and UIDrawCall's Clipping enum.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[HideInInspector][SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[HideInInspector][SerializeField] Vector4 mClipRange = Vector4.zero;
	[HideInInspector][SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);
	[HideInInspector][SerializeField] float mAlpha = 1f;

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	// x, y: centre of the visible area in the panel's space; z, w: its width and height.
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	// A blank placeholder panel stands for a prefab's panel of unknown size: it shows the screen.
	void Awake()
	{
		if (Engine.IsPlaceholder(gameObject) && mClipRange.z == 0f && mClipRange.w == 0f) mClipRange = new Vector4(0f, 0f, Screen.width, Screen.height);
	}

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// Rebuilds draw calls in NGUI; nothing is drawn here.
	public void Refresh() { }

	// How far a rectangle (in the panel's space) must move to lie within the clipped area (NGUI 2.x).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float offsetX = mClipRange.z * 0.5f;
		float offsetY = mClipRange.w * 0.5f;
		Vector2 minArea = new Vector2(mClipRange.x - offsetX, mClipRange.y - offsetY);
		Vector2 maxArea = new Vector2(mClipRange.x + offsetX, mClipRange.y + offsetY);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}
