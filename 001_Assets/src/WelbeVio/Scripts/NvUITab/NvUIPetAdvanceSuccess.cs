using System.Collections.Generic;
using UnityEngine;

// The panel shown when two pets were merged into one of a higher rank (pet advance): the new pet's portrait,
// frame and rank, its name, level and the attributes it gives. The page's close button calls OnClose.
public class NvUIPetAdvanceSuccess : NvUIBase
{
	public NvUIImage mImgProtrait;
	public NvUIImage mImgProtraitFrame;
	public NvUIImage mImgProtraitRank;
	public NvUILabel mLblName;
	public NvUILabel mLblLevel;
	public NvUILabel mLblAttrs;

	private bool mPlaying = false;

	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase uibase = tr.GetComponent<NvUIBase>();
		if (uibase != null)
		{
			uibase.setVisible(flag);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = flag;
		}
		tr.gameObject.active = flag;
		return false;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(this.transform, new Utility.widgetCallback(this.setVisibleCallback), flag);
	}

	public void Play(NvFormingProxy.FormingCharacter pet)
	{
		if (mPlaying || pet == null)
		{
			return;
		}
		mPlaying = true;

		NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

		mImgProtrait.spriteName = pet.protraitName;
		mImgProtraitFrame.spriteName = Utility.School2SpriteName(pet.school);
		mImgProtraitRank.spriteName = Utility.Rank2SpriteName(pet.rank);
		mLblName.text = Utility.Rank2ColorCode(pet.rank) + pet.name;
		mLblLevel.text = "[000000]" + locMgr.GetValue("Level") + pet.characterLv;

		string attrs = string.Empty;
		foreach (KeyValuePair<string, NvPetAttrItem> pair in NvGlobalFunc.GetPetAttrsList(pet, true))
		{
			if (attrs.Length > 0)
			{
				attrs += "\n";
			}
			attrs += "[000000]" + pair.Value.attrname + "[00ff00]" + pair.Value.attrvalue + "[-]";
		}
		mLblAttrs.text = attrs;
	}

	public void OnClose()
	{
		setVisible(false);
		mPlaying = false;
	}
}
