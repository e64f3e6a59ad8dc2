// Stand-in for NGUI (2.x): UIWidget, the base of sprites, labels and textures. It keeps its colour, alpha, depth,
// pivot and material; nothing is drawn. Its size is the transform's local scale times relativeSize, as in NGUI 2.x,
// which is what NGUIMath.CalculateRelativeWidgetBounds (UITable, UIDraggablePanel) measures.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[HideInInspector][SerializeField] protected Material mMat;
	[HideInInspector][SerializeField] protected Color mColor = Color.white;
	[HideInInspector][SerializeField] protected Pivot mPivot = Pivot.Center;
	[HideInInspector][SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public virtual Texture mainTexture
	{
		get { Material mat = material; return mat != null ? mat.mainTexture : null; }
		set { Material mat = material; if (mat != null) mat.mainTexture = value; }
	}

	// Size of the widget in its own (scaled) space: 1x1 for sprites and textures.
	public virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

	// Offset of the widget's rectangle from its pivot, in relativeSize units (NGUI 2.x, no padding).
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			Pivot pv = mPivot;
			if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) v.x = -0.5f;
			else if (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) v.x = -1f;
			if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) v.y = 0.5f;
			else if (pv == Pivot.BottomLeft || pv == Pivot.Bottom || pv == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	// There is no art to measure, so the widget keeps its size (UISprite uses its atlas sprite's size when known).
	public virtual void MakePixelPerfect() { }
}
