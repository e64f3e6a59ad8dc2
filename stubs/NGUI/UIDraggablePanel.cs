// Stand-in for NGUI (2.x): UIDraggablePanel, UIDragPanelContents and SpringPanel. A draggable panel moves its
// content by moving the panel's transform and shifting the clip range the other way (MoveRelative,
// SetDragAmount, ResetPosition, RestrictWithinBounds), keeps its scroll bars in step with the content bounds,
// and fades them out when the content fits (showScrollBars OnlyIfNeeded). There is no touch input: nothing drags
// it and onDragFinished is only called by whoever ends a drag.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public delegate void OnDragFinished();
	// The game's addition to NGUI: told of each relative move of the panel.
	public delegate void OnChangePanelPos(Vector3 relative);

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping = false;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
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

	public bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.x * 2f;
			return size > mPanel.clipRange.z;
		}
	}

	public bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.y * 2f;
			return size > mPanel.clipRange.w;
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
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.onChange += OnHorizontalBar;
			horizontalScrollBar.alpha = (showScrollBars == ShowCondition.Always || shouldMoveHorizontally) ? 1f : 0f;
		}
		if (verticalScrollBar != null)
		{
			verticalScrollBar.onChange += OnVerticalBar;
			verticalScrollBar.alpha = (showScrollBars == ShowCondition.Always || shouldMoveVertically) ? 1f : 0f;
		}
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

	// Brings the content back inside the clipped area: at once, or with a spring (MomentumAndSpring).
	public bool RestrictWithinBounds(bool instant)
	{
		Init();
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(NGUIMath.Min(b), NGUIMath.Max(b));
		if (constraint.magnitude > 0.001f)
		{
			if (!instant && dragEffect == DragEffect.MomentumAndSpring)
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

	// Sets the scroll bars' size and value from where the clip range lies within the content bounds.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Init();
		if (horizontalScrollBar == null && verticalScrollBar == null)
		{
			if (recalculateBounds) mCalculatedBounds = false;
			return;
		}
		if (recalculateBounds) mCalculatedBounds = false;

		Bounds b = bounds;
		Vector2 bmin = NGUIMath.Min(b);
		Vector2 bmax = NGUIMath.Max(b);
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			Vector2 soft = mPanel.clipSoftness;
			bmin -= soft;
			bmax += soft;
		}

		if (horizontalScrollBar != null && bmax.x > bmin.x)
		{
			Vector4 clip = mPanel.clipRange;
			float extents = clip.z * 0.5f;
			float min = clip.x - extents - bmin.x;
			float max = bmax.x - extents - clip.x;
			float width = bmax.x - bmin.x;
			min = Mathf.Clamp01(min / width);
			max = Mathf.Clamp01(max / width);
			float sum = min + max;
			mIgnoreCallbacks = true;
			horizontalScrollBar.barSize = 1f - sum;
			horizontalScrollBar.scrollValue = sum > 0.001f ? min / sum : 0f;
			mIgnoreCallbacks = false;
		}

		if (verticalScrollBar != null && bmax.y > bmin.y)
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

	void OnHorizontalBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	void OnVerticalBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	// Fades the scroll bars in while the content is larger than the panel and out when it fits.
	void LateUpdate()
	{
		if (repositionClipping)
		{
			repositionClipping = false;
			mCalculatedBounds = false;
			SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
		}
		if (showScrollBars == ShowCondition.Always) return;

		float delta = Time.deltaTime;
		bool vertical = showScrollBars == ShowCondition.OnlyIfNeeded && shouldMoveVertically;
		bool horizontal = showScrollBars == ShowCondition.OnlyIfNeeded && shouldMoveHorizontally;
		if (verticalScrollBar != null) Fade(verticalScrollBar, vertical, delta);
		if (horizontalScrollBar != null) Fade(horizontalScrollBar, horizontal, delta);
	}

	static void Fade(UIScrollBar sb, bool show, float delta)
	{
		float alpha = Mathf.Clamp01(sb.alpha + (show ? delta * 6f : -delta * 3f));
		if (sb.alpha != alpha) sb.alpha = alpha;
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
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	[System.NonSerialized] public OnFinished onFinished;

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

		bool trigger = false;
		Vector3 before = mTrans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(mTrans.localPosition, target, strength, delta);
		if (mThreshold >= (after - target).magnitude)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		mTrans.localPosition = after;

		Vector3 offset = after - before;
		Vector4 cr = mPanel.clipRange;
		cr.x -= offset.x;
		cr.y -= offset.y;
		mPanel.clipRange = cr;

		if (mDrag != null) mDrag.UpdateScrollbars(false);
		if (trigger && onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
