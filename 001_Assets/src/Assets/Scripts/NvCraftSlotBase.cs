/*
 * A UI slot that shows one craft item's icon, rank stars and highlight box, and joins
 * drag-and-drop through the base class hooks. Show(data) stores a clone of the data, sets the
 * icon, scale and stars, then unlocks the slot, while Show(null) clears and locks it. Starting a
 * drag hides the slot, cancelling it shows the stored data again, and a drop clears it. Derived
 * slots react through ApplyData, which runs after the display is updated.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvCraftSlotBase : NvDraggableItemBase 
{
	public NvUIImage	ImgItemIcon;
	public NvUIImage	ImgHighLightBox;
	/// <summary>
	/// ShowRank indexes entries 0 to 2, so all three images must be assigned.
	/// </summary>
	public List<NvUIImage> ImgRankStar = new List<NvUIImage>(new NvUIImage[3]);   // the prefab's three rank stars
	
	public NvPlayerData.NvCraftAttrData mData = null;
	public Vector3 itemScale = new Vector3(80,80,0);
	
	public bool HasData
	{
		get { return mData != null;}
	}
	
	//make this function virtual for different derived slot adjust
	public virtual void ApplyData(NvPlayerData.NvCraftAttrData data)
	{
		//do nothing in base
	}
	
	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		
		ShowRank(null);
	}
	
	public void ShowRank(NvPlayerData.NvCraftAttrData data)
	{
		if(ImgRankStar == null)
		{
			return;
		}
		
		if(data != null)
		{
			// The hundreds digit of craft_id is the rank: 12345 % 1000 = 345, and 345 / 100 = 3
			// gives three stars. Ranks 0 and 1 show one star, and ranks above 3 or a negative id
			// hide all stars.
			int rank = (data.craft_id % 1000) / 100; 
			switch(rank)
			{
			case 0:
			case 1:
				ImgRankStar[0].setVisible(true);
				ImgRankStar[1].setVisible(false);
				ImgRankStar[2].setVisible(false);
				break;
			case 2:
				ImgRankStar[0].setVisible(true);
				ImgRankStar[1].setVisible(true);
				ImgRankStar[2].setVisible(false);
				break;
			case 3:
				ImgRankStar[0].setVisible(true);
				ImgRankStar[1].setVisible(true);
				ImgRankStar[2].setVisible(true);
				break;
			default:
				ImgRankStar[0].setVisible(false);
				ImgRankStar[1].setVisible(false);
				ImgRankStar[2].setVisible(false);
				break;
			}
		}
		else
		{
			ImgRankStar[0].setVisible(false);
			ImgRankStar[1].setVisible(false);
			ImgRankStar[2].setVisible(false);
		}
	}
	
	public void Show(NvPlayerData.NvCraftAttrData data)
	{
		if(data != null)
		{
			mData = data.Clone();
			ImgItemIcon.spriteName = data.iconName;
			ImgItemIcon.transform.localScale = itemScale;
			ShowRank(data);
			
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
		// With no stored data this does nothing, so cancelling a drag on an empty slot leaves it
		// hidden and locked.
		if(mData != null)
		{
			ImgItemIcon.setVisible(true);	
			Lock(false);
		}
	}
	
	public virtual void Hide()
	{
		ShowRank(null);
		ImgItemIcon.setVisible(false);	
		Lock(true);
	}
	
	protected override void InitImpl()
	{
		Lock(true);
		ShowRank(null);
		ImgItemIcon.setVisible(false);
		ImgHighLightBox.setVisible(false);
	}
	
	public void ShowHighLightBox(bool flag)
	{
		ImgHighLightBox.setVisible(flag);
	}
	
	protected override void ApplyFromImpl(NvDraggableItemBase source)
	{
		NvCraftSlotBase tmpSlot = source as NvCraftSlotBase;
		if(tmpSlot != null)
		{
			Show(tmpSlot.mData);
		}
	}
	
	protected override void BeginDragImpl()
	{
		Hide();
	}
	
	protected override void CancelDragImpl()
	{
		Show();
	}
		
	protected override void ClearWhenDropped()
	{
		Show(null);	
	}
	
	public virtual void Exchange(NvCraftSlotBase source)
	{
		// An empty source leaves both slots unchanged, but an empty target is allowed and clears
		// the source.
		if(source.mData == null) return;
		
		// The source's data is saved first because source.Show(mData) replaces source.mData.
		NvPlayerData.NvCraftAttrData temp = source.mData.Clone();
		source.Show(mData);
		Show(temp);
	}
	
	
	public NvPlayerData.NvCraftAttrData SetSlotBaseData(NvPlayerData.NvCraftAttrData orgData, NvPlayerData.NvCraftAttrData srcData)
	{
		// Neither argument may be null; the result takes srcData's values with orgData's icon
		// name.
		NvPlayerData.NvCraftAttrData temp = srcData.Clone();
		string iconNameBk = orgData.iconName;
		temp.iconName = iconNameBk;
		
		return temp;
	}
	
	public void RemoveDisplay()
	{
		ImgItemIcon.setVisible(false);
		ShowRank(null);	
	}
}
