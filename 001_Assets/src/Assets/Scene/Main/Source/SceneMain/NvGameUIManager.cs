using UnityEngine;
using System.Collections.Generic;

// The game UI's camera rig, kept for the whole game (Singlton "NvGameUIManager"): "GameUICamera/GameUILayout Camera"
// with its "Link" (the layout the dialogs of the UI roots hang under, scaled to the screen ratio; battles and raids
// set it to 1:1 for a while), "LinkNotScale" (never scaled) and the roots of the billboards that follow 3D objects
// (flat ones under the layout camera, world ones in the 3D scene). Reset() clears what a scene put there.
public class NvGameUIManager : MonoBehaviour
{
	private const string UI_CAMERA_NAME = "GameUICamera";
	private const string LAYOUT_CAMERA_NAME = "GameUILayout Camera";
	private const string LAYOUT_LAYER = "GameUILayout";

	private Transform m_UICameraRoot = null;
	private Camera m_LayoutCamera = null;
	private Transform m_Link = null;
	private Transform m_LinkNotScale = null;
	private Transform m_OrthoBillboardRoot = null;
	private Transform m_BillboardRoot = null;
	private Vector3 m_LinkDefaultScale = Vector3.one;
	private Camera m_CachedMainCamera = null;
	private List<GameObject> m_Billboards = new List<GameObject>();

	// the main 3D camera of the current scene, fetched again once the scene that had it is gone
	public Camera CachedMainCamera
	{
		get
		{
			// Unity's == null is also true for a destroyed camera, so the camera of an unloaded
			// scene is replaced here.
			if (m_CachedMainCamera == null)
			{
				m_CachedMainCamera = Camera.main;
			}
			return m_CachedMainCamera;
		}
	}

	// the layout the UI roots' dialogs hang under (scaled to the screen ratio)
	public Transform GameUILayoutCameraLink
	{
		get { return m_Link; }
	}

	// the layout for what must keep its own scale
	public Transform GameUILayoutCameraLinkNotScale
	{
		get { return m_LinkNotScale; }
	}

	protected virtual void Awake()
	{
		int layer = LayerMask.NameToLayer(LAYOUT_LAYER);

		GameObject root = new GameObject(UI_CAMERA_NAME);
		m_UICameraRoot = root.transform;
		m_UICameraRoot.parent = transform;
		root.layer = layer;

		GameObject camObj = new GameObject(LAYOUT_CAMERA_NAME);
		camObj.transform.parent = m_UICameraRoot;
		camObj.layer = layer;
		m_LayoutCamera = camObj.AddComponent<Camera>();
		// The layout camera draws only the GameUILayout layer, so every node made here takes that
		// layer or it would not be seen.
		m_LayoutCamera.cullingMask = 1 << layer;
		// Clears only depth, so the UI is drawn over the picture the scene's 3D camera has already
		// drawn.
		m_LayoutCamera.clearFlags = CameraClearFlags.Depth;

		// Kept so that resetGameUILayoutCameraLinkScale can give Link its screen-ratio scale back
		// after a battle has set it to 1:1.
		m_LinkDefaultScale = Utility.GetScreenRatio();
		m_Link = CreateNode("Link", camObj.transform, layer);
		m_Link.localScale = m_LinkDefaultScale;
		m_LinkNotScale = CreateNode("LinkNotScale", camObj.transform, layer);
		m_OrthoBillboardRoot = CreateNode("Billboard", camObj.transform, layer);
		// The world billboards hang under the manager on layer 0, not under the layout camera, so
		// the 3D camera draws them.
		m_BillboardRoot = CreateNode("Billboard3D", transform, 0);
	}

	private Transform CreateNode(string nodeName, Transform parent, int layer)
	{
		GameObject node = new GameObject(nodeName);
		node.layer = layer;
		node.transform.parent = parent;
		node.transform.localPosition = Vector3.zero;
		node.transform.localRotation = Quaternion.identity;
		node.transform.localScale = Vector3.one;
		return node.transform;
	}

	public void setGameUILayoutCameraLinkScale(Vector3 scale)
	{
		m_Link.localScale = scale;
	}

	public void resetGameUILayoutCameraLinkScale()
	{
		m_Link.localScale = m_LinkDefaultScale;
	}

	// Spawns a billboard of the owner: a flat one (orthographic) on the layout camera, a world one in the 3D scene
	// on the owner's layer. NvBillboard places it every frame.
	public GameObject AddBillboardEntity(GameObject prefab, bool orthographics, GameObject owner)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject entity = Instantiate(prefab) as GameObject;
		entity.name = prefab.name;
		entity.transform.parent = orthographics ? m_OrthoBillboardRoot : m_BillboardRoot;
		entity.transform.localPosition = Vector3.zero;
		entity.transform.localRotation = Quaternion.identity;
		entity.transform.localScale = Vector3.one;
		// Flat billboards take the layout layer so that only the layout camera draws them. World
		// ones take the owner's layer, or 0 when there is no owner. Inactive children are
		// included, so a child enabled later is drawn too.
		int layer = orthographics ? m_LayoutCamera.gameObject.layer : (owner != null ? owner.layer : 0);
		foreach (Transform tr in entity.GetComponentsInChildren<Transform>(true))
		{
			tr.gameObject.layer = layer;
		}
		// Listed so that Reset destroys the billboard even after it has been moved off its root.
		m_Billboards.Add(entity);
		return entity;
	}

	public void RemoveBillboardEntity(GameObject entity, bool orthographics)
	{
		if (entity == null)
		{
			return;
		}
		m_Billboards.Remove(entity);
		Destroy(entity);
	}

	// Before a scene switch: the dialogs and billboards the old scene put on the rig go, the layout gets its scale back.
	public void Reset()
	{
		foreach (GameObject entity in m_Billboards)
		{
			if (entity != null)
			{
				Destroy(entity);
			}
		}
		m_Billboards.Clear();
		DestroyChildren(m_Link);
		DestroyChildren(m_LinkNotScale);
		DestroyChildren(m_OrthoBillboardRoot);
		DestroyChildren(m_BillboardRoot);
		resetGameUILayoutCameraLinkScale();
		// Cleared so that the next scene's Camera.main is fetched and not the old scene's camera.
		m_CachedMainCamera = null;
	}

	private void DestroyChildren(Transform node)
	{
		if (node == null)
		{
			return;
		}
		foreach (Transform child in node)
		{
			Destroy(child.gameObject);
		}
	}
}
