/*
 * Shows a friend met during a raid boss event and handles the friend greeting. When the dialog's
 * in-effect starts, it fills the friend frame, portrait and greeting text from m_Msg. A greet
 * click sends a single request through the raid area model. The reply's reward list then plays in
 * an item-use popup, one item at a time or all together. The popup's OK buttons, or the close
 * button, end the dialog through OnOver. mRewardList and mRewardNum are shared between the reply
 * handler and the OK handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvRaidBossRewardFriendDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	public CommonUITexture mTextureFriend;
	public NvRaidBossPlayerFrame mPlayerFrame;
	public UILabel mLblDesc;
	public NvUIButton mBtnClose;
	//DECLARE ELEMENT COLLECTOR END
	
	private MsgTrigRaidBossFriendGreet mMsgFriendGreet; 
	
	private NvRaidBossController mRaidBossCtrler;
	private NvCommonUIManager mCommonUIManager;
	private NvLocalizationManager mLocalMgr;
	private NvUIDialogBase mMsgBox;
	
	private List<NvItemInfo> mRewardList = new List<NvItemInfo>();
	private int mRewardNum = -1;
	/// <summary>
	/// Reset in OnDlgInit and set by the first greet click, so each opening sends at most one greet
	/// request.
	/// </summary>
	bool isGreeted = false;
	
	public string itemUseMsgUrl;
	public GameObject mItemUseMsgPerfab;
	private NvItemUseMessage mItemUseMsg = null;

	//*********************状态 隶属数据********************************
	
	#region NvUIDialogBase


	#region init
	protected override void OnDlgCreate ()
	{
		base.OnDlgCreate ();
		//DO INIT BASE BEGIN

		//DO INIT BASE END
				
		//DO SELF INIT BEGIN
		mRaidBossCtrler = FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;	
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		mBtnClose.eventOnClick += new OnElementTriggered(onBtnCloseClicked);

		// The prefab is loaded from itemUseMsgUrl only when none is assigned in the inspector.
		if (mItemUseMsgPerfab == null)
			mItemUseMsgPerfab = NvGlobalFunc.ResourceLoad(itemUseMsgUrl) as GameObject;
		
		
		// One popup is created for each dialog creation and parented under the system UI camera.
		// Any UIPanel on it is removed. Its single and multi OK buttons call back into this
		// dialog.
		GameObject itemUseMsgObj = Utility.Instantiate(mItemUseMsgPerfab) as GameObject;
		itemUseMsgObj.name = mItemUseMsgPerfab.name;
		if (itemUseMsgObj.GetComponent<UIPanel>() != null)
			GameObject.Destroy(itemUseMsgObj.GetComponent<UIPanel>());
		itemUseMsgObj.transform.parent = mCommonUIManager.SystemUICameraTransform;
		mItemUseMsg = itemUseMsgObj.GetComponent<NvItemUseMessage>();
		mItemUseMsg.init(mCommonUIManager);
		mItemUseMsg.mBtnOk.eventOnClick += new OnElementTriggered(OnItemUseOk);
		mItemUseMsg.mBtnMultiOK.eventOnClick += new OnElementTriggered(OnItemAllUseOk);
		mItemUseMsg.setVisible(false);
		//DO SELF INIT END
	}
	
	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		
		mItemUseMsg.setVisible(false);
		isGreeted = false;
	}
	
	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		
		// Filled only on the in-effect, and only when the message holds a meet_friend. SetDlgInfo
		// dereferences meet_friend without checking it.
		if(effect == EDialogEffect.in_effect && m_Msg != null && m_Msg.meet_friend != null)
		{
			SetDlgInfo();
		}
	}
	
	private void SetDlgInfo()
	{
		if(mPlayerFrame != null)
		{
			mPlayerFrame.SetFrameInfo(m_Msg.meet_friend);
		}

		mTextureFriend.ChangePortraitTexture(Utility.GetPlayerPortraitContextName(m_Msg.meet_friend.school, m_Msg.meet_friend.gender));
		mLblDesc.text = m_Msg.GetDictDesc(m_Msg.greet_desc_id);
	}
	#endregion
	#endregion
	
	#region network
	/// <summary>
	/// Reply handler. It releases the lock taken by the request and rebuilds the reward list from
	/// greet_reward. One reward uses Play, several use PlayMulti, and none only logs a warning. It
	/// then locks again; only the popup OK handlers unlock.
	/// </summary>
	public void OnReceiveFriendGreet(object mobj)
	{
		MsgTrigRaidBossFriendGreet iMsg = mobj as MsgTrigRaidBossFriendGreet;
		mMsgFriendGreet = iMsg;
		this.Unlock();
		
		mRewardList.Clear();
		mRewardList = mRaidBossCtrler.m_RaidAreaModel.UpdateRewardList(mMsgFriendGreet.greet_reward,mMsgFriendGreet);
		mRewardNum = 0;
		
		mItemUseMsg.setVisible(false);
		// Because mRewardNum was just set to 0, this test means "the list is not empty".
		if(mRewardList.Count > mRewardNum)
		{	
			if (mRewardList.Count == 1)
				mItemUseMsg.Play (mRewardList[0]);
			else
				mItemUseMsg.PlayMulti(mRewardList);
		} else
		{
			Utility.DebugLogWarning("=====> reward list is empty", null, false);
		}
		
		mMsgBox = null;
		
		this.Lock();
	}
	
	private void RequestFriendGreet()
	{
		if(m_Msg != null)
		{
			this.Lock();
			mMsgFriendGreet = null;
			// Sends m_Msg.checksum and routes the reply to OnReceiveFriendGreet. The dialog stays
			// locked until the reply arrives.
			mRaidBossCtrler.m_RaidAreaModel.RequestRaidBossFriendGreet(this, m_Msg.checksum, new NvRaidBossModel.delegateOnReceiveMsg(OnReceiveFriendGreet), true);
		}
	}
	#endregion
	
	//dlg relevant
	private void onBtnCloseClicked(object sender,object context)
	{
        // Ends the dialog without waiting for any reward popup.
        mItemUseMsgPerfab = null;
		OnOver();
	}
	
	private void OnFriendGreetClicked()
	{
		// The click sound plays on every press, but only the first press per opening sends a
		// request.
		m_SoundCtr.PlaySe( "se_click" , false );
		if (!isGreeted)
		{
			isGreeted = true;
			RequestFriendGreet();
		}
	}

	private void OnItemUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);

		// Steps to the next reward. With one reward, mRewardNum goes from 0 to 1, and 1 < 1 is
		// false, so the dialog unlocks and closes.
		mRewardNum ++;
		if (mRewardNum < mRewardList.Count)
		{
			mItemUseMsg.Play(mRewardList[mRewardNum]);
			return;
		}

        mItemUseMsgPerfab = null;
		
		this.Unlock();
		OnOver();
	}

	/// <summary>
	/// The multi OK dismisses every reward at once, then unlocks and closes.
	/// </summary>
	private void OnItemAllUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);

        mItemUseMsgPerfab = null;
		
		this.Unlock();
		OnOver();
	}
}
