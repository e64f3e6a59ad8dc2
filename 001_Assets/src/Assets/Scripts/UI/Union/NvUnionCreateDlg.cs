/*
 * Drives the guild creation dialog through a per-frame state machine: animated open and close, a
 * profanity check of the name and bulletin, then a guild-create network request. OnOK gates the
 * flow in a fixed order. Too few coins opens the charge flow, an unedited name shows a message,
 * and the editor skips the profanity check. Network callbacks write mNetRet, which WaitCreate
 * polls. On success the new guild_id goes onto the current player and a message box is shown whose
 * OK switches NvUnion to its MAIN dialog. A gray label colour marks placeholder text, which is
 * treated as empty.
 */
using UnityEngine;
using System.Collections;
using Ixdalor;

public class NvUnionCreateDlg : NvUIBase 
{
	/// <summary>
	/// Update advances several steps with ++mState: WillOpen to Opening to Opened, WillClose to
	/// Closing to Closed, WillCreateGuild to WaitCreate, and WillCheck to WaitCheck. The member
	/// order must therefore stay as declared.
	/// </summary>
	public enum NvUnionCreateState
	{
		Null = 0,
		WillOpen,
		Opening,
		Opened,
		WillClose,
		Closing,
		Closed,
		WillCreateGuild, // User Create a Guild
		WaitCreate,
		WillCheck, 
		WaitCheck,
	}
	
	/// <summary>
	/// Coin cost checked by OnOK. For example, a player with 150 coins is below 200 and is sent to
	/// Charge instead of creating.
	/// </summary>
	public static int CREATE_GUILD_COIN = 200;
	
	public enum NvUnionCreateNetworkRet
	{
		Null = 0,
		eRetSuccess,
		eRetFail,
	}
	
	private NvUnionCreateState mState = NvUnionCreateState.Closed;
	public Animation mAnim;
	public UILabel mWarning;
	public UILabel mName;
	public UILabel mBulletin;
	
	private NvUnion mUnionBase;
	
	/// <summary>
	/// Reset to Null when the create request is sent; the network callbacks set Success or Fail,
	/// and WaitCreate polls it.
	/// </summary>
	private NvUnionCreateNetworkRet mNetRet;
	
	private ChargeSceneController mChargeSceneCtrl;
	private NvPlayerManager mPlayerMgr;
	private NvPlayer mPlayer;
	private NvLocalizationManager mLocalMgr;
	
	// Use this for initialization
	void Start () 
	{
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		// The current player is captured here and refreshed only by the charge-complete handler.
		mWarning.text = mLocalMgr.GetValue("GuildCreateWarning");
		
		// Normal state
		mState = NvUnionCreateState.Closed;
		
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
		
		mChargeSceneCtrl = mPlayerMgr.ChargeController;
		mUnionBase = Singlton.getInstance("NvUnion") as NvUnion;
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(mState)
		{
		case NvUnionCreateState.WillOpen:
		case NvUnionCreateState.WillClose:
			// Unlike the confirm dialog, this starts at once, and each open reactivates the object
			// and restores the placeholder texts.
			if(mAnim != null)
			{
				string animName = mState == NvUnionCreateState.WillOpen ? "common_in" : "common_out";
				if(mState == NvUnionCreateState.WillOpen)
				{
					mAnim.gameObject.SetActiveRecursively(true);
					default_ui();
				}
				mAnim.Play(animName);
				
				// Next State 
				++mState;
			}
			break;
		case NvUnionCreateState.Opening:
		case NvUnionCreateState.Closing:
			
			if(mAnim != null)
			{
				string animName = mState == NvUnionCreateState.Opening ? "common_in" : "common_out";
				if(mAnim.IsPlaying (animName) == false)
				{
					if(mState == NvUnionCreateState.Closing)
					{
						mAnim.gameObject.SetActiveRecursively(false);
					}
					// Next State 
					++mState;
				}
			}
			break;
			
			
		case NvUnionCreateState.WillCreateGuild:
			// Locks the screen before posting; both network callbacks unlock it.
			_lock(true);
			_request_create_guild();
			mNetRet = NvUnionCreateNetworkRet.Null;
			
			++mState;
			break;
		case NvUnionCreateState.WaitCreate: // User Create a Guild
			
			// WaitCreate holds until a callback reports. Either result returns to Opened, so the
			// dialog stays up, and success also shows the message box.
			if(mNetRet == NvUnionCreateNetworkRet.eRetSuccess)
			{
				string str = mLocalMgr.GetValue("GuildCreateSuccess");
				NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
				commonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, on_success_ok, true);
				mState = NvUnionCreateState.Opened;
			}
			else if(mNetRet == NvUnionCreateNetworkRet.eRetFail)
			{
				mState = NvUnionCreateState.Opened;
			}
			
			break;
		case NvUnionCreateState.WillCheck: // Filter Name, Notes
			// Gray means placeholder, so untouched fields are checked as empty; name and bulletin
			// are joined with a space into one check.
			string name = mName.color == Color.gray ? string.Empty : mName.text;
            string note = mBulletin.color == Color.gray ? string.Empty : mBulletin.text;
			
			IxdalorProfanity.checkProfanity(name + " " + note, OnProfanitySuccess, OnProfanityError);

			// WaitCheck does nothing itself; only the profanity callbacks move the state on.
			++mState;
			
			break;
		case NvUnionCreateState.WaitCheck:
			break;
		}
	}

	public void Open()
	{
		if(mState == NvUnionCreateState.Closed)
		{
			// Next State
			mState = NvUnionCreateState.WillOpen;
		}
	}
	
	public void Close()
	{
		if(mState == NvUnionCreateState.Opened)
		{
			// Next State
			mState = NvUnionCreateState.WillClose;
		}
	}
	
	public void CloseImmed()
	{
		mAnim.gameObject.SetActiveRecursively(false);
		mState = NvUnionCreateState.Closed;
	}
	
	public bool isOpened()
	{
		return mState == NvUnionCreateState.Opened;
	}
	
	public bool isClosed()
	{
		return mState == NvUnionCreateState.Closed;
	}

	public void OnOK()
	{
		// Works only in Opened. The coin check comes before the name check, so a player short of
		// coins goes to Charge even without a name.
		if(mState == NvUnionCreateState.Opened)
		{
			// Check Change
			bool changeName = mName.color != Color.gray;

			if(NvUnionCreateDlg.CREATE_GUILD_COIN > mPlayer.mCoin)
			{
				Charge();
			}
			else if(!changeName)
			{
				string str = mLocalMgr.GetValue("GuildCreateNoName");
				NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
				commonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
			}
			else if(Application.isEditor)
			{
				// In the editor the profanity check is skipped and creation starts directly.
				mState = NvUnionCreateState.WillCreateGuild;
			}
			else
			{
				mState = NvUnionCreateState.WillCheck;
			}
		}
	}
	
	public void OnCancel()
	{
		if(mState == NvUnionCreateState.Opened)
		{
			Close();
		}
	}
	
	/// <summary>
	/// Puts the placeholder texts in gray, the colour that OnOK, WillCheck and the request builder
	/// treat as unedited.
	/// </summary>
	private void default_ui()
	{
		string defaultName = mLocalMgr.GetValue("GuildCreateDefaultName");
		mName.color = Color.gray;
		mName.text = defaultName;
		
		string defaultBulletin = mLocalMgr.GetValue("GuildCreateDefaultBulletin");
		mBulletin.color = Color.gray;
		mBulletin.text = defaultBulletin;
	}
	
	private void on_success_ok(int result, object userContext)
	{
		// Ignores its arguments and hands control to the MAIN dialog of NvUnion.
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN);
	}
	
	private void Charge()
	{
		// If the controller is still missing, ASyncBuy is started by name and polls for it;
		// otherwise the charge starts at once.
		if(mChargeSceneCtrl == null)
		{
			mChargeSceneCtrl = mPlayerMgr.ChargeController;
			if(mChargeSceneCtrl == null)
			{
				StartCoroutine("ASyncBuy", 0);
				return ;
			}
		}
		
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null) 
		{
			// Removing the handler before adding it keeps a single subscription however often
			// Charge runs.
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		mChargeSceneCtrl.InsuffientNCoin();
	}
	
	IEnumerator ASyncBuy(int flag)
	{
		// Polls once per frame end with no time limit until the player manager supplies a charge
		// controller.
		while(mChargeSceneCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			mChargeSceneCtrl = mPlayerMgr.ChargeController;
		}
		
		// controller init wait.
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null) 
		{
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		mChargeSceneCtrl.InsuffientNCoin();
	}
	
	void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK (string message)
	{
		// Refreshes the cached player after a charge, so the next OnOK compares the updated coin
		// count.
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
	}
	
	void _request_create_guild()
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		
		string changeName = mName.color == Color.gray ? string.Empty : mName.text;
		string changeBulletin = mBulletin.color == Color.gray ? string.Empty : mBulletin.text;
		
		arg.addField("guild_name", changeName);
		arg.addField("out_message", changeBulletin);

		NvNetworkHandler.getInstance().postCommand(
				(uint)(NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_CREATE), 
				arg, 
				_on_createguild_OK, 
				_on_guildcreate_Failed
		);
	}
	
	void _on_createguild_OK(uint msgId, object obj, object userObj)
	{
	 	// Unlock happens first, so the screen is released on every outcome.
	 	_lock(false);
		
		MsgBase msg = obj as MsgBase;
        if (obj == null || msg.isSuccess == false)
        {
            mNetRet = NvUnionCreateNetworkRet.eRetFail;
            return;
        }
		NetworkUtils.ENetworkCmd cmdId = (NetworkUtils.ENetworkCmd)(int)msgId;
		// A reply carrying any other command id is logged and counted as a failure.
		if (cmdId == NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_CREATE)
		{
			_process_unioncreate_data(obj as MsgGuildCreateData);
			mNetRet = NvUnionCreateNetworkRet.eRetSuccess;
		}
		else
		{
			Utility.DebugLogWarning("eNC_MSG_UNIONCREATE recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionCreateNetworkRet.eRetFail;
		}
    }

	void _on_guildcreate_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionCreateNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage);
	}
	
	void _process_unioncreate_data(MsgGuildCreateData data)
	{
		// Stores the new guild id on the cached player; the reply is dropped if no player was
		// cached.
		if(mPlayer != null)
		{
			mPlayer.guild_id = data.guild_id;
		}
	}

	void _lock(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}
	
	// ixdalor Profanity Callback
	void OnProfanitySuccess(bool bProfanity)
	{
		// Workaround
		mState = NvUnionCreateState.Opened;
		
		NvLocalizationManager localMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		
		// The state is first set back to Opened, so WaitCheck always ends. Here true leads to
		// WillCreateGuild; false shows the text-error message and leaves the dialog Opened.
		if(bProfanity) // All Data is right.
		{
			// Next mState
			mState = NvUnionCreateState.WillCreateGuild;
		}
		else
		{
			// Error Msg
			string str = mLocalMgr.GetValue("GuildCreateTextCheckError");
			NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
			commonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
		}
	}
	
	/// <summary>
	/// A failed check is handled like rejected text: back to Opened with the same error message.
	/// </summary>
	void OnProfanityError(IxdalorError error)
	{
		// Workaround
		mState = NvUnionCreateState.Opened;
		
		// Error Msg
		string str = mLocalMgr.GetValue("GuildCreateTextCheckError");
		NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
		commonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
	}
}
