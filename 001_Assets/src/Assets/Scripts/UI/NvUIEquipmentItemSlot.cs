/*
 * Equipment slot that accepts a dragged item only when it fits the slot's type, school and level.
 * Drops and drags are reported to dialogController by SendMessage. A rejected drop clears the
 * cursor and sends UnMatchReset, and an accepted one hides the placeholder icon.
 */
using UnityEngine;

public class NvUIEquipmentItemSlot : NvUIItemSlot 
{
	public NvUIImage defaultIcon;
	public NvUIStoreList storelist;
	
	public int equipType;
	public int  school;
	public int  level;
	
	protected override void DropImpl(GameObject go)
	{
		// Camera dragging is turned back on before any check, so it happens even for a null or
		// rejected drop.
		storelist.DraggableCameraEnable(true);
		
		if(dialogController != null && go != null)
		{
			if(UnMatchCheck(go))
			{
				uiCursor.Clear();
				dialogController.SendMessage("UnMatchReset", go, SendMessageOptions.DontRequireReceiver);
				return;
			}
			defaultIcon.setVisible(false);
			dialogController.SendMessage("SetEquipPutOn", go, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected override void DragImpl()
	{
		defaultIcon.setVisible(true);
		if(dialogController != null)
		{
			dialogController.SendMessage("SetEquipTakeOffFlag", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private bool UnMatchCheck(GameObject go)
	{
		NvPlayerData.NvEquipAttrData data = go.GetComponent<NvUIItemSlot>().itemData as NvPlayerData.NvEquipAttrData;
		// Rejected when the type differs, when a nonzero req_school differs from school, or when
		// req_lv exceeds level; req_school 0 fits any school. Example: level 10 with req_lv 12 is
		// rejected.
		if(data.equip_type != equipType || (data.req_school != 0 && data.req_school != school)  || data.req_lv > level)
			return true;
		return false;
	}
}
