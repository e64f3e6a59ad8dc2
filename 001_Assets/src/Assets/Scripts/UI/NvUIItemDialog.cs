/*
 * Two-tab dialog, item and fuse, each backed by its own scene view. Awake plays the enter sound,
 * registers for scene-switch callbacks, hooks the animation-stop event and opens the item tab with
 * the opening clip. Tab clicks are throttled: Update grows m_Passtime up to m_LockTime, and each
 * switch resets it. Closing plays the closing clip, enables the lock collider and hands
 * WaitForDestroy with IsCanDestroy to the timer controller. WaitForDestroy then fires
 * m_EvtOnClosed once and destroys the dialog's root; a scene switch skips the animation and
 * destroys at once.
 */
using UnityEngine;
using System;
using System.Collections;

public class NvUIItemDialog : NvTimerListener,SceneSwitchListener
{
	private bool  mInited = false;
	public enum ChooseType
	{
		item = 0,
		fuse,
		max,
	}
	
	public Animation			m_Animation;
	public NvAnimListenStop		m_AnimlistenStop;
	/// <summary>
	/// Index 0 is the item tab and 1 the fuse tab; clip 0 opens the dialog and clip 1 closes it.
	/// </summary>
	public UISprite[]			m_TabBtn = new UISprite[2];
	public string[]				m_AnimClipName = new string[2];
	
	NvTutorial					mTutorial;
	public  NvItemUISceneView	m_ItemUISceneView;
	public  ItemFuseUISceneView	m_FuseUISceneView;
	
	public	BoxCollider	m_LockDownCollider;
	
	private ChooseType	m_ChooseType;
	private bool		m_IsFirstOpen = true;
    /// <summary>
    /// PlayAnim sets this and AnimStop clears it; IsCanDestroy reads it to hold destruction until
    /// the clip ends.
    /// </summary>
    public  bool		m_IsPlayAnim = false;
	private	NvTimerController	m_TimerCtr;
	private	SceneManager		mSceneMgr;
	
	public delegate void delegateOnClosedDlg( );
	
	/// <summary>
	/// Starts at 0, so tab switches are refused for the first m_LockTime seconds after opening and
	/// after each switch.
	/// </summary>
	private float				m_Passtime = 0.0f;
	private float				m_LockTime = 2.0f;
	
	public event delegateOnClosedDlg m_EvtOnClosed;
	
	protected void Awake()
	{
		
		NvSoundController mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mSoundController.PlaySe("se_enter");
		
		mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		registerCallbackListener();
		
		m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController;
		
		mInited = true;
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		
		m_AnimlistenStop.evtAnimStop += AnimStop;
		
		m_ChooseType = ChooseType.item;
		PlayAnim(true);
		// Passing false hides the fuse view one frame later through WaitForClose and leaves
		// m_IsFirstOpen true. The first tab switch then applies both views at once.
		Apply(false);
	}
	
	public void PlayAnim(bool isbegin)
	{
		int index = 0;
		if(isbegin)
			index = 0;
		else
			index = 1;
		
		m_Animation.Stop();
		// Rewinding to 0 makes the clip restart from its start even if it played before.
		m_Animation[m_AnimClipName[index]].time = 0.0f;
		m_Animation.Play(m_AnimClipName[index]);
		m_IsPlayAnim = true;
	}
	
	private void AnimStop( string animname, GameObject obj)
	{
		m_IsPlayAnim = false;
	}
	
	public bool IsPlayingAnim()
	{
		return m_IsPlayAnim;
	}
	
	public void Apply(bool isfirst)
	{
		
		if(m_ChooseType == ChooseType.item)
		{
			m_ItemUISceneView.Apply(true);
			if(isfirst)
				m_FuseUISceneView.Apply(false);
		}
		else
		{
			m_FuseUISceneView.Apply(true);
			if(isfirst)
				m_ItemUISceneView.Apply(false);
		}
		
		if(isfirst == false)
		{
			// After the first switch, the hidden view is turned off at the end of the frame rather
			// than at once.
			StartCoroutine(WaitForClose());
		}
		
		if(isfirst)
		{
			m_IsFirstOpen = false;
		}
		
		// Input unlocks once the views are applied.
		Unlock();
	}
	
	private IEnumerator WaitForClose()
	{
		yield return new WaitForEndOfFrame();
		if(m_ChooseType == ChooseType.item)
		{
			m_FuseUISceneView.Apply(false);
		}
		else
		{
			m_ItemUISceneView.Apply(false);
		}
	}
	
	public void OnDlgClose()
	{
		ClearView(true);
	}
	
	private void ClearView(bool isanim)
	{
		var mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mSoundController.PlaySe("se_quit");
		
		if(m_ItemUISceneView!=null)
		{
			m_ItemUISceneView.OnDlgClose();
			// The references are nulled so a later ClearView, such as one from a scene switch
			// during the closing clip, does not close the views twice.
			m_ItemUISceneView = null;
		}
		if(m_FuseUISceneView!=null)
		{
			m_FuseUISceneView.OnDlgClose ();
			m_FuseUISceneView = null;
		}

		NvGlobalFunc.SetLockLitTime();
		// The lock collider blocks input while the dialog closes.
		Lock();
		
		if(isanim)
		{
			PlayAnim(false);
			// IsCanDestroy returns true only after AnimStop has cleared m_IsPlayAnim.
			m_TimerCtr.SetTimer(this,WaitForDestroy,null,IsCanDestroy,null);
		}
		else
		{
			WaitForDestroy(null);
		}
	}
	
	void DestroyDlg()
	{
		ClearView(false);
	}
	
	bool IsCanDestroy(System.Object arg)
	{
		return !m_IsPlayAnim;
	}
	
	void WaitForDestroy(System.Object arg)
	{
		if(m_EvtOnClosed!=null)
		{
			m_EvtOnClosed();
			// The event is cleared after firing, so listeners run at most once even if
			// WaitForDestroy runs again.
			m_EvtOnClosed = null;
		}
		// The whole root hierarchy is destroyed, not only this object.
		GameObject.Destroy(gameObject.transform.root.gameObject);
	}
	
	public void Lock()
	{
		if(m_LockDownCollider!=null)
		{
			m_LockDownCollider.enabled = true;
		}
	}
	
	public void Unlock()
	{
		if(m_LockDownCollider!=null)
		{
			m_LockDownCollider.enabled = false;
		}
	}
	
	private void OnItemOk()
	{
		var mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mSoundController.PlaySe("se_click");
		
		// Example: a click 1.5 seconds after the last switch, under the 2.0 second lock, only
		// shows the "too fast" message.
		if(m_Passtime<m_LockTime)
		{
			string errorStr = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("OperatorTooFast");
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(errorStr,string.Empty,NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			return;
		}
		
		// Clicking the tab that is already active does nothing and keeps the timer running.
		if(m_ChooseType != ChooseType.item)
		{
			m_Passtime = 0.0f;
			m_ChooseType = ChooseType.item;
			NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0],true);
			NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1],false);
			Apply(m_IsFirstOpen);
		}
	}
	
	private void OnFuseOk()
	{
		var mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mSoundController.PlaySe("se_click");
		
		if(m_Passtime<m_LockTime)
		{
			string errorStr = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("OperatorTooFast");
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(errorStr,string.Empty,NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			return;
		}
		
		if(m_ChooseType != ChooseType.fuse)
		{
			m_Passtime = 0.0f;
			m_ChooseType = ChooseType.fuse;
			NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0],false);
			NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1],true);
			Apply(m_IsFirstOpen);
		}
	}
	
	void  Update()
	{
		if(m_Passtime<m_LockTime)
		{
			// Growth stops at m_LockTime, so the value stays bounded.
			m_Passtime += Time.deltaTime;
		}
	}
	
	void OnDestroy()
	{
		unregisterCallbackListener();
	}
	
	public void OnPreSceneSwitch(string levelName)
	{
		// A scene switch tears the dialog down without the closing animation.
		DestroyDlg();
	}
	
	public void OnSceneSwitch(string levelName)
	{
		
	}
	
	public void registerCallbackListener()
	{
		mSceneMgr.registerCallbackListener(this);
	}
	
	public void unregisterCallbackListener()
	{
		if(mSceneMgr != null)
		{
			mSceneMgr.unregisterCallbackListener(this);
		}
	}
}
