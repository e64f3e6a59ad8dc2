/*
 * Drives a guild management dialog through a per-frame state machine in Update: public handlers
 * and confirm callbacks only set mState, and Update later plays the open or close animation, sends
 * a server request, or waits for a reply. Each request step shows the loading lock, resets mNetRet
 * to Null and moves to the matching Wait state. The network callbacks clear the lock and store a
 * result in mNetRet, and _process_network_ret turns that result into UI work and a next state.
 * Replies refresh the cached mManageInfo, the player's position and the player guild ID held by
 * the shared NvUnion object. The UI methods then draw the bulletin, the brief labels and the list
 * of applicant items from that cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvUnionManageDlg : NvUIBase
{
	/// <summary>
	/// Update moves several states forward by casting mState to int and adding 1, so each Will
	/// state must come directly before its Wait or -ing partner. For example WillGetData becomes
	/// WaitData, and Closing becomes Closed. Reordering or inserting members breaks those steps.
	/// </summary>
	public enum NvUnionManageState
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
		WaitConfirm,
		WillAgree,
		WaitAgree,
		WillReject,
		WaitReject,
		WillUpgrade,
		WaitUpgrade,
		WillQuit,
		WaitQuit,
		WillSaveBul,
		WaitSaveBul,
		WillDrop,
		WaitDrop,
		WillCheck,
		WaitCheck,
		WaitPlayUpgradeEffect
	}
	
	/// <summary>
	/// Result of the latest request, kept in mNetRet. Null means no reply has arrived yet, and the
	/// Wait states keep polling until a callback replaces it.
	/// </summary>
	public enum NvUnionManageDataNetworkRet
	{
		Null,
		eRetSuccess,
		eRetFail,
		eRetGuildKick,
		eRetGuildAuthority,
		eRetGuildError
	}

    public Animation	mAnim1;
    public Animation	mAnim2;
	/// <summary>
	/// Two tab sprites that update_ui_bulletin switches on and off: index 0 is lit when the outer
	/// bulletin is shown, index 1 when the inner one is.
	/// </summary>
	public UISprite[]	mBullet = new UISprite[2];
	/// <summary>
	/// Brief labels: index 0 holds the guild name, 1 the level and 2 the wealth, filled by
	/// update_ui and update_ui_brief.
	/// </summary>
	public UILabel[]	mBrief  = new UILabel[3];
	
	/// <summary>
	/// Applicant rows created by CreateListItem. Rows are looked up by their GameObject name, so
	/// each name must stay unique.
	/// </summary>
	private List<GameObject> m_ListItemList = new List<GameObject>();
	private NvUnionManageState	mState = NvUnionManageState.Closed;
	private NvUnionManageDataNetworkRet mNetRet = NvUnionManageDataNetworkRet.Null;
	/// <summary>
	/// Title at index 0 and message at index 1 of the last server error, stored by
	/// _on_network_OK_ERROR and shown later by _process_network_ret.
	/// </summary>
	private string[]						mNetErrString = new string[2];
	private NvLocalizationManager			mLocalMgr;
	/// <summary>
	/// Client-side cache of the last server data. The UI is drawn from it, and the upgrade and
	/// bulletin paths update it in place.
	/// </summary>
	private UnionManageInfo					mManageInfo = new UnionManageInfo();
	private NvUnion							mUnionBase;
	/// <summary>
	/// Counts frames spent in WillOpen or WillClose before the animation starts. Open, Close and
	/// the error handlers reset it to 0.
	/// </summary>
	private int					mWaitT;
	/// <summary>
	/// True when the outer bulletin is selected and false for the inner one. It picks the sprites,
	/// the text shown and the "type" field sent when saving.
	/// </summary>
	private bool				mBulDispOut = false;
	private int					mGuildID;
	/// <summary>
	/// Set from each successful reply. It gates upgrade, save, exit and drop, and the data reply
	/// also checks it before the list is shown.
	/// </summary>
	private GuildPosition		mPlayerPosition;
	/// <summary>
	/// Member chosen for the pending agree or reject request, read when that request is built.
	/// </summary>
	private int					mOperMemberID;
	
	public Transform			mMemberGrid;
	public UILabel				mBulletContent;
	public Object				m_UnionApplyItemObj;
	
	
    /// <summary>
    /// Scales the applicant grid's cell size by the screen ratio once on wake. For example, an
    /// offset of (1.2, 1.0) turns a cell 100 wide into 120 and leaves the height unchanged.
    /// </summary>
    protected override void AwakeImpl()
    {
		base.AwakeImpl();
		
		mUnionBase = Singlton.getInstance("NvUnion") as NvUnion;
		
		//screen ratio offset
		Vector3 offset = Utility.GetScreenRatio();
		UIGrid grid = mMemberGrid.GetComponent<UIGrid>();
		grid.cellWidth *= offset.x;
		grid.cellHeight *= offset.y;
    }
	
	private void Start()
	{
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
	}
	
    /// <summary>
    /// Runs one step of the state machine each frame. Will states start an action and advance, Wait
    /// states poll for a result, and Opened, Closed and Null do nothing here.
    /// </summary>
    private void Update()
    {
        switch (mState)
        {
        case NvUnionManageState.WillOpen:
        case NvUnionManageState.WillClose:
			// mWaitT goes 0 to 1 to 2 to 3 over three frames, so the animation starts on the
			// fourth frame after Open.
			if (mWaitT <= 2)
			{
				mWaitT++;
			}
			else if (mAnim1 != null && mAnim2 != null)
            {
	            string aniName = (mState == NvUnionManageState.WillOpen) ? "itemdialog_in" : "itemdialog_out";
				// Only opening re-enables the camera, selects the outer bulletin and blanks the
				// old content before the intro plays.
				if (mState == NvUnionManageState.WillOpen)
				{
					mUnionBase.SetCameraEnable(true, false);
					mBulDispOut = true;
					default_ui();
				}
	            mAnim1.Play(aniName);
	            mAnim2.Play(aniName);
	            // WillOpen becomes Opening and WillClose becomes Closing.
	            mState = (NvUnionManageState)((int)mState + 1);
            }
            break;
        case NvUnionManageState.Opening:
        case NvUnionManageState.Closing:
            if (mAnim1 != null && mAnim2 != null)
            {
	            string aniName = (mState == NvUnionManageState.Opening) ? "itemdialog_in" : "itemdialog_out";
	            // The step waits until both animations have finished.
	            if (!mAnim1.IsPlaying(aniName) && !mAnim2.IsPlaying(aniName))
	            {
					if (mState == NvUnionManageState.Opening)
					{
	                	// After the intro ends, the dialog loads its data instead of going
	                	// straight to Opened. Opened is reached only through _process_network_ret.
	                	mState = NvUnionManageState.WillGetData;
					}
					else
					{
						mAnim1.gameObject.SetActiveRecursively(false);
						mAnim2.gameObject.SetActiveRecursively(false);
						mUnionBase.Close(false);
	                	// Closing becomes Closed, which lets Open run again.
	                	mState = (NvUnionManageState)((int)mState + 1);
					}
	            }
            }
            break;
		// Entered after a successful agree or reject. Once the confirm dialog reports it has
		// closed, the data is fetched again so the applicant list reflects the change.
		case NvUnionManageState.WaitConfirm:
			if (mUnionBase.isConfirmClosed())
			{
				mState = NvUnionManageState.WillGetData;
			}
			break;
		case NvUnionManageState.WillGetData:
			// Each request step follows the same order: lock the UI, clear mNetRet to Null so the
			// Wait state does not act on an old result, send the request, then advance to the Wait
			// state.
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_data();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitData:
			// The Wait state passes itself as the second argument so that _process_network_ret
			// knows which request the result belongs to.
			_process_network_ret(mNetRet, NvUnionManageState.WaitData);
			break;
		case NvUnionManageState.WillAgree:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_agree();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitAgree:
			_process_network_ret(mNetRet, NvUnionManageState.WaitAgree);
			break;
		case NvUnionManageState.WillReject:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_reject();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitReject:
			_process_network_ret(mNetRet, NvUnionManageState.WaitReject);
			break;
		case NvUnionManageState.WillUpgrade:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_upgrade();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitUpgrade:
			_process_network_ret(mNetRet, NvUnionManageState.WaitUpgrade);
			break;
		case NvUnionManageState.WillQuit:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_quit();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitQuit:
			_process_network_ret(mNetRet, NvUnionManageState.WaitQuit);
			break;
		case NvUnionManageState.WillSaveBul:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_save();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitSaveBul:
			_process_network_ret(mNetRet, NvUnionManageState.WaitSaveBul);
			break;
		case NvUnionManageState.WillDrop:
			_lock(true);
			mNetRet = NvUnionManageDataNetworkRet.Null;
			_request_unionmanage_drop();
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitDrop:
			_process_network_ret(mNetRet, NvUnionManageState.WaitDrop);
			break;
		// Sends the bulletin text for an asynchronous check and then idles in WaitCheck.
		// OnProfanitySuccess or OnProfanityError moves the state on from there.
		case NvUnionManageState.WillCheck:
			string text = mBulletContent.text;
			IxdalorProfanity.checkProfanity(text, OnProfanitySuccess, OnProfanityError);
            mState = (NvUnionManageState)((int)mState + 1);
			break;
		case NvUnionManageState.WaitCheck:
			break;
		// Idles while the level-up scene plays. _OnLevelupAniFinish returns the dialog to Opened.
		case NvUnionManageState.WaitPlayUpgradeEffect:
			break;
        }
    }
	
    /// <summary>
    /// Ignored unless the dialog is fully Closed, so calling it again while it is opening or open
    /// does nothing. It stores the guild to manage and starts the WillOpen countdown.
    /// </summary>
    public void Open(int guild_id)
    {
        if (mState == NvUnionManageState.Closed)
        {
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter", false);
			mState = NvUnionManageState.WillOpen;
			// Makes every widget under this dialog visible again before the intro animation, using
			// _setUnionManageVisibleCallback with true.
			Utility.enumWidgets(transform, _setUnionManageVisibleCallback, true);
			mUnionBase.SetCameraEnable(false, false);
			mWaitT = 0;
            mGuildID = guild_id;
        }
    }
	
    /// <summary>
    /// Acts only in Opened. It clears the guild ID and hands control back to the union object's
    /// MAIN dialog, leaving mState as it is.
    /// </summary>
    public void Close()
    {
        if (mState == NvUnionManageState.Opened)
        {
			mWaitT = 0;
			mGuildID = 0;
			mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, 0, false);
        }
    }
	
	/// <summary>
	/// Hides both animated roots and goes straight to Closed without playing the out animation,
	/// from any state.
	/// </summary>
	public void CloseImmed()
	{
		mAnim1.gameObject.SetActiveRecursively(false);
		mAnim2.gameObject.SetActiveRecursively(false);
		mUnionBase.SetCameraEnable(false, false);
		mUnionBase.Close(false);
    	mState = NvUnionManageState.Closed;
	}
	
	public bool isOpened()
	{
		return mState == NvUnionManageState.Opened;
	}
	
	public bool isClosed()
	{
		return mState == NvUnionManageState.Closed;
	}
	
	/// <summary>
	/// Switches to the inner bulletin and shows its cached text. Any unsaved edit in the content
	/// label is replaced.
	/// </summary>
	public void OnBulIn()
	{
		mBulDispOut = false;
		update_ui_bulletin(false);
	}
	
	public void OnBulOut()
	{
		mBulDispOut = true;
		update_ui_bulletin(false);
	}
	
	/// <summary>
	/// Only a Ceo or VP in Opened can request a level-up. The two local checks stop the request
	/// when the guild is already at max level or lacks wealth.
	/// </summary>
	public void OnUpgrade()
	{	
		Utility.DebugLog("OnUpgrade");
		if (mState == NvUnionManageState.Opened)
		{
			if (mPlayerPosition == GuildPosition.Ceo || mPlayerPosition == GuildPosition.VP)
			{
				if (mManageInfo.brief.level >= mManageInfo.brief.level_max)
				{
					string msg = mLocalMgr.GetValue("GuildManageLevelupDoNotNeed");
					NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
					commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
					return;
				}
				
				// The message reports the shortfall in place of "XXX". For example, wealth 300 and
				// wealth_max 500 give "200".
				if (mManageInfo.brief.wealth_max > mManageInfo.brief.wealth)
				{
					string msg = mLocalMgr.GetValue("GuildManageLevelupFail");
					string msgNew = msg.Replace("XXX", (mManageInfo.brief.wealth_max - mManageInfo.brief.wealth).ToString());
					NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
					commonUI.showMessageBox(msgNew, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
					return;
				}
				
				mState = NvUnionManageState.WillUpgrade;
			}
		}
	}
	
	/// <summary>
	/// The Ceo check runs before the state check, so a Ceo gets the refusal message in any state.
	/// Other ranks get a yes/no confirm, and only in Opened.
	/// </summary>
	public void OnExit()
	{
		Utility.DebugLog("OnExit");
		if (mPlayerPosition == GuildPosition.Ceo)
		{
			string msg = mLocalMgr.GetValue("GuildManageExitNotPermit");
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
			return;
		}
		
		if (mState == NvUnionManageState.Opened)
		{
			string msg = mLocalMgr.GetValue("GuildManageQuitConfirm");
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, OnExitComfirmHandle, true, true, null, null, true);
		}
	}
	
	/// <summary>
	/// The reverse of OnExit: every rank except Ceo is refused, and a Ceo in Opened is asked to
	/// confirm the drop.
	/// </summary>
	public void OnDrop()
	{
		Utility.DebugLog("OnDrop");
		if (mPlayerPosition != GuildPosition.Ceo)
		{
			string msg = mLocalMgr.GetValue("GuildManageDropNotPermit");
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
			return;
		}
		
		if (mState == NvUnionManageState.Opened)
		{
			string msg = mLocalMgr.GetValue("GuildManageDropConfirm");
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, OnDropComfirmHandle, true, true, null, null, true);
		}
	}
	
	/// <summary>
	/// In the editor the save goes straight to the request. On devices the text is checked first
	/// through the WillCheck state.
	/// </summary>
	public void OnSave()
	{
		if (mState == NvUnionManageState.Opened)
		{
			if (mPlayerPosition == GuildPosition.Ceo || mPlayerPosition == GuildPosition.VP)
			{
				if (Application.isEditor)
				{
					mState = NvUnionManageState.WillSaveBul;
				}
				else
				{
					mState = NvUnionManageState.WillCheck;
				}
			}
		}
	}
	
	/// <summary>
	/// Registered as the click handler of every applicant row. It opens the union's MANAGE confirm
	/// dialog for that member and does not change mState.
	/// </summary>
	public void OperMember(int member_id, object nick_name)
	{
		Utility.DebugLog("OperMember");
		mUnionBase.OpenConfirm(NvUnion.UnionConfirmDlg.MANAGE, member_id, nick_name);
	}
	
	/// <summary>
	/// Only in Opened does it record the target member and queue an agree request. RejectMember
	/// does the same for a reject.
	/// </summary>
	public void AgreeMember(int member_id)
	{
		Utility.DebugLog("AgreeMember");
		if (mState == NvUnionManageState.Opened)
		{
			mOperMemberID = member_id;
			mState = NvUnionManageState.WillAgree;
		}
	}
	
	public void RejectMember(int member_id)
	{
		Utility.DebugLog("RejectMember");
		if (mState == NvUnionManageState.Opened)
		{
			mOperMemberID = member_id;
			mState = NvUnionManageState.WillReject;
		}
	}
	
	/// <summary>
	/// Only a result of 3 from the yes/no box queues the quit request. Any other result leaves the
	/// dialog as it is.
	/// </summary>
	private void OnExitComfirmHandle(int result, object userContext)
	{
		if (result == 3)
		{
			mState = NvUnionManageState.WillQuit;
		}
	}
	
	private void OnDropComfirmHandle(int result, object userContext)
	{
		if (result == 3)
		{
			mState = NvUnionManageState.WillDrop;
		}	
	}
	
	/// <summary>
	/// Runs after the guild-error message is dismissed and moves the union to its LIST dialog.
	/// </summary>
	private void OnGuildErrorOK(int result, object userContext)
	{
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST, 0, true);
	}
	
	/// <summary>
	/// Runs after the kick message is dismissed. It clears the guild ID and returns to the MAIN
	/// dialog, as OnEnterManageErrorOK also does.
	/// </summary>
	private void OnGuildKickOK(int result, object userContext)
	{
		mWaitT = 0;
		mGuildID = 0;
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, 0, true);
	}
	
	private void OnEnterManageErrorOK(int result, object userContext)
	{
		mWaitT = 0;
		mGuildID = 0;
		mUnionBase.SwitchDlg(NvUnion.UnionDlg.MAIN, 0, true);
	}
			
	/// <summary>
	/// Returns an existing row with the same name if one exists. Otherwise it instantiates the
	/// template under the grid, resets its transform, removes any UIPanel on it, wires OperMember
	/// as its handler and records it. The name pads the index to three digits: 7 becomes
	/// "union_apply_007" and 1234 becomes "union_apply_1234".
	/// </summary>
	private GameObject CreateListItem(int id)
	{
		if (m_UnionApplyItemObj == null)
		{
			Utility.DebugLogError("NvUnionMemberDlg: CreateApplyItemObj Error!");
			return null;
		}
		
		string item_name = "union_apply_" + string.Format("{0:D3}", id);
		foreach(GameObject item in m_ListItemList)
		{
			if (item.name == item_name)
			{
				return item;
			}
		}
		
		GameObject obj = Utility.Instantiate(m_UnionApplyItemObj) as GameObject;
		if (obj == null)
		{
			Utility.DebugLogError("NvUnionMemberDlg: CreateApplyItemObj Error!");
			return null;
		}
		
		// The parent is set first so that the local scale and position that follow are relative to
		// the grid.
		obj.transform.parent = mMemberGrid.transform;
		obj.transform.rotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.name = item_name;
		obj.transform.localPosition = Vector3.zero;
		if (obj.GetComponent<UIPanel>() != null)
		{
			Destroy(obj.GetComponent<UIPanel>());
		}
		
		obj.GetComponent<NvUnionApplyItem>().SetEventHandler(OperMember);
		
		m_ListItemList.Add(obj);
		return obj;
	}

	private GameObject GetListItem(int id)
	{
		string item_name = "union_apply_" + string.Format("{0:D3}", id);
		foreach(GameObject item in m_ListItemList)
		{
			if (item.name == item_name)
			{
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Destroys every row and empties the list, so the next CreateListItem call always builds new
	/// objects.
	/// </summary>
	private void ClearAllListItem()
	{
		foreach(GameObject item in m_ListItemList)
		{
			Destroy(item);
		}
		m_ListItemList.Clear();
	}
	
	/// <summary>
	/// Forces the UIGrid to lay out the current children again after rows are added.
	/// </summary>
	private void SortGrid() 
	{
		UIGrid grid = mMemberGrid.GetComponent<UIGrid>();
		grid.repositionNow = true;
		grid.Reposition();
	}
	
	/// <summary>
	/// Resets the dialog to a blank look on open: empty bulletin text, empty brief labels and no
	/// applicant rows.
	/// </summary>
	private void default_ui()
	{
		update_ui_bulletin(true);
		
		for (int i = 0; i < 3; i++)
		{
			mBrief[i].text = string.Empty;
		}
		
		ClearAllListItem();
	}
	
	/// <summary>
	/// The sprites always follow mBulDispOut. The text is blanked when bDefault is true, and
	/// otherwise shows the cached bulletin for the selected tab.
	/// </summary>
	private void update_ui_bulletin(bool bDefault)
	{
		if (mBulDispOut)
		{
			mBullet[0].spriteName = "waibu_on";
			mBullet[1].spriteName = "neibu_off";
		}
		else
		{
			mBullet[0].spriteName = "waibu_off";
			mBullet[1].spriteName = "neibu_on";
		}
		
		if (bDefault)
		{
			mBulletContent.text = string.Empty;
		}
		else if (mBulDispOut)
		{
			mBulletContent.text = mManageInfo.brief.bulletin_out;
		}
		else
		{
			mBulletContent.text = mManageInfo.brief.bulletin_in;
		}
	}
	
	/// <summary>
	/// Redraws only the level and wealth labels. Below max level, level 3 with wealth 120 of 500
	/// shows "3" and "120/500". At max level it shows "5 (MAX)" and the wealth alone.
	/// </summary>
	private void update_ui_brief()
	{
		if (mManageInfo.brief.level < mManageInfo.brief.level_max)
		{
			mBrief[1].text = mManageInfo.brief.level.ToString();
			mBrief[2].text = mManageInfo.brief.wealth.ToString() + "/" + mManageInfo.brief.wealth_max.ToString();
		}
		else
		{
			mBrief[1].text = mManageInfo.brief.level.ToString() + " (MAX)";
			mBrief[2].text = mManageInfo.brief.wealth.ToString();
		}
	}
	
	/// <summary>
	/// Run as a coroutine by name from _process_network_ret. The rows are cleared first, and the
	/// wait until end of frame lets Unity finish the deferred destroys before new rows are built
	/// and the grid is repositioned.
	/// </summary>
	private IEnumerator update_ui()
	{
		ClearAllListItem();
		
		yield return new WaitForEndOfFrame();
		
		update_ui_bulletin(false);

		mBrief[0].text = mManageInfo.brief.name;
		if (mManageInfo.brief.level < mManageInfo.brief.level_max)
		{
			mBrief[1].text = mManageInfo.brief.level.ToString();
			mBrief[2].text = mManageInfo.brief.wealth.ToString() + "/" + mManageInfo.brief.wealth_max.ToString();
		}
		else
		{
			mBrief[1].text = mManageInfo.brief.level.ToString() + " (MAX)";
			mBrief[2].text = mManageInfo.brief.wealth.ToString();
		}
		
		int i = 0;
		// Applicant rows get indexes 0, 1, 2 and so on in reply order, and each row is cleared
		// before the new member info is set.
		foreach(UnionApplyMemeberInfo item in mManageInfo.member)
		{
			GameObject obj = CreateListItem(i);
			NvUnionApplyItem apply = obj.GetComponent<NvUnionApplyItem>();
			apply.Clear();
			apply.SetInfo(item);
			
			++i;
		}
		
		SortGrid();
	}
	
	/////// network //////////
	private void _request_unionmanage_data()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
    	args.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_MANAGE, args, _on_unionmanagedata_OK, _on_unionmanagedata_Failed, true);
	}
	
	private void _request_unionmanage_agree()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
    	args.addField("tgt_player_id", mOperMemberID.ToString());
		// Agree and reject use the same command and differ only in this decision field, "1" here
		// and "0" for reject.
		args.addField("decision", "1");
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOINHANDLE, args, _on_unionmanageagree_OK, _on_unionmanageagree_Failed, true);
	}
	
	private void _request_unionmanage_reject()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
    	args.addField("tgt_player_id", mOperMemberID.ToString());
		args.addField("decision", "0");
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOINHANDLE, args, _on_unionmanagereject_OK, _on_unionmanagereject_Failed, true);
	}	
	
	private void _request_unionmanage_upgrade()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_LEVELUP, args, _on_unionmanageupgrade_OK, _on_unionmanageupgrade_Failed, true);
	}

	
	private void _request_unionmanage_quit()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
    	// Quit targets the local player's own ID taken from the union object, not mOperMemberID.
    	args.addField("tgt_player_id", mUnionBase.PlayerID.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT, args, _on_unionmanagequit_OK, _on_unionmanagequit_Failed, true);
	}

	private void _request_unionmanage_save()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
		// The bulletin type is "2" when the outer bulletin is selected and "1" for the inner one.
		// The text sent is whatever the content label currently holds.
		args.addField("type", mBulDispOut ? "2" : "1");
    	args.addField("message", mBulletContent.text);
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_SAVEMESSAGE, args, _on_unionmanagesave_OK, _on_unionmanagesave_Failed, true);
	}
	
	private void _request_unionmanage_drop()
	{
		NetworkUtils.NetworkArgument args = new NetworkUtils.NetworkArgument();
		args.addField("guild_id", mGuildID.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_DROP, args, _on_unionmanagedrop_OK, _on_unionmanagedrop_Failed, true);
	}
	
	/// <summary>
	/// Every _OK callback unlocks the UI first. A missing or unsuccessful reply goes through
	/// _on_network_OK_ERROR, and a reply for an unexpected command is treated as eRetFail.
	/// </summary>
	private void _on_unionmanagedata_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_MANAGE:
			mNetRet = _process_unionmanage_data( msg as MsgGuildManageData );
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEDATA recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	/// <summary>
	/// Transport failures from every _Failed callback become eRetFail, which _process_network_ret
	/// turns back into Opened with no message.
	/// </summary>
	private void _on_unionmanagedata_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanageagree_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOINHANDLE:
			mNetRet = _process_unionmanage_guildbase( msg as MsgGuildBase );
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEAGREE recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanageagree_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanagereject_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOINHANDLE:
			mNetRet = _process_unionmanage_guildbase( msg as MsgGuildBase );
			break;
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEREJECT recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanagereject_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanagequit_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT:
			// A successful quit clears the player's guild ID on the shared union object before the
			// dialog switches to LIST. A successful drop does the same.
			mUnionBase.PlayerGuildID = 0;
			mNetRet = NvUnionManageDataNetworkRet.eRetSuccess;
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEQUIT recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanagequit_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanageupgrade_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_LEVELUP:
			mNetRet = _process_unionmanage_upgrade( msg as MsgGuildLevelUp );
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGELEVELUP recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanageupgrade_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanagesave_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_SAVEMESSAGE:
			mNetRet = _process_unionmanage_guildbase( msg as MsgGuildBase );
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEQUIT recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanagesave_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	private void _on_unionmanagedrop_OK(uint msgId, object obj, object userObj)
	{
		_lock(false);
		
		MsgBase msg = obj as MsgBase;
		if (obj == null || (msg.isSuccess == false)) {
			mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
			return;
		}
		
		NetworkUtils.ENetworkCmd cmd_id = (NetworkUtils.ENetworkCmd)msgId;
		switch (cmd_id) {
		case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_DROP:
			mUnionBase.PlayerGuildID = 0;
			mNetRet = NvUnionManageDataNetworkRet.eRetSuccess;
			break;	
		default:
			Utility.DebugLogWarning("eNC_MSG_UNIONMANAGEDROP recieve Error Msg ID :" + msgId);
			mNetRet = NvUnionManageDataNetworkRet.eRetFail;
			break;
		}
	}
	
	private void _on_unionmanagedrop_Failed(uint msgId, string errMessage, object userObj)
	{
		_lock(false);
		
		mNetRet = NvUnionManageDataNetworkRet.eRetFail;
		Utility.DebugLogError("Fail Return :" + errMessage );
	}
	
	/// <summary>
	/// Saves the error title and message for later dialogs. Three known guild codes map to distinct
	/// results that _process_network_ret handles. Any other code shows its message right away and
	/// returns eRetFail.
	/// </summary>
	private NvUnionManageDataNetworkRet _on_network_OK_ERROR(uint msgId, MsgError msg, object userObj)
	{
		mNetErrString[0] = msg.err.message.title;
		mNetErrString[1] = msg.err.message.message;
		switch (msg.err.code) {
		case (int)GUILD_NETWORK_ERROR.Guild_invalid:
			return NvUnionManageDataNetworkRet.eRetGuildError;
		case (int)GUILD_NETWORK_ERROR.Member_invalid:
			return NvUnionManageDataNetworkRet.eRetGuildKick;
		case (int)GUILD_NETWORK_ERROR.No_authority:
			return NvUnionManageDataNetworkRet.eRetGuildAuthority;
		default: {
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
			return NvUnionManageDataNetworkRet.eRetFail;
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the loading indicator and the input baffle together. It is set to true before
	/// each request and to false in every callback.
	/// </summary>
	private void _lock(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}
		
	/// <summary>
	/// A nonzero forbidden flag skips all parsing and sets the position to Member. The cache stays
	/// as it was, and the WaitData branch then shows the authority error.
	/// </summary>
	private NvUnionManageDataNetworkRet _process_unionmanage_data(MsgGuildManageData data)
	{
		if (data.forbidden != 0) {
			mPlayerPosition = GuildPosition.Member;
			return NvUnionManageDataNetworkRet.eRetSuccess;
		}
		
		// The player guild ID is stored even on mismatch, so the shared union object always holds
		// the server's value. A mismatch with the managed guild is reported as a kick.
		mUnionBase.PlayerGuildID = data.player_guild_id;
		if (mGuildID != mUnionBase.PlayerGuildID) {
			return NvUnionManageDataNetworkRet.eRetGuildKick;
		}
		
		// Positions below 8 map to Member, exactly 8 maps to VP, and 9 or above maps to Ceo. The
		// same mapping is repeated in the other process methods.
		mPlayerPosition = (data.player_guild_position < 8) ? 
							GuildPosition.Member : (data.player_guild_position < 9) ?
							GuildPosition.VP : GuildPosition.Ceo;
		// The applicant list is rebuilt from scratch on each data reply, so members handled since
		// the last fetch disappear.
		mManageInfo.member.Clear();
		
		mManageInfo.brief.id = data.guild_info.guild_id;
		mManageInfo.brief.name = data.guild_info.guild_name;
		mManageInfo.brief.level = data.guild_info.guild_lv;
		mManageInfo.brief.wealth = data.guild_info.exp;
		mManageInfo.brief.wealth_max = data.guild_info.max_exp;
		mManageInfo.brief.father_name = data.guild_info.ceo_nick;
		mManageInfo.brief.father_id = data.guild_info.ceo;
		mManageInfo.brief.num = data.guild_info.current_member;
		mManageInfo.brief.max = data.guild_info.max_member;
		mManageInfo.brief.bulletin_in = data.guild_info.in_message;
		mManageInfo.brief.bulletin_out = data.guild_info.out_message;
		mManageInfo.brief.level_max = data.guild_max_lv;
		
		foreach(Guild_ApplyMember item in data.apply_list)
		{
			UnionApplyMemeberInfo uam = new UnionApplyMemeberInfo();
			uam.id = item.player_id;
			uam.school = item.school;
			uam.nick = item.nickname;
			uam.level = item.lv;
			// Activity is derived by the union object from the server's current time and the
			// applicant's last login date.
			uam.active = mUnionBase.tool_get_active(data.current_time, item.login_date);
			
			mManageInfo.member.Add(uam);
		}
		
		return NvUnionManageDataNetworkRet.eRetSuccess;
	}
	
	private NvUnionManageDataNetworkRet _process_unionmanage_guildbase(MsgGuildBase data)
	{
		mUnionBase.PlayerGuildID = data.player_guild_id;
		if (mGuildID != mUnionBase.PlayerGuildID) {
			return NvUnionManageDataNetworkRet.eRetGuildKick;
		}
		
		mPlayerPosition = (data.player_guild_position < 8) ? 
							GuildPosition.Member : (data.player_guild_position < 9) ?
							GuildPosition.VP : GuildPosition.Ceo;
		
		return NvUnionManageDataNetworkRet.eRetSuccess;
	}

	/// <summary>
	/// Besides the guild check, it stores the level-up status and old level and overwrites level
	/// and wealth in the cache. The WaitUpgrade branch reads these values.
	/// </summary>
	private NvUnionManageDataNetworkRet _process_unionmanage_upgrade(MsgGuildLevelUp data)
	{
		mUnionBase.PlayerGuildID = data.player_guild_id;
		if (mGuildID != mUnionBase.PlayerGuildID) {
			return NvUnionManageDataNetworkRet.eRetGuildKick;
		}

		mPlayerPosition = (data.player_guild_position < 8) ? 
							GuildPosition.Member : (data.player_guild_position < 9) ?
							GuildPosition.VP : GuildPosition.Ceo;
		
		mManageInfo.levelup.status = data.status;
		mManageInfo.levelup.old_level = data.old_lv;
		mManageInfo.brief.level = data.lv;
		mManageInfo.brief.wealth = data.exp;
		mManageInfo.brief.wealth_max = data.max_exp;

		return NvUnionManageDataNetworkRet.eRetSuccess;
	}
	
	/// <summary>
	/// Acts only once a result has arrived. It sets Opened by default, and the branches below
	/// replace that for kick, authority, data, agree or reject, and upgrade results. Kick and guild
	/// error show the stored server message with a handler that leaves this dialog. An authority
	/// error fetches the data again.
	/// </summary>
	private void _process_network_ret(NvUnionManageDataNetworkRet ret, NvUnionManageState state)
	{
		if (ret == NvUnionManageDataNetworkRet.Null)
		{
			return;
		}
		
		mState = NvUnionManageState.Opened;
		if (ret == NvUnionManageDataNetworkRet.eRetGuildKick)
		{
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnGuildKickOK, true, true, null, null, true);
		}
		else if (ret == NvUnionManageDataNetworkRet.eRetGuildAuthority)
		{
			mState = NvUnionManageState.WillGetData;
		}
		else if (ret == NvUnionManageDataNetworkRet.eRetGuildError)
		{	
			NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			commonUI.showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnGuildErrorOK, true, true, null, null, true);
		}
		else if (ret == NvUnionManageDataNetworkRet.eRetSuccess)
		{
			if (state == NvUnionManageState.WaitData)
			{
				// This compares enum order, so only a Ceo sees the list after loading data. Any
				// lower position gets the error message and is sent back to MAIN when it is
				// dismissed.
				if (mPlayerPosition < GuildPosition.Ceo)
				{
					string msg = mLocalMgr.GetValue("GuildManageAuthorityError");
					NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
					commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnEnterManageErrorOK, true, true, null, null, true);
				}
				else
				{
					StartCoroutine("update_ui");
				}
			}
			else if (state == NvUnionManageState.WaitAgree || state == NvUnionManageState.WaitReject)
			{
				mState = NvUnionManageState.WaitConfirm;
				mUnionBase.CloseConfirm();
            }
			else if (state == NvUnionManageState.WaitQuit)
			{
				mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST, 0, false);
			}
			else if (state == NvUnionManageState.WaitUpgrade)
			{
				// Only a status of 1 plays the celebration scene. Any other status shows the
				// shortfall message computed from the wealth values the server just returned.
				if (mManageInfo.levelup.status == 1)
				{
            		_levelupAni();
					mState = NvUnionManageState.WaitPlayUpgradeEffect;
				}
				else
				{
					string msg = mLocalMgr.GetValue("GuildManageLevelupFail");
					string msgNew = msg.Replace("XXX", (mManageInfo.brief.wealth_max - mManageInfo.brief.wealth).ToString());
					NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
					commonUI.showMessageBox(msgNew, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
				}
			}
			else if(state == NvUnionManageState.WaitSaveBul)
			{
				// The saved text is copied into the cached bulletin for the selected tab, so
				// switching tabs later shows the saved version.
				if (mBulDispOut)
				{
					mManageInfo.brief.bulletin_out = mBulletContent.text;
				}
				else
				{
					mManageInfo.brief.bulletin_in = mBulletContent.text;
				}
				
				string msg = mLocalMgr.GetValue("GuildManageSaveMessageSuccess");
				NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
				commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
				
				update_ui_brief();
			}
			else if (state == NvUnionManageState.WaitDrop)
			{
				mWaitT = 0;
				mGuildID = 0;
				
				mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST, 0, false);
			}
		}
	}

	/// <summary>
	/// Applied to each transform under the dialog during Open. Nodes with an NvUIBase are toggled
	/// through setVisible and return true. Other nodes have their collider and active flag set
	/// directly and return false.
	/// </summary>
	private bool _setUnionManageVisibleCallback(Transform tr, object args)
	{
		bool param = (bool)args;
		
		NvUIBase uiBase = tr.GetComponent<NvUIBase>();
		if (uiBase != null)
		{
			uiBase.setVisible(param);
			return true;
		}
		else
		{
			if (tr.collider != null)
			{
				tr.collider.enabled = param;
			}
			tr.gameObject.active = param;
		}
		
		return false;
	}
	
	/// <summary>
	/// Always leaves WaitCheck. A true result queues the save request, and a false result shows the
	/// check-error message and stays in Opened.
	/// </summary>
	private void OnProfanitySuccess(bool bProfanity)
	{
		mState = NvUnionManageState.Opened;
		NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		
		if (bProfanity == true)
		{
			mState = NvUnionManageState.WillSaveBul;
			return;
		}
		
		string msg = mLocalMgr.GetValue("GuildManageSaveMessageCheckError");
		NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
	}
	
	/// <summary>
	/// A failed check is handled like a rejected text: the dialog returns to Opened and shows the
	/// same error message.
	/// </summary>
	private void OnProfanityError(IxdalorError error)
	{
		mState = NvUnionManageState.Opened;

		string msg = mLocalMgr.GetValue("GuildManageSaveMessageCheckError");
		NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		commonUI.showMessageBox(msg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
	}
	
	private void _levelupAni()
	{
		SceneManager sceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        sceneMgr.AddScene("CongratulateScene", _afterLevelupAniLoad, false);
	}
	
	/// <summary>
	/// Acts only when the loaded scene is the celebration scene. It attaches the finish handler,
	/// sets the guild level-up type and plays the win sound.
	/// </summary>
	private void _afterLevelupAniLoad(string name)
	{
        if (name == "CongratulateScene")
        {
            GameObject obj = GameObject.Find("Congratulation");
            CongratulateController controller = obj.GetComponent<CongratulateController>();
            // Removing the handler before adding it keeps it attached once even if the scene loads
            // again.
            controller.mOnCallBack -= _OnLevelupAniFinish;
            controller.mOnCallBack += _OnLevelupAniFinish;
			controller.SetType(CongratulateController.CongratulateType.E_GUILD_LEVELUP);
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_win");
        }
	}
	
	/// <summary>
	/// Shows the success message with the new level in place of "XXX", redraws the level and wealth
	/// labels and leaves WaitPlayUpgradeEffect for Opened.
	/// </summary>
	private void _OnLevelupAniFinish()
	{
		string msg = mLocalMgr.GetValue("GuildManageLevelupSuccess");
		string msgNew = msg.Replace("XXX", mManageInfo.brief.level.ToString());
		NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		commonUI.showMessageBox(msgNew, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
		update_ui_brief();
		mState = NvUnionManageState.Opened;
	}
}
