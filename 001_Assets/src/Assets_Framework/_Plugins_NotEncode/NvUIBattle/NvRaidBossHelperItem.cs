using UnityEngine;

// One row of the players who answered a raid boss call for help (NvUIBattleBossHelperShowDlg): name in the colour of
// the rank, level and head.
public class NvRaidBossHelperItem : MonoBehaviour
{
	public UILabel m_NameLabel;
	public UILabel m_LvLabel;
	public UISprite m_HeadSprite;

	private BossFightHelper m_Helper = null;

	public void SetPlayer(BossFightHelper helper)
	{
		m_Helper = helper;
		if (m_Helper == null)
		{
			return;
		}
		if (m_NameLabel != null)
		{
			m_NameLabel.text = Utility.Rank2ColorCode(m_Helper.rank) + m_Helper.nickname + "[-]";
		}
		if (m_LvLabel != null)
		{
			m_LvLabel.text = "LV" + m_Helper.lv;
		}
		if (m_HeadSprite != null)
		{
			m_HeadSprite.spriteName = string.IsNullOrEmpty(m_Helper.portraitName)
				? Utility.GetPlayerIconSpriteName(m_Helper.school, m_Helper.gender)
				: m_Helper.portraitName;
		}
	}
}
