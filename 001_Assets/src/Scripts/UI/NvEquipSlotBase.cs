/*
 * Base for equipment slots: it holds the item data, shows its icon and handles the display side of
 * dragging. Show(data) is the one path for putting data in or clearing it, and ApplyFromImpl,
 * ClearWhenDropped and Exchange all go through it. Subclasses react through ApplyData and the
 * virtual Show and Hide.
 */
using UnityEngine;
using Ixdalor;
/// <summary>
/// 每个格子真正的显示部分
/// </summary>
public class NvEquipSlotBase : NvDraggableItemBase {
    public NvUIImage ImgItemIcon;
    public NvUIImage ImgHighLightBox;

	public NvPlayerData.NvEquipAttrData mData;
    /// <summary>
    /// Icon scale that is reapplied each time an item is shown.
    /// </summary>
    private Vector3 itemiconScale = new Vector3(64, 64, 0);
    public bool HasData
    {
        get
        {
            return !(mData == null);
        }
    }

    public virtual void ApplyData(NvPlayerData.NvEquipAttrData data)
    {

    }
	/// <summary>
	/// 展示自己
	/// </summary>
	/// <param name="data"></param>
	public void Show(NvPlayerData.NvEquipAttrData data)
	{
		// Stores Clone() of the data, sets the icon, then calls ApplyData and Lock(false). Null
		// clears the data, hides the icon and calls Lock(true).
		if (data != null)
		{
			mData = data.Clone();
			ImgItemIcon.spriteName = data.iconName;
            ImgItemIcon.transform.localScale = itemiconScale;
			Show();
			ApplyData(data);
            Lock(false);
		}
		else 
		{
            mData = null;
            ApplyData(null);
			Hide();
            Lock(true);
		}
	}

    public virtual void Show()
    {
        if (mData != null)
        {
            ImgItemIcon.setVisible(true);
            Lock(false);
        }
    }

    public virtual void Hide()
    {
        ImgItemIcon.setVisible(false);
        Lock(true);
    }
    protected override void InitImpl()
    {
        Lock(true);
        ImgItemIcon.setVisible(false);
        ImgHighLightBox.setVisible(false);
    }

    public void ShowHighLightBox(bool flag)
    {
        ImgHighLightBox.setVisible(flag);
    }

    protected override void ApplyFromImpl(NvDraggableItemBase source)
    {
        NvEquipSlotBase slot = source as NvEquipSlotBase;
        if(slot != null)
        {
			Show(slot.mData);
        }
    }
    protected override void BeginDragImpl()
    {
        // The icon disappears from the source while it is dragged. Cancelling shows it again from
        // mData, which is kept.
        Hide();
    }
    protected override void CancelDragImpl()
    {
        Show();
    }

    protected override void ClearWhenDropped()
    {
		// The cast picks the data overload, so the slot is emptied.
		Show((NvPlayerData.NvEquipAttrData)null);
    }

    public virtual void Exchange(NvEquipSlotBase source)
    {
        if (source.mData == null)
        {
            return;
        }

		// The source's data is cloned before source.Show(mData) replaces source.mData, and then
		// each side takes the other's item. An empty source leaves both sides untouched.
		NvPlayerData.NvEquipAttrData data = source.mData.Clone();
        source.Show(mData);
        Show(data);
    }

    public NvPlayerData.NvEquipAttrData SetSlotBaseData(NvPlayerData.NvEquipAttrData orgData, NvPlayerData.NvEquipAttrData srcData)
    {
        // Returns srcData's clone carrying orgData's icon name.
        NvPlayerData.NvEquipAttrData tmpdata = srcData.Clone();
        string iconname = orgData.iconName;
        tmpdata.iconName = iconname;
        return tmpdata;
    }
}
