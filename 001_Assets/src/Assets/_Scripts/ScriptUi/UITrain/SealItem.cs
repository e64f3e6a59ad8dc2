// One seal (battle) of a training rank as NvUITrainDlg builds it from the rank-up reply: its place, its dungeon
// id, the texts and icon shown, its reward, whether it is finished and whether it is open to the player.
public class SealItem
{
	public int m_Index;
	public int m_SealId;
	public string m_SealName = string.Empty;
	public string m_RuleText = string.Empty;
	public string m_IconStr = string.Empty;
	public string m_DescText = string.Empty;
	public RankUpSealRewardItem m_RewardItem;
	public bool m_IsFinihed;
	public bool m_IsOpen;
}
