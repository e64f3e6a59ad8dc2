/*
 * Inventory cell of the equipment list that can be dragged to deploying slots and swapped with
 * them. It marks items the current character can't use with level and school images, and it keeps
 * an availability flag that drives a slot lock image. While one of its items is dragged, it sends
 * the owning list OnDraggableCameraEnable: false when the drag starts, and true when the drag is
 * cancelled or an exchange completes.
 */
using UnityEngine;
using Ixdalor;

public class NvEquipSlot : NvEquipSlotBase {
    /// <summary>
    /// 格子被锁时候的图片引用
    /// </summary>
    public NvUIImage ImgSlotLock;
    public NvUIImage ImgForbidLevel;
    public NvUIImage ImgForbidSchool;
    public NvUIList mList;
    public int mCharaLv = -1;
    public int mCharaSchool = -1;
    /// <summary>
    /// Starts false, so a slot is unavailable until SlotAvailable or ForceSlotAvailable sets it.
    /// </summary>
    bool mAvailable;
    
    public int index = -1;
    protected override void InitImpl()
    {
        base.InitImpl();
        ImgForbidSchool.setVisible(false);
        ImgForbidLevel.setVisible(false);
    }

    /// <summary>
    /// Sets both markers and the lock together, without looking at the item.
    /// </summary>
    public void SetForbidVisible(bool flag)
    {
        ImgForbidSchool.setVisible(flag);
        ImgForbidLevel.setVisible(flag);
        Lock(flag);
    }

    /// <summary>
    /// Does nothing when the slot is empty. A school mismatch wins over a level shortfall: with
    /// req_lv 20 at level 15 and a wrong school, only the school image shows. Lock(true) is called
    /// when either requirement fails, and Lock(false) when both pass.
    /// </summary>
    public void SetForbidVisible() {
        if (mData != null) {
            if (mData.req_lv > mCharaLv) {
                ImgForbidLevel.setVisible(true);
                Lock(true);
            }
            else {
                ImgForbidLevel.setVisible(false);
                Lock(false);
            }
            if (mData.req_school != mCharaSchool && mData.req_school != 0) {
                ImgForbidSchool.setVisible(true);
                ImgForbidLevel.setVisible(false);
                Lock(true);
            }
            else {
                ImgForbidSchool.setVisible(false);
                if (mData.req_lv > mCharaLv)
                {
                    Lock(true);
                }
                else {
                    Lock(false);
                }
            }
        }
    }

    /// <summary>
    /// The setter changes the lock image only for an empty slot, while ForceSlotAvailable changes
    /// it even when an item is present.
    /// </summary>
    public bool SlotAvailable
    {
        get
        {
            return mAvailable;
        }
        set
        {
            mAvailable = value;
            if(mData == null)
            {
                if (mAvailable)
                {
                    ImgSlotLock.setVisible(false);
                }
                else
                {
                    ImgSlotLock.setVisible(true);
                }
            }
        }
    }

    public bool ForceSlotAvailable
    {
        get
        {
            return mAvailable;
        }
        set
        {
            mAvailable = value;
            if (mAvailable)
            {
                ImgSlotLock.setVisible(false);
            }
            else
            {
                ImgSlotLock.setVisible(true);
            }
        }
    }
    //获得可以交易的结果
    public override bool ExchangeTest(NvDraggableItemBase source)
    {
        bool result = true;
        if(source is NvEquipSlot)
        {
            // Swaps within the list only need this slot to be available.
            return result &= SlotAvailable;
        }
        if (source is NvEquipDeployingSlot)
        {
            if (!SlotAvailable)
            {
                return false;
            }

            // An available empty slot can take back any deployed item.
            if (mData == null)
            {
                return true;
            }
            NvEquipDeployingSlot srcSlot = source as NvEquipDeployingSlot;
			// The item here would move into the deploying slot, so it must fit the character and
			// match that slot's equipment type.
			result &= mCharaLv >= mData.req_lv;
            result &= mCharaSchool == mData.req_school || mData.req_school == 0;
            result &= (mData.equip_type == srcSlot.mEquipType);
            result &= SlotAvailable;
            return result;
        }
        return result;
    }
    //判断是否可以丢下
    public override bool DropTest(NvDraggableItemBase source)
    {
        // Drops go only into an available, empty slot.
        bool result = SlotAvailable && !HasData;
        return result;
    }
    /// <summary>
    /// 开始拖拽函数
    /// </summary>
    protected override void BeginDragImpl()
    {
        base.BeginDragImpl();
        if(mList != null)
        {
            // DontRequireReceiver keeps the call silent when nothing on the list handles the
            // message.
            mList.SendMessage("OnDraggableCameraEnable", false, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// 取消拖拽函数
    /// </summary>
    protected override void CancelDragImpl()
    {
        base.CancelDragImpl();
        if (mList != null)
        {
            mList.SendMessage("OnDraggableCameraEnable", true, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// 当交易完成后调用
    /// </summary>
    /// <param name="source"></param>
    public override void Exchange(NvEquipSlotBase source)
    {
        base.Exchange(source);
        if (mList != null)
        {
            mList.SendMessage("OnDraggableCameraEnable", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
