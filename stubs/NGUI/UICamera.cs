// Stand-in for NGUI (2.x): UICamera (the event system's hovered object), UIAnchor and UIViewport. There is no screen
// input: UICamera raises no events itself (the Player and tests send OnClick and the other messages to objects
// directly) and nothing is positioned.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}

// Anchors an object to a side of the screen in NGUI; here it keeps its camera only.
public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

// Sets a camera's viewport to the screen rectangle between two transforms seen by sourceCamera, in NGUI;
// here it keeps its settings only.
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
}
