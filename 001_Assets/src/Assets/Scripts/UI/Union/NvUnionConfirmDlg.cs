/*
 * Runs a guild confirmation popup whose buttons depend on the dialog type given to Open. Open
 * stores the type, target id and extra data, and Update then steps a state machine: it waits a few
 * frames, shows the widgets that suit the type, plays the in animation and reaches Opened. Close
 * runs the same path with the out animation and finally deactivates the animated object. Each
 * button callback plays a click sound and passes the stored id to a handler installed by one of
 * the three SetEventHandler methods. States advance by incrementing the enum, so the declared
 * order of NvUnionConfirmState matters.
 */
using UnityEngine;

public class NvUnionConfirmDlg : NvUIBase {
	
	
	/// <summary>
	/// Update moves WillOpen to Opening to Opened and WillClose to Closing to Closed with ++mState,
	/// so these members must stay adjacent and in this order.
	/// </summary>
	public enum NvUnionConfirmState
	{
		Null = 0,
		WillOpen,
		Opening,
		Opened,
		WillClose,
		Closing,
		Closed,
	}
	
	public enum NvUnionConfirmNetworkRet
	{
		Null = 0,
		eRetSuccess,
		eRetFail,
	}
	
	
	
	private NvUnionConfirmState mState = NvUnionConfirmState.Closed;
	public Animation	mAnim;
	
	
	private NvUnion mUnionBase;
	private NvUnionConfirmNetworkRet mNetRet;
	
	/// <summary>
	/// Set only by Open: mType chooses which widgets the visibility callback leaves alone, mId is
	/// passed to every click handler, and mData is read by OnViewMember.
	/// </summary>
	private NvUnion.UnionConfirmDlg mType;
	private int mId;
	private object mData;
	
	// Use this for initialization
	void Start () {
		mUnionBase = Singlton.getInstance("NvUnion") as NvUnion;
	}
	
	/// <summary>
	/// Frame counter for the WillOpen and WillClose states; Open and Close reset it to 0.
	/// </summary>
	private int mWaitT = 0;
	// Update is called once per frame
	void Update () {
		
		switch(mState)
		{
		case NvUnionConfirmState.WillOpen:
		case NvUnionConfirmState.WillClose:
			// Starting from 0, this branch takes the frames where the counter is 0, 1 and 2, so
			// the animation starts on the fourth Update after Open or Close.
			if(mWaitT <= 2)
			{
				++mWaitT;
				break ;
			}
			// If mAnim is null, the state never leaves WillOpen or WillClose.
			if(mAnim != null)
			{
				string animName = mState == NvUnionConfirmState.WillOpen ? "common_in" : "common_out";
				if(mState == NvUnionConfirmState.WillOpen)
				{
					// Passes true to the callback for the dialog's transforms, which turns on the
					// widgets that suit mType after Open deactivated the animated object.
					Utility.enumWidgets(this.transform, _setUnionConfirmVisibleCallback, true);
				}
				mAnim.Play(animName);
				
				// Next State 
				++mState;
			}
			
			
			break;
		case NvUnionConfirmState.Opening:
		case NvUnionConfirmState.Closing:
			
			if(mAnim != null)
			{
				string animName = mState == NvUnionConfirmState.Opening ? "common_in" : "common_out";
				// The state advances only once the clip has stopped; on Closing the animated
				// object is also deactivated, and the dialog then ends in Closed.
				if(mAnim.IsPlaying (animName) == false)
				{
					if(mState == NvUnionConfirmState.Closing)
					{
						mAnim.gameObject.SetActiveRecursively(false);
					}
					// Next State 
					++mState;
				}
			}
			
			break;
			
		default:
			break;
		}
		
		
	}

	public delegate void OnClickEventHandler1(int id);
	public delegate void OnClickEventHandler2(int id, GuildPosition pos);
	public event OnClickEventHandler1 m_ClickViewEventHandler;
	public event OnClickEventHandler1 m_ClickApplyEventHandler;
	public event OnClickEventHandler1	m_ClickAgreeEventHandler;
	public event OnClickEventHandler1	m_ClickRejectEventHandler;
	public event OnClickEventHandler2	m_ClickAssignEventHandler;
	public event OnClickEventHandler1	m_ClickKickEventHandler;
	
	
	/// <summary>
	/// Open is ignored unless the dialog is fully Closed. Deactivating the object keeps the widgets
	/// hidden during the wait frames.
	/// </summary>
	public void Open(NvUnion.UnionConfirmDlg type, int id, object data)
	{
		if(mState == NvUnionConfirmState.Closed)
		{
			mType = type;
			mId = id;
			mData = data;
			
			mAnim.gameObject.SetActiveRecursively(false);
			
			// Next State
			mState = NvUnionConfirmState.WillOpen;
			
			mWaitT = 0;
		}
	}
	
	public void Close()
	{
		// Close is ignored unless the dialog is fully Opened, so a call made while it is still
		// animating in has no effect.
		if(mState == NvUnionConfirmState.Opened)
		{
			// Next State
			mState = NvUnionConfirmState.WillClose;
			
			mWaitT = 0;
		}
	}
	/// <summary>
	/// Skips the animation and forces Closed from any state.
	/// </summary>
	public void CloseImmed()
	{
		mAnim.gameObject.SetActiveRecursively(false);
		mState = NvUnionConfirmState.Closed;
	}
	
	public bool isOpened()
	{
		return mState == NvUnionConfirmState.Opened;
	}
	
	public bool isClosed()
	{
		return mState == NvUnionConfirmState.Closed;
	}
	
	/// <summary>
	/// Each SetEventHandler method assigns rather than adds, so it replaces any handlers set
	/// earlier for those buttons.
	/// </summary>
	public void SetEventHandlerLIST(OnClickEventHandler1 handler1, OnClickEventHandler1 handler2)
	{
		m_ClickViewEventHandler = handler1;
		m_ClickApplyEventHandler = handler2;
	}
	
	public void SetEventHandlerMAIN(OnClickEventHandler2 handler1, OnClickEventHandler1 handler2)
	{
		m_ClickAssignEventHandler = handler1;
		m_ClickKickEventHandler = handler2;
	}
	
	public void SetEventHandlerMANAGE(OnClickEventHandler1 handler1, OnClickEventHandler1 handler2)
	{
		m_ClickAgreeEventHandler = handler1;
		m_ClickRejectEventHandler = handler2;
	}
	
	/// <summary>
	/// Every handler gets the id that was passed to the last Open.
	/// </summary>
	public void OnViewGuild()
	{
		Utility.DebugLog("OnViewGuild");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickViewEventHandler != null)
		{
			m_ClickViewEventHandler(mId);
		}
	}

	
	public void OnApply()
	{
		Utility.DebugLog("OnApply");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickApplyEventHandler != null)
		{
			m_ClickApplyEventHandler(mId);
		}
	}
	
	public void OnViewMember()
	{
		Utility.DebugLog("OnViewMember");
		// Goes straight to NvUnion with no sound or handler; mData must be non-null, because
		// ToString is called on it.
		mUnionBase.OpenCharaDetail(mId, mData.ToString());
	}
	
	public void OnAssignToVP()
	{
		Utility.DebugLog("OnAssignToVP");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickAssignEventHandler != null)
		{
			// One assign handler serves both buttons; the position argument tells them apart (VP
			// here, Member in OnAssignToMember).
			m_ClickAssignEventHandler(mId, GuildPosition.VP);
		}
	}
	
	public void OnAssignToMember()
	{
		Utility.DebugLog("OnAssignToMember");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickAssignEventHandler != null)
		{
			m_ClickAssignEventHandler(mId, GuildPosition.Member);
		}
	}
	
	public void OnKick()
	{
		Utility.DebugLog("OnKick");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickKickEventHandler != null)
		{
			m_ClickKickEventHandler(mId);
		}
	}
	
	public void OnAgree()
	{
		Utility.DebugLog("OnAgree");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickAgreeEventHandler != null)
		{
			m_ClickAgreeEventHandler(mId);
		}
	}
	
	public void OnReject()
	{
		Utility.DebugLog("OnReject");
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click",false);
		if(m_ClickRejectEventHandler != null)
		{
			m_ClickRejectEventHandler(mId);
		}
	}
	
	/// <summary>
	/// Turns the common loading indicator and the input baffle on or off together.
	/// </summary>
	void _lock(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}
	
	/// <summary>
	/// Visibility callback: transforms named in the branches below for the current type return true
	/// before any change. MAIN3 moves btn_view and btn_kick first. Everything else is shown or
	/// hidden by flag.
	/// </summary>
	private bool _setUnionConfirmVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		string item = (tr.gameObject as GameObject).name;
		
		if(mType == NvUnion.UnionConfirmDlg.LIST)
		{
			// For LIST, ButtonObj2 and ButtonObj3 are left as they are.
			if(item == "ButtonObj2" || item == "ButtonObj3")
			{
				return true;
			}
		}
		else if(
				mType == NvUnion.UnionConfirmDlg.MAIN1 || 
				mType == NvUnion.UnionConfirmDlg.MAIN2 || 
				mType == NvUnion.UnionConfirmDlg.MAIN3)
		{
			// All three MAIN types leave ButtonObj1 and ButtonObj2 alone. MAIN1 also leaves
			// btn_assign2, MAIN2 leaves btn_assign1, and MAIN3 leaves both.
			if(item == "ButtonObj1" || item == "ButtonObj2")
			{
				return true;
			}
		
			if(mType == NvUnion.UnionConfirmDlg.MAIN1)
			{
				if(item == "btn_assign2")
				{
					return true;
				}
			}
			else if(mType == NvUnion.UnionConfirmDlg.MAIN2)
			{
				if(item == "btn_assign1")
				{
					return true;
				}
			}
			else if(mType == NvUnion.UnionConfirmDlg.MAIN3)
			{
				if(item == "btn_assign1" || item == "btn_assign2")
				{
					return true;
				}
				
				if(item == "btn_view")
				{
					// In MAIN3 the view and kick buttons are placed at y -60 and y 60. They then
					// fall through and are made visible like any other widget.
					tr.gameObject.transform.localPosition = new Vector3(0, -60, -30);
				}
				
				if(item == "btn_kick")
				{
					tr.gameObject.transform.localPosition = new Vector3(0, 60, -30);
				}
				
			}
		}
		else if(mType == NvUnion.UnionConfirmDlg.MANAGE)
		{
			// For MANAGE, ButtonObj1 and ButtonObj3 are left as they are.
			if(item == "ButtonObj1" || item == "ButtonObj3")
			{
				return true;
			}
		}
		
		// A transform carrying NvUIBase sets its own visibility, and the callback returns true for
		// it.
		NvUIBase uiBaseObj = tr.GetComponent<NvUIBase>();
		if(uiBaseObj != null)
		{
			uiBaseObj.setVisible(flag);
			return true;
		}
		
		// The collider follows the flag along with the active state, so a widget that is turned
		// off also stops taking clicks.
		if(tr.collider != null)
		{
			tr.collider.enabled = flag;
		}
		tr.gameObject.active = flag;
		
		return false;
	}
}
