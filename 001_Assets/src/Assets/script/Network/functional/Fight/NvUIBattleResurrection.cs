using UnityEngine;

// Offered after a lost dungeon battle (NvFightView.OpenResurrection): fight the battle again (EventOnContinue) or go
// back to the village (EventOnCancel). The choice runs once the dialog has closed.
public class NvUIBattleResurrection : NvUIDialogBase
{
	public delegate void ButtonHandler();

	public ButtonHandler EventOnContinue;
	public ButtonHandler EventOnCancel;

	private ButtonHandler m_Chosen = null;

	protected override void OnDlgInit()
	{
		m_Chosen = null;
	}

	void OnContinue()
	{
		Choose(EventOnContinue);
	}

	void OnCancel()
	{
		Choose(EventOnCancel);
	}

	private void Choose(ButtonHandler handler)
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
		m_Chosen = handler;
		closeDialog();
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_CloseEffect)
		{
			ButtonHandler handler = m_Chosen;
			m_Chosen = null;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
