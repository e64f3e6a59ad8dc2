/*
 * Store slot that refuses interaction while its list cell is LOCKED. When an equipped item is
 * dropped on it, the slot sets that item's aimID to this slot's index and asks the dialog to take
 * it off. Cursor changes are forwarded to the list controller.
 */
using UnityEngine;

public class NvUIStoreItemSlot : NvUIItemSlot 
{
    public NvUIStoreList listController;

	protected override bool  LockCheck()
	{
		NvUIStoreListItemBase listitemBase = gameObject.GetComponent<NvUIStoreListItemBase>() as NvUIStoreListItemBase;
		if(listitemBase.status == NvUIStoreListItemBase.ITEM_STATUS.LOCKED)
		{
			return true;
		}
		return false;
	}
	
	protected override void DropImpl(GameObject go)
	{
		if(go == null)
			return;

		if(go.GetComponent<NvUIItemSlot>() != null && dialogController != null)
		{
			// aimID is set before the message so the receiver knows the target slot.
			go.GetComponent<NvUIItemSlot>().aimID = index;
			dialogController.SendMessage("SetEquipTakeOff", go, SendMessageOptions.DontRequireReceiver);
			// The cursor is cleared only when the dragged slot's index is not -1.
			if( go.GetComponent<NvUIItemSlot>().index != -1 )
			{
				uiCursor.Clear();
			}
		}
	}
	
	protected override void PostCursor(bool isDrop)
	{
		if(listController!=null)
		{
			// NvUIStoreList.OnItemCursor handles this message.
			listController.SendMessage("OnItemCursor",isDrop,SendMessageOptions.DontRequireReceiver);
		}
	}
}
