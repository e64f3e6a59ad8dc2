/*
 * A character slot in a drag-and-drop formation screen that adds a background, a highlight box and
 * a badge image to the base slot's portrait handling, and decides whether a dragged slot may drop
 * into or swap with it. SlotAvailable switches the background between an open sprite and a locked
 * sprite, and together with the inherited type mask it gates DropTest. ExchangeTest checks both
 * directions of a swap against each slot's mask, and for pet slots it calls CheckSrcNum, which
 * enforces per-school limits and may open a message box. Show, Hide, ClearWhenDropped and
 * ApplyChara keep the background and badge in step with whether a character is held and what its
 * position is.
 */
using System;

public class NvCharaSlot : NvCharaSlotBase
{
	#region Members
	public NvUIImage ImgSlotBG;
	public NvUIImage ImgHightlightBox;
	public NvUIImage ImgWar;
	/// <summary>
	/// When false, a source slot holding the main character can neither drop into this slot nor
	/// swap with it.
	/// </summary>
	public bool IgnoreMainCharaWhenDropTest;
	public bool DisableDrag;
	bool mAvailable;

	/// <summary>
	/// These two constants only select the message in ShowDialog. The limits that CheckSrcNum tests
	/// are literal 1 and 3, which happen to equal them.
	/// </summary>
	const int MAX_LV = 1;
	const int MAX_SU = 3;
	#endregion
	//
	#region Properties
	public override bool CanDrag
	{
		get
		{
			return (!DisableDrag && base.CanDrag);
		}
	}
	/// <summary>
	/// Reads true only while the slot is open and holds no data. The setter does not touch mChara;
	/// it stores the flag, picks "none" or "lock" for the background, and forces the background
	/// visible when the slot is empty.
	/// </summary>
	public bool SlotAvailable
	{
		get
		{
			return mAvailable && mChara == null;
		}
		set
		{
			bool preValue = mAvailable;
			mAvailable = value;

			if(mChara == null && ImgSlotBG != null)
			{
				ImgSlotBG.setVisible(true);
			}
			if (ImgSlotBG != null)
			{
				if (mAvailable)
				{
					// 可使用状态
					ImgSlotBG.spriteName = "none";
				}
				else
				{
					// 封印状态
					ImgSlotBG.spriteName = "lock";
				}
			}
		}
	}
	#endregion

	protected override void InitImpl()
	{
		base.InitImpl();

		if(ImgHightlightBox != null)
		{
			ImgHightlightBox.setVisible(false);
		}
		if(ImgWar != null)
		{
			ImgWar.setVisible(false);			
		}
		if(ImgRank != null)
		{
			ImgRank.setVisible(false);
		}
	}
	// 显示/隐藏高亮框
	public void ShowHighlightenBox(bool flag)
	{
		if (ImgHightlightBox != null)
		{
			ImgHightlightBox.setVisible(flag);
		}
	}
	// 检测能不能丢进去
	public override bool DropTest(NvDraggableItemBase source)
	{
		// The target must be open and empty before either type or main-character rules are
		// considered.
		bool dropable = (SlotAvailable && !HasChara);
		if (!IgnoreMainCharaWhenDropTest)
		{
			NvCharaSlotBase mainslot = source as NvCharaSlotBase;
			if (mainslot.HasChara)
			{
				dropable &= !(mainslot.mChara.IsMainChara);
			}
		}

		//是否可以移入助战位置
		NvCharaSlotBase sourceslot = source as NvCharaSlotBase;
		if (dropable && sourceslot != null && sourceslot.HasChara)
		{
			// Each character type owns bit 1 << type in mCanNotSaveCharaType. For example, type 2
			// gives 4, and with a mask of 6, 6 & 4 == 4, so the drop is refused.
			if ((1 << (int)sourceslot.mChara.mType) == (mCanNotSaveCharaType & (1 << (int)sourceslot.mChara.mType)))
			{
				dropable = false;
			}
		}

		return dropable;
	}
	//检测能不能交换
	public override bool ExchangeTest(NvDraggableItemBase source)
	{
		bool pass = false;
		NvCharaSlotBase sourceslot = source as NvCharaSlotBase;
		if (sourceslot.HasChara && HasChara)
		{
			if (IgnoreMainCharaWhenDropTest)
			{
				pass = true;
			}
			else
			{
				pass = !(sourceslot.mChara.IsMainChara);
			}
		}
		//是否可以交换助战位置
		NvCharaSlotBase trg = source as NvCharaSlotBase;
		if(pass && trg != null && trg.HasChara)
		{
			// A swap moves the source's character into this slot, so it is checked against this
			// slot's mask.
			bool isInCanNot = (1 << (int)trg.mChara.mType)
				== (mCanNotSaveCharaType & (1 << (int)trg.mChara.mType));

			if (isInCanNot)
			{
				pass = false;
			}
		}

		if (pass && HasChara)
		{
			// The reverse direction: this slot's character would land in the source slot. A type
			// barred there is still allowed if the source may go empty, and in that case Exchange
			// clears the source instead.
			bool isInCanNot = (1 << (int)mChara.mType) ==
								(sourceslot.mCanNotSaveCharaType & (1 << (int)mChara.mType));
			
			if(isInCanNot && !(sourceslot.mIsSourceSlotAllowDisVisavleAfterExch))
			{
				pass = false;
			}
		}

		//幼兽数量检测
		if(pass && source is NvPetFormingSlot)
		{
			pass &= CheckSrcNum(source as NvPetFormingSlot);
		}

		return pass;
	}
	/// <summary>
	/// Counts the on-field pets whose school equals this slot's character's school. A same-school
	/// swap always passes because the count does not change. Otherwise, schools 101–106 pass only
	/// while the count is below 1, and schools 107–111 only while it is below 3; a failure shows a
	/// message. Any other school returns false.
	/// </summary>
	bool CheckSrcNum(NvPetFormingSlot srcSlot)
	{
		NvFormingProxy formingProxy = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
		NvFormingProxy.FormingCharacter[] chars = formingProxy.PetsOnField;
        int num = 0;
        bool sourceSchool = false;
        foreach (NvFormingProxy.FormingCharacter ch in chars)
		{
                if (ch != null)
                {
                    if (ch.school == mChara.school)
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
            if (mChara.school > 100 && mChara.school < 107)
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
            else if (mChara.school > 106 && mChara.school < 112)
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
	/// <summary>
	/// The choice only picks the localization key; any other value leaves the key empty.
	/// </summary>
	void ShowDialog(int choice)
	{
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
	#region Show/Hide
	/// <summary>
	/// The background stays visible so an empty or dragged-from slot still shows its frame.
	/// </summary>
	public override void Hide()
	{
		base.Hide();

		if (ImgSlotBG != null)
		{
			ImgSlotBG.setVisible(true);
		}
		if (ImgWar != null)
		{
			ImgWar.setVisible(false);
		}
		if (ImgRank != null)
		{
			ImgRank.setVisible(false);
		}
	}

	public override void Show()
	{
		base.Show();

		if (ImgSlotBG != null)
		{
			if(mChara == null)
			{
				ImgSlotBG.setVisible(true);
			}
			else
			{
				ImgSlotBG.setVisible(false);
			}
		}
		if (ImgWar != null)
		{
			// The badge appears only for characters with a positive position: "me" for the main
			// character, "war" otherwise.
			if (mChara != null && mChara.position > 0)
			{
				ImgWar.setVisible(true);
				ImgWar.uiSprite.gameObject.SetActiveRecursively(true);
				ImgWar.uiSprite.UpdateUVs(true);
				if (mChara.IsMainChara)
				{
					ImgWar.spriteName = "me";
				}
				else
				{
					ImgWar.spriteName = "war";
				}
			}
			else
			{
				ImgWar.setVisible(false);
			}
		}
		if (ImgRank != null)
		{
			ImgRank.setVisible(true);
		}
	}

	/// <summary>
	/// The base clears the data through Show(null); the background is then reapplied the same way
	/// the SlotAvailable setter does it.
	/// </summary>
	protected override void ClearWhenDropped()
	{
		base.ClearWhenDropped();

		if (ImgSlotBG != null)
		{
			ImgSlotBG.setVisible(true);
			if (mAvailable)
			{
				// 可使用状态
				ImgSlotBG.spriteName = "none";
			}
			else
			{
				// 封印状态
				ImgSlotBG.spriteName = "lock";
			}
		}
	}
	#endregion

	public override void SetActive(bool flag)
	{
		base.SetActive(flag);

		if (ImgSlotBG != null)
		{
			ImgSlotBG.gameObject.SetActive(flag);
		}
		if (ImgHightlightBox != null)
		{
			ImgHightlightBox.gameObject.SetActive(flag);
		}
	}

	/// <summary>
	/// The highlight box is hidden whatever the flag is; only ShowHighlightenBox turns it on.
	/// </summary>
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);

		if (ImgSlotBG != null)
		{
			ImgSlotBG.setVisible(flag);
		}
		if (ImgHightlightBox != null)
		{
			ImgHightlightBox.setVisible(false);
		}
	}
	/// <summary>
	/// The base Show(chara) calls this after filling the data, so the badge is refreshed on every
	/// fill and every clear.
	/// </summary>
	public override void ApplyChara(NvFormingProxy.FormingCharacter chara)
	{
		base.ApplyChara(chara);

		if (ImgWar != null)
		{
			if (chara != null && chara.position > 0)
			{
				if (chara.IsMainChara)
				{
					ImgWar.spriteName = "me";
				}
				else
				{
					ImgWar.spriteName = "war";
				}

				ImgWar.setVisible(true);
			}
			else
			{
				ImgWar.setVisible(false);
			}
		}
	}
};
