// Stand-in for FingerGestures (William Ravaine's touch gesture library, 2.x API): not the library itself, only the
// members the game calls. There is no touch device: the gestures come from the Player's `send` to the library's
// objects, as a device would raise them (Drag on the FingerGestures object, Pinch and Rotate on a recognizer).
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right = 1 << 0, Left = 1 << 1, Up = 1 << 2, Down = 1 << 3 }

	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);

	public static event FingerMoveEventHandler OnFingerMoveBegin, OnFingerMove, OnFingerMoveEnd;
	public static event SwipeEventHandler OnSwipe;

	public interface IFingerList { int Count { get; } }

	class Fingers : IFingerList { public int down; public int Count { get { return down; } } }

	static readonly Fingers s_Touches = new Fingers();

	public static IFingerList Touches { get { return s_Touches; } }

	// One finger moved along the screen points "x,y x,y ...": move begin at the first, a move to each next, move end.
	void Drag(string points)
	{
		string[] p = points.Split(' ');
		s_Touches.down = 1;
		if (OnFingerMoveBegin != null) OnFingerMoveBegin(0, Point(p[0]));
		for (int i = 1; i < p.Length; i++) if (OnFingerMove != null) OnFingerMove(0, Point(p[i]));
		s_Touches.down = 0;
		if (OnFingerMoveEnd != null) OnFingerMoveEnd(0, Point(p[p.Length - 1]));
	}

	static Vector2 Point(string xy)
	{
		string[] c = xy.Split(',');
		return new Vector2(float.Parse(c[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
	}
}

public class PinchGestureRecognizer : MonoBehaviour
{
	public delegate void EventDelegate(PinchGestureRecognizer source);

	public event EventDelegate OnPinchMove, OnPinchEnd;

	// Signed change in finger distance of the last pinch move.
	public float Delta { get; private set; }

	// Two fingers pinched by delta (apart: positive), then lifted.
	void Pinch(float delta)
	{
		Delta = delta;
		if (OnPinchMove != null) OnPinchMove(this);
		if (OnPinchEnd != null) OnPinchEnd(this);
	}
}

public class RotationGestureRecognizer : MonoBehaviour
{
	public delegate void EventDelegate(RotationGestureRecognizer source);

	public event EventDelegate OnRotationMove, OnRotationEnd;

	// Rotation in degrees of the last rotation move.
	public float RotationDelta { get; private set; }

	// Two fingers turned by degrees, then lifted.
	void Rotate(float degrees)
	{
		RotationDelta = degrees;
		if (OnRotationMove != null) OnRotationMove(this);
		if (OnRotationEnd != null) OnRotationEnd(this);
	}
}
