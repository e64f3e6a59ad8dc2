using UnityEngine;

// The front of a pet's card (NvAvatarShow.AvatarConverScript of a pet): the frame of its kind, its rank, name,
// level, experience, the attributes it gives (HP, STR, INT, DEF, RES, DEX) and its elements. Filled from a pet of
// the forming lists (SetAttr(FormingCharacter)) or from another player's pet data (SetAttr(player, data, name):
// a name given replaces the pet's own).
public class NvCardPetProtrait : NvUIBase
{
	public NvUIImage[] mFrames = new NvUIImage[(int)EFramePos._Number_];

	public NvUINumLabel mAvatarHP;
	public NvUINumLabel mAvatarSTR;
	public NvUINumLabel mAvatarINT;
	public NvUINumLabel mAvatarDEF;
	public NvUINumLabel mAvatarRES;
	public NvUINumLabel mAvatarDEX;
	public NvUINumLabel mAvatarLV;

	public NvUINumLabel mAvatarFire;
	public NvUINumLabel mAvatarWater;
	public NvUINumLabel mAvatarWind;
	public NvUINumLabel mAvatarEarth;
	public NvUINumLabel mAvatarThunder;

	public NvUILabel mAvatarName;
	public NvUIImage mAvatarRank;
	public NvUIProgressBar mExpBar;

	private enum EFramePos
	{
		eFrame_Top = 0,
		eFrame_Left,
		eFrame_Right,
		eFrame_Bottom,
		_Number_,
	}

	private bool setVisibleCallback(Transform tr, object args)
	{
		NvUIBase ub = tr.GetComponent<NvUIBase>();
		if (ub != null)
		{
			ub.setVisible((bool)args);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = (bool)args;
		}
		tr.gameObject.active = (bool)args;
		return false;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(this.transform, setVisibleCallback, flag);
	}

	public void SetAttr(NvFormingProxy.FormingCharacter chr)
	{
		if (chr == null)
		{
			return;
		}
		SetValues(chr.hp, chr.str, chr.wiz, chr.def, chr.res, chr.dex,
			chr.fire, chr.water, chr.air, chr.earth, chr.thunder, chr.characterLv);

		mExpBar.MaxValue = chr.max_exp;
		mExpBar.Value = Mathf.Max(1f, (float)chr.exp);

		SetName(chr.name, chr.rank);
		SetRank(chr.rank);
		SetSchool(chr.school);
	}

	public void SetAttr(NvPlayer player, NvPlayerData.NvPetAttrData data, string playerName)
	{
		if (player == null || data == null)
		{
			return;
		}
		SetValues(data.hp, data.str, data.wiz, data.def, data.res, data.dex,
			data.fire, data.water, data.air, data.earth, data.thunder, data.GetLv());

		// experience through the current level, in percent
		mExpBar.MaxValue = 100;
		float value = 0f;
		if (data.max_exp > data.min_exp)
		{
			value = (int)(((float)(data.exp - data.min_exp) / (float)(data.max_exp - data.min_exp)) * 100);
		}
		mExpBar.Value = Mathf.Max(1f, value);

		SetName(playerName != null ? playerName : data.charaName, data.rank);
		SetRank(data.rank);
		SetSchool(data.school);
	}

	private void SetValues(int hp, int str, int wiz, int def, int res, int dex,
		int fire, int water, int air, int earth, int thunder, int lv)
	{
		mAvatarHP.Value = hp;
		mAvatarSTR.Value = str;
		mAvatarINT.Value = wiz;
		mAvatarDEF.Value = def;
		mAvatarRES.Value = res;
		mAvatarDEX.Value = dex;
		mAvatarLV.Value = lv;

		mAvatarFire.Value = fire;
		mAvatarWater.Value = water;
		mAvatarWind.Value = air;
		mAvatarEarth.Value = earth;
		mAvatarThunder.Value = thunder;
	}

	private void SetName(string name, int rank)
	{
		mAvatarName.text = Utility.Rank2ColorCode(rank) + name;
		Color shadowColor;
		if (Utility.RankShadowColor(rank, out shadowColor))
		{
			mAvatarName.effectStyle = UILabel.Effect.Shadow;
			mAvatarName.effectColor = shadowColor;
		}
		else
		{
			mAvatarName.effectStyle = UILabel.Effect.None;
		}
	}

	private void SetRank(int rank)
	{
		mAvatarRank.spriteName = Utility.Rank2SpriteName(rank);
	}

	// the frame of the pet's kind ("crow_big_top" …), as the characters' cards name theirs
	private void SetSchool(int school)
	{
		string prefix = Utility.School2IconSpriteName(school);
		if (prefix == string.Empty)
		{
			return;
		}
		prefix += "_big";
		string[] parts = { "_top", "_left", "_right", "_bottom" };
		for (int i = 0; i < parts.Length && i < mFrames.Length; ++i)
		{
			if (mFrames[i] != null)
			{
				mFrames[i].spriteName = prefix + parts[i];
			}
		}
	}
}
