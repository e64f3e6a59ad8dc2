/*
 * Holds one piece of equipment deployed on a character and checks that an item dragged in fits the
 * character's level, the character's school and the slot's equipment type. The three requirement
 * fields are filled in from outside and stay -1 until then. Show and Hide switch between the item
 * icon and the type image that marks what an empty slot accepts.
 */
using UnityEngine;
using Ixdalor;

public class NvEquipDeployingSlot : NvEquipSlotBase
{
    /// <summary>
    /// shw装备类型的资源引用
    /// </summary>
    public NvUIImage ImgType;
    public NvUIImage ImgFocus;

    public int mCharaLv = -1;
    public int mCharaSchool = -1;

    public int mEquipType = -1;
    
    protected override void InitImpl()
    {
        base.InitImpl();
        ImgType.setVisible(true);
        ImgFocus.setVisible(false);
    }

	/// <summary>
	/// Called for each widget by setVisible. An NvUIBase widget toggles itself and returns true;
	/// any other transform has its collider and GameObject switched instead and returns false.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool visible = (bool)args;
		NvUIBase ub = tr.GetComponent<NvUIBase>();
		if(ub != null)
		{
			ub.setVisible(visible);
            return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = visible; 
		}
		
		tr.gameObject.active = visible;
		return false;
	}
	
	/// <summary>
	/// 把自身打开或者隐藏
	/// </summary>
	/// <param name="flag"></param>
	public override void setVisible(bool flag)
	{
        base.setVisible(flag);
        Utility.enumWidgets(this.transform, setVisibleCallback, flag);
        // Whatever flag is passed, the focus, icon and highlight images end up hidden.
        ImgFocus.setVisible(false);
        ImgItemIcon.setVisible(false);
        ImgHighLightBox.setVisible(false);
	}

    public void SetFocusVisible(bool flag)
    {
        ImgFocus.setVisible(flag);
    }

    public override bool ExchangeTest(NvDraggableItemBase source)
    {
        // Sources other than the two slot kinds are accepted by default.
        bool result = true;
        if(source is NvEquipSlot)
        {
            NvEquipSlot srcSlot = source as NvEquipSlot;
            if(srcSlot.mData == null){
                return false;
            }
            // For example, a level 10 character fails an item with req_lv 12, and req_school 0
            // accepts any school.
            result &= mCharaLv >= srcSlot.mData.req_lv;
            result &= mCharaSchool == srcSlot.mData.req_school || srcSlot.mData.req_school == 0;
            result &= (mEquipType == srcSlot.mData.equip_type);
            result &= srcSlot.SlotAvailable;
            return result;
        }
        else if(source is NvEquipDeployingSlot)
        {
            // Swaps between two deploying slots are refused.
            return false;
        }
        return result;
    }

    public override bool DropTest(NvDraggableItemBase source)
    {
        // Drops only go into an empty slot. The same fit checks follow, plus the source's
        // availability when the item comes from an NvEquipSlot.
        bool result = !HasData;
        if (result && source is NvEquipDeployingSlot)
        {
            NvEquipDeployingSlot srcSlot = source as NvEquipDeployingSlot;
            if(srcSlot.mData == null){
                return false;
            }
            result &= mCharaLv >= srcSlot.mData.req_lv;
            result &= mCharaSchool == srcSlot.mData.req_school || srcSlot.mData.req_school == 0;
            result &= (mEquipType == srcSlot.mData.equip_type);
            return result;
        }
        else if (result && source is NvEquipSlot)
        {
            NvEquipSlot srcSlot = source as NvEquipSlot;
            if(srcSlot.mData == null){
                return false;
            }
            result &= mCharaLv >= srcSlot.mData.req_lv;
            result &= mCharaSchool == srcSlot.mData.req_school || srcSlot.mData.req_school == 0;
            result &= (mEquipType == srcSlot.mData.equip_type);
            result &= srcSlot.SlotAvailable;
            return result;
        }
        return result;
    }

    public override void Show()
    {
        base.Show();
        if (mData != null)
        {
            // Once an item is shown the type image is hidden, and Hide shows it again.
            ImgType.setVisible(false);
        }
    }

    public override void Hide()
    {
        base.Hide();
        ImgType.setVisible(true);
    }
}
