using System.Collections;
using UnityEngine;

// The battle's result (NvFightView.OpenFightOverUI): won, lost, or lost because the time ran out. Once it is open it
// plays the level-up and quest-finish effects the battle held back (NvPlayerManager), one after the other (each
// ends with OnPandingEfxOver, called by NvFightController); then it stays a moment and closes itself, and its close
// (EventOnCloseAnimEnd) leads to the reward or the resurrection.
public class NvUIBattleEnd : NvUIDialogBase
{
	public UISprite m_ResultSprite;
	public string m_WinSprite = "win";
	public string m_LoseSprite = "lose";
	public string m_TimeOverSprite = "timeover";
	public float m_ShowTime = 1.5f;
	public float m_MaxWaitEfxTime = 8f;		// an effect that does not report its end is not waited for longer

	private bool m_IsWin = false;
	private bool m_IsTimesOver = false;
	private bool m_IsWaitingEfx = false;
	private int m_EfxSerial = 0;

	public delegate void CloseHandler();
	public event CloseHandler EventOnCloseAnimEnd;

	// result: the battle script's result ("w…" won); isTimesOver: lost because both teams still stood at the end
	public void SetResult(string result, bool isTimesOver)
	{
		m_IsWin = result != null && (result.Contains("w") || result.Contains("W"));
		m_IsTimesOver = isTimesOver;
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_OpenEffect)
		{
			Apply();
		}
	}

	protected override void OnDlgInit()
	{
		PlayNextPendingEfx();
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_CloseEffect && EventOnCloseAnimEnd != null)
		{
			EventOnCloseAnimEnd();
		}
	}

	// a held-back effect (level up, quest finished, event score) is over
	public void OnPandingEfxOver()
	{
		if (m_IsWaitingEfx && isRun)
		{
			m_IsWaitingEfx = false;
			PlayNextPendingEfx();
		}
	}

	private void Apply()
	{
		if (m_ResultSprite != null)
		{
			m_ResultSprite.spriteName = m_IsWin ? m_WinSprite : (m_IsTimesOver ? m_TimeOverSprite : m_LoseSprite);
		}
		if (m_IsWin)
		{
			NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
			if (soundCtr != null)
			{
				soundCtr.PlaySe("se_win", false);
			}
		}
	}

	private void PlayNextPendingEfx()
	{
		NvPlayerManager playerMgr = NvPlayerManager.getInstance();
		if (playerMgr != null)
		{
			if (playerMgr.LevelupEffectStack > 0)
			{
				WaitForEfx();
				playerMgr.PopLevelupEffect();
				return;
			}
			if (playerMgr.m_QuestFinishMsgChain.Count > 0)
			{
				WaitForEfx();
				playerMgr.PopQuestFinishMessage();
				return;
			}
		}
		StartCoroutine(DoWaitToClose(m_ShowTime));
	}

	private void WaitForEfx()
	{
		m_IsWaitingEfx = true;
		m_EfxSerial++;
		StartCoroutine(DoWaitEfxTimeOut(m_EfxSerial));
	}

	private IEnumerator DoWaitEfxTimeOut(int serial)
	{
		yield return new WaitForSeconds(m_MaxWaitEfxTime);
		if (m_IsWaitingEfx && serial == m_EfxSerial)
		{
			Utility.DebugLogWarning("NvUIBattleEnd: a held-back effect did not report its end");
			OnPandingEfxOver();
		}
	}

	private IEnumerator DoWaitToClose(float timepass)
	{
		yield return new WaitForSeconds(timepass);
		closeDialog();
	}
}
