using UnityEngine;

// The cover of a raid boss's avatar card (NvAvatarShow.AvatarConverScript in the boss detail and boss reward
// dialogs): the boss's level, its HP left out of its HP, and the super boss mark.
public class NvRaidBossDetailCardConver : NvUIBase
{
	public NvUINumLabel mBossLV;
	public NvUIProgressBar mBossHP;
	public UISprite mSuperBoss;

	public void SetAttr(BossDetail boss)
	{
		if (boss == null)
		{
			return;
		}
		if (mBossLV != null)
		{
			mBossLV.Value = boss.boss_lv;
		}
		if (mBossHP != null)
		{
			mBossHP.MaxValue = Mathf.Max(1, boss.origin_hp);
			mBossHP.Value = Mathf.Max(0, boss.remain_hp);
		}
		if (mSuperBoss != null)
		{
			mSuperBoss.gameObject.SetActiveRecursively(boss.boss_type != 0);
		}
	}
}
