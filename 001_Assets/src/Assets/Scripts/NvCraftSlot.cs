/*
 * A draggable craft slot that allows exchanges and drops based on slot availability and on the
 * character's level and school against the requirements in mData, and shows lock and forbid images
 * to match. SetForbidVisible() reads mCharaLv and mCharaSchool, so those fields must be set before
 * calling it. Starting a drag turns off camera dragging on the list; cancelling the drag or
 * completing an exchange turns it back on.
 */
using UnityEngine;

public class NvCraftSlot : NvCraftSlotBase
{
	public NvUIImage	ImgSlotLock;
	public NvUIImage  	ImgForbidLevel;
	public NvUIImage	ImgForbidSchool;
	public NvUIList		mList;
	
	bool				mAvailable = false;
	public int			mCharaLv = -1;
	public int			mCharaSchool = -1;
	public int			index = -1;
	
	protected override void InitImpl()
	{
		base.InitImpl();
		
		ImgForbidSchool.setVisible(false);
		ImgForbidLevel.setVisible(false);
	}
	
	public void SetForbidVisible(bool flag)
	{
		ImgForbidSchool.setVisible(flag);
		ImgForbidLevel.setVisible(flag);
		
		Lock(flag);
	}
	
	public void SetForbidVisible()
	{
		if(mData != null)
		{
			if (mData.req_lv > mCharaLv) 
			{
				ImgForbidLevel.setVisible(true);	

				Lock(true);
			}
			else
			{
				ImgForbidLevel.setVisible(false);
				Lock(false);	
			}
			
			// A school mismatch takes priority over level, so the level image is hidden.
			// req_school 0 accepts any school. Example: req_lv 10, mCharaLv 5, req_school 2,
			// mCharaSchool 1 shows only the school image and locks the slot.
			if (mData.req_school != mCharaSchool && mData.req_school != 0)
			{
				ImgForbidSchool.setVisible(true);	
				ImgForbidLevel.setVisible(false);
				Lock(true);
			}
			else
			{
				ImgForbidSchool.setVisible(false);
				if (mData.req_lv > mCharaLv) 
				{
					Lock(true);
				}
				else
				{
					Lock(false);
				}
			}
		}
	}
	
	/// <summary>
	/// This setter changes the lock image only while the slot holds no data; ForceSlotAvailable
	/// below updates it in every case.
	/// </summary>
	public bool SlotAvailable
	{
		get { return mAvailable;}
		set 
		{ 
			mAvailable = value;
			
			if(mData == null)
			{
				if(mAvailable)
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
		get { return mAvailable;}
		set 
		{ 
			mAvailable = value;
			
			if(mAvailable)
			{
				ImgSlotLock.setVisible(false);	
			}
			else
			{
				ImgSlotLock.setVisible(true);	
			}
		}
	}
	
	/// <summary>
	/// From another craft slot, only availability matters. From a deploying slot, the level and
	/// school requirements must also be met. Any other source is allowed.
	/// </summary>
	public override bool ExchangeTest( NvDraggableItemBase source )
	{
		//default is enable to exchange
		bool ret = true;
		
		if(source is NvCraftSlot)
		{
			return ret && SlotAvailable;
		}
		else if(source is NvCraftDeployingSlot)
		{
			if(!SlotAvailable)
			{
				return false;
			}
			
			if(mData == null)
			{
				//within normal operation, this should be false. just for editor test
				return true;
			}
			
			ret &= (mCharaLv >= mData.req_lv);
			
			ret &= ((mCharaSchool == mData.req_school) || mData.req_school == 0);
			
			ret &= SlotAvailable;
			
			return ret;
		}
		
		return ret;
	}
	
	public override bool DropTest( NvDraggableItemBase source ) 
	{
		bool ret = SlotAvailable&&(!HasData);
		
		return ret;
	}
	
	protected override void BeginDragImpl()
	{
		base.BeginDragImpl();
		
		if(mList != null)
		{
			mList.SendMessage("OnDraggableCameraEnable", false, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected override void CancelDragImpl()
	{
		base.CancelDragImpl();
		
		if(mList != null)
		{
			mList.SendMessage("OnDraggableCameraEnable", true, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void Exchange(NvCraftSlotBase source)
	{
		base.Exchange(source);
		
		if(mList != null)
		{
			mList.SendMessage("OnDraggableCameraEnable", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
