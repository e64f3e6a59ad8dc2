using System.Collections.Generic;
using UnityEngine;

// The pets' formation: the slots of the pets on the field (mCharasOnField, slot i is position i + 1), used by the
// forming pets page (the player's own pets, draggable) and by the rival's pet view (another player's pets). Init
// takes the pets on the field (by their position) and the player level the slots open by (mSlotOpenLevels; the
// current player's level when none is given); Apply shows them and the attributes they add to the team
// (ApplyAddAttrs); SelectedSlot highlights one slot.
public class NvUIPetPostionGroupView : MonoBehaviour
{
	public NvPetFormingSlot[] mCharasOnField = new NvPetFormingSlot[8];	// as many as NvFormingProxy.PetsOnField
	// the player level each slot opens at (none or 0: open)
	public int[] mSlotOpenLevels;
	// the attributes the pets on the field add, one a line
	public NvUILabel mLblAddAttrs;

	private NvFormingProxy.FormingCharacter[] mPets;
	private int mLevel;

	public void Init(NvFormingProxy.FormingCharacter[] pets, int lv = -1)
	{
		mPets = pets;
		if (lv < 0)
		{
			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			lv = (player != null) ? player.level : 0;
		}
		mLevel = lv;

		for (int i = 0; i < mCharasOnField.Length; ++i)
		{
			mCharasOnField[i].mIndex = i;
		}
	}

	public void ClearView()
	{
		foreach (NvPetFormingSlot slot in mCharasOnField)
		{
			slot.Show(null);
			slot.ShowHighlightenBox(false);
		}
		if (mLblAddAttrs != null)
		{
			mLblAddAttrs.text = string.Empty;
		}
	}

	public void Apply()
	{
		for (int i = 0; i < mCharasOnField.Length; ++i)
		{
			NvPetFormingSlot slot = mCharasOnField[i];
			slot.Show(FindPet(i + 1));
			if (mSlotOpenLevels != null && i < mSlotOpenLevels.Length)
			{
				slot.SlotAvailable = mLevel >= mSlotOpenLevels[i];
			}
		}
		ApplyAddAttrs();
	}

	// the pet at that position (1 ..), or null
	private NvFormingProxy.FormingCharacter FindPet(int position)
	{
		if (mPets == null)
		{
			return null;
		}
		foreach (NvFormingProxy.FormingCharacter pet in mPets)
		{
			if (pet != null && pet.isVaild && pet.position == position)
			{
				return pet;
			}
		}
		return null;
	}

	// sums the attributes of the pets in the slots
	public void ApplyAddAttrs()
	{
		NvFormingProxy.FormingCharacter sum = new NvFormingProxy.FormingCharacter();
		foreach (NvPetFormingSlot slot in mCharasOnField)
		{
			if (slot.HasChara)
			{
				NvFormingProxy.FormingCharacter pet = slot.mChara;
				sum.hp += pet.hp;
				sum.str += pet.str;
				sum.wiz += pet.wiz;
				sum.def += pet.def;
				sum.res += pet.res;
				sum.dex += pet.dex;
				sum.fire += pet.fire;
				sum.earth += pet.earth;
				sum.air += pet.air;
				sum.water += pet.water;
				sum.thunder += pet.thunder;
			}
		}

		if (mLblAddAttrs == null)
		{
			return;
		}
		string text = string.Empty;
		foreach (KeyValuePair<string, NvPetAttrItem> pair in NvGlobalFunc.GetPetAttrsList(sum, true))
		{
			if (text.Length > 0)
			{
				text += "\n";
			}
			text += pair.Value.attrname + pair.Value.attrvalue;
		}
		mLblAddAttrs.text = text;
	}

	// the position (1 ..) of the first slot with a pet, -1 when there is none
	public int FindFirstOnFieldPetPostion()
	{
		for (int i = 0; i < mCharasOnField.Length; ++i)
		{
			if (mCharasOnField[i].HasChara)
			{
				return i + 1;
			}
		}
		return -1;
	}

	// highlights the slot of that index alone
	public void SelectedSlot(int index)
	{
		for (int i = 0; i < mCharasOnField.Length; ++i)
		{
			mCharasOnField[i].ShowHighlightenBox(i == index);
		}
	}
}
