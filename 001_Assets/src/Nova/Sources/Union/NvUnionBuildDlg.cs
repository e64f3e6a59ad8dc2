/*
 * Runs the guild build dialog: a ranking of member contributions plus sign-in and donate buttons,
 * all driven by a per-frame state machine in Update. Open sets WillOpen; Update then waits a few
 * frames, plays the in-animations and asks the server for data. Network callbacks only store a
 * result in mNetRet, and the matching Wait state polls it through _process_network_ret. That
 * method returns the dialog to Opened and then refreshes the UI, opens a result popup, or shows a
 * kick or guild-error box. Signing sends its request at once, while donating first passes through
 * a confirm popup whose OK button checks the player's coins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One ranking row; the constructor and Clear set the same values, so a cleared row is
/// indistinguishable from a new one.
/// </summary>
public class UnionBuildItemInfo
{
	public int id;
	public string nick;
	public int contribute;
	
	public UnionBuildItemInfo()
	{
		id = -1;
		nick = string.Empty;
		contribute = 0 ;
	}

	public void Clear()
	{
		id = -1;
		nick = string.Empty;
		contribute = 0 ;
	}
}


public class NvUnionBuildDlg : NvUIBase
{
	
	/// <summary>
	/// Order matters: Update advances with mState += 1, so every Will state must sit directly
	/// before its follow-up (WillGetData→WaitData, WillOpen→Opening→Opened,
	/// WillClose→Closing→Closed, WillOpenConfirm→ConfirmOpening, WillCloseConfirm→ConfirmClosing,
	/// WillSign→WaitSign, WillDonate→WaitDonate); reordering members breaks those transitions.
	/// </summary>
	public enum NvUnionBuildState
	{
		Null = 0,
		
		WillGetData = 1,
		WaitData = 2,
		
		WillOpen,
		Opening,
		Opened,
		
		WillClose,
		Closing,
		Closed,
		
		WillOpenConfirm,
		ConfirmOpening,
		WillCloseConfirm,
		ConfirmClosing,
		
		WillSign,
		WaitSign,
		WillDonate,
		WaitDonate,
	}
	
	/// <summary>
	/// Written by the network callbacks; Null means no reply yet, and the Wait states keep polling
	/// while it stays Null.
	/// </summary>
	public enum NvUnionBuildDataNetworkRet
	{
		Null = 0,
		eRetSuccess,
		eRetFail,
		eRetGuildKick,
		eRetGuildError,			
	}
	
	/// <summary>
	/// Chooses which confirm panel is shown and where ConfirmClosing leads once the popup has
	/// closed.
	/// </summary>
	public enum NvUnionBuildConfirm
	{
		Null = 0,
		eDonateConfirm,
		eDonateReturn,
		eSignReturn,
	}
	
	public Animation mAnim1;
	public Animation mAnim2;
	public Animation mAnimC;
	
	public Transform mMemberGrid;
	
	public UIButton mBtnSign;
	public UIButton mBtnDonate;
	
	public UISprite mImgSign;
	public UISprite mImgDonate;
	
	public UILabel mLblCDonate;
	public UILabel mLblCWealth;
	public UILabel mLblCContribute;
	
	public UILabel mLblCSignGold;
	public UILabel mLblCSignWealth;
	public UILabel mLblCDonateContribute;
	public UILabel mLblCDonateWealth;
	
	public UILabel mLblSignDesc;
	public UILabel mLblDonateDesc;

	/// <summary>
	/// Prefab that CreateListItem clones for each ranking row.
	/// </summary>
	public UnityEngine.Object m_UnionBuildMemberObj = null;


	//======================
	
	private NvLocalizationManager mLocalMgr;
	private ChargeSceneController mChargeSceneCtrl;
	private NvPlayerManager mPlayerMgr;
	private NvPlayer mPlayer;
	private NvUnion mUnionBase;
	/// <summary>
	/// Frame counter used only by WillOpen/WillClose to delay the animation start.
	/// </summary>
	private int mWaitT;
	
	/// <summary>
	/// Starts as Closed so the first Open call is accepted.
	/// </summary>
	private NvUnionBuildState mState = NvUnionBuildState.Closed;
	private NvUnionBuildDataNetworkRet mNetRet;
	/// <summary>
	/// Guild being shown; sent with every request and compared with the server's player_guild_id to
	/// detect that the player left the guild.
	/// </summary>
	private int mGuildID;
	
	/// <summary>
	/// Title in [0], body in [1]; filled by _on_network_OK_ERROR and read later by the kick and
	/// guild-error boxes in _process_network_ret.
	/// </summary>
	private string[] mNetErrString = new string[2];
	
	/// <summary>
	/// Last server data; update_ui, update_ui_sign, update_ui_donate and OnConfirmOK all read from
	/// it.
	/// </summary>
	private UnionBuildInfo mBuildInfo = new UnionBuildInfo();
	/// <summary>
	/// Every row created so far; rows are looked up by name and reused on later refreshes instead
	/// of being recreated.
	/// </summary>
	private List<GameObject> m_ListItemList = new List<GameObject> ();
	private NvUnionBuildConfirm mCMode = NvUnionBuildConfirm.Null;
	/// <summary>
	/// Set by OnConfirmOK/OnConfirmCancel and read once the donate confirm finishes closing, to
	/// decide whether to send the donation.
	/// </summary>
	private bool mDonateConfirmOK = false;

	
	//============================================================
	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		
		mUnionBase = Singlton.getInstance ("NvUnion") as NvUnion;

		//Unit Pixle change
		Vector3 Radio = Utility.GetScreenRatio ();
		// Grid spacing is multiplied by the screen ratio, e.g. a cell width of 100 with a ratio of
		// 1.5 becomes 150, so rows stay spaced to match the scaled UI.
		UIGrid p = mMemberGrid.GetComponent<UIGrid>();
		p.cellWidth = p.cellWidth * Radio.x;
		p.cellHeight = p.cellHeight * Radio.y;

	}

	void Start()
	{
		// mChargeSceneCtrl may still be null here; Charge copes with that.
		mLocalMgr = Singlton.getInstance ("NvLocalizationManager") as NvLocalizationManager;
		
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
		mChargeSceneCtrl = mPlayerMgr.ChargeController;
	}
	
	void Update()
	{
		// Every transition happens here, one step per frame; public handlers only set a Will state
		// and let the next Update act on it.
		switch(mState)
		{
		case NvUnionBuildState.WillOpen:
		case NvUnionBuildState.WillClose:
			// Starting from mWaitT 0, three frames raise it to 3 and the fourth frame plays the
			// animation; if either animation is null the state stays here.
			if(mWaitT <= 2)
			{
				mWaitT ++;
			}
			else if(mAnim1 != null && mAnim2 != null)
			{
				string anim_name = (mState == NvUnionBuildState.WillOpen) ? "itemdialog_in" : "itemdialog_out";
				if(mState == NvUnionBuildState.WillOpen)
				{
					// Before fading in, the camera is enabled and old rows and both buttons are
					// cleared, so stale data isn't visible while the new data loads.
					mUnionBase.SetCameraEnable(true, false);
					default_ui();
				}
				
				mAnim1.Play(anim_name);
				mAnim2.Play(anim_name);
				mState += 1;
			}
			
			break;
			
		case NvUnionBuildState.Opening:
		case NvUnionBuildState.Closing:
			if(mAnim1 != null && mAnim2 != null)
			{
				string anim_name = (mState == NvUnionBuildState.Opening) ? "itemdialog_in" : "itemdialog_out";
				// Moves on only after both panels have finished the same clip.
				if(!mAnim1.IsPlaying(anim_name) && !mAnim2.IsPlaying(anim_name))
				{
					if(mState == NvUnionBuildState.Opening)
					{
						// Opening leads to a data request rather than to Opened; Opened is reached
						// through _process_network_ret once the reply arrives.
						mState = NvUnionBuildState.WillGetData;
					}
					else
					{
						mAnim1.gameObject.SetActiveRecursively(false);
						mAnim2.gameObject.SetActiveRecursively(false);
						mUnionBase.Close(false);
						mState += 1;
					}
				}
			}
			
			break;
			
		case NvUnionBuildState.WillOpenConfirm:
		case NvUnionBuildState.WillCloseConfirm:
			if(mAnimC != null)
			{
				string anim_name = (mState == NvUnionBuildState.WillOpenConfirm) ? "common_in" : "common_out";
				if(mState == NvUnionBuildState.WillOpenConfirm)
				{
					mAnimC.gameObject.SetActive(true);
					// Only the panel that matches mCMode is shown; the callback skips the other
					// two named panels.
					Utility.enumWidgets(mAnimC.gameObject.transform, _setUnionBuildConfirmVisibleCallback, true);
				}
				mAnimC.Play(anim_name);
				mState += 1;
			}
			
			break;
			
		case NvUnionBuildState.ConfirmOpening:
		case NvUnionBuildState.ConfirmClosing:
			if(mAnimC != null)
			{
				string anim_name = (mState == NvUnionBuildState.ConfirmOpening) ? "common_in" : "common_out";
				if(!mAnimC.IsPlaying(anim_name))
				{
					if(mState == NvUnionBuildState.ConfirmOpening)
					{
						mState = NvUnionBuildState.Opened;
					}
					else
					{
						mAnimC.gameObject.SetActiveRecursively(false);
						// The sign and donate result popups reload the data when closed, so the
						// ranking and buttons reflect the action; the donate confirm either sends
						// the donation or goes back to idle.
						if(mCMode == NvUnionBuildConfirm.eDonateReturn 
						|| mCMode == NvUnionBuildConfirm.eSignReturn)
						{
							mState = NvUnionBuildState.WillGetData;
						}
						else if(mCMode == NvUnionBuildConfirm.eDonateConfirm)
						{
							if(mDonateConfirmOK)
							{
								mState = NvUnionBuildState.WillDonate;
							}
							else
							{
								mState = NvUnionBuildState.Opened;
							}
						}
						else
						{
							mState = NvUnionBuildState.Opened;
						}
						// Cleared so the next popup starts with no mode chosen.
						mCMode = NvUnionBuildConfirm.Null;
					}
				}
			}
			
			break;
			
		case NvUnionBuildState.WillGetData:
			// Shows the loading indicator and input baffle; every OK and Failed callback releases
			// them again.
			_lock (true);
			// Reset before posting so the Wait state cannot act on a previous reply.
			mNetRet = NvUnionBuildDataNetworkRet.Null;

			_request_unionbuild_info_data();
			mState += 1;
			break;
			
		case NvUnionBuildState.WaitData:
			// Runs every frame until a callback stores a result.
			_process_network_ret(mNetRet, NvUnionBuildState.WaitData);
			break;
		
		case NvUnionBuildState.WillSign:
			_lock (true);
			mNetRet = NvUnionBuildDataNetworkRet.Null;

			_request_unionbuild_sign_data();
			mState += 1;
			break;
			
		case NvUnionBuildState.WaitSign:
			_process_network_ret(mNetRet, NvUnionBuildState.WaitSign);
			break;
		
		case NvUnionBuildState.WillDonate:
			_lock (true);
			mNetRet = NvUnionBuildDataNetworkRet.Null;

			_request_unionbuild_donate_data();
			mState += 1;
			break;
			
		case NvUnionBuildState.WaitDonate:
			_process_network_ret(mNetRet, NvUnionBuildState.WaitDonate);
			break;
		}
		
	}
	
	//================================================================================
	public void Open(int guild_id)
	{
		// Calls are ignored unless the dialog is fully closed, so a second Open during an
		// animation does nothing.
		if(mState == NvUnionBuildState.Closed)
		{
			//Sound open
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter",false);
			
			mState = NvUnionBuildState.WillOpen;
			// The callback leaves the node that shares mAnimC's object name untouched, so the
			// confirm popup is not shown along with the dialog.
			Utility.enumWidgets(this.transform, _setUnionBuildVisibleCallback, true);
			mUnionBase.SetCameraEnable(false, false);
			mWaitT = 0;
			mGuildID = guild_id;
		}
	}
	
	public void Close()
	{
		// Allowed only from Opened, so busy or animating states ignore it; mState itself is not
		// changed here.
		if(mState == NvUnionBuildState.Opened)
		{
			mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, 0, false);
			mWaitT = 0;
			mGuildID = 0;
		}
	}
	
	public void CloseImmed()
	{
		// Skips every animation and forces Closed from whatever state the dialog is in.
		mAnim1.gameObject.SetActiveRecursively(false);
		mAnim2.gameObject.SetActiveRecursively(false);
		mAnimC.gameObject.SetActiveRecursively(false);
		mUnionBase.SetCameraEnable(false, false);
		mUnionBase.Close(false);
		
		mState = NvUnionBuildState.Closed;
	}
	
	public bool isOpened()
	{
		return mState == NvUnionBuildState.Opened;
	}
	
	public bool isClosed()
	{
		return mState == NvUnionBuildState.Closed;
	}
	
	public void OnSign()
	{
		Utility.DebugLog("OnSign");
		// Signing has no confirm step; the request goes out on the next frame.
		if(mState == NvUnionBuildState.Opened)
		{
			mState = NvUnionBuildState.WillSign;
		}
	}
	
	public void OnDonate()
	{
		Utility.DebugLog("OnDonate");
		if(mState == NvUnionBuildState.Opened)
		{
			mCMode = NvUnionBuildConfirm.eDonateConfirm;
			mState = NvUnionBuildState.WillOpenConfirm;
		}
	}
	
	public void OnConfirmOK()
	{
		// The confirm popup leaves the state at Opened after ConfirmOpening, which is why Opened
		// is checked here.
		if(mState == NvUnionBuildState.Opened)
		{
			// For example, 50 coins against a cost of 100 starts a charge and keeps the popup
			// open; 100 coins closes it, and the donation is sent after the close animation.
			if(mPlayer.mCoin < mBuildInfo.donate_mcoin)
			{				
				Charge();				
			}
			else
			{
				mState = NvUnionBuildState.WillCloseConfirm;
				mDonateConfirmOK = true;
			}
		}
	}
	
	public void OnConfirmCancel()
	{
		if(mState == NvUnionBuildState.Opened)
		{
			// Closing with the flag false makes ConfirmClosing return to Opened without a request.
			mState = NvUnionBuildState.WillCloseConfirm;
			mDonateConfirmOK = false;
		}
	}
	
	/// <summary>
	/// Used by the sign and donate result popups; closing in those modes reloads the build data.
	/// </summary>
	public void OnConfirmYes()
	{
		if(mState == NvUnionBuildState.Opened)
		{
			mState = NvUnionBuildState.WillCloseConfirm;
		}
	}
	
	/// <summary>
	/// OK handler of the guild-error box; leaves this dialog for the guild list.
	/// </summary>
	private void OnGuildErrorOK(int result, object userContext)
	{
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST, 0, true);
	}
	
	/// <summary>
	/// OK handler of the kick box; forgets the guild before switching away.
	/// </summary>
	private void OnGuildKickOK(int result, object userContext)
	{
		mWaitT = 0;
		mGuildID = 0;
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, 0, true);
	}

	//============================================================
	private GameObject CreateListItem(int id)
	{
		// Returns null without a prefab; update_ui then dereferences the result, so the prefab
		// must be assigned.
		if(m_UnionBuildMemberObj == null)
		{
			Utility.DebugLogError("NvUnionBuildnDlg: CreateBuildItemObj Error!");
			return null;
		}
				
		// Row names are zero-padded to three digits, e.g. id 7 gives "union_build_item_007"; an
		// existing row with that name is returned instead of a new clone.
		string name = "union_build_item_" + string.Format("{0:D3}", id); 
		foreach(GameObject o in m_ListItemList)
		{
			if(o.name == name)
			{
				return o;
			}
		}
		
		GameObject obj = Utility.Instantiate(m_UnionBuildMemberObj) as GameObject;
		if(obj == null)
		{
			Utility.DebugLogError("NvUnionBuildnDlg: CreateBuildItemObj Error!");
			return null;
		}
			
		//It's necessory if obj is a instantiate resource.
		obj.transform.parent = mMemberGrid.transform;
		obj.transform.rotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.name = name;
		obj.transform.localPosition = Vector3.zero;
		
		if(obj.GetComponent<UIPanel>() != null)
		{
			Destroy(obj.GetComponent<UIPanel>());
		}
		
		// Recorded so later calls for the same id reuse this object.
		m_ListItemList.Add(obj);
		
		return obj;
	}
	
	private GameObject GetListItem(int id)
	{
		string name = "union_build_item_" + string.Format("{0:D3}", id);
		foreach(GameObject o in m_ListItemList)
		{
			if(o.name == name)
			{
				return o;
			}
		}
		
		return null;
	}
	
	private void ClearAllListItem()
	{
		// Rows are emptied, not destroyed, and each one is expected to carry NvUnionBuildItem.
		foreach(GameObject o in m_ListItemList)
		{
			NvUnionBuildItem nvInfoItem = o.GetComponent<NvUnionBuildItem>();
			nvInfoItem.Clear();
		}
	}
	
	private void SortGrid()
	{
		UIGrid g = mMemberGrid.GetComponent<UIGrid>();
		// Repositions the grid after rows have been filled.
		g.Reposition();
	}
	
	
	//===========================================================
	
	private void default_ui()
	{
		ClearAllListItem();
		update_ui_button(false, false);
	}
	
	/// <summary>
	/// Sprite, button component and collider are switched together, so a disabled button both looks
	/// off and receives no clicks.
	/// </summary>
	private void update_ui_button(bool bEnableSign, bool bEnableDonate)
	{
		mImgSign.spriteName = bEnableSign ? "qiandao_on" : "qiandao_off";
		mImgDonate.spriteName = bEnableDonate ? "juanxian_on" : "juanxian_off";
		
		mBtnSign.enabled = bEnableSign;
		mBtnDonate.enabled = bEnableDonate;
		
		mBtnSign.gameObject.collider.enabled = bEnableSign;
		mBtnDonate.gameObject.collider.enabled = bEnableDonate;
	}
	
	private void update_ui()
	{
		update_ui_button(mBuildInfo.bCanSign, mBuildInfo.bCanDonate);
		
		int index = 0;
		// Row index follows rank order, so the first member fills row 000, the next row 001, and
		// so on.
		foreach(UnionBuildItemInfo iteminfo in mBuildInfo.rank)
		{
			GameObject obj = CreateListItem(index);
			NvUnionBuildItem nvInfoItem = obj.GetComponent<NvUnionBuildItem>();
			nvInfoItem.SetInfo(iteminfo);
			index ++;
		}
		
		SortGrid();
		
		// All three labels come from donate_mcoin, e.g. 100 gives "100", "+100" and "+100".
		mLblCDonate.text = mBuildInfo.donate_mcoin.ToString();
		mLblCWealth.text = "+" + mLblCDonate.text;
		mLblCContribute.text = "+" + mLblCDonate.text;
		
		mLblSignDesc.text = mBuildInfo.strSignDesc;
		mLblDonateDesc.text = mBuildInfo.strDonateDesc;
	}
	
	private void update_ui_sign()
	{
		mLblCSignGold.text = mBuildInfo.sign_gold.ToString();
		mLblCSignWealth.text = "+" + mBuildInfo.sign_wealth.ToString();
	}
	
	private void update_ui_donate()
	{
		mLblCDonateContribute.text = "+" + mBuildInfo.donate_contribute.ToString();
		mLblCDonateWealth.text = "+" + mBuildInfo.donate_wealth.ToString();
	}
	//============================================================

	private void _request_unionbuild_info_data()
	{
		// Each request sends only the guild id; its OK and Failed callbacks report back through
		// mNetRet.
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand(
			(uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_BUILD,
			arg,
			_on_unionbuild_info_data_OK,
			_on_on_unionbuild_info_data_Failed,
			true);
	}
	
	private void _request_unionbuild_sign_data()
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand(
			(uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_SIGN,
			arg,
			_on_unionbuild_sign_data_OK,
			_on_unionbuild_sign_data_Failed,
			true);
	}
		
	private void _request_unionbuild_donate_data()
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand(
			(uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_DONATE,
			arg,
			_on_unionbuild_donate_data_OK,
			_on_unionbuild_donate_data_Failed,
			true);
	}
	
	//============================================================
	
	private void _on_unionbuild_info_data_OK(uint msgId, object obj, object userObj)
	{
		// Released first so that every reply, success or error, removes the loading overlay.
		_lock (false);
		MsgBase mMsgBase = obj as MsgBase;
		// A null reply or an unsuccessful message goes to _on_network_OK_ERROR, which picks the
		// result code.
		if (obj == null || mMsgBase.isSuccess == false) 
		{
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		// Guards against a reply for another command; such a reply counts as a failure.
		switch ((NetworkUtils.ENetworkCmd)msgId) 
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_BUILD:
				MsgGuildBuildData revData = ((object)mMsgBase) as MsgGuildBuildData;
				mNetRet = _process_unionbuild_info_data(revData);
				break;
				
			default:
				Utility.DebugLogWarning("eNC_MSG_UNIONMAINDATA recieve Error Msg ID :" + msgId);
				mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
				break;
		}
	}
	
	private void _on_on_unionbuild_info_data_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock (false);
		// A transport failure only yields eRetFail, so the Wait state returns to Opened without
		// changing the UI.
		mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage);
	}
	
	private void _on_unionbuild_sign_data_OK(uint msgId, object obj, object userObj)
	{
		_lock (false);
		MsgBase mMsgBase = obj as MsgBase;
		if (obj == null || mMsgBase.isSuccess == false) 
		{
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		switch ((NetworkUtils.ENetworkCmd)msgId) 
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_SIGN:
				MsgGuildSign revData = ((object)mMsgBase) as MsgGuildSign;
				mNetRet = _process_unionbuild_sign_data(revData);
				break;
				
			default:
				Utility.DebugLogWarning("eNC_MSG_UNIONMAINDATA recieve Error Msg ID :" + msgId);
				mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
				break;
		}
	}
	
	private void _on_unionbuild_sign_data_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock (false);
		mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage);
	}
	
	private void _on_unionbuild_donate_data_OK(uint msgId, object obj, object userObj)
	{
		_lock (false);
		MsgBase mMsgBase = obj as MsgBase;
		if (obj == null || mMsgBase.isSuccess == false) 
		{
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		switch ((NetworkUtils.ENetworkCmd)msgId) 
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_DONATE:
				MsgGuildDonate revData = ((object)mMsgBase) as MsgGuildDonate;
				mNetRet = _process_unionbuild_donate_data(revData);
				break;
				
			default:
				Utility.DebugLogWarning("eNC_MSG_UNIONMAINDATA recieve Error Msg ID :" + msgId);
				mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
				break;
		}
	}
	
	private void _on_unionbuild_donate_data_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock (false);
		mNetRet = NvUnionBuildDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage);
	}
	
	private NvUnionBuildDataNetworkRet _on_network_OK_ERROR(uint msgId, MsgError msg, object userObj)
	{
		// Stored for later, since the kick and guild-error boxes are only shown once
		// _process_network_ret runs.
		mNetErrString[0] = msg.err.message.title;
		mNetErrString[1] = msg.err.message.message;

		// Two error codes get their own results, handled in _process_network_ret; any other code
		// shows its box here at once and counts as a plain failure.
		switch(msg.err.code)
		{	
		case 720173:
			return NvUnionBuildDataNetworkRet.eRetGuildError;
			
		case 720174:
			return NvUnionBuildDataNetworkRet.eRetGuildKick;

		//Other Error is the same as regular error, just show it	
		default:
			NvCommonUIManager mCUIC = Singlton.getInstance ("NvCommonUIManager") as NvCommonUIManager;
			mCUIC.showMessageBox 
			(
				mNetErrString[1], 
				mNetErrString[0],
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
				null,
				true,
				true,
				null,
				null,
				true
			);
			
			return NvUnionBuildDataNetworkRet.eRetFail;			
		}
	}
	
	//============================================================
	private void _lock(bool flag)
	{
		(Singlton.getInstance ("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator (flag);
		(Singlton.getInstance ("NvCommonUIManager") as NvCommonUIManager).EnableBaffle (flag);
	}
	
	private NvUnionBuildDataNetworkRet _process_unionbuild_info_data(MsgGuildBuildData data)
	{
		// The server's guild id is saved even on mismatch; e.g. shown guild 12 with a reply of 0
		// gives eRetGuildKick.
		mUnionBase.PlayerGuildID = data.player_guild_id;
				
		if(mGuildID != mUnionBase.PlayerGuildID)
		{
			return NvUnionBuildDataNetworkRet.eRetGuildKick;
		}
		
		// Any non-zero server flag counts as true.
		mBuildInfo.bCanDonate = (data.can_donate == 0) ? false : true;
		mBuildInfo.bCanSign = (data.can_sign == 0) ? false : true;
		mBuildInfo.donate_mcoin = data.guild_donate_mcoin;
		mBuildInfo.strSignDesc = data.sign_desc;
		mBuildInfo.strDonateDesc = data.donate_desc;
		// The rank is rebuilt in the order the server lists members.
		mBuildInfo.rank.Clear();
		
		foreach(Guild_Member member in data.members)
		{
			UnionBuildItemInfo iteminfo = new UnionBuildItemInfo();
			iteminfo.id = member.player_id;
			iteminfo.nick = member.nickname;
			iteminfo.contribute = member.contribution;
			
			mBuildInfo.rank.Add(iteminfo);
		}
		
		return NvUnionBuildDataNetworkRet.eRetSuccess;
	}
	
	
	private NvUnionBuildDataNetworkRet _process_unionbuild_sign_data(MsgGuildSign data)
	{
		mUnionBase.PlayerGuildID = data.player_guild_id;
				
		if(mGuildID != mUnionBase.PlayerGuildID)
		{
			return NvUnionBuildDataNetworkRet.eRetGuildKick;
		}
		
		// The guild exp from signing is kept as sign_wealth for the result popup.
		mBuildInfo.sign_wealth = data.guild_exp;
		mBuildInfo.sign_gold = data.reward.gold;
		
		return NvUnionBuildDataNetworkRet.eRetSuccess;
	}
	
	private NvUnionBuildDataNetworkRet _process_unionbuild_donate_data(MsgGuildDonate data)
	{
		mUnionBase.PlayerGuildID = data.player_guild_id;
				
		if(mGuildID != mUnionBase.PlayerGuildID)
		{
			return NvUnionBuildDataNetworkRet.eRetGuildKick;
		}
		
		// The donation's guild exp and contribution feed the donate result popup.
		mBuildInfo.donate_wealth = data.guild_exp;
		mBuildInfo.donate_contribute = data.contribution;
		
		return NvUnionBuildDataNetworkRet.eRetSuccess;
	}
	
	//============================================================
	
	private void _process_network_ret(NvUnionBuildDataNetworkRet ret, NvUnionBuildState state)
	{
		// Null means no reply yet, so the state is kept and polling continues next frame.
		if(ret == NvUnionBuildDataNetworkRet.Null)
		{
			return;
		}
		
		mState = NvUnionBuildState.Opened;//Hit the network, no matter what, return to this state;
		// A kick or guild error shows a box whose OK handler switches dialogs; the state has
		// already returned to Opened.
		if(ret == NvUnionBuildDataNetworkRet.eRetGuildKick)
		{
			NvCommonUIManager mCUIC = Singlton.getInstance ("NvCommonUIManager") as NvCommonUIManager;
			mCUIC.showMessageBox 
			(
				mNetErrString[1], 
				mNetErrString[0],
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
				OnGuildKickOK,
				true,
				true,
				null,
				null,
				true
			);
		}
		else if(ret == NvUnionBuildDataNetworkRet.eRetGuildError)
		{
			NvCommonUIManager mCUIC = Singlton.getInstance ("NvCommonUIManager") as NvCommonUIManager;
			mCUIC.showMessageBox 
			(
				mNetErrString[1], 
				mNetErrString[0],
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
				OnGuildErrorOK,
				true,
				true,
				null,
				null,
				true
			);
		}
		else if(ret == NvUnionBuildDataNetworkRet.eRetSuccess)
		{
			// A data refresh only redraws; sign and donate open a result popup, whose closing
			// reloads the data through WillGetData.
			if(state == NvUnionBuildState.WaitData)
			{
				update_ui();
			}
			else if(state == NvUnionBuildState.WaitSign)
			{
				update_ui_sign();
				
				mCMode = NvUnionBuildConfirm.eSignReturn;
				mState = NvUnionBuildState.WillOpenConfirm;
			}
			else if(state == NvUnionBuildState.WaitDonate)
			{
				update_ui_donate();
				
				mCMode = NvUnionBuildConfirm.eDonateReturn;
				mState = NvUnionBuildState.WillOpenConfirm;
			}
		}
		
		
	}

	//Builder Process
	private bool _setUnionBuildVisibleCallback(Transform tr, object args)
	{
		// mAnimC's node is left unchanged; nodes with NvUIBase use their own setVisible; other
		// nodes get their collider and active flag set.
		bool bV = (bool)args;
		
		if(tr.gameObject.name == mAnimC.gameObject.name)
		{
			return true;
		}
		
		NvUIBase nvbase = tr.GetComponent<NvUIBase>();
		if(nvbase != null)
		{
			nvbase.setVisible(bV);
			return true;
		}
		
		if(tr.collider != null)
		{
			tr.collider.enabled = bV;
		}
		
		tr.gameObject.active = bV;
		
		return false;
	}
	
	private bool _setUnionBuildConfirmVisibleCallback(Transform tr, object args)
	{
		bool bV = (bool)args;
		
		// Only the panel that matches mCMode is toggled; the names are compared exactly as
		// written.
		if(tr.gameObject.name == "ConfirmDondate" && mCMode != NvUnionBuildConfirm.eDonateConfirm)
		{
			return true;
		}
		
		if(tr.gameObject.name == "ReturnDonate" && mCMode != NvUnionBuildConfirm.eDonateReturn)
		{
			return true;
		}
		
		if(tr.gameObject.name == "ReturnSign" && mCMode != NvUnionBuildConfirm.eSignReturn)
		{
			return true;
		}
		
		NvUIBase nvbase = tr.GetComponent<NvUIBase>();
		if(nvbase != null)
		{
			nvbase.setVisible(bV);
			return true;
		}
		
		tr.gameObject.active = bV;
		
		return false;
	}

	private void Charge()
	{
		// When the controller is missing, the manager is asked again; if it is still missing,
		// ASyncBuy waits for it over later frames.
		if (mChargeSceneCtrl == null)
		{
			//something wrong
			//you should be in store change scene again
			mChargeSceneCtrl = mPlayerMgr.ChargeController;
			if (mChargeSceneCtrl == null)
			{
				StartCoroutine ("ASyncBuy", 0);
				return ;
			}
		}
		
		if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
		{
			// Removing before adding keeps repeated charges from registering the handler more than
			// once.
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		
		mChargeSceneCtrl.InsuffientNCoin();		
	}
	
	/// <summary>
	/// Checks once per frame, at end of frame, until the manager has a charge controller, then
	/// subscribes and starts the charge just as Charge does.
	/// </summary>
	IEnumerator ASyncBuy(int flag)
	{
		//when enter store , we need to Init it from "void Start ()"
		//so check it anyway
		while(mChargeSceneCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			mChargeSceneCtrl = mPlayerMgr.ChargeController;
		}
		
		if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
		{
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		
		mChargeSceneCtrl.InsuffientNCoin();
	}
	
	void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK (string message)
	{
		// Re-reads the current player so the next OnConfirmOK coin check uses the player object
		// the manager holds now.
		mPlayerMgr = NvPlayerManager.getInstance();
		mPlayer = mPlayerMgr.CurrentPlayer;
	}		
}
