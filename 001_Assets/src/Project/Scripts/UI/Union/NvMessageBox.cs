using UnityEngine;

// The game's message box (NvCommonUIManager.showMessageBox): a dialog with a title, a text and the buttons of
// its style (OK; OK and Cancel; Yes and No). Each button object sends its click to the box (OnOkClicked,
// OnCancelClicked, OnYesClicked, OnNoClicked); the chosen button's result code goes to the caller's OnEndModal
// callback with the caller's userContext, then the box closes and the next waiting box opens.
public class NvMessageBox : NvUIDialogBase
{
	public enum EMessageBoxStyle
	{
		eStyle_OkayOnly = 0,
		eStyle_OkayCancel = 1,
		eStyle_YesNo = 2,
	}

	// The result code of each button, as the callbacks receive it: OK 1, Cancel 2, Yes 3, No 4.
	public enum EMessageBoxButton
	{
		eButton_None = 0,
		eButton_OK = 1,
		eButton_Cancel = 2,
		eButton_Yes = 3,
		eButton_No = 4,

		eMsgBoxButton1 = eButton_OK,
		eMsgBoxButton2 = eButton_Cancel,
		eMsgBoxButton3 = eButton_Yes,
		eMsgBoxButton4 = eButton_No,
	}

	// the same result codes under the other names the game's files give them
	public static class Result
	{
		public const EMessageBoxButton eButton_OK = EMessageBoxButton.eButton_OK;
	}

	public static class EResult
	{
		public const EMessageBoxButton eResult_Okay = EMessageBoxButton.eButton_OK;
	}

	public static class EResultStyle
	{
		public const EMessageBoxButton OK = EMessageBoxButton.eButton_OK;
	}

	public static class CommonButtonCode
	{
		public const EMessageBoxButton YES = EMessageBoxButton.eButton_Yes;
		public const EMessageBoxButton NO = EMessageBoxButton.eButton_No;
	}

	public UILabel m_LblTitle;
	public UILabel m_LblText;
	public GameObject m_BtnOk;
	public GameObject m_BtnCancel;
	public GameObject m_BtnYes;
	public GameObject m_BtnNo;
	// the box's background, taking the taps meant for what is behind a modal box
	public Collider m_ModalBg;

	// the button chosen
	public EMessageBoxButton result = EMessageBoxButton.eButton_None;

	private OnEndModal m_OnEndModal = null;
	private object m_UserContext = null;
	private object m_EventReceiver = null;
	private bool m_PlaySe = true;
	private NvCommonUIManager m_Owner = null;

	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		m_LblTitle = Part(m_LblTitle, "m_LblTitle");
		m_LblText = Part(m_LblText, "m_LblText");
		m_BtnOk = Button(m_BtnOk, "m_BtnOk", "OnOkClicked");
		m_BtnCancel = Button(m_BtnCancel, "m_BtnCancel", "OnCancelClicked");
		m_BtnYes = Button(m_BtnYes, "m_BtnYes", "OnYesClicked");
		m_BtnNo = Button(m_BtnNo, "m_BtnNo", "OnNoClicked");
	}

	private UILabel Part(UILabel label, string partName)
	{
		if (label == null)
		{
			GameObject go = new GameObject(partName);
			go.transform.parent = transform;
			label = go.AddComponent<UILabel>();
		}
		return label;
	}

	// the button object sends its click to the box
	private GameObject Button(GameObject btn, string partName, string functionName)
	{
		if (btn == null)
		{
			btn = new GameObject(partName);
			btn.transform.parent = transform;
		}
		UIButtonMessage message = btn.GetComponent<UIButtonMessage>();
		if (message == null)
		{
			message = btn.AddComponent<UIButtonMessage>();
		}
		message.target = gameObject;
		message.functionName = functionName;
		message.trigger = UIButtonMessage.Trigger.OnClick;
		return btn;
	}

	// What the box shows and whom it tells (NvCommonUIManager.showMessageBox).
	public void SetMessage(NvCommonUIManager owner, string text, string title, EMessageBoxStyle style, OnEndModal callback,
		bool modal, bool playSe, object userContext, object eventReceiver)
	{
		m_Owner = owner;
		m_OnEndModal = callback;
		m_UserContext = userContext;
		m_EventReceiver = eventReceiver;
		m_PlaySe = playSe;
		result = EMessageBoxButton.eButton_None;

		m_LblText.text = text;
		m_LblTitle.text = title;
		NGUITools.SetActive(m_LblTitle.gameObject, !string.IsNullOrEmpty(title));
		NGUITools.SetActive(m_BtnOk, style == EMessageBoxStyle.eStyle_OkayOnly || style == EMessageBoxStyle.eStyle_OkayCancel);
		NGUITools.SetActive(m_BtnCancel, style == EMessageBoxStyle.eStyle_OkayCancel);
		NGUITools.SetActive(m_BtnYes, style == EMessageBoxStyle.eStyle_YesNo);
		NGUITools.SetActive(m_BtnNo, style == EMessageBoxStyle.eStyle_YesNo);
		if (m_ModalBg != null)
		{
			m_ModalBg.enabled = modal;
		}
	}

	void OnOkClicked()
	{
		Choose(EMessageBoxButton.eButton_OK);
	}

	void OnCancelClicked()
	{
		Choose(EMessageBoxButton.eButton_Cancel);
	}

	void OnYesClicked()
	{
		Choose(EMessageBoxButton.eButton_Yes);
	}

	void OnNoClicked()
	{
		Choose(EMessageBoxButton.eButton_No);
	}

	// the result goes to the caller, then the box closes
	private void Choose(EMessageBoxButton button)
	{
		if (!isOpened || result != EMessageBoxButton.eButton_None)
		{
			return;
		}
		result = button;
		if (m_PlaySe)
		{
			NvSoundController sound = Singlton.getInstance("NvSoundController") as NvSoundController;
			if (sound != null)
			{
				sound.PlaySe("se_click", false);
			}
		}
		try
		{
			if (m_OnEndModal != null)
			{
				m_OnEndModal((int)button, m_UserContext);
			}
		}
		finally
		{
			closeDialog();
		}
	}

	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		GameObject receiver = m_EventReceiver as GameObject;
		if (receiver == null && m_EventReceiver is Component)
		{
			receiver = (m_EventReceiver as Component).gameObject;
		}
		if (receiver != null)
		{
			receiver.SendMessage("OnDlgClose", this, SendMessageOptions.DontRequireReceiver);
		}
		if (m_Owner != null)
		{
			m_Owner.OnMessageBoxClosed(this);
		}
	}
}
