/*
 * Shows a helper's name and head on one side, with a sound, then closes itself and runs the stored
 * callback. SetHelptem must be called before the open effect starts, because Apply reads the item,
 * callback and music name at that moment. OnDlgInit starts a timer that closes the dialog after
 * m_ShowTime seconds. The end of the close effect then hands control to the callback.
 */
using System.Collections;
using UnityEngine;

// The banner of a friend coming to help in battle (NvFightView.OpenBattleHelpAttackUI): the friend's name and head on
// the helped side, with the help sound; it stays a moment, closes itself, and then the friend's attack begins
// (the CallBackFinishShow given with the friend).
public class NvUIHelpAttackDlg : NvUIDialogBase
{
	public delegate void CallBackFinishShow();

	public GameObject m_LeftNode;
	public GameObject m_RightNode;
	public UILabel m_LeftNameLabel;
	public UILabel m_RightNameLabel;
	public UISprite m_LeftHeadSprite;
	public UISprite m_RightHeadSprite;
	public float m_ShowTime = 1.2f;

	private NvHelpAttackItem m_Item = null;
	private CallBackFinishShow m_CallBack = null;
	private string m_MusicName = string.Empty;

	public void SetHelptem(NvHelpAttackItem item, CallBackFinishShow callback, string musicname)
	{
		m_Item = item;
		m_CallBack = callback;
		m_MusicName = musicname;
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
		if (effect == EDialogEffect.eDE_CloseEffect)
		{
			// The field is cleared before the call, so a repeated close effect cannot run the
			// callback twice.
			CallBackFinishShow callback = m_CallBack;
			m_CallBack = null;
			if (callback != null)
			{
				callback();
			}
		}
	}

	private IEnumerator DoWaitToClose(float timepass)
	{
		// WaitForSeconds counts scaled time, so a zero time scale keeps the banner open.
		yield return new WaitForSeconds(timepass);
		closeDialog();
	}

	private void Apply()
	{
		// Only the Right side's int value shows the right node, and any other side shows the left.
		// With a null item, both nodes are hidden.
		bool isRight = m_Item != null && m_Item.m_Side == (int)ScenariogSideType.Right;
		if (m_LeftNode != null)
		{
			m_LeftNode.SetActiveRecursively(m_Item != null && !isRight);
		}
		if (m_RightNode != null)
		{
			m_RightNode.SetActiveRecursively(isRight);
		}
		if (m_Item != null)
		{
			UILabel nameLabel = isRight ? m_RightNameLabel : m_LeftNameLabel;
			UISprite headSprite = isRight ? m_RightHeadSprite : m_LeftHeadSprite;
			if (nameLabel != null)
			{
				nameLabel.text = m_Item.m_Name;
			}
			if (headSprite != null)
			{
				headSprite.spriteName = m_Item.m_HeadIcon;
			}
		}
		if (!string.IsNullOrEmpty(m_MusicName))
		{
			NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
			if (soundCtr != null)
			{
				soundCtr.PlaySe(m_MusicName, false);
			}
		}
	}
}
