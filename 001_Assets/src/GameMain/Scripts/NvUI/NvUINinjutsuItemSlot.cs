/*
 * Crafting slot that checks an item dropped on it. It compares the item's required school and
 * level with this slot's school and level, then asks the dialog controller either to reset the
 * item or to place it here, tagged with slotID.
 */
using UnityEngine;

public class NvUINinjutsuItemSlot : NvUIItemSlot
{
	public  NvUIStoreList storelist;
	public int slotID;
	public int school;
	public int level;

	protected override void DropImpl(GameObject go)
    {
		storelist.DraggableCameraEnable(true);

		if (dialogController != null && go != null)
		{
		    if(UnMatchCheck(go))
		    {
				uiCursor.Clear();
				dialogController.SendMessage("UnMatchReset", go, SendMessageOptions.DontRequireReceiver);
			}else{
				go.GetComponent<NvUIItemSlot>().aimID = slotID;
				dialogController.SendMessage("SetCraftPutOn", go, SendMessageOptions.DontRequireReceiver);
			}
		}
    }

    protected override void DragImpl()
    {
        if (dialogController != null)
        {
           dialogController.SendMessage("SetCraftTakeOffFlag", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    private bool UnMatchCheck(GameObject go)
    {

        NvPlayerData.NvCraftAttrData attr_data = go.GetComponent<NvUIItemSlot>().itemData as NvPlayerData.NvCraftAttrData;

        // A req_school of 0 fits any school. For example, req_lv 10 against level 8 is a mismatch
        // whatever the school.
        if ((attr_data.req_school!=0 && attr_data.req_school!=school)
            ||attr_data.req_lv>level)
        {
            //不適合処理
            return true;
        }
        
        return false;
    }
}
