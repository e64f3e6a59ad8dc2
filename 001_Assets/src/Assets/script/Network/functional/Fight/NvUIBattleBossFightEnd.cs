using UnityEngine;

// The end of a raid boss battle (NvFightView.OpenBossFightEndUI): won, lost, or the boss ran away. While the boss
// still stands the player may ask friends or union members for help (askAssistance, 20006; the dialog is locked
// until the reply, NvFightView.OnMsgError unlocks it on an error); the helpers that answered are then shown
// (NvFightView.OpenBattleBossHelperShowUI). OK goes back to the raid boss scene.
public class NvUIBattleBossFightEnd : NvUIDialogBase
{
	// who is asked for help (the request's ask_type)
	public enum EAskType
	{
		Friend = 0,
		Union = 1,
	}

	public UISprite m_ResultSprite;
	public GameObject m_AskHelpNode;
	public string m_WinSprite = "win";
	public string m_LoseSprite = "lose";
	public string m_RunAwaySprite = "runaway";

	private NvFightController m_FightCtr;
	private bool m_IsWin = false;
	private bool m_IsRunAway = false;

	// result: the battle script's result ("w…" won); isRunAway: the boss ran away (MsgBossBattle.run_away)
	public void SetResult(string result, bool isRunAway)
	{
		m_IsWin = result != null && (result.Contains("w") || result.Contains("W"));
		m_IsRunAway = isRunAway;
	}

	protected override void OnDlgCreate()
	{
		m_FightCtr = NvGlobalFunc.GetFightController();
		if (m_FightCtr != null)
		{
			m_FightCtr.registerDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BOSS_BATTLE_ASK_HELP, OnReceiveAskHelper);
		}
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_OpenEffect)
		{
			Apply();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_FightCtr != null)
		{
			m_FightCtr.unregisterDataObserver((uint)NetworkUtils.ENetworkCmd.eNC_MSG_BOSS_BATTLE_ASK_HELP, OnReceiveAskHelper);
		}
	}

	private void Apply()
	{
		Unlock();
		if (m_ResultSprite != null)
		{
			m_ResultSprite.spriteName = m_IsWin ? m_WinSprite : (m_IsRunAway ? m_RunAwaySprite : m_LoseSprite);
		}
		if (m_AskHelpNode != null)
		{
			m_AskHelpNode.SetActiveRecursively(CanAskHelp());
		}
	}

	// help is asked for a boss that still stands
	private bool CanAskHelp()
	{
		return !m_IsWin && !m_IsRunAway;
	}

	void OnOk()
	{
		PlayClick();
		if (m_FightCtr != null)
		{
			m_FightCtr.ReturnRaidBoss();
		}
	}

	void OnAskFriendHelp()
	{
		AskHelp(EAskType.Friend);
	}

	void OnAskUnionHelp()
	{
		AskHelp(EAskType.Union);
	}

	private void AskHelp(EAskType type)
	{
		if (!isRun || !CanAskHelp() || m_FightCtr == null || m_FightCtr.m_FightMode == null)
		{
			return;
		}
		PlayClick();
		Lock();
		NvRaidBossSystem raidSystem = Singlton.getInstance("NvRaidBossSystem") as NvRaidBossSystem;
		int raidBossType = (raidSystem != null) ? (int)raidSystem.raidBossType : (int)RaidBossType.NORMAL;
		m_FightCtr.m_FightMode.requestAskForHelp((int)type, raidBossType);
	}

	private void OnReceiveAskHelper(object obj)
	{
		Unlock();
		MsgBossFightAskHelper msg = obj as MsgBossFightAskHelper;
		if (msg == null)
		{
			return;
		}
		closeDialog();
		m_FightCtr.m_FightView.OpenBattleBossHelperShowUI(msg);
	}

	private void PlayClick()
	{
		NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
		if (soundCtr != null)
		{
			soundCtr.PlaySe("se_click", false);
		}
	}
}
