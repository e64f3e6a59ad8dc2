using UnityEngine;
using System.Collections;

// The base of the game's dialogs. A dialog is created once (OnCreated: OnDlgCreate, then it waits closed and
// hidden), opened any number of times (openDialog: shown, the open effect runs over the frames its effector's
// animation lasts, then OnDlgInit and every frame OnDlgRun while it runs) and closed (closeDialog: the close
// effect, then OnDlgClose and it is hidden again, or destroyed when m_destroyOnClose). OnDlgBeginEffect and
// OnDlgEndEffect tell the subclass when an effect starts and ends. A dialog is created and opened by the
// NvUIDialogManager of its UI root (DlgManagerOwner), by a spawner, or, placed in a scene on its own, by itself.
// Lock/Unlock enable/disable m_LockDownCollider, which covers the dialog against taps while it waits.
public class NvUIDialogBase : NvUIBase
{
	// The dialog's effects. The open effect has several names in the game's files; they are one value.
	public enum EDialogEffect
	{
		eDE_OpenEffect = 0,
		Creating = eDE_OpenEffect,
		DIALOG_EFFECT_ENTER = eDE_OpenEffect,
		BEGIN = eDE_OpenEffect,
		Opening = eDE_OpenEffect,
		in_effect = eDE_OpenEffect,

		eDE_CloseEffect = 1,
	}

	public enum EState
	{
		E_STATE_NONE = 0,		// not created yet
		E_STATE_CLOSED,			// created (or closed again), hidden
		E_STATE_OPENING,		// the open effect plays
		E_STATE_RUN,			// open
		E_STATE_CLOSING,		// the close effect plays
	}

	// The end of a modal box (NvCommonUIManager.showMessageBox): the button's result code and the caller's context.
	public delegate void OnEndModal(int result, object userContext);

	public Collider m_LockDownCollider;
	public NvUIDialogAnimate m_dialogEffector;
	public bool m_destroyOnClose = false;

	// the tab strip of the dialog (set by DialogSpawner): brought up when the dialog opens, its pages hidden when it closes
	[System.ComponentModel.DefaultValue(null)]
	public NvUITab mTab;

	private EState m_State = EState.E_STATE_NONE;
	private bool m_LoopRunning = false;

	public NvUIDialogManager DlgManagerOwner
	{
		get;
		set;
	}

	// the effector that plays the open and close effects; null: the effects are over at the next frame
	public NvUIDialogAnimate dialogEffector
	{
		get { return m_dialogEffector; }
		set { m_dialogEffector = value; }
	}

	public bool isOpened
	{
		get { return m_State == EState.E_STATE_OPENING || m_State == EState.E_STATE_RUN; }
	}

	public bool isRun
	{
		get { return m_State == EState.E_STATE_RUN; }
	}

	public bool isClosed
	{
		get { return m_State == EState.E_STATE_CLOSED || m_State == EState.E_STATE_NONE; }
	}

	public EState GetState()
	{
		return m_State;
	}

	#region life cycle

	// Creates the dialog: OnDlgCreate, then it waits closed and hidden for openDialog.
	public void OnCreated()
	{
		if (m_State != EState.E_STATE_NONE)
		{
			return;
		}
		Unlock();
		OnDlgCreate();
		m_State = EState.E_STATE_CLOSED;
		Hide();
	}

	// Opens the dialog: it is shown and the open effect starts; OnDlgInit follows when the effect is over.
	public void openDialog(int param = 0)
	{
		if (m_State == EState.E_STATE_NONE)
		{
			OnCreated();
		}
		if (m_State == EState.E_STATE_OPENING || m_State == EState.E_STATE_RUN)
		{
			return;
		}
		if (m_State == EState.E_STATE_CLOSING)
		{
			EndClose();
		}
		gameObject.SetActive(true);
		setVisible(true);
		if (mTab != null)
		{
			mTab.SetActiveTab(true);
		}
		m_State = EState.E_STATE_OPENING;
		BeginEffect(EDialogEffect.eDE_OpenEffect);
		if (m_State == EState.E_STATE_OPENING)
		{
			RunLoop();
		}
	}

	// Closes the dialog: the close effect starts; OnDlgClose follows when it is over.
	public void closeDialog()
	{
		if (m_State != EState.E_STATE_OPENING && m_State != EState.E_STATE_RUN)
		{
			return;
		}
		m_State = EState.E_STATE_CLOSING;
		BeginEffect(EDialogEffect.eDE_CloseEffect);
		if (m_State == EState.E_STATE_CLOSING)
		{
			RunLoop();
		}
	}

	// a dialog placed in a scene on its own (no manager or spawner created it) opens itself
	void Start()
	{
		if (m_State == EState.E_STATE_NONE)
		{
			OnCreated();
			openDialog(0);
		}
	}

	void OnEnable()
	{
		if (m_State == EState.E_STATE_OPENING || m_State == EState.E_STATE_RUN || m_State == EState.E_STATE_CLOSING)
		{
			RunLoop();
		}
	}

	void OnDisable()
	{
		m_LoopRunning = false;
		// hidden from outside while closing: the close is over
		if (m_State == EState.E_STATE_CLOSING)
		{
			if (m_dialogEffector != null)
			{
				m_dialogEffector.Stop();
			}
			EndClose();
		}
	}

	private void BeginEffect(EDialogEffect effect)
	{
		if (m_dialogEffector != null)
		{
			m_dialogEffector.Play(effect);
		}
		OnDlgBeginEffect(effect);
	}

	private bool IsEffectOver()
	{
		if (m_dialogEffector == null)
		{
			return true;
		}
		m_dialogEffector.UpdateEffect();
		return !m_dialogEffector.isPlaying;
	}

	// the dialog's frames while it opens, runs and closes; a hidden dialog gets through its effects at once
	private void RunLoop()
	{
		if (m_LoopRunning)
		{
			return;
		}
		if (gameObject.activeInHierarchy)
		{
			m_LoopRunning = true;
			StartCoroutine(DialogLoop());
			return;
		}
		if (m_State == EState.E_STATE_OPENING)
		{
			EndOpen();
		}
		if (m_State == EState.E_STATE_CLOSING)
		{
			EndClose();
		}
	}

	private IEnumerator DialogLoop()
	{
		while (m_LoopRunning)
		{
			yield return null;
			if (!m_LoopRunning)
			{
				yield break;
			}
			switch (m_State)
			{
				case EState.E_STATE_OPENING:
					if (IsEffectOver())
					{
						EndOpen();
					}
					break;
				case EState.E_STATE_RUN:
					OnDlgRun();
					break;
				case EState.E_STATE_CLOSING:
					if (IsEffectOver())
					{
						EndClose();
					}
					break;
				default:
					m_LoopRunning = false;
					break;
			}
		}
	}

	private void EndOpen()
	{
		m_State = EState.E_STATE_RUN;
		OnDlgEndEffect(EDialogEffect.eDE_OpenEffect);
		if (m_State == EState.E_STATE_RUN)
		{
			OnDlgInit();
		}
	}

	private void EndClose()
	{
		m_State = EState.E_STATE_CLOSED;
		m_LoopRunning = false;
		OnDlgClose();
		if (m_State != EState.E_STATE_CLOSED)
		{
			return;
		}
		Hide();
		OnDlgEndEffect(EDialogEffect.eDE_CloseEffect);
		if (m_State == EState.E_STATE_CLOSED && m_destroyOnClose)
		{
			Destroy(gameObject);
		}
	}

	private void Hide()
	{
		if (mTab != null)
		{
			mTab.SetActiveTab(false);
		}
		setVisible(false);
		gameObject.SetActive(false);
	}

	#endregion

	#region lock

	// covers the dialog against taps
	public virtual void Lock()
	{
		if (m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = true;
		}
	}

	public virtual void Unlock()
	{
		if (m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = false;
		}
	}

	#endregion

	#region the subclass's part

	// once, when the dialog is created
	protected virtual void OnDlgCreate()
	{
	}

	// each time the dialog has opened (its open effect is over)
	protected virtual void OnDlgInit()
	{
	}

	// every frame while the dialog is open
	protected virtual void OnDlgRun()
	{
	}

	// each time the dialog has closed (its close effect is over), before it is hidden
	protected virtual void OnDlgClose()
	{
	}

	// an open or close effect starts
	protected virtual void OnDlgBeginEffect(EDialogEffect effect)
	{
	}

	// an open or close effect is over
	protected virtual void OnDlgEndEffect(EDialogEffect effect)
	{
	}

	#endregion
}
