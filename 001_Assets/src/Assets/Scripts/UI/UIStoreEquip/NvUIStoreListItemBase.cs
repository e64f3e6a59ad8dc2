/*
 * Store cell with an EMPTY, STORED or LOCKED status, starting LOCKED. SetContext shows equip data
 * in a child NvEquipSlot and craft data in a child NvCraftSlot; other context types are ignored.
 * RemoveContext finds the first draggable child and, if it is one of those two kinds, hides it,
 * clears its data and hides its forbid mark.
 */
using UnityEngine;

/// <summary>
/// NvUIStoreList reads this component from each cell to point it at the list camera.
/// </summary>
[RequireComponent (typeof (UIDragCamera))]
public class NvUIStoreListItemBase : NvUIListItemBase,IPageElement
{
    public enum ITEM_STATUS{
        EMPTY = 0,
        STORED,
        LOCKED,
    }

    /// <summary>
    /// Cells start LOCKED, which NvUIStoreItemSlot treats as refusing interaction.
    /// </summary>
    private ITEM_STATUS			m_status = ITEM_STATUS.LOCKED;

    public ITEM_STATUS status 
	{
        set 
		{
            // Only a different value is written, and nothing else happens on change.
            if (m_status != value)
            {
                this.m_status = value;
			}
		}
		get 
		{
			return m_status;
		}
	}

	/// <summary>
	/// Sets the context.
	/// </summary>
	/// <param name="context">Context.</param>
	public void SetContext(IPageElementContext context)
	{
		if(context is NvPlayerData.NvEquipAttrData)
		{
			NvEquipSlot slot = base.GetComponentInChildren(typeof(NvEquipSlot)) as NvEquipSlot;
			if(slot!=null)
			{
				slot.Show(context as NvPlayerData.NvEquipAttrData);
				slot.SetForbidVisible();
			}
		}
		else if(context is NvPlayerData.NvCraftAttrData)
		{
			NvCraftSlot craft = base.GetComponentInChildren(typeof(NvCraftSlot)) as NvCraftSlot;
			if(craft!=null)
			{
				craft.Show(context as NvPlayerData.NvCraftAttrData);
				craft.SetForbidVisible();
			}
		}
	}

	/// <summary>
	/// Removes the context.
	/// </summary>
	public void RemoveContext()
	{
		// Only the first draggable child is handled.
		NvDraggableItemBase slot = base.GetComponentInChildren(typeof(NvDraggableItemBase)) as NvDraggableItemBase;
		if(slot!=null)
		{
			if(slot is NvEquipSlot)
			{
				NvEquipSlot equipslot = slot as NvEquipSlot;
				equipslot.Hide();
				equipslot.mData = null;
				equipslot.SetForbidVisible(false);
			}
			else if(slot is NvCraftSlot)
			{
				NvCraftSlot craftslot = slot as NvCraftSlot;
				craftslot.Hide();
				craftslot.mData = null;
				craftslot.SetForbidVisible(false);
			}
		}
	}
}
