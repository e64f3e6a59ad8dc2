using System.Collections.Generic;
using UnityEngine;

// A scrolling list: items (NvUIListItemBase) laid out by the NGUI UITable of its list view, `columns` to a row,
// scrolled by a draggable camera. The items set in the inspector (itemPrefabs) are created at Awake; itemTree
// holds the items' objects, storeEmptyList the indexes of the items that hold no data. A tapped item raises
// eventOnItemSelected(list, item).
public class NvUIList : NvUIBase
{
	public UITable m_ListViewTable;
	public UIDraggableCamera m_ListViewCamera;
	public List<GameObject> itemPrefabs = new List<GameObject>();
	public Vector2 itemScale = Vector2.zero;
	public int columns = 1;
	public int row = 1;
	public string prefabName = string.Empty;

	public List<GameObject> itemTree = new List<GameObject>();
	public List<int> storeEmptyList = new List<int>();

	public event OnElementTriggered eventOnItemSelected;

	protected List<NvUIListItemBase> m_Items = new List<NvUIListItemBase>();
	private Vector3 m_CameraOrigin = Vector3.zero;

	// The object the items are laid out in.
	public GameObject ListView
	{
		get { return m_ListViewTable != null ? m_ListViewTable.gameObject : null; }
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		if (m_ListViewTable == null)
		{
			GameObject view = NGUITools.AddChild(gameObject);
			view.name = "ListView";
			m_ListViewTable = view.AddComponent<UITable>();
		}
		if (columns > 0)
		{
			m_ListViewTable.columns = columns;
		}
		if (m_ListViewCamera != null)
		{
			m_CameraOrigin = m_ListViewCamera.transform.localPosition;
		}
		inputItemsFromEditor();
	}

	// Creates the items of the prefabs set in the inspector.
	protected virtual void inputItemsFromEditor()
	{
		List<NvUIListItemBase> items = new List<NvUIListItemBase>();
		if (itemPrefabs != null)
		{
			int i = 0;
			foreach (GameObject prefab in itemPrefabs)
			{
				if (prefab == null)
				{
					continue;
				}
				GameObject go = NGUITools.AddChild(m_ListViewTable.gameObject, prefab);
				go.name = prefab.name + i;
				prefabName = prefab.name;
				NvUIListItemBase item = go.GetComponent<NvUIListItemBase>();
				if (item != null)
				{
					itemTree.Add(go);
					items.Add(item);
				}
				i++;
			}
		}
		if (items.Count > 0)
		{
			setList(items);
			checkEmptyItems();
		}
		row = columns > 0 ? (m_Items.Count + columns - 1) / columns : 1;
		if (row < 1)
		{
			row = 1;
		}
	}

	// Notes the indexes of the items that hold no data.
	protected virtual void checkEmptyItems()
	{
		storeEmptyList.Clear();
		for (int i = 0; i < m_Items.Count; i++)
		{
			if (m_Items[i] != null && m_Items[i].itemData == null)
			{
				storeEmptyList.Add(i);
			}
		}
	}

	void Attach(NvUIListItemBase item)
	{
		Transform t = item.transform;
		if (t.parent != m_ListViewTable.transform)
		{
			t.parent = m_ListViewTable.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
		}
		item.ownerList = this;
	}

	// The list shows these items, in this order.
	public void setList(List<NvUIListItemBase> items)
	{
		m_Items = new List<NvUIListItemBase>();
		foreach (NvUIListItemBase item in items)
		{
			if (item == null)
			{
				continue;
			}
			Attach(item);
			item.index = m_Items.Count;
			m_Items.Add(item);
		}
		m_ListViewTable.Reposition();
	}

	// Adds an item at the end of the list.
	public void addSlotItem(NvUIListItemBase item)
	{
		if (item == null)
		{
			return;
		}
		Attach(item);
		item.index = m_Items.Count;
		m_Items.Add(item);
		m_ListViewTable.Reposition();
	}

	// Destroys every item.
	public void clearList()
	{
		HashSet<GameObject> objects = new HashSet<GameObject>();
		foreach (NvUIListItemBase item in m_Items)
		{
			if (item != null)
			{
				objects.Add(item.gameObject);
			}
		}
		foreach (GameObject go in itemTree)
		{
			if (go != null)
			{
				objects.Add(go);
			}
		}
		foreach (GameObject go in objects)
		{
			Destroy(go);
		}
		m_Items.Clear();
		itemTree.Clear();
		storeEmptyList.Clear();
	}

	// Scrolls back to the start of the list.
	public void resetListPosition()
	{
		if (m_ListViewCamera != null)
		{
			m_ListViewCamera.transform.localPosition = m_CameraOrigin;
		}
		if (m_ListViewTable != null)
		{
			m_ListViewTable.Reposition();
		}
	}

	// Lets the list be scrolled by dragging or not.
	public void DraggableCameraEnable(bool flag)
	{
		if (m_ListViewCamera != null)
		{
			m_ListViewCamera.enabled = flag;
		}
	}

	// Turns the list's camera (its view and its scrolling) on or off.
	public void ToggleDraggableCamera(bool flag)
	{
		if (m_ListViewCamera != null)
		{
			Camera cam = m_ListViewCamera.camera;
			if (cam != null)
			{
				cam.enabled = flag;
			}
			m_ListViewCamera.enabled = flag;
		}
	}

	void OnDraggableCameraEnable(bool flag)
	{
		DraggableCameraEnable(flag);
	}

	public void OnItemClicked(NvUIListItemBase item)
	{
		if (eventOnItemSelected != null)
		{
			eventOnItemSelected(this, item);
		}
	}

	public override void setEnable(bool flag)
	{
		base.setEnable(flag);
		foreach (NvUIListItemBase item in m_Items)
		{
			if (item != null)
			{
				item.setEnable(flag);
			}
		}
		DraggableCameraEnable(flag);
	}
}
