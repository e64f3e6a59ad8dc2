// Stand-in for NGUI (2.x): UICamera (the event system's statics: the current camera, the hovered object,
// the last hit, the event handler), UIAnchor and UIViewport. There is no screen input: UICamera raises no events itself
// (the Player and tests send OnClick and the other messages to objects directly) and nothing is positioned.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static UICamera current;
	public static Camera currentCamera;
	public static GameObject hoveredObject;
	public static GameObject genericEventHandler;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static int currentTouchID = -1;

	// The first active, enabled UICamera: the one that handles events.
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in NGUITools.FindActive<UICamera>())
				if (cam.enabled) return cam;
			return null;
		}
	}

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// Sends an event to the object (and to the generic event handler), as UICamera does for touches.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go)
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

// Anchors an object to a side of the screen in NGUI; here it keeps its settings only.
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public bool halfPixelOffset = true;
	public Vector2 relativeOffset = Vector2.zero;
}

// Sets a camera's viewport to the screen rectangle between two transforms seen by sourceCamera, in NGUI;
// here it keeps its settings only.
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
}
