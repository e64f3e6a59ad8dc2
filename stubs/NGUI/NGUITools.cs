// Stand-in for NGUI (2.x): NGUITools, the helper functions the game calls (children, activation, destroying, cameras,
// finding components, colliders).
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) Attach(parent, go);
		return go;
	}

	// Instantiates the prefab under the parent with identity local transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// Adds (or resizes) a box collider around the object's widgets.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = Existing<BoxCollider>(go);
		if (box == null)
		{
			if (Existing<Collider>(go) != null) return null;
			box = go.AddComponent<BoxCollider>();
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	// All active objects' components of type T (the array is a T[]).
	public static T[] FindActive<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)) as T[];
	}

	// The active camera whose culling mask holds the layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (Camera cam in FindActive<Camera>())
			if ((cam.cullingMask & layerMask) != 0) return cam;
		return null;
	}

	// The component on the object or its nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = FindInParentsExisting<T>(go);
		if (comp != null) return comp;
		// Prefab content the project does not have: a placeholder answers GetComponent with a blank component.
		return go.GetComponent<T>();
	}

	// Destroys the object at the end of the frame, taken from its parent now, so that a table or grid laid out in the
	// meantime no longer counts it (NGUI while playing).
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	// Unity 4 rules as NGUI 2.x applies them: activating an object whose children are all inactive activates
	// them too (a hierarchy saved with Unity 3.5 active states); deactivating only clears the object's own flag.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	// A component already on the object. Unlike GetComponent, it never adds a blank one to a placeholder.
	internal static T Existing<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	internal static T FindInParentsExisting<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = Existing<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}

	internal static T ExistingInChildren<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T[] all = go.GetComponentsInChildren<T>();
		return all.Length > 0 ? all[0] : null;
	}

	// Length of the colour code ([rrggbb] or [-]) starting at index, or 0 (NGUI 2.x encoding).
	internal static int ParseSymbol(string text, int index)
	{
		int length = text.Length;
		if (index + 2 < length && text[index] == '[')
		{
			if (text[index + 1] == '-' && text[index + 2] == ']') return 3;
			if (index + 7 < length && text[index + 7] == ']')
			{
				for (int i = 1; i < 7; i++)
					if (!System.Uri.IsHexDigit(text[index + i])) return 0;
				return 8;
			}
		}
		return 0;
	}
}
