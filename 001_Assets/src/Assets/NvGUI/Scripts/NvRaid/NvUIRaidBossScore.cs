using UnityEngine;

// The score of a closed raid boss (NvUIRaidBossDetailDlg.OnGetReward, getRaidbossScore): the player's score, the base
// score and the shares for finding, MVP, second and the last hit, and the team reward's share and limit. OK closes
// it, and then the caller's callback runs.
public class NvUIRaidBossScore : NvUIDialogBase
{
	public delegate void OnScoreOver();

	public UILabel m_ScoreLabel;
	public UILabel m_BaseScoreLabel;
	public UILabel m_MeetLabel;
	public UILabel m_MvpLabel;
	public UILabel m_SecondLabel;
	public UILabel m_BeatLabel;
	public UILabel m_TeamRewardLabel;

	private MsgRaidBossScore m_Msg = null;
	private OnScoreOver m_CallBack = null;

	public void Open(MsgRaidBossScore msg, OnScoreOver callback)
	{
		m_Msg = msg;
		m_CallBack = callback;
		if (isOpened)
		{
			Apply();
		}
		else
		{
			openDialog(0);
		}
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_OpenEffect)
		{
			Apply();
		}
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_CloseEffect)
		{
			OnScoreOver callback = m_CallBack;
			m_CallBack = null;
			if (callback != null)
			{
				callback();
			}
		}
	}

	void OnOk()
	{
		if (!isRun)
		{
			return;
		}
		NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
		if (soundCtr != null)
		{
			soundCtr.PlaySe("se_click", false);
		}
		closeDialog();
	}

	private void Apply()
	{
		if (m_Msg == null)
		{
			return;
		}
		SetLabel(m_ScoreLabel, m_Msg.raid_boss_score.ToString());
		SetLabel(m_BaseScoreLabel, m_Msg.base_score.ToString());
		SetLabel(m_MeetLabel, Percent(m_Msg.meet_percent));
		SetLabel(m_MvpLabel, Percent(m_Msg.mvp_percent));
		SetLabel(m_SecondLabel, Percent(m_Msg.second_percent));
		SetLabel(m_BeatLabel, Percent(m_Msg.beat_percent));
		SetLabel(m_TeamRewardLabel, Percent(m_Msg.team_reward_percent) + " (" + m_Msg.team_reward_limit + ")");
	}

	// a rate of the reply (0.25) as a percentage (25%)
	private string Percent(double rate)
	{
		return Mathf.RoundToInt((float)(rate * 100.0)) + "%";
	}

	private void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
