// Stand-in for NGUI (2.x): UITable. Reposition lays the children out one after another by the size of their
// widgets (NGUIMath.CalculateRelativeWidgetBounds), `columns` to a row (0: one row), rows going down (or up),
// with `padding` around each cell; in child order (by name when sorted), skipping inactive ones when
// hideInactive. It runs on Start and in the LateUpdate after repositionNow is set, then calls onReposition.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool keepWithinPanel = false;
	[System.NonSerialized] public OnReposition onReposition;

	UIPanel mPanel;
	UIDraggablePanel mDrag;
	bool mStarted = false;
	List<Transform> mChildren = new List<Transform>();

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	// The children to lay out (cached until the next Reposition).
	public List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0)
			{
				Transform myTrans = transform;
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform child = myTrans.GetChild(i);
					if (child && child.gameObject && (!hideInactive || NGUITools.GetActive(child.gameObject))) mChildren.Add(child);
				}
				if (sorted) mChildren.Sort(SortByName);
			}
			return mChildren;
		}
	}

	void RepositionVariableSize(List<Transform> children)
	{
		float xOffset = 0;
		float yOffset = 0;

		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;

		Bounds[,] bounds = new Bounds[cols, rows];
		Vector3[] rowMin = new Vector3[rows], rowMax = new Vector3[rows];
		Vector3[] colMin = new Vector3[cols], colMax = new Vector3[cols];

		int x = 0;
		int y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b = NGUIMath.MakeBounds(Vector3.Scale(NGUIMath.Min(b), scale), Vector3.Scale(NGUIMath.Max(b), scale));
			bounds[y, x] = b;
			Encapsulate(ref rowMin[x], ref rowMax[x], b);
			Encapsulate(ref colMin[y], ref colMax[y], b);
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}

		x = 0;
		y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = bounds[y, x];
			Vector3 bMin = NGUIMath.Min(b), bMax = NGUIMath.Max(b);

			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x;
			pos.x += bMin.x - rowMin[x].x + padding.x;
			if (direction == Direction.Down)
			{
				pos.y = -yOffset - b.extents.y - b.center.y;
				pos.y += (bMax.y - bMin.y - colMax[y].y + colMin[y].y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = yOffset + b.extents.y - b.center.y;
				pos.y += (bMax.y - bMin.y - colMax[y].y + colMin[y].y) * 0.5f - padding.y;
			}

			xOffset += rowMax[x].x - rowMin[x].x + padding.x * 2f;
			t.localPosition = pos;

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
				xOffset = 0f;
				yOffset += colMax[y - 1].y - colMin[y - 1].y + padding.y * 2f;
			}
		}
	}

	// Grows (min, max) to hold b. Like Unity's default Bounds, an untouched (min, max) is the origin point.
	static void Encapsulate(ref Vector3 min, ref Vector3 max, Bounds b)
	{
		Vector3 bMin = NGUIMath.Min(b), bMax = NGUIMath.Max(b);
		min = new Vector3(Mathf.Min(min.x, bMin.x), Mathf.Min(min.y, bMin.y), Mathf.Min(min.z, bMin.z));
		max = new Vector3(Mathf.Max(max.x, bMax.x), Mathf.Max(max.y, bMax.y), Mathf.Max(max.z, bMax.z));
	}

	// Before Start, only marks the table to be laid out.
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		mChildren.Clear();
		List<Transform> ch = children;
		if (ch.Count > 0) RepositionVariableSize(ch);

		if (mDrag != null)
		{
			mDrag.UpdateScrollbars(true);
			mDrag.RestrictWithinBounds(true);
		}
		else if (mPanel != null)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mPanel.transform, transform);
			Vector3 offset = mPanel.CalculateConstrainOffset(NGUIMath.Min(b), NGUIMath.Max(b));
			if (offset.sqrMagnitude > 0f) transform.localPosition += offset;
		}

		if (onReposition != null) onReposition();
	}

	void Start()
	{
		mStarted = true;
		if (keepWithinPanel)
		{
			mPanel = NGUITools.FindInParentsExisting<UIPanel>(gameObject);
			mDrag = NGUITools.FindInParentsExisting<UIDraggablePanel>(gameObject);
		}
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
