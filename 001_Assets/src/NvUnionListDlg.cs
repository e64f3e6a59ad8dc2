/*
 * Shows a paged list of unions fetched from the server and lets the player view one, apply to join
 * one, create one or go back to the main union dialog. Update runs a state machine: Open and Close
 * set a Will state, then Update plays the in or out animation and moves on. When the open
 * animation ends, Update locks the UI and posts a page request. Network callbacks only write
 * mNetRet, and the Wait states poll it, return to Opened and then refresh the rows. Join requests
 * take the same lock, post and poll route. The six row objects are built once in Start and are
 * cleared and refilled on every refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvUnionListDlg : NvUIBase
{

	public UnityEngine.Animation mAnim;
	public Transform mTransContent;
	/// <summary>
	/// One anchor per visible row; CreateListItem and update_ui index it from 0 to LIST_DISP_MAX-1,
	/// so it needs at least that many entries.
	/// </summary>
	public Transform[] mTrans = new Transform[LIST_DISP_MAX];
	public UILabel mLblPage;
	public UIButton mBtnCreate;
	public UIButton mBtnReturn;

	/// <summary>
	/// Rows per page: it sizes the anchor array, divides the union count into pages in update_ui,
	/// and caps how many entries of a response are copied.
	/// </summary>
	public static int LIST_DISP_MAX = 6;
	
	/// <summary>
	/// The order of these values matters because Update advances with mState++: WillGetData to
	/// WaitData, WillOpen to Opening, WillClose to Closing, Closing to Closed, and WillApplyJoin to
	/// WaitApplyJoin.
	/// </summary>
	public enum NvUnionListState
	{
		Null,

		WillGetData,
		WaitData,
		
		WillOpen,
		Opening,
		Opened,
		
		WillClose,
		Closing,
		Closed,
		WillApplyJoin,
		WaitApplyJoin
	};
	
	/// <summary>
	/// Written by the network callbacks and read each frame by the Wait states; Null means no reply
	/// has arrived yet.
	/// </summary>
	public enum NvUnionListDataNetworkRet{
		Null,
		eRetSuccess,
		eRetFail
	};

	private NvLocalizationManager mLocalMgr;
	/// <summary>
	/// Starts as Closed because Open only acts from Closed.
	/// </summary>
	private NvUnionListState mState = NvUnionListState.Closed;
	private NvUnion mUnionBase = null;
	
	private UnionListInfo mListInfo = new UnionListInfo();
	/// <summary>
	/// Frame counter that delays the open or close animation after Open or Close is called.
	/// </summary>
	private int mWaitT;

	private NvUnionListDataNetworkRet mNetRet = NvUnionListDataNetworkRet.Null;

	private UnityEngine.Object m_UnionListItemObj = null;
	private List<GameObject> m_ListItemList = new List<GameObject>();//リストを開いているときに使用するリスト項目

	/// <summary>
	/// Guild id sent with the join request, set by ApplyJoinUnion.
	/// </summary>
	private int mApplyJoinGuildID = 0;
	/// <summary>
	/// Row to mark as applied after a successful join; OperUnion sets it, and Close, CloseImmed and
	/// every data fetch clear it.
	/// </summary>
	private NvUnionListItem mApplyJoinItem = null;

	/// <summary>
	/// mPage becomes 1-based once data is requested, and 0 means nothing is loaded; mPageMax is
	/// derived from the union count in update_ui.
	/// </summary>
	int mPage = 0;
	int mPageMax = 0;

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		
		// Loaded in AwakeImpl so it exists before Start instantiates one copy per row.
		m_UnionListItemObj = Resources.Load("UI Prefabs/Prefabs/Dialogs/Union/UnionListItem");
		mUnionBase = Singlton.getInstance("NvUnion") as NvUnion;
	}
	
	// Use this for initialization
	void Start ()
	{
		mState = NvUnionListState.Closed;
		
		// Rows are made once here and reused; CreateListItem returns an existing row by name, so
		// repeat calls add no duplicates.
		for(int i=0;i<LIST_DISP_MAX;i++){
			CreateListItem(i);
		}

		// The dialog stays hidden until Open starts the in animation.
		mAnim.gameObject.SetActiveRecursively(false);
		mLblPage.text = "0/0";
		mPage = 0;
		mPageMax = 0;

		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		switch(mState)
		{
		case NvUnionListState.WillOpen:
		case NvUnionListState.WillClose:
			{
				// Open and Close reset mWaitT to 0, and it climbs 0→1→2→3, so the animation starts
				// on the fourth Update call.
				if (mWaitT <= 2)
				{
					mWaitT ++;
					return;
				}
				
				// While mAnim is null the state never advances past WillOpen or WillClose.
				if (mAnim != null)
				{
					string strMotionName;
					
					strMotionName = (mState == NvUnionListState.WillOpen) ? "itemdialog_in" : "itemdialog_out";
					
					if(mState == NvUnionListState.WillOpen)
					{
						// Widgets are shown before the in animation plays; the callback skips the
						// list content and the two buttons, because update_ui sets those from the
						// data.
						Utility.enumWidgets(transform, _setUnionListVisibleCallback, true);
						mUnionBase.SetCameraEnable(true, false);
					}
					
					mAnim.Play(strMotionName);
					mState ++;
				}

				break;
			}
			
		case NvUnionListState.Opening:
		case NvUnionListState.Closing:
			{
				if (mAnim != null)
				{
					string strMotionName;
					
					strMotionName = (mState == NvUnionListState.Opening) ? "itemdialog_in" : "itemdialog_out";
					
					if (!mAnim.IsPlaying(strMotionName))
					{
						// The first fetch runs only after the open animation ends; mPage is still
						// 0 here, so _request_unionlist_data asks for page 1.
						if(mState == NvUnionListState.Opening){
							mState = NvUnionListState.WillGetData;
						}else{
							// Out animation finished: the dialog is hidden, the camera is
							// disabled, NvUnion is closed, and mState++ moves to Closed.
							mAnim.gameObject.SetActiveRecursively(false);
							mUnionBase.SetCameraEnable(false, false);
							mUnionBase.Close(true);
							mState ++;
						}
					}
				}

				break;
			}

		case NvUnionListState.WillGetData:
			{
				// Shows the loading indicator and a baffle until a callback unlocks. mNetRet is
				// reset before posting, so a stale result cannot end the wait.
				_lock(true);
				mNetRet = NvUnionListDataNetworkRet.Null;
				_request_unionlist_data();
				mApplyJoinItem = null;
				mState ++;
				break;
			}

		case NvUnionListState.WaitData:
			{
				// Once any reply arrives, both Wait states go back to Opened, whether it succeeded
				// or failed.
				_process_network_ret(mNetRet, NvUnionListState.WaitData);
				break;
			}

		case NvUnionListState.WillApplyJoin:
			{
				_lock(true);
				mNetRet = NvUnionListDataNetworkRet.Null;
				_request_unionlist_applyjoin();
				mState ++;
				break;
			}
			
		case NvUnionListState.WaitApplyJoin:
			{
				_process_network_ret(mNetRet, NvUnionListState.WaitApplyJoin);
				break;
			}

		default:
				break;
		}
	}

	public void Open ()
	{
		// Calls are ignored unless the dialog is Closed, so a second Open during an animation does
		// nothing.
		if (mState == NvUnionListState.Closed)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter", false);
			mState = NvUnionListState.WillOpen;
			mWaitT = 0;
		}
	}
	
	public void Close ()
	{
		if (mState == NvUnionListState.Opened)
		{
			mApplyJoinItem = null;
			mState = NvUnionListState.WillClose;
			mWaitT = 0;
		}
	}

	/// <summary>
	/// Skips the animation and the state checks, and passes false to Close where the animated path
	/// passes true.
	/// </summary>
	public void CloseImmed ()
	{
		this.mApplyJoinItem = null;
		mAnim.gameObject.SetActiveRecursively(false);
		mUnionBase.SetCameraEnable(false, false);
		mUnionBase.Close(false);
		mState = NvUnionListDlg.NvUnionListState.Closed;
	}
	
	public void CreateUnion()
	{
		Utility.DebugLog("CreateUnion", null, false);
		//Create Union 
		if(mUnionBase.PlayerLevel < mListInfo.union_create_level_min)
		{
			string org_msg = mLocalMgr.GetValue("GuildCreateLevelNotArrive");
			string mod_msg = org_msg.Replace("XXX", mListInfo.union_create_level_min.ToString());
			NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			uiMgr.showMessageBox(mod_msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
		}
		else{
			mUnionBase.OpenCreate();
		}
	}
	
	public void ReturnUnion()
	{
		Utility.DebugLog("ReturnUnion", null, false);
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, mUnionBase.PlayerGuildID, false);
	}

	public void PageUp()
	{
		Utility.DebugLog("PageUp", null, false);
		// Example: with 13 unions mPageMax is 3, so PageUp on page 3 returns, and on page 2 it
		// moves to 3 and refetches.
		if(mPage >= mPageMax){
			return;
		}

		if(mState != NvUnionListDlg.NvUnionListState.Opened){
			return;
		}

		mPage ++;
		mState = NvUnionListDlg.NvUnionListState.WillGetData;
	}

	public void PageDown()
	{
		Utility.DebugLog("PageDown", null, false);
		// Stops at page 1, because pages start at 1 once data is loaded.
		if(mPage <= 1){
			return;
		}
		
		if(mState != NvUnionListDlg.NvUnionListState.Opened){
			return;
		}

		mPage --;
		mState = NvUnionListDlg.NvUnionListState.WillGetData;
	}

	public void ViewUnion(int guild_id)
	{
		Utility.DebugLog("ViewUnion", null, false);
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, guild_id, false);
	}

	public void ApplyJoinUnion(int guild_id)
	{
		Utility.DebugLog("ApplyUnion", null, false);
		// Accepted only in Opened, so a join request never overlaps a page fetch or another join.
		if(mState != NvUnionListState.Opened){
			return;
		}
		mApplyJoinGuildID = guild_id;
		mState = NvUnionListState.WillApplyJoin;
	}

	/// <summary>
	/// Keeps the row so a later successful join can mark it applied, then opens the confirm dialog
	/// with the row's id; the request itself starts in ApplyJoinUnion.
	/// </summary>
	public void OperUnion(NvUnionListItem item)
	{
		Utility.DebugLog("OperUnion", null, false);
		mApplyJoinItem = item;
		
		int invite_id = item.GetInfoID();

		mUnionBase.OpenConfirm(NvUnion.UnionConfirmDlg.LIST, invite_id, null);
	}

	public bool isOpened()
	{
		return mState == NvUnionListState.Opened;
	}

	public bool isClosed()
	{
		return mState == NvUnionListState.Closed;
	}
	
	private GameObject CreateListItem(int id)
	{
		// Example: id 4 gives "union_item_004"; GetListItem finds rows by this same name.
		string name = "union_item_" + string.Format("{0:D3}", id);
		
		foreach (GameObject go in m_ListItemList){
			if (go.name == name){
				return go;
			}
		}
		
		GameObject item_go = Utility.Instantiate(m_UnionListItemObj) as GameObject;
		if (item_go == null) {
			Utility.DebugLogError("SignDlg: CreateBonusItemObj Error!", null, false);
			return null;
		}
		
		item_go.transform.parent = mTrans[id].transform;
		item_go.transform.rotation = Quaternion.identity;
		item_go.transform.localScale = Vector3.one;
		item_go.name = name;
		item_go.transform.localPosition = Vector3.zero;

		if (item_go.GetComponent<UIPanel>() != null) {
			GameObject.Destroy(item_go.GetComponent<UIPanel>());
		}

		// A row's view and operate actions call back into ViewUnion and OperUnion.
		item_go.GetComponent<NvUnionListItem>().SetEventHandler(ViewUnion, OperUnion);

		item_go.GetComponent<NvUnionListItem>().Clear();

		m_ListItemList.Add(item_go);
		
		return item_go;
	}
	
	private GameObject GetListItem(int id)
	{
		string name = "union_item_" + string.Format("{0:D3}", id);
		
		foreach (GameObject go in m_ListItemList){
			if (go.name == name){
				return go;
			}
		}
		
		return null;
		
	}

	private void ClearAllListItem()
	{
		// The content is hidden during a refresh, and update_ui shows it again only if some row
		// has data.
		mTransContent.gameObject.SetActiveRecursively(false);
		foreach (GameObject item_go in m_ListItemList)
		{
			NvUnionListItem item_ref = item_go.GetComponent<NvUnionListItem>();
			item_ref.Clear();
		}
	}

	private void SetAllListItemMode(bool bView)
	{
		foreach (GameObject item_go in m_ListItemList)
		{
			NvUnionListItem item_ref = item_go.GetComponent<NvUnionListItem>();
			item_ref.SetMode(bView);
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////

	private void _request_unionlist_data()
	{
		// Sends command 140001 with the page number, raising a page of 0 to 1 first.
		if(mPage <= 0)	mPage = 1;

		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("page", mPage.ToString());
		
		NvNetworkHandler.getInstance().postCommand(140001u,
		                                        arg, _on_unionlistdata_OK, _on_unionlistdata_Failed, false);
	}

	private void _request_unionlist_applyjoin()
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", mApplyJoinGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand(140008u,
		                                        arg, _on_unionlistapplyjoin_OK, _on_unionlistapplyjoin_Failed, false);
	}

	private void _on_unionlistdata_OK(uint msgId, object obj, object userObj)
	{
		// Unlocks first, so the UI is released on every path, including failure.
		_lock(false);
		MsgBase msg = obj as MsgBase;
		// A null reply or one with isSuccess false counts as failure; the Wait state still returns
		// to Opened with the old rows.
		if (obj == null || msg.isSuccess == false )
		{
			mNetRet = NvUnionListDataNetworkRet.eRetFail;
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
		
		switch (cmd)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_LIST:
			{
				MsgGuildListData data = msg as MsgGuildListData;
				
				_process_unionlist_data(data);
				
				mNetRet = NvUnionListDataNetworkRet.eRetSuccess;
				break;
			}
		default:
			{
				Utility.DebugLogWarning("eNC_MSG_UNIONLISTDATA recieve Error Msg ID :" + msgId, null, false);
				
				mNetRet = NvUnionListDataNetworkRet.eRetFail;
				break;
			}
		}
	}

	private void _on_unionlistdata_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		mNetRet = NvUnionListDataNetworkRet.eRetFail;
		
		Utility.DebugLogError("Fail Return :" + errMessage, null, false);
	}

	private void _on_unionlistapplyjoin_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		MsgBase msg = obj as MsgBase;
		if (obj == null || msg.isSuccess == false )
		{
			mNetRet = NvUnionListDataNetworkRet.eRetFail;
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
		
		switch (cmd)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOIN:
			{
				mNetRet = NvUnionListDataNetworkRet.eRetSuccess;
				break;
			}
		default:
			{
				Utility.DebugLogWarning("eNC_MSG_UNIONLISTAPPLYJOIN recieve Error Msg ID :" + msgId, null, false);
				
				mNetRet = NvUnionListDataNetworkRet.eRetFail;
				break;
			}
		}
	}
	
	private void _on_unionlistapplyjoin_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		mNetRet = NvUnionListDataNetworkRet.eRetFail;
		
		Utility.DebugLogError("Fail Return :" + errMessage, null, false);
	}

	private void _lock(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}

	private void _process_unionlist_data(MsgGuildListData data)
	{
		int i = 0;
		// The reply overwrites the player's guild id on the shared NvUnion, which then chooses the
		// buttons, the row mode and the applied marks in update_ui.
		mUnionBase.PlayerGuildID = data.player_guild_id;
		mListInfo.union_max = data.guild_num;
		mListInfo.union_create_level_min = data.create_limit_lv;
		
		// All slots are reset before filling, so a short page leaves its remaining slots cleared;
		// update_ui shows only slots with id greater than 0.
		for(i=0;i<LIST_DISP_MAX;i++){
			if(mListInfo.union_list[i] == null){
				mListInfo.union_list[i] = new UnionItemInfo();
			}else{
				mListInfo.union_list[i].Clear();
			}
		}
		
		i = 0;
		foreach(guild_item item in data.guild_list) {
			mListInfo.union_list[i].id = item.guild_id;
			mListInfo.union_list[i].name = item.guild_name;
			mListInfo.union_list[i].level = item.guild_lv;
			mListInfo.union_list[i].wealth = item.exp;
			mListInfo.union_list[i].num = item.current_member;
			mListInfo.union_list[i].max = item.max_member;
			mListInfo.union_list[i].father_id = item.ceo;
			mListInfo.union_list[i].father_name = item.ceo_nick;
			mListInfo.union_applied[i] = (item.applied != 0);

			i++;
			// At most LIST_DISP_MAX entries are copied; the rest of the list is ignored.
			if(i >= LIST_DISP_MAX){
				break;
			}
		}
	}
	
	private void _process_network_ret(NvUnionListDataNetworkRet ret, NvUnionListState state)
	{
		// With no reply yet the state is unchanged, so the next frame checks again.
		if(ret == NvUnionListDataNetworkRet.Null)	return;
		
		// On failure the dialog only returns to Opened, with no message and no row changes.
		mState = NvUnionListState.Opened;
		
		if(ret == NvUnionListDataNetworkRet.eRetSuccess)
		{
			if(state == NvUnionListState.WaitData){
				update_ui();
			}else if(state == NvUnionListState.WaitApplyJoin){
				string mod_msg = mLocalMgr.GetValue("GuildApplyJoinOK");
				NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
				uiMgr.showMessageBox(mod_msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
				// Null when no row was picked through OperUnion; then only the success message
				// shows.
				if(mApplyJoinItem != null){
					mApplyJoinItem.SetApplied(true);
				}
			}
		}
	}

	private void update_ui()
	{
		ClearAllListItem();
		
		// Example: 13 unions give 13/6 = 2 with remainder 1, so 3 pages; 12 give 2; 0 gives a
		// label of "0/0".
		if(mListInfo.union_max <= 0){
			mPage = mPageMax = 0;
		}else{
			mPageMax = mListInfo.union_max / LIST_DISP_MAX;
			if(mListInfo.union_max % LIST_DISP_MAX != 0){
				mPageMax ++;
			}	
		}
		mLblPage.text = mPage.ToString() + "/" + mPageMax.ToString();

		bool dispFlag = false;
		for(int i=0;i<LIST_DISP_MAX;i++){
			GameObject item_go = GetListItem(i);
			if(item_go != null && mListInfo.union_list[i].id > 0){
				mTrans[i].gameObject.SetActiveRecursively(true);
				// The applied mark is passed only while the player has no guild.
				item_go.GetComponent<NvUnionListItem>().SetInfo(mListInfo.union_list[i], ((mUnionBase.PlayerGuildID <= 0) && mListInfo.union_applied[i]));
				dispFlag = true;
			}
		}
		
		if(dispFlag){
			mTransContent.gameObject.SetActive(true);
			// Rows get SetMode(true) when the player already has a guild and false otherwise.
			SetAllListItemMode(mUnionBase.PlayerGuildID > 0);
		}else{
			mTransContent.gameObject.SetActive(false);
		}
		
		// Create shows only for a player without a guild, and Return only for one with a guild.
		mBtnCreate.gameObject.SetActiveRecursively(mUnionBase.PlayerGuildID <= 0);
		mBtnReturn.gameObject.SetActiveRecursively(mUnionBase.PlayerGuildID > 0);
	}

	/// <summary>
	/// Callback for Utility.enumWidgets, with args holding the visibility flag. It leaves
	/// "lstContent" and the two buttons alone and returns true for them. It sets NvUIBase objects
	/// through setVisible and returns true. For other objects it sets the collider and active flag
	/// and returns false.
	/// </summary>
	private bool _setUnionListVisibleCallback(Transform tr, object args)
	{
		bool bVisible = (bool)args;
		
		if(tr.gameObject.name == "lstContent" ||
		   tr.gameObject.name == mBtnCreate.gameObject.name ||
		   tr.gameObject.name == mBtnReturn.gameObject.name){
			return true;
		}

		NvUIBase ui = tr.GetComponent<NvUIBase>();
		if (ui != null)
		{
			ui.setVisible(bVisible);
			
			return (true);
		}
		
		if (tr.collider != null)
		{
			tr.collider.enabled = bVisible;
		}
		
		tr.gameObject.active = bVisible;
		
		return (false);
	}
}
