using System.Collections;
using UnityEngine;

// The "battle begins" banner (NvFightView.BeginFightUI): it shows which battle of the dungeon this is (cur/max, only
// in a dungeon), stays a moment and closes itself; when it has closed the fight starts (EventOnCloseAnimEnd).
public class NvUIBattleBegin : NvUIDialogBase
{
	public GameObject m_StepNode;
	public UILabel m_StepLabel;
	public float m_ShowTime = 1f;

	private int m_CurStep = 0;
	private int m_MaxStep = 0;

	public delegate void CloseHandler();
	public event CloseHandler EventOnCloseAnimEnd;

	// cur/max of the dungeon's battles; 0/0 outside a dungeon
	public void SetBattleStep(int cur, int max)
	{
		m_CurStep = cur;
		m_MaxStep = max;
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
		StartCoroutine(DoWaitToClose(m_ShowTime));
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_CloseEffect && EventOnCloseAnimEnd != null)
		{
			EventOnCloseAnimEnd();
		}
	}

	private IEnumerator DoWaitToClose(float timepass)
	{
		yield return new WaitForSeconds(timepass);
		closeDialog();
	}

	private void Apply()
	{
		bool showStep = m_MaxStep > 0;
		if (m_StepNode != null)
		{
			m_StepNode.SetActiveRecursively(showStep);
		}
		if (m_StepLabel != null)
		{
			m_StepLabel.text = showStep ? (m_CurStep + "/" + m_MaxStep) : string.Empty;
		}
	}
}
