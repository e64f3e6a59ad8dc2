using UnityEngine;

// One row of a raid boss's detail (NvUIRaidBossDetailDlg): a player who found the boss, did the most or the second
// most damage, or beat it, with the player's name, level, head and damage to the boss.
public class NvRaidBossDetailItem : MonoBehaviour
{
	public UISprite m_TypeSprite;
	public UILabel m_NameLabel;
	public UILabel m_LvLabel;
	public UILabel m_DamageLabel;
	public UISprite m_HeadSprite;
	// the sprite of each row kind, in NvUIRaidBossDetailDlg.PlayerType's order: Meet, Mvp, Second, Beat
	public string[] m_TypeSprites = new string[] { "meet", "mvp", "second", "beat" };

	public void SetPlayer(MsgRaidBossDetail msg, BossRaidPlayerInfo player, NvUIRaidBossDetailDlg.PlayerType type)
	{
		if (player == null)
		{
			return;
		}
		if (m_TypeSprite != null && (int)type < m_TypeSprites.Length)
		{
			m_TypeSprite.spriteName = m_TypeSprites[(int)type];
		}
		if (m_NameLabel != null)
		{
			m_NameLabel.text = player.nickname;
		}
		if (m_LvLabel != null)
		{
			m_LvLabel.text = "LV" + player.lv;
		}
		if (m_HeadSprite != null)
		{
			m_HeadSprite.spriteName = string.IsNullOrEmpty(player.portraitName)
				? Utility.GetPlayerIconSpriteName(player.school, player.gender)
				: player.portraitName;
		}
		if (m_DamageLabel != null)
		{
			m_DamageLabel.text = GetDamage(msg, player, type).ToString();
		}
	}

	// the player's damage to the boss: the boss keeps the MVP's and the second's, the hurt list everyone's
	private int GetDamage(MsgRaidBossDetail msg, BossRaidPlayerInfo player, NvUIRaidBossDetailDlg.PlayerType type)
	{
		if (msg == null)
		{
			return 0;
		}
		if (msg.boss_info != null)
		{
			if (type == NvUIRaidBossDetailDlg.PlayerType.Mvp)
			{
				return msg.boss_info.mvp_damage;
			}
			if (type == NvUIRaidBossDetailDlg.PlayerType.Second)
			{
				return msg.boss_info.second_damage;
			}
		}
		if (msg.hurt_info != null)
		{
			BossHurtInfo hurt;
			if (msg.hurt_info.TryGetValue(player.player_id.ToString(), out hurt) && hurt != null)
			{
				return hurt.hurt_acc;
			}
			foreach (BossHurtInfo one in msg.hurt_info.Values)
			{
				if (one != null && one.player_id == player.player_id)
				{
					return one.hurt_acc;
				}
			}
		}
		return 0;
	}
}
