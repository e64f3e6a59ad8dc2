/*
 * A deployment slot for crafts bound to one character, whose level, school, slot and MP are held
 * in the mChara fields. setVisible toggles every child widget and then hides the icon, highlight
 * and MP parts, and setMpValue can reveal the MP cost. ExchangeTest and DropTest decide whether a
 * dragged craft is accepted by comparing its requirements with those fields, and they show a
 * message box when MP falls short.
 */
using System;
using UnityEngine;

public class NvCraftDeployingSlot : NvCraftSlotBase
{
	#region Members

	public NvUIImage mImgMpBase;
	public NvUILabel mLblMpValue;

	/// <summary>
	/// All four fields default to -1, so until they are set, any level or MP requirement of 0 or
	/// more fails.
	/// </summary>
	public int mCharaLv = -1;
	public int mCharaSchool = -1;
	public int mCharaSlot = -1;
	public int mCharaMP = -1;

	#endregion
	#region Functions
	// 把Visible设为false时，要递归隐藏所有组件

	bool setVisibleCallback(Transform tr, object args)
	{
		// args carries the flag that setVisible passes through Utility.enumWidgets, boxed as an
		// object.
		bool visible = (bool)args;

		NvUIBase uibase = tr.GetComponent<NvUIBase>();
		if (uibase != null)
		{
			uibase.setVisible(visible);			
				// Returns true when an NvUIBase handled the node; for plain objects the collider
				// and active state are set directly and false is returned.
				return true;
		}

		if(tr.collider != null)
		{
			tr.collider.enabled = visible;
		}
		tr.gameObject.active = visible;

		return false;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);

		Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);

		// These four are hidden even when flag is true, so showing the slot leaves them hidden
		// until other calls reveal them; setMpValue does this for the MP parts.
		ImgItemIcon.setVisible(false);
		ImgHighLightBox.setVisible(false);
		mImgMpBase.setVisible(false);
		mLblMpValue.setVisible(false);
	}
    // 配置完成上面应该显示的MP
	public void setMpValue(bool flag)  
	{
		if (mData != null)
		{
			mImgMpBase.setVisible(flag);
			mLblMpValue.setVisible(flag);

			mLblMpValue.text = mData.mp_cost.ToString();
		}
		else
		{
			mImgMpBase.setVisible(flag);
			mLblMpValue.setVisible(flag);

			// With no craft data the label is cleared, but the base and label still follow flag.
			mLblMpValue.text = string.Empty;
		}
	}
	#endregion

	public override bool ExchangeTest(NvDraggableItemBase source)
	{
		bool available = true;   

		// 被拖拽的Craft不能为空
		if (source is NvCraftSlot)
		{
			NvCraftSlot sourceCraftSlot = source as NvCraftSlot;

			if (sourceCraftSlot.mData == null)
			{
				return false;
			}

			// The craft must fit the character: level at least req_lv, a school equal to
			// req_school or req_school being NONE, an unlocked source slot, and MP at least
			// mp_cost. E.g. mCharaMP 4 with mp_cost 6 rejects and shows the not-enough-MP message.
			available &= (mCharaLv >= sourceCraftSlot.mData.req_lv);
			available &= ((mCharaSchool == sourceCraftSlot.mData.req_school) || sourceCraftSlot.mData.req_school == (int)(ELEMENT_ATTR.NONE));
			available &= sourceCraftSlot.SlotAvailable;//判断素材位置是否解锁

			//卡片MP是否可用
			available &= (mCharaMP >= sourceCraftSlot.mData.mp_cost);
			if (mCharaMP < sourceCraftSlot.mData.mp_cost)
			{
				//增加提示
				string text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("MsgError_NotEnoughMP");
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
							text,
							String.Empty,
							NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
							null,
							false);
			}


			return available;
		}
		else if (source is NvCraftDeployingSlot)
		{
			// Swapping between two deploying slots only requires the source to hold a craft; no
			// requirements are checked here.
			NvCraftDeployingSlot sourceCraftSlot = source as NvCraftDeployingSlot;

			if (sourceCraftSlot.mData == null)
				return false;
		}

		return available;
	}

	public override bool DropTest(NvDraggableItemBase source)
	{
		// Drops only go into an empty slot, and any other source type gets this value unchanged.
		bool available = !HasData;

		if (available && source is NvCraftSlot)
		{
			NvCraftSlot sourceCraftSlot = source as NvCraftSlot;

			if (sourceCraftSlot.mData == null)
				return false;

			available &= (mCharaLv >= sourceCraftSlot.mData.req_lv);
			available &= ((mCharaSchool == sourceCraftSlot.mData.req_school) || sourceCraftSlot.mData.req_school == (int)(ELEMENT_ATTR.NONE));
  //判断素材位置是否解
			available &= sourceCraftSlot.SlotAvailable;

			//卡片MP是否可用
			available &= (mCharaMP >= sourceCraftSlot.mData.mp_cost);
			if (mCharaMP < sourceCraftSlot.mData.mp_cost)
			{
				//增加提示
				string text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("MsgError_NotEnoughMP");
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
							text,
							String.Empty,
							NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
							null,
							false);
			}

			return available;
		}
		else if (available && source is NvCraftDeployingSlot)
		{
			NvCraftDeployingSlot sourceCraftSlot = source as NvCraftDeployingSlot;

			if (sourceCraftSlot.mData == null)
				return false;

			available &= (mCharaLv >= sourceCraftSlot.mData.req_lv);
			available &= ((mCharaSchool == sourceCraftSlot.mData.req_school) || sourceCraftSlot.mData.req_school == (int)(ELEMENT_ATTR.NONE));
			// A craft moved from another deploying slot must also match this character's slot, and
			// the MP check is skipped.
			available &= (mCharaSlot == sourceCraftSlot.mData.chara_slot);

			return available;
		}

		return available;
	}
}
