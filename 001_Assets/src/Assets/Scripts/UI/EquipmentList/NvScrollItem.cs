/*
 * List entry that shows one item icon with a count badge. ClearItemSlot runs on awake to hide the
 * icon, selection, badge and count and to drop itemData. SetItemSlot shows the icon and count,
 * sets the same atlas on both image wrappers, records the id and clears the selection.
 */
using UnityEngine;

public class NvScrollItem : NvUIListItemBase 
{
    public	NvUIImage   mItemBase;
    public NvUIImage   mItemSlot;
    public NvUIImage   mItemSelect;
    public NvUIImage   mItemNumBase;
    public NvUILabel   mItemNumber;
    public GameObject  owner;
	/// <summary>
	/// Stays -1 until SetItemSlot stores an id.
	/// </summary>
	public int     mItemId = -1;
    /// <summary>
    /// Display cap for counts: 999 shows "999", 1500 shows "999+".
    /// </summary>
    public	static int DISP_NUM_MAX = 999;
    
    protected override void AwakeImpl()
    {
        base.AwakeImpl();
		ClearItemSlot();
    }
    
    public void ClearItemSlot()
    {
        if (mItemSlot != null)
        {
            mItemSlot.setVisible(false);
        }

		if(mItemSelect != null)
			mItemSelect.setVisible(false);

		if(mItemNumBase != null)
			mItemNumBase.setVisible(false);

		if(mItemNumber != null)
			mItemNumber.setVisible(false);
		    
		itemData = null;
    }

    public void SetItemSlot(UIAtlas mAtlas, string itemSlotName, int number, Vector3 scale,int id)
    {
		mItemNumBase.setVisible(true);
		mItemNumber.setVisible(true);
        mItemSlot.setVisible(true);
        
        mItemSlot.atlas = mAtlas;
		// The atlas is set on both the NvUIImage and its underlying UISprite so both point at the
		// same texture.
		mItemSlot.GetComponent<UISprite>().atlas = mAtlas;
        mItemSlot.spriteName = itemSlotName;
        mItemSlot.transform.localScale = scale;
       
        if (number <= DISP_NUM_MAX)
            mItemNumber.text = "" + number;
        else
            mItemNumber.text = "" + DISP_NUM_MAX + "+";

		mItemId = id;

		mItemSelect.setVisible(false);
    }

	public void SetItemNumber(int number)
	{		
		if (number <= DISP_NUM_MAX)
			mItemNumber.text = "" + number;
		else
			mItemNumber.text = "" + DISP_NUM_MAX + "+";
	}
}
