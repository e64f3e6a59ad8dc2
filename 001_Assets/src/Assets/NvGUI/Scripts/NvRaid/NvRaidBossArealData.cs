// Data of the raid boss area: the states of a raid boss (RaidBossBase/BossDetail.boss_status), the same values the
// boss list's tabs use (NvUIRaidBossListDlg.BossTabType): beaten, its reward to be taken (closed), or gone (dead:
// it ran away).
public class NvRaidBossArealData
{
	public enum BOSS_STATUS
	{
		ARENA_BOSS_STATUS_CLOSED = (int)NvUIRaidBossListDlg.BossTabType.Defeat,
		ARENA_BOSS_STATUS_DEAD = (int)NvUIRaidBossListDlg.BossTabType.Flee,
	}
}
