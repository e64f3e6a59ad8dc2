// What finishing a seal of the training gives: the reward item's icon and its name (NvUITrainDlg).
public class RankUpSealRewardItem
{
	public string m_ItemIconResName = string.Empty;
	public string m_ItemName = string.Empty;
}
