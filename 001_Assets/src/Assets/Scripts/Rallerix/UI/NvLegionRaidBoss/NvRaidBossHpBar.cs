using UnityEngine;

// A raid boss's HP bar (NvRaidBossRewardBossDlg): the bar is as long as the share of HP left, and the label shows
// "left/all".
public class NvRaidBossHpBar : MonoBehaviour
{
	public Transform m_Bar;
	public UILabel m_HpLabel;
	public float m_FullWidth = 200f;

	public void SetHPDisplay(int remainHp, int originHp)
	{
		float rate = (originHp > 0) ? Mathf.Clamp01((float)remainHp / (float)originHp) : 0f;
		if (m_Bar != null)
		{
			Vector3 scale = m_Bar.localScale;
			m_Bar.localScale = new Vector3(m_FullWidth * rate, scale.y, scale.z);
		}
		if (m_HpLabel != null)
		{
			m_HpLabel.text = Mathf.Max(0, remainHp) + "/" + originHp;
		}
	}
}
