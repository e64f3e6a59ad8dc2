/*
 * A pet slot in a formation screen that accepts pets dropped or swapped from other slots.
 * SlotAvailable combines a lock flag with emptiness, and setting it toggles the locked background
 * and level numbers. CheckSrcNum counts the pets of the dragged pet's school already on the field
 * and caps them by school range, showing a localized message when the cap is hit. ApplyChara
 * records the slot's one-based position on the held character.
 */
using System;
using UnityEngine;
using Ixdalor;

public class NvPetFormingSlot : NvCharaSlotBase
{
	public NvUIImage ImgHighlightFrame;        // 高亮

	public NvUIImage ImgAvailableLevelNum1;    // 可解放等级xx的数字
	public NvUIImage ImgAvailableLevelNum2;    // 可解放等级xx的数字

	public NvUIImage ImgSlotBG;                // 背景（用于非解禁状态下的不可用状态表现)

	public int mIndex = -1;
	/// <summary>
	/// Whether the slot is unlocked; SlotAvailable also requires the slot to be empty before
	/// reporting it usable.
	/// </summary>
	bool mAvailable = true;

	const int MAX_LV = 1;
	const int MAX_SU = 3;
	//
	#region Properties
	public bool SlotAvailable
	{
		get
		{
			return mAvailable && !HasChara;
		}

		set
		{
			// Visuals change only when the flag actually changes, so setting the same value twice
			// does nothing.
			if (mAvailable != value)
			{
				mAvailable = value;

				// All three images must be present for the visuals to update; otherwise only the
				// flag changes.
				if(ImgSlotBG != null && ImgAvailableLevelNum1 != null && ImgAvailableLevelNum2 != null)
				{
					if (HasChara)
					{
						ImgSlotBG.setVisible(false);
						ImgAvailableLevelNum1.setVisible(false);
						ImgAvailableLevelNum2.setVisible(false);

						Lock(false);
					}
					else
					{
						ImgSlotBG.setVisible(!mAvailable);
						ImgAvailableLevelNum1.setVisible(!mAvailable);
						ImgAvailableLevelNum2.setVisible(!mAvailable);

						Lock(true);
					}
				}
			}
		}
	}
	#endregion

	protected override void InitImpl()
	{
		base.InitImpl();

		ImgHighlightFrame.setVisible(false);
		ImgSlotBG.setVisible(false);
		ImgAvailableLevelNum1.setVisible(false);
		ImgAvailableLevelNum2.setVisible(false);

		// mAvailable starts true, so on first init this assignment changes nothing; it resets a
		// slot that was previously set unavailable.
		SlotAvailable = true;
	}

	// 显示/隐藏高亮框
	public void ShowHighlightenBox(bool flag)
	{
		ImgHighlightFrame.setVisible(flag);
	}
	#region Show/Hide
	public override void Hide()
	{
		base.Hide();
	}

	public override void Show()
	{
		base.Show();
	}
	#endregion
	//交换是否可用
	public override bool ExchangeTest(NvDraggableItemBase source)
	{
		// Swapping needs a pet already in this slot.
		bool available = HasChara;

		//幼兽数量检测
		if (available && source is NvCharaSlot)
		{
			available &= CheckSrcNum(source as NvCharaSlot);
		}

		return available;
	}

	//检测能不能丢进去
	public override bool DropTest(NvDraggableItemBase source)
	{
		bool dropable = !HasChara && SlotAvailable;

		//幼兽数量检测
		if(dropable && source is NvCharaSlot )
		{
			dropable &= CheckSrcNum(source as NvCharaSlot);
		}


		return dropable;
	}
	bool CheckSrcNum(NvCharaSlot srcSlot)
	{
		NvFormingProxy formingProxy = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
		NvFormingProxy.FormingCharacter[] chars = formingProxy.PetsOnField;
		int num = 0;
        bool sourceSchool = false;
        // Counts the field pets that share the dragged pet's school, skipping null entries.
        foreach (NvFormingProxy.FormingCharacter ch in chars)
		{
            if (ch != null)
            {
                if (ch.school == srcSlot.mChara.school)
                {
                    num++;
                }
            }
		}

        //如果替换的是本属性的幼兽
        if (HasChara && srcSlot.mChara.school == mChara.school)
        {
            sourceSchool = true;
        }
        else
        {
            //神官和星灵种幼兽已放入最大值,则不显示拖拽
            if (srcSlot.mChara.school > 100 && srcSlot.mChara.school < 107)
            {
                if (num < 1)
                {
                    sourceSchool = true;
                }
                else
                {
                   sourceSchool = false;
                   ShowDialog(MAX_LV);
                }
            }
            else if (srcSlot.mChara.school > 106 && srcSlot.mChara.school < 112)
            {
               if (num < 3)
               {
                   sourceSchool = true;
               }
               else
               {
                   sourceSchool = false;
                   ShowDialog(MAX_SU);
               }
            }

        }

		return sourceSchool;
	}
	void ShowDialog(int choice)
	{
		// choice picks the localization key; any value other than MAX_LV or MAX_SU leaves the key
		// empty.
		string textLabel = string.Empty;
		if(choice==MAX_LV)
		{
			textLabel="PetMaxOne";
		}
		else if(choice==MAX_SU)
		{
			textLabel="PetMaxThree";
		}
		string text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue(textLabel);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
					text, 
					String.Empty, 
					NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
					null, 
					false);
	}
	public override void ApplyChara(NvFormingProxy.FormingCharacter chara)
	{
		if (chara != null)
		{
			// Positions are one-based, so mIndex 0 gives 1; the argument only gates the write, and
			// mChara rather than chara is updated.
			mChara.position = (mIndex + 1);
		}
	}

};
