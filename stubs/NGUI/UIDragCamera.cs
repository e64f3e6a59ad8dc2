// Stand-in for NGUI (2.x): UIDragCamera and the UIDraggableCamera it hands drags to. There is no touch input,
// so they only find each other.
// [DefaultValue(null)] marks references that NGUI treats as optional: left empty, NGUI uses its own default.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	[System.ComponentModel.DefaultValue(null)] public UIDraggableCamera draggableCamera;

	void Awake()
	{
		if (draggableCamera == null) draggableCamera = NGUITools.FindInParentsExisting<UIDraggableCamera>(gameObject);
	}
}

[RequireComponent(typeof(Camera))]
public class UIDraggableCamera : MonoBehaviour
{
}
