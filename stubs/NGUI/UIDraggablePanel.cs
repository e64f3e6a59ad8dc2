// Stand-in for NGUI (2.x): UIDraggablePanel, UIDragPanelContents and SpringPanel. A draggable panel moves its
// content by moving the panel's transform and shifting the clip range the other way (MoveRelative,
// SetDragAmount, ResetPosition, RestrictWithinBounds) and keeps its vertical scroll bar in step with the content
// bounds. There is no touch input: nothing drags it and onDragFinished is only called by whoever ends a drag.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	// The game's addition to NGUI: told of each relative move of the panel.
	public delegate void OnChangePanelPos(Vector3 relative);

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public Vector3 scale = Vector3.one;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar verticalScrollBar;
	[System.NonSerialized] public OnDragFinished onDragFinished;
	[System.NonSerialized] public OnChangePanelPos m_EvtOnChangePanelPos;

	Transform mTrans;
	UIPanel mPanel;
	bool mIgnoreCallbacks = false;
	bool mCalculatedBounds = false;
	Bounds mBounds;

	public UIPanel panel { get { Init(); return mPanel; } }

	// Bounds of the content's widgets in the panel's space.
	public Bounds bounds
	{
		get
		{
			Init();
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	void Init()
	{
		if (mTrans != null) return;
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
	}

	void Awake() { Init(); }

	void Start()
	{
		UpdateScrollbars(true);
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnVerticalBar;
	}

	// Moves the content back to relativePositionOnReset (0 = top/left edge).
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	// Scrolls to a relative position: x 0 = left, 1 = right; y 0 = top, 1 = bottom.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Init();
		DisableSpring();

		Bounds b = bounds;
		Vector3 bMin = NGUIMath.Min(b), bMax = NGUIMath.Max(b);
		if (bMin.x == bMax.x || bMin.y == bMax.y) return;

		Vector4 cr = mPanel.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = bMin.x + hx;
		float right = bMax.x - hx;
		float bottom = bMin.y + hy;
		float top = bMax.y - hy;
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x;
			right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y;
			top += mPanel.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		if (!updateScrollbars)
		{
			Vector3 pos = mTrans.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			mTrans.localPosition = pos;
		}

		cr.x = ox;
		cr.y = oy;
		mPanel.clipRange = cr;

		if (updateScrollbars) UpdateScrollbars(false);
	}

	public void MoveRelative(Vector3 relative)
	{
		Init();
		mTrans.localPosition += relative;
		Vector4 cr = mPanel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		mPanel.clipRange = cr;
		UpdateScrollbars(false);
		if (m_EvtOnChangePanelPos != null) m_EvtOnChangePanelPos(relative);
	}

	// Brings the content back inside the clipped area: at once, or with a spring.
	public bool RestrictWithinBounds(bool instant)
	{
		Init();
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(NGUIMath.Min(b), NGUIMath.Max(b));
		if (constraint.magnitude > 0.001f)
		{
			if (!instant)
				SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + constraint, 13f);
			else
				MoveRelative(constraint);
			return true;
		}
		return false;
	}

	public void DisableSpring()
	{
		SpringPanel sp = NGUITools.Existing<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	// Sets the scroll bar's size and value from where the clip range lies within the content bounds.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Init();
		if (recalculateBounds) mCalculatedBounds = false;
		if (verticalScrollBar == null) return;

		Bounds b = bounds;
		Vector2 bmin = NGUIMath.Min(b);
		Vector2 bmax = NGUIMath.Max(b);
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			Vector2 soft = mPanel.clipSoftness;
			bmin -= soft;
			bmax += soft;
		}

		if (bmax.y > bmin.y)
		{
			Vector4 clip = mPanel.clipRange;
			float extents = clip.w * 0.5f;
			float min = clip.y - extents - bmin.y;
			float max = bmax.y - extents - clip.y;
			float height = bmax.y - bmin.y;
			min = Mathf.Clamp01(min / height);
			max = Mathf.Clamp01(max / height);
			float sum = min + max;
			mIgnoreCallbacks = true;
			verticalScrollBar.barSize = 1f - sum;
			verticalScrollBar.scrollValue = sum > 0.001f ? 1f - min / sum : 0f;
			mIgnoreCallbacks = false;
		}
	}

	void OnVerticalBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		SetDragAmount(0f, verticalScrollBar.scrollValue, false);
	}
}

// Hands drags on its object to the draggable panel (found in the parents when none is set).
public class UIDragPanelContents : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParentsExisting<UIDraggablePanel>(gameObject);
	}
}

// Springs a panel's position to a target over game time, shifting its clip range to match, then disables itself.
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	UIPanel mPanel;
	Transform mTrans;
	float mThreshold = 0f;
	UIDraggablePanel mDrag;

	void Start()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = NGUITools.Existing<UIDraggablePanel>(gameObject);
		mTrans = transform;
	}

	void Update()
	{
		float delta = Time.deltaTime;
		if (mThreshold == 0f) mThreshold = (target - mTrans.localPosition).magnitude * 0.005f;

		Vector3 before = mTrans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(mTrans.localPosition, target, strength, delta);
		if (mThreshold >= (after - target).magnitude)
		{
			after = target;
			enabled = false;
		}
		mTrans.localPosition = after;

		Vector3 offset = after - before;
		Vector4 cr = mPanel.clipRange;
		cr.x -= offset.x;
		cr.y -= offset.y;
		mPanel.clipRange = cr;

		if (mDrag != null) mDrag.UpdateScrollbars(false);
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
