using UnityEngine;

// The "skip" button shown while the actions of a battle play (NvFightView.BeginSkipBattle / CloseSkipBattle): a tap
// tells the server the battle was skipped (skipBattle, 20005) and ends the fight at once with the script's result
// (NvFightController.TryToForceOverFight).
public class NvUIBattleSkip : NvUIDialogBase
{
	private NvFightController m_FightCtr;

	protected override void OnDlgCreate()
	{
		m_FightCtr = NvGlobalFunc.GetFightController();
	}

	void OnSkip()
	{
		if (!isRun || m_FightCtr == null || m_FightCtr.IsOverFight())
		{
			return;
		}
		NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
		if (soundCtr != null)
		{
			soundCtr.PlaySe("se_click", false);
		}
		if (m_FightCtr.m_FightMode != null)
		{
			m_FightCtr.m_FightMode.requestSkip();
		}
		m_FightCtr.TryToForceOverFight();
	}
}
