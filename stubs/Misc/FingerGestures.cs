// Stand-in for FingerGestures (William Ravaine's touch gesture library, 2.x API): not the library itself, only the
// members the game calls. There is no touch device, so the events exist but are never raised and no finger is down.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right = 1 << 0, Left = 1 << 1, Up = 1 << 2, Down = 1 << 3 }

	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);

	public static event FingerMoveEventHandler OnFingerMoveBegin, OnFingerMove, OnFingerMoveEnd;
	public static event SwipeEventHandler OnSwipe;

	public interface IFingerList { int Count { get; } }

	class NoFingers : IFingerList { public int Count { get { return 0; } } }

	static readonly IFingerList s_Touches = new NoFingers();

	public static IFingerList Touches { get { return s_Touches; } }
}

public class PinchGestureRecognizer : MonoBehaviour
{
	public delegate void EventDelegate(PinchGestureRecognizer source);

	public event EventDelegate OnPinchMove, OnPinchEnd;

	// Signed change in finger distance of the last pinch move (none without a touch device).
	public float Delta { get { return 0f; } }
}

public class RotationGestureRecognizer : MonoBehaviour
{
	public delegate void EventDelegate(RotationGestureRecognizer source);

	public event EventDelegate OnRotationMove, OnRotationEnd;

	// Rotation in degrees of the last rotation move (none without a touch device).
	public float RotationDelta { get { return 0f; } }
}
