/*
 * Base formation slot that holds one character and shows its portrait, frame, rank and stars.
 * Show(chara) stores the character, fills the images, calls the ApplyChara hook and unlocks the
 * slot; Show(null) clears the data, hides the images and locks the slot. The drag hooks hide the
 * slot during a drag, restore it on cancel, copy the source's data on apply and clear it after a
 * drop, while Exchange swaps the data of two slots. mCanNotSaveCharaType is a bit mask with one
 * bit per character type, which subclasses test to refuse drops and swaps.
 */
using UnityEngine;

public class NvCharaSlotBase : NvDraggableItemBase
{
	#region Members
	public NvUIImage ImgProtrait;
	public NvUIImage ImgProtraitFrame;
	public NvUIImage ImgRank;
	public NvFormingProxy.FormingCharacter mChara;
	public NvCharaStarGroup starGroup;

	//交换时源位置是否隐藏
	public bool mIsSourceSlotAllowDisVisavleAfterExch = false;

	public int mCanNotSaveCharaType = 0;
    #endregion
	//

	//设置某种类型的卡牌不可放入
	public void SetCanNotSaveCharaType(NvFormingProxy.FormingCharacterType type)
	{
		// Sets the type's bit; for example, type 3 sets 8. Repeating the call changes nothing, and
		// SetCanSaveCharaType clears the same bit.
		mCanNotSaveCharaType |= (1 << (int) type);
	}

	public void SetCanSaveCharaType(NvFormingProxy.FormingCharacterType type)
	{
		mCanNotSaveCharaType &= ~(1 << (int)type);
	}

	//
	#region Properties
	public bool HasChara
	{
		get
		{
			// An entry that is present but not flagged valid counts as empty.
			return (mChara != null && mChara.isVaild);
		}
	}

	public virtual void ApplyChara(NvFormingProxy.FormingCharacter chara) { }

	//用数据填充
	public void Show(NvFormingProxy.FormingCharacter chara)
	{
		if(chara != null)
		{
			mChara = chara.Clone();

			Show();

			if(ImgRank != null)
			{
				ImgRank.gameObject.SetActiveRecursively(true);
     			ImgRank.uiSprite.UpdateUVs(true);
				ImgRank.spriteName = Utility.Rank2SpriteName(chara.rank);
			}
			if (ImgProtrait != null)
			{
				ImgProtrait.gameObject.SetActiveRecursively(true);
     			ImgProtrait.uiSprite.UpdateUVs(true);
				ImgProtrait.spriteName = chara.protraitName;
			}
			if (ImgProtraitFrame != null)
			{
				string spritename = Utility.School2SpriteName(chara.school);
				ImgProtraitFrame.gameObject.SetActiveRecursively(true);
     			ImgProtraitFrame.uiSprite.UpdateUVs(true);
				ImgProtraitFrame.spriteName = spritename;
			}
			if (starGroup != null)
			{
				starGroup.SetStar(chara.starNum, chara.star_exp, chara.star_exp_max);
			}

			// The hook runs after the images are filled, so subclasses see the new mChara.
			ApplyChara(chara);

			Lock(false);
		}
		else
		{
			mChara = null;

			ApplyChara(null);

			Hide();

			Lock(true);
		}
	}
	#endregion

	#region Show/Hide
	/// <summary>
	/// ImgProtrait and ImgProtraitFrame are used without checks, so they must be assigned. Only a
	/// slot that holds data is unlocked here.
	/// </summary>
	public virtual void Show()
	{
		ImgProtrait.setVisible(true);
		ImgProtraitFrame.setVisible(true);

		if (starGroup != null)
		{
			starGroup.SetVisable(true);
		}
		if(ImgRank != null)
		{
			ImgRank.setVisible(true);
		}

		if (mChara != null)
		{
			Lock(false);
		}
	}

	public virtual void Hide()
	{
		ImgProtrait.setVisible(false);
		ImgProtraitFrame.setVisible(false);

		if (starGroup != null)
		{
			starGroup.SetVisable(false);
		}
		if (ImgRank != null)
		{
			ImgRank.setVisible(false);
		}
		Lock(true);
	}
	#endregion

	protected override void InitImpl()
	{
		//锁
		Lock(true);

		//头像不能点击
		ImgProtrait.setVisible(false);
		ImgProtraitFrame.setVisible(false);

		if (starGroup != null)
		{
			starGroup.SetVisable(false);
		}
		if (ImgRank != null)
		{
			ImgRank.setVisible(false);
		}
	}

	#region Drag & Drop
	protected override void ApplyFromImpl(NvDraggableItemBase source)
	{
		NvCharaSlotBase sourceslot = source as NvCharaSlotBase;
		if (sourceslot != null)
		{
			Show(sourceslot.mChara);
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

	//交换时源位置是否隐藏
	public virtual bool IsExchangeSourceDisVis(NvCharaSlotBase source)
	{
		// Returns true only when this slot's character type is barred by the source's mask and the
		// source allows itself to go empty. A barred type without that permission logs an error
		// and returns false; NvCharaSlot.ExchangeTest refuses that case first.
		bool rlt = false;
		if (HasChara)
		{
			bool isInCanNot = (1 << (int)mChara.mType) == 
				(source.mCanNotSaveCharaType & (1 << (int)mChara.mType));
			if (isInCanNot)
			{
				if (source.mIsSourceSlotAllowDisVisavleAfterExch)
				{
					rlt = true;
				}
				else
				{
					Utility.DebugLogError("Check it can't be here" );
				}
			}
		}

		return rlt;
	}

	// 交换数据
	public virtual void Exchange(NvCharaSlotBase source)
	{
		// The source's character is taken before source.Show overwrites source.mChara, so it needs
		// a non-null source character.
		NvFormingProxy.FormingCharacter oldChara = source.mChara.Clone();

		bool isSrcUnvisAfterExch = IsExchangeSourceDisVis(source);
		//隐藏源位置的卡
		if (!isSrcUnvisAfterExch)
		{
			source.Show(mChara);
		}
		else
		{
			source.Show((NvFormingProxy.FormingCharacter) null);
		}

		//显示交换的卡
		Show(oldChara);
	}
	#endregion

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);

		ImgProtrait.setVisible(flag);
		ImgProtraitFrame.setVisible(flag);

		if(starGroup != null)
		{
			starGroup.SetVisable(flag);
		}
	}

	public override void SetActive(bool flag)
	{
		base.SetActive(flag);

		ImgProtrait.gameObject.SetActive(flag);
		ImgProtraitFrame.gameObject.SetActive(flag);

		if(starGroup != null)
		{
			starGroup.gameObject.SetActive(flag);
		}
	}
};
