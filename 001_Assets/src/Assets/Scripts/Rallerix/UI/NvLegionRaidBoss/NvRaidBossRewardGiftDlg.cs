/*
 * Turns the raid message's reward into items when the player presses Ensure. The items play in an
 * item-use popup created when the dialog is created. The popup's OK buttons step through the items
 * or finish, and finishing unlocks the dialog and ends it with OnOver. An empty reward list shows
 * an OK-only message box instead, whose callback closes and unlocks. mRewardList and mRewardNum
 * are shared between the Ensure handler and the OK handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvRaidBossRewardGiftDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	public NvUIButton mBtnEnsure;
	//DECLARE ELEMENT COLLECTOR END
	
	private NvRaidBossController mRaidBossCtrler;
	private NvCommonUIManager mCommonUIManager;
	private NvUIDialogBase mMsgBox;
	private NvLocalizationManager mLocalMgr;
	
	private List<NvItemInfo> mRewardList = new List<NvItemInfo>();
	/// <summary>
	/// Stays -1 until Ensure sets it to 0. After that, OnItemUseOk uses it as the index of the
	/// reward on show.
	/// </summary>
	private int mRewardNum = -1;
	
	public string itemUseMsgUrl;
	public GameObject mItemUseMsgPerfab;
	private NvItemUseMessage mItemUseMsg = null;
	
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
		mBtnEnsure.eventOnClick += new OnElementTriggered(OnEnsureClicked);

		if (mItemUseMsgPerfab == null)
			mItemUseMsgPerfab = NvGlobalFunc.ResourceLoad(itemUseMsgUrl) as GameObject;
		
		
		// One popup is created for each dialog creation and parented under the system UI camera,
		// with any UIPanel removed. Its OK buttons call back into this dialog.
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
    }
	#endregion
	#endregion

	private void OnItemUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);

		// Advances through the list. For example, with 2 rewards the index goes from 0 to 1 and
		// Play shows the second. A further OK makes it 2, which is past the end, so the dialog
		// unlocks and closes.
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
	
	private void OnItemAllUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);

        mItemUseMsgPerfab = null;
		
		this.Unlock();
		OnOver();
	}

	private void OnEnsureClicked(object sender, object context)
	{
		if(m_Msg != null)
		{
			// Acts only when at least one reward is present. progress_reward takes precedence over
			// case_reward_1 when both are set.
			if(m_Msg.case_reward_1 != null || m_Msg.progress_reward != null)
			{
				m_SoundCtr.PlaySe( "se_click" , false );
				mRewardList.Clear();
				if(m_Msg.progress_reward != null)
				{
					mRewardList = mRaidBossCtrler.m_RaidAreaModel.UpdateRewardList(m_Msg.progress_reward,m_Msg);
				}
				else
				{
					mRewardList = mRaidBossCtrler.m_RaidAreaModel.UpdateRewardList(m_Msg.case_reward_1,m_Msg);
				}

				mRewardNum = 0;
				mItemUseMsg.setVisible(false);
				if(mRewardList.Count > mRewardNum)
				{	
					if (mRewardList.Count == 1)
						mItemUseMsg.Play (mRewardList[0]);
					else
						mItemUseMsg.PlayMulti(mRewardList);
				} else
				{
					// Logs the count, then shows the localized "MsgItemNoUseInfo" text. Its
					// callback closes and unlocks the dialog.
					Utility.DebugLogError("===>>>>mRewardList: " + mRewardList.Count, null, false);
					mCommonUIManager.showMessageBox(mLocalMgr.GetValue("MsgItemNoUseInfo"),
						string.Empty, 
						NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
						delegate(int number,System.Object obj) {
							OnOver();
							this.Unlock();
						},false,true,null,null,false);
				}
				mMsgBox = null;

				// Locks after both branches. The popup OK handlers or the message box callback
				// release the lock.
				this.Lock();
			}
		}
	}
}
