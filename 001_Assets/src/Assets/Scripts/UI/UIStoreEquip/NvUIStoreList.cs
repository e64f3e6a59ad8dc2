/*
 * Grid of store cells built from prefabs. Each cell is named prefabName plus its index under
 * m_ListViewTable and has "item" and "itemSelect" children, which are found by path.
 * checkEmptyItems records the cells whose status is EMPTY in storeEmptyList. setItem and
 * selectStoreItem take a position in that list, not a cell index, so the same position keeps
 * mapping to the same cell until the next check. Cursor messages from slots toggle dragging of the
 * list camera and are passed on through eventOnItemCursor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NvUIStoreList : NvUIList 
{
    public UIAtlas weaponIcon;
    public List<string> storeItems;
    public NvUIDialogBase dialogController;
	public BoxCollider mLockCollider;

    /// <summary>
    /// True enables the collider, which blocks touches on the list.
    /// </summary>
    public void LockStatus(bool flag)
    {
        if (mLockCollider != null)
        {
            this.mLockCollider.enabled = flag;
        }
    }

	/// <summary>
	/// Cleans the store items.
	/// </summary>
	public void cleanStoreItems()
	{
		// Only cells recorded at the last checkEmptyItems are reset, including any filled since
		// then by setItem.
		for(int i = 0; i < storeEmptyList.Count; i++ )
		{
			int ind = storeEmptyList[i];
			itemTree[ind].GetComponent<NvUIStoreListItemBase>().status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
			m_ListViewTable.transform.FindChild(prefabName + ind + "/item").GetComponent<NvUIImage>().atlas = null;
			m_ListViewTable.transform.FindChild(prefabName + ind + "/item").GetComponent<UISprite>().atlas = null;
		}
	}

	/// <summary>
	/// Sets the item.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="status">Status.</param>
	/// <param name="srcAtlas">Source atlas.</param>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="scale">Scale.</param>
	/// <param name="data">Data.</param>
	public void setItem(int index,NvUIStoreListItemBase.ITEM_STATUS status,UIAtlas srcAtlas,string spriteName,Vector3 scale,object  data)
	{
		// Example: if cells 0 and 2 are not EMPTY, storeEmptyList is [1, 3, ...], and setItem(0,
		// ...) edits the cell named prefabName + "1".
		int stindex = storeEmptyList[index];
		itemTree[stindex].GetComponent<NvUIStoreListItemBase>().status = status;
		m_ListViewTable.transform.FindChild(prefabName + stindex + "/item").GetComponent<NvUIImage>().atlas = srcAtlas;
		m_ListViewTable.transform.FindChild(prefabName + stindex + "/item").GetComponent<UISprite>().atlas = srcAtlas;
		// With a null atlas the previous sprite name and scale are kept.
		if(srcAtlas != null)
		{
			m_ListViewTable.transform.FindChild(prefabName + stindex + "/item").GetComponent<NvUIImage>().spriteName = spriteName;
			m_ListViewTable.transform.FindChild(prefabName + stindex + "/item").localScale = scale;
		}
	}

	/// <summary>
	/// Selects the store item.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void selectStoreItem(int index , bool flag)
	{
		int stindex = storeEmptyList[index];
		m_ListViewTable.transform.FindChild(prefabName + stindex + "/itemSelect").GetComponent<NvUIImage>().setVisible( flag );
	}

	/// <summary>
	/// Cleans the slot data.
	/// </summary>
	/// <param name="index">Index.</param>
	public void cleanSlotData(int index)
	{
		// Unlike setItem, this index is a raw itemTree position.
		itemTree[index].GetComponent<NvUIItemSlot>().itemData = null;
	}
	
	public NvUIListItemBase createSlotItem(GameObject prefab)
	{
		if(prefab!=null)
		{
			GameObject go = Utility.Instantiate(prefab) as GameObject;
			go.name = prefab.name;
			
			NvUIListItemBase item = go.GetComponent<NvUIListItemBase>();
			// The item is registered with addSlotItem before its UIPanel is removed and before it
			// joins itemTree.
			addSlotItem(item);
			
			if(go.GetComponent<UIPanel>()!=null)
				GameObject.Destroy(go.GetComponent<UIPanel>());

			// A cell added here is not in storeEmptyList until checkEmptyItems runs again.
			itemTree.Add(item.gameObject);
			return item;
		}
		return null;
	}

	/// <summary>
	/// Inputs the items from editor.
	/// </summary>
	protected override void inputItemsFromEditor()
	{
		// create items from prefabs
		if(itemPrefabs!=null && itemPrefabs.Count>0)
		{
			List<NvUIListItemBase> temItems = new List<NvUIListItemBase>();
			int index = 0;
			foreach(GameObject go in itemPrefabs)
			{
				// Null prefabs are skipped, and so is everything when itemScale is zero; index
				// only grows for built cells, so names stay contiguous.
				if(go != null && itemScale != Vector2.zero)
				{
					GameObject item = Utility.Instantiate(go) as GameObject;
					item.name =  go.name + index;
					// Overwritten on every pass, so the last built prefab's name is what all later
					// path lookups use.
					prefabName = go.name;
					item.transform.parent = m_ListViewTable.transform;
					item.transform.localPosition = Vector3.zero;
					item.transform.localScale = Vector3.one;
					if(item.GetComponent<BoxCollider>()!=null)
					{
						item.GetComponent<BoxCollider>().size = new Vector3(itemScale.x,itemScale.y,0);
					}

					if(item.transform.FindChild("Slot")!=null)
					{
						// When a "Slot" child exists, its "HitBox", "itemBase" and "itemSelect"
						// children are resized to itemScale and the selection is hidden.
						Transform tran = item.transform.FindChild("Slot/HitBox");
						tran.GetComponent<BoxCollider>().size = new Vector3(itemScale.x,itemScale.y,0);
						item.transform.FindChild("Slot/itemBase").transform.localScale = new Vector3(itemScale.x,itemScale.y,0);
						item.transform.FindChild("Slot/itemSelect").GetComponent<NvUIImage>().setVisible(false);
						item.transform.FindChild("Slot/itemSelect").transform.localScale = new Vector3(itemScale.x,itemScale.y,0);
					}

					if(item.GetComponent<UIPanel>()!=null)
						GameObject.Destroy(item.GetComponent<UIPanel>());
					//add to listview table and cfg
					itemTree.Add(item);
					//fix scrollview
					UIDragCamera ddc = item.GetComponent<UIDragCamera>();
					// Dragging a cell scrolls the list camera.
					ddc.draggableCamera = this.m_ListViewCamera;
					NvUIStoreListItemBase item1 = item.GetComponent<NvUIStoreListItemBase>() as NvUIStoreListItemBase;
					item1.index = index ;
					temItems.Add(item1.GetComponent<NvUIListItemBase>());

					index++;
				}
			}
			
			if(temItems.Count>0)
			{
				setList(temItems);
				// storeEmptyList is rebuilt from the new cells' statuses.
				checkEmptyItems();
			}
			// Integer division over all prefabs, skipped ones included: 10 prefabs in 4 columns
			// give 2 rows.
			row = itemPrefabs.Count/columns;
		}
		else
		{
			row = 1;
		}
	}

	protected override void checkEmptyItems()
	{
		// Rebuilt from scratch each call, in ascending cell order.
		storeEmptyList.Clear();
		for(int i = 0; i < itemTree.Count ; i ++)
		{
			if(itemTree[i].GetComponent<NvUIStoreListItemBase>().status == NvUIStoreListItemBase.ITEM_STATUS.EMPTY)
			{
				storeEmptyList.Add(i);
			}
		}
	}
	
	private void OnItemCursor(bool isDrop)
	{
        // Reached by SendMessage from NvUIStoreItemSlot.PostCursor.
        DraggableCameraEnable(isDrop);
		if(eventOnItemCursor!=null)
		{
			eventOnItemCursor(this,isDrop);
		}
	}

    private void OnDraggableCameraEnable(bool flag)
    {
        DraggableCameraEnable(flag);
    }

	public event OnElementTriggered eventOnItemCursor;
}
