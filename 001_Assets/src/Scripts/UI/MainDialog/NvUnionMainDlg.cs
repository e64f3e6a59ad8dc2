/*
 * Drives the guild main dialog through a per-frame state machine in Update. Update plays the open
 * and close animations, sends one network request at a time, and turns each reply into a popup, a
 * UI refresh or a switch to another guild dialog. Button handlers and confirm callbacks only set
 * mState, plus the target member or position. Update then calls the matching _request_ method,
 * which locks the UI and posts a command; that command's callbacks unlock the UI and store an
 * outcome in mNetRet. _process_network_ret polls that outcome from the Wait states and returns the
 * dialog to Opened; for a data load it starts the update_ui coroutine, which rebuilds labels,
 * member items and button visibility from mMainInfo and mPlayerPosition. Open acts only while
 * Closed, and the dialog reaches Opened only after the first data reply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NvUnionMainDlg : NvUIBase
{
    // 状态机
    public enum NvUnionMainState
    {
        Null,					// 空

        /// <summary>
        /// Update advances with mState++, so each Will state must stay directly before the state
        /// that follows it (WillOpen then Opening, WillClose then Closing, WillGetData then
        /// WaitData and so on), and Closing must stay directly before Closed.
        /// </summary>
        WillGetData,					// 准备请求网络
        WaitData,						// 请求已发出

        WillOpen,					// 准备唤出
        Opening,						// 唤出动画中
        Opened,						// 唤出完毕

        WillClose,					// 准备关闭
        Closing,						// 关闭动画中
        Closed,						// 关闭完毕

        /// <summary>
        /// Holds the dialog while the confirm sub-dialog closes; mStateConfirmClosed names the
        /// state Update switches to once mUnionBase reports it closed.
        /// </summary>
        WaitConfirm,                    // 等待子对话框确认

        WillApplyJoin,                  // 准备申请加入
        WaitApplyJoin,                  // 正在申请加入

        WillQuit,                       // 准备退会
        WaitQuit,                       // 正在退会

        WillKick, 						// 准备踢人
        WaitKick,                       // 正在踢人

        WillAssign,                     // 准备任命
        WaitAssign                      // 正在任命
    };

    // 界面按钮
    public enum NvUnionMainButton
    {
        /// <summary>
        /// The order matches the mButton array and the seven columns of the visibility table in
        /// update_ui, so reordering members changes which button each table entry controls.
        /// </summary>
        btnManage,
        btnExit,
        btnLobby,
        btnBuild,
        btnOther,
        btnApply,
        btnChat,

        /// <summary>
        /// Count of buttons (7), used to size mButton and bound its loops; the row width in the
        /// update_ui table is the literal 7 rather than this value.
        /// </summary>
        btnMax
    };

    // 网络请求返回值
    public enum NvUnionMainDataNetworkRet
    {
        /// <summary>
        /// Null means no reply has arrived yet; the Wait states keep polling until a callback
        /// stores one of the other values.
        /// </summary>
        Null,

        eRetSuccess,
        eRetFail,

        eRetGuildKick,
        eRetGuildAuthority,
        eRetGuildError
    };


    // 动画组件
    public Animation mAnim1, mAnim2;

    // 公会描述面板
    public UISprite[] mBullet = new UISprite[2];

    /// <summary>
    /// Shows either the outer or the inner bulletin text, chosen by mBulDispOut in
    /// update_ui_bulletin.
    /// </summary>
    public UILabel mBulletContent;
    /// <summary>
    /// Filled by update_ui in order: name, level, wealth, member count as num/max, CEO nickname,
    /// creator nickname.
    /// </summary>
    public UILabel[] mBrief = new UILabel[6];

    // 公会成员Grid
    public Transform mMemberGrid;

    // 按钮面板
    public UIButton[] mButton = new UIButton[(int)NvUnionMainButton.btnMax];

    // GridItem Object
    public UnityEngine.Object m_UnionMainMemberObj;

    // 详细资料的参照源Item
    private List<GameObject> m_ListItemList = new List<GameObject>();

    // 状态机
    private NvUnionMainState mState = NvUnionMainState.Closed;

    // 本地管理类
    private NvLocalizationManager mLocalMgr;

    /// <summary>
    /// The NvUnion singleton fetched in AwakeImpl; used for the camera, dialog switching, the
    /// confirm sub-dialog and the player's guild id.
    /// </summary>
    private NvUnion mUnionBase;

    // 子状态机的结束状态
    private NvUnionMainState mStateConfirmClosed;

    // 计时帧
    private int mWaitT;

    // 网络请求返回值
    private NvUnionMainDataNetworkRet mNetRet;

    /// <summary>
    /// Title at index 0 and message at index 1 of the last error reply, kept by
    /// _on_network_OK_ERROR for the popups shown later in _process_network_ret.
    /// </summary>
    private string[] mNetErrString = new string[2];

    // 界面显示数据
    private UnionMainInfo mMainInfo = new UnionMainInfo();

    // 当前界面状态
    private bool mBulDispOut;
    /// <summary>
    /// Guild being shown; set by Open, sent as guild_id in every request, reset to 0 by Close, and
    /// compared with the player's own guild id to tell members from visitors.
    /// </summary>
    private int mGuildID;
    /// <summary>
    /// Player's position in the shown guild, set from each data reply; it picks the button table
    /// row, inner bulletin access, which members OperMember acts on, and the item modes.
    /// </summary>
    private GuildPosition mPlayerPosition;

    // 操作的对象
    private int mOperMemberID;
    /// <summary>
    /// Position to assign, set by AssignMember and converted to the server number when the request
    /// is built; mOperMemberID holds the target for both kick and assign.
    /// </summary>
    private GuildPosition mAssignMemeberPos;

    // Use this for initialization
    protected override void AwakeImpl()
    {
        base.AwakeImpl();
        mUnionBase = Singlton.getInstance("NvUnion") as NvUnion;

        // Scales the member grid cell size by the screen ratio once at wake; because it multiplies
        // the current values, running it again would scale twice.
        Vector3 ratio = Utility.GetScreenRatio();
        UIGrid g = mMemberGrid.GetComponent<UIGrid>();
        g.cellWidth *= ratio.x;
        g.cellHeight *= ratio.y;
    }

    void Start()
    {
        // mLocalMgr is only set once Start has run; OnExit, KickMember and the bulletin text read
        // it.
        mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
    }

    // Update is called once per frame
    void Update()
    {
        // Each case handles one frame of a state; the Will cases advance one step per frame, and
        // the Wait cases do nothing until a callback has set mNetRet.
        switch (mState)
        {
            // WillOpen and WillClose share this branch. mWaitT starts at 0 from Open or Close and
            // rises each frame until it exceeds 2, so after three waiting frames the animations
            // start on the fourth Update; if either Animation is missing the state stays here.
            case NvUnionMainState.WillOpen:

            case NvUnionMainState.WillClose:

                // 等2帧
                if (mWaitT > 2)
                {
                    if (mAnim1 != null && mAnim2 != null)
                    {
                        if (mState == NvUnionMainState.WillOpen)
                        {
                            // The camera, turned off by Open, is turned back on, and the dialog is
                            // reset to its default look just before the in animation, so the
                            // previous guild's data is not shown while it plays.
                            mUnionBase.SetCameraEnable(true);
                            mBulDispOut = true;
                            default_ui();
                        }

                        // 播放动画
                        string name = (mState == NvUnionMainState.WillOpen) ? "itemdialog_in" : "itemdialog_out";
                        mAnim1.Play(name);
                        mAnim2.Play(name);

                        // WillOpen becomes Opening and WillClose becomes Closing through enum
                        // order.
                        mState++;
                    }
                }
                else
                {
                    mWaitT++;
                }

                break;


            // Polls until both animations have stopped playing the clip started above.
            case NvUnionMainState.Opening:

            case NvUnionMainState.Closing:

                if (mAnim1 != null && mAnim2 != null)
                {
                    // 动画结束
                    string name = (mState == NvUnionMainState.Opening) ? "itemdialog_in" : "itemdialog_out";
                    if (!mAnim1.IsPlaying(name) && !mAnim2.IsPlaying(name))
                    {
                        if (mState == NvUnionMainState.Opening)
                        {
                            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableUIBaffle(false);
                            // After the in animation the UI baffle is disabled and data loading
                            // begins; Opened is reached only when that reply has been processed.
                            mState = NvUnionMainState.WillGetData;
                        }
                        else
                        {
                            // After the out animation both animated objects are deactivated and
                            // NvUnion is closed with true (CloseImmed passes false); Closing then
                            // becomes Closed by enum order.
                            mAnim1.gameObject.SetActiveRecursively(false);
                            mAnim2.gameObject.SetActiveRecursively(false);
                            mUnionBase.Close(true);
                            mState++;
                        }
                    }
                }

                break;

            case NvUnionMainState.WaitConfirm:
                // Waits for the sub-dialog closed by AssignMember or OnKickConfirmHandle, then
                // moves to the stored follow-up, WillAssign or WillKick.
                if (mUnionBase.isConfirmClosed())
                {
                    mState = mStateConfirmClosed;
                }
                break;

            // Every request case keeps this order: lock the UI, clear mNetRet to Null so an older
            // result is not read as this one's, post the request, then move to the paired Wait
            // state.
            case NvUnionMainState.WillGetData:
                _lock(true);
                mNetRet = NvUnionMainDataNetworkRet.Null;
                _request_unionmain_data();
                mState++;
                break;

            case NvUnionMainState.WaitData:
                // Passing the current state tells _process_network_ret which success follow-up to
                // run.
                _process_network_ret(mNetRet, NvUnionMainState.WaitData);
                break;

            case NvUnionMainState.WillApplyJoin:
                _lock(true);
                mNetRet = NvUnionMainDataNetworkRet.Null;
                _request_unionmain_applyjoin();
                mState++;
                break;

            case NvUnionMainState.WaitApplyJoin:
                _process_network_ret(mNetRet, NvUnionMainState.WaitApplyJoin);
                break;

            case NvUnionMainState.WillQuit:
                _lock(true);
                mNetRet = NvUnionMainDataNetworkRet.Null;
                _request_unionmain_quit();
                mState++;
                break;

            case NvUnionMainState.WaitQuit:
                _process_network_ret(mNetRet, NvUnionMainState.WaitQuit);
                break;

            case NvUnionMainState.WillKick:
                _lock(true);
                mNetRet = NvUnionMainDataNetworkRet.Null;
                _request_unionmain_kick();
                mState++;
                break;

            case NvUnionMainState.WaitKick:
                _process_network_ret(mNetRet, NvUnionMainState.WaitKick);
                break;

            case NvUnionMainState.WillAssign:
                _lock(true);
                mNetRet = NvUnionMainDataNetworkRet.Null;
                _request_unionmain_assign();
                mState++;
                break;

            case NvUnionMainState.WaitAssign:
                _process_network_ret(mNetRet, NvUnionMainState.WaitAssign);
                break;
        }
    }

    // 唤出
    public void Open(int guild_id)
    {
        // Ignored unless fully closed, so a second Open during an animation or while shown does
        // nothing.
        if (mState == NvUnionMainState.Closed)
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_enter");
            mState = NvUnionMainState.WillOpen;
            // Walks the dialog's widgets with visible = true through _setUnionMainVisibleCallback
            // before the animation.
            Utility.enumWidgets(transform, _setUnionMainVisibleCallback, true);

            mUnionBase.SetCameraEnable(false);

            mWaitT = 0;

            // Stored before any request; WillGetData sends this id once the in animation ends.
            mGuildID = guild_id;
        }
    }

    // 关闭
    public void Close()
    {
        // Only an Opened dialog starts closing, so Close during loading, a pending request or a
        // confirm wait has no effect.
        if (mState == NvUnionMainState.Opened)
        {
            mState = NvUnionMainState.WillClose;

            mWaitT = 0;

            mGuildID = 0;
        }
    }

    // 立即关闭
    public void CloseImmed()
    {
        // Skips the animation and the state machine with no state check: both animated objects are
        // deactivated and NvUnion is closed with false instead of the true used after the out
        // animation.
        mAnim1.gameObject.SetActiveRecursively(false);
        mAnim2.gameObject.SetActiveRecursively(false);
        mUnionBase.SetCameraEnable(false);

        mUnionBase.Close(false);

        mState = NvUnionMainState.Closed;
    }

    // 判断是否唤出
    public bool isOpened()
    {
        return (mState == NvUnionMainState.Opened);
    }

    // 判断是否已经关闭
    public bool isClosed()
    {
        return (mState == NvUnionMainState.Closed);
    }

    //-------------------------------------------------------
    // 点击事件
    //-------------------------------------------------------
    // 切换到内部公告显示
    public void OnBulIn()
    {
        // Only the tab sprites and text change; no request is made because both bulletins come
        // from the last data reply in mMainInfo.
        mBulDispOut = false;
        update_ui_bulletin(false);
    }

    // 切换到外部公告显示
    public void OnBulOut()
    {
        mBulDispOut = true;
        update_ui_bulletin(false);
    }

    // 返回城邦
    public void OnLobby()
    {
        NvUnion un = Singlton.getInstance("NvUnion") as NvUnion;
        NvUnionVillageMainController ctrl = Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController;

        // OpenUnionVillage is added to NvUnion's m_EvtOnCloseUnion before Close starts the out
        // animation, whose end calls mUnionBase.Close(true).
        un.m_EvtOnCloseUnion += OpenUnionVillage;
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableUIBaffle(true);
        Close();
    }

    private void OpenUnionVillage()
    {
        NvUnion un = Singlton.getInstance("NvUnion") as NvUnion;
        NvUnionVillageMainController ctrl = Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController;

        // Opens the village controller, passing the NvUnion instance and its Open method as a
        // delegate; the scene manager's IsPauseToMain is cleared afterwards.
        ctrl.Open(false, un, un.Open);

        SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
        sceneManager.IsPauseToMain = false;
    }

    // 切换到管理界面
    public void OnManage()
    {
        Utility.DebugLog("OnManage");
        mUnionBase.SwitchDlg(NvUnion.UnionDlg.MANAGE);
    }

    // 退会
    public void OnExit()
    {
        Utility.DebugLog("OnExit");
        // The quit confirmation appears only from Opened; a Yes reaches OnExitConfirmHandle, which
        // sets WillQuit.
        if (mState == NvUnionMainState.Opened)
        {
            string mess = mLocalMgr.GetValue("GuildManageQuitConfirm");
            NvCommonUIManager ui = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            ui.showMessageBox(mess, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, OnExitConfirmHandle);
        }
    }

    // 创建公会
    public void OnBuild()
    {
        Utility.DebugLog("OnBuild");
        mUnionBase.SwitchDlg(NvUnion.UnionDlg.BUILD);
    }

    // 切换到搜索界面/邀请界面
    public void OnOther()
    {
        Utility.DebugLog("OnOther");
        mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST);
    }

    // 申请加入公会
    public void OnApplyJoin()
    {
        Utility.DebugLog("OnApplyJoin");
        // Applying has no confirmation: from Opened it goes straight to WillApplyJoin and Update
        // sends the request on the next frame.
        if (mState == NvUnionMainState.Opened)
        {
            mState = NvUnionMainState.WillApplyJoin;
        }
    }

    // 打开聊天界面
    public void OnChat()
    {
        Utility.DebugLog("OnChat");
        mUnionBase.OpenChat();
    }

    // 查看选中的成员的详细资料
    public void ViewMember(int member_id, object nick_name)
    {
        Utility.DebugLog("ViewMember");
        // nick_name arrives as object from the member item and is converted with ToString.
        mUnionBase.OpenCharaDetail(member_id, nick_name.ToString());
    }

    /// <summary>
    /// Picks the confirm dialog from the player's position and the target's raw server position. A
    /// CEO gets MAIN1 for a member (below 8) and MAIN2 for a VP (8); a CEO target (9 or more) opens
    /// nothing. A VP gets MAIN3 for any target, and other players get nothing.
    /// </summary>
    public void OperMember(int member_id, int member_position, object nick_name)
    {
        Utility.DebugLog("OperMember");
        if (mPlayerPosition == GuildPosition.Ceo)
        {
            GuildPosition pos = tool_position2GuildPosition(member_position);
            if (pos == GuildPosition.Member)
            {
                mUnionBase.OpenConfirm(NvUnion.UnionConfirmDlg.MAIN1, member_id, nick_name);
            }
            else if (pos == GuildPosition.VP)
            {
                mUnionBase.OpenConfirm(NvUnion.UnionConfirmDlg.MAIN2, member_id, nick_name);
            }
        }
        else if (mPlayerPosition == GuildPosition.VP)
        {
            mUnionBase.OpenConfirm(NvUnion.UnionConfirmDlg.MAIN3, member_id, nick_name);
        }
    }

    /// <summary>
    /// Records target and position, then waits in WaitConfirm until mUnionBase reports the confirm
    /// closed, after which Update runs WillAssign.
    /// </summary>
    public void AssignMember(int member_id, GuildPosition member_pos)
    {
        Utility.DebugLog("AssignMember");
        mOperMemberID = member_id;
        mAssignMemeberPos = member_pos;
        mState = NvUnionMainState.WaitConfirm;
        mStateConfirmClosed = NvUnionMainState.WillAssign;
        mUnionBase.CloseConfirm();
    }

    // 踢人
    public void KickMember(int member_id)
    {
        Utility.DebugLog("KickMember");
        // Only from Opened; the member id is stored before the Yes/No box so the handler and the
        // later request can use it.
        if (mState == NvUnionMainState.Opened)
        {
            mOperMemberID = member_id;
            string mess = mLocalMgr.GetValue("GuildManageKickConfirm");
            NvCommonUIManager ui = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            ui.showMessageBox(mess, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, OnKickConfirmHandle);
        }
    }


    //-------------------------------------------------------
    // 对话框的回调事件
    //-------------------------------------------------------

    // 退会确认
    private void OnExitConfirmHandle(int result, object userContext)
    {
        // Only eMsgBoxButton3 starts the quit; any other result leaves the state unchanged.
        if (result == (int)NvMessageBox.EMessageBoxButton.eMsgBoxButton3)
        {
            // Quit has no sub-dialog to close, so it goes straight to WillQuit, while kick passes
            // through WaitConfirm.
            mState = NvUnionMainState.WillQuit;
        }
    }

    // 踢人确认
    private void OnKickConfirmHandle(int result, object userContext)
    {
        if (result == (int)NvMessageBox.EMessageBoxButton.eMsgBoxButton3)
        {
            // The kick waits for the confirm sub-dialog to close before WillKick sends the
            // request.
            mState = NvUnionMainState.WaitConfirm;
            mStateConfirmClosed = NvUnionMainState.WillKick;
            mUnionBase.CloseConfirm();
        }
    }

    // 返回公会列表
    private void OnGuildErrorOK(int result, object userContext)
    {
        // Reply to the guild-error popup: the main dialog is left for the guild list.
        mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST, 0, true);
    }

    // 返回公会主界面
    private void OnGuildKickOK(int result, object userContext)
    {
        // After the kicked-out popup the data is reloaded, so the view shows the player's new
        // position.
        mState = NvUnionMainState.WillGetData;
    }

    // 返回公会主界面
    private void OnGuildAuthorityOK(int result, object userContext)
    {
        // After the no-authority popup the data is reloaded, so positions and buttons match the
        // server again.
        mState = NvUnionMainState.WillGetData;
    }

    //-------------------------------------------------------
    // 公会成员添加关联
    //-------------------------------------------------------
    // 创建新的Item对象
    private GameObject CreateListItem(int id)
    {
        // Returns the item for a grid slot, reusing one already in m_ListItemList under the same
        // name or instantiating the member prefab; returns null if the prefab is unset or
        // instantiation fails.
        if (m_UnionMainMemberObj == null)
        {
            Utility.DebugLogError("NvUnionMainDlg: CreateMemberItemObj Error!");
            return null;
        }

        // The slot index is padded to at least three digits, e.g. 7 gives union_member_007 and
        // 1234 gives union_member_1234; GetListItem builds the same name.
        string listname = "union_member_" + string.Format("{0:D3}", id);

        foreach (GameObject info in m_ListItemList)
        {
            if (info.name == listname)
            {
                return info;
            }
        }

        GameObject newlist = Utility.Instantiate(m_UnionMainMemberObj) as GameObject;

        if (newlist == null)
        {
            Utility.DebugLogError("NvUnionMainDlg: CreateMemberItemObj Error!");
            return null;
        }

        // Parented under the grid and reset to identity rotation, unit scale and zero position;
        // SortGrid later lays it out.
        newlist.transform.parent = mMemberGrid.transform;
        newlist.transform.rotation = Quaternion.identity;
        newlist.transform.localScale = Vector3.one;
        newlist.name = listname;
        newlist.transform.localPosition = Vector3.zero;

        // A UIPanel on the copy is removed, so the item's widgets fall under a parent panel.
        if (newlist.GetComponent<UIPanel>() != null)
        {
            Destroy(newlist.GetComponent<UIPanel>());
        }

        // 设置点击的EventHandler
        newlist.GetComponent<NvUnionMainMemberItem>().SetEventHandler(ViewMember, OperMember);

        m_ListItemList.Add(newlist);
        return newlist;
    }

    // 根据名字获取Item
    private GameObject GetListItem(int id)
    {
        // Looks up by the name CreateListItem gives; returns null when no item has that index.
        string listname = "union_member_" + string.Format("{0:D3}", id);

        foreach (GameObject info in m_ListItemList)
        {
            if (info.name == listname)
            {
                return info;
            }
        }
        return null;
    }

    // 清除所有Item
    private void ClearAllListItem()
    {
        // Unity's Destroy takes effect at the end of the frame, which is why update_ui yields
        // after calling this; the list is emptied at once, so CreateListItem cannot reuse a
        // destroyed item.
        foreach (GameObject info in m_ListItemList)
        {
            Destroy(info);
        }

        m_ListItemList.Clear();
    }

    // 设置所有Item的模式
    private void SetAllListItemMode()
    {
        // isOpMode is true for positions declared at or before Member in GuildPosition; pos is the
        // player's server number: 9 CEO, 8 VP, 1 member, 0 otherwise.
        bool isOpMode = (mPlayerPosition <= GuildPosition.Member);
        int pos = tool_GuildPosition2position(mPlayerPosition);

        foreach (GameObject info in m_ListItemList)
        {
            NvUnionMainMemberItem m = info.GetComponent<NvUnionMainMemberItem>();
            // Each item's mode is true when isOpMode holds or the player's number is not above the
            // item's position; with isOpMode false, a VP player (8) gets true for a CEO item (9)
            // and false for a member item (1).
            m.SetMode(isOpMode || (pos <= m.GetInfoPosition()));
        }
    }

    // 整理Grid
    private void SortGrid()
    {
        UIGrid g = mMemberGrid.GetComponent<UIGrid>();
        // Sets the flag and also repositions at once, so the items line up in this frame.
        g.repositionNow = true;
        g.Reposition();
    }

    //--------------------------------------------------------
    // 界面相关
    //--------------------------------------------------------
    // 清除界面
    private void default_ui()
    {
        // Resets the look used before the in animation: tab sprites set, bulletin and brief labels
        // emptied, items destroyed and every button hidden until update_ui picks the row for the
        // new position.
        update_ui_bulletin(true);
        // btnMax - 1 is 6, the length of mBrief, so all six brief labels are cleared.
        for (int i = 0; i < (int)(NvUnionMainDlg.NvUnionMainButton.btnMax - 1); i++)
        {
            mBrief[i].text = string.Empty;
        }
        ClearAllListItem();

        for (int i = 0; i < (int)NvUnionMainDlg.NvUnionMainButton.btnMax; i++)
        {
            mButton[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With bDefault true the text is emptied; with false it is filled from mMainInfo for the
    /// active tab.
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
        else
        {
            if (mBulDispOut)
            {
                mBulletContent.text = mMainInfo.brief.bulletin_out;
            }
            else
            {
                // The inner bulletin is shown only to Member, VP or Ceo; visitors and players
                // without a guild get the localized not-open text.
                if (mPlayerPosition == GuildPosition.Member || mPlayerPosition == GuildPosition.VP || mPlayerPosition == GuildPosition.Ceo)
                {
                    mBulletContent.text = mMainInfo.brief.bulletin_in;
                }
                else
                {
                    mBulletContent.text = mLocalMgr.GetValue("GuildMainBulletinNotOpen");
                }
            }
        }
    }

    // 更新界面信息

    private IEnumerator update_ui()
    {
        // Started by name from _process_network_ret, so renaming this coroutine breaks that
        // StartCoroutine string. Items are destroyed first, and the yield lets Unity finish that
        // before the same names are rebuilt.
        ClearAllListItem();

        // 等待删除结束
        yield return new WaitForEndOfFrame();

        // 顶端信息
        update_ui_bulletin(false);
        mBrief[0].text = mMainInfo.brief.name;
        mBrief[1].text = mMainInfo.brief.level.ToString();
        mBrief[2].text = mMainInfo.brief.wealth.ToString();
        // Member count as current/max, e.g. 12/30.
        mBrief[3].text = mMainInfo.brief.num.ToString() + "/" + mMainInfo.brief.max.ToString();
        mBrief[4].text = mMainInfo.brief.father_name;
        mBrief[5].text = mMainInfo.brief.creator_name;

        // 成员信息
        int index = 0;
        // Items are created per slot index in reply order, so the first member goes to
        // union_member_000.
        foreach (UnionMemberInfo member in mMainInfo.member)
        {
            GameObject listd = CreateListItem(index);
            NvUnionMainMemberItem u = listd.GetComponent<NvUnionMainMemberItem>();

            listd.SetActiveRecursively(true);
            u.SetInfo(member);
            index++;
        }

        // 整理Grid
        SortGrid();

        // 按钮信息
        // 按钮状态
        bool[] bBtnActive = { false, false, false, false, true, true, false,		// 无工会
							false, false, false, false, true, false, false,			// 其他公会
							false, true, true, true, true, false, true,				// 一般成员
							true, false, true, true, true, false, true,				// 干部
							true, false, true, true, true, false, true};			// 会长
        // Five rows of seven flags, in the labelled order: no guild, other guild, member, officer,
        // leader. The entry is GuildPosition's numeric value times 7 plus the button index, e.g.
        // value 2 with btnExit (1) reads index 15, which is true.
        for (int i = 0; i < (int)NvUnionMainButton.btnMax; i++)
        {
            mButton[i].gameObject.SetActiveRecursively(bBtnActive[(int)mPlayerPosition * 7 + i]);
        }

        // Item modes are set last, once the items exist and mPlayerPosition is known.
        SetAllListItemMode();
    }

    //--------------------------------------------------------
    // 网络相关处理
    //--------------------------------------------------------
    private void _request_unionmain_data()
    {
        // Each request sends the shown guild id as guild_id and posts one command with its own OK
        // and Failed callbacks; those callbacks release the lock taken in Update and write
        // mNetRet.
        NetworkUtils.NetworkArgument param = new NetworkUtils.NetworkArgument();
        param.addField("guild_id", mGuildID.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_MAIN, param, _on_unionmaindata_OK, _on_unionmaindata_Failed);
    }

    private void _request_unionmain_applyjoin()
    {
        NetworkUtils.NetworkArgument param = new NetworkUtils.NetworkArgument();
        param.addField("guild_id", mGuildID.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOIN, param, _on_unionmainapplyjoin_OK, _on_unionmainapplyjoin_Failed);
    }

    private void _request_unionmain_quit()
    {
        // Quit and kick both post eNC_MSG_GUILD_QUIT; quit targets the player's own id from
        // mUnionBase, and kick targets mOperMemberID.
        NetworkUtils.NetworkArgument param = new NetworkUtils.NetworkArgument();
        param.addField("guild_id", mGuildID.ToString());
        param.addField("tgt_player_id", mUnionBase.PlayerID.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT, param, _on_unionmainquit_OK, _on_unionmainquit_Failed);
    }

    private void _request_unionmain_kick()
    {
        NetworkUtils.NetworkArgument param = new NetworkUtils.NetworkArgument();
        param.addField("guild_id", mGuildID.ToString());
        param.addField("tgt_player_id", mOperMemberID.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT, param, _on_unionmainkick_OK, _on_unionmainkick_Failed);
    }

    private void _request_unionmain_assign()
    {
        NetworkUtils.NetworkArgument param = new NetworkUtils.NetworkArgument();
        param.addField("guild_id", mGuildID.ToString());
        param.addField("tgt_player_id", mOperMemberID.ToString());
        // Sent as the server number: 9 CEO, 8 VP, 1 member, 0 for any other position.
        int newpos = tool_GuildPosition2position(mAssignMemeberPos);
        param.addField("new_position", newpos.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_ASSIGN, param, _on_unionmainassign_OK, _on_unionmainassign_Failed);
    }

    // 正常返回
    private void _on_unionmaindata_OK(uint msgId, object obj, object userObj)
    {
        // The lock is released first, so it is lifted for error replies as well.
        _lock(false);

        MsgBase msg = obj as MsgBase;

        // A missing or unsuccessful reply goes to _on_network_OK_ERROR, which maps server codes to
        // mNetRet values.
        if (obj == null || !msg.isSuccess)
        {
            mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
            return;
        }

        // A reply under an unexpected command id counts as a failure.
        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

        switch (cmd)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_MAIN:
                // mMainInfo and mPlayerPosition are filled before mNetRet becomes eRetSuccess, the
                // value the Update poll waits for.
                _process_unionmain_data(msg as MsgGuildMainData);
                mNetRet = NvUnionMainDataNetworkRet.eRetSuccess;
                break;
            default:
                Utility.DebugLogWarning("eNC_MSG_UNIONMAINDATA recieve Error Msg ID :" + msgId);
                mNetRet = NvUnionMainDataNetworkRet.eRetFail;
                break;
        }
    }

    // 异常返回
    private void _on_unionmaindata_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        // A transport failure becomes eRetFail; _process_network_ret then returns to Opened
        // without a popup from this class.
        mNetRet = NvUnionMainDataNetworkRet.eRetFail;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    // 正常返回
    private void _on_unionmainapplyjoin_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);

        MsgBase msg = obj as MsgBase;

        if (obj == null || !msg.isSuccess)
        {
            mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
            return;
        }

        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

        switch (cmd)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_APPLYJOIN:
                mNetRet = NvUnionMainDataNetworkRet.eRetSuccess;
                break;
            default:
                Utility.DebugLogWarning("eNC_MSG_UNIONMAINAPPLYJOIN recieve Error Msg ID :" + msgId);
                mNetRet = NvUnionMainDataNetworkRet.eRetFail;
                break;
        }
    }

    // 异常返回
    private void _on_unionmainapplyjoin_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mNetRet = NvUnionMainDataNetworkRet.eRetFail;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    // 正常返回
    private void _on_unionmainquit_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);

        MsgBase msg = obj as MsgBase;

        if (obj == null || !msg.isSuccess)
        {
            mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
            return;
        }

        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

        switch (cmd)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT:
                // A successful quit sets the player's guild id in NvUnion to 0, which
                // _process_unionmain_data treats as having no guild.
                mUnionBase.PlayerGuildID = 0;
                mNetRet = NvUnionMainDataNetworkRet.eRetSuccess;
                break;
            default:
                Utility.DebugLogWarning("eNC_MSG_UNIONMAINQUIT recieve Error Msg ID :" + msgId);
                mNetRet = NvUnionMainDataNetworkRet.eRetFail;
                break;
        }
    }

    // 异常返回
    private void _on_unionmainquit_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mNetRet = NvUnionMainDataNetworkRet.eRetFail;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    // 正常返回
    private void _on_unionmainkick_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);

        MsgBase msg = obj as MsgBase;

        if (obj == null || !msg.isSuccess)
        {
            mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
            return;
        }

        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

        switch (cmd)
        {
            // Kick replies arrive under the quit command id, matching the command posted in
            // _request_unionmain_kick.
            case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_QUIT:
                mNetRet = NvUnionMainDataNetworkRet.eRetSuccess;
                break;
            default:
                Utility.DebugLogWarning("eNC_MSG_UNIONMAINQUIT recieve Error Msg ID :" + msgId);
                mNetRet = NvUnionMainDataNetworkRet.eRetFail;
                break;
        }
    }

    // 异常返回
    private void _on_unionmainkick_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mNetRet = NvUnionMainDataNetworkRet.eRetFail;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    // 正常返回
    private void _on_unionmainassign_OK(uint msgId, object obj, object userObj)
    {
        _lock(false);

        MsgBase msg = obj as MsgBase;

        if (obj == null || !msg.isSuccess)
        {
            mNetRet = _on_network_OK_ERROR(msgId, obj as MsgError, userObj);
            return;
        }

        NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

        switch (cmd)
        {
            // Only success is recorded here; the reload happens in _process_network_ret by moving
            // to WillGetData.
            case NetworkUtils.ENetworkCmd.eNC_MSG_GUILD_ASSIGN:
                mNetRet = NvUnionMainDataNetworkRet.eRetSuccess;
                break;
            default:
                Utility.DebugLogWarning("eNC_MSG_UNIONMAINASSIGN recieve Error Msg ID :" + msgId);
                mNetRet = NvUnionMainDataNetworkRet.eRetFail;
                break;
        }
    }

    // 异常返回
    private void _on_unionmainassign_Failed(uint msgId, string errMessage, object userObj)
    {
        _lock(false);
        mNetRet = NvUnionMainDataNetworkRet.eRetFail;
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    // OK返回中的ERROR消息处理
    private NvUnionMainDataNetworkRet _on_network_OK_ERROR(uint msgId, MsgError msg, object userObj)
    {
        // Title and message are kept for the popups _process_network_ret shows for the three
        // handled codes.
        mNetErrString[0] = msg.err.message.title;
        mNetErrString[1] = msg.err.message.message;

        // Three specific codes map to guild results that get their own popups later; any other
        // code shows its popup right away and returns eRetFail.
        switch (msg.err.code)
        {
            case 720173:
                return NvUnionMainDataNetworkRet.eRetGuildError;
            case 720174:
                return NvUnionMainDataNetworkRet.eRetGuildKick;
            case 720177:
                return NvUnionMainDataNetworkRet.eRetGuildAuthority;
            default:
                // 通信失败弹窗
                string message = msg.err.message.message;
                string title = msg.err.message.title;
                (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(message, title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
                return NvUnionMainDataNetworkRet.eRetFail;
        }
    }

    // 锁死/解锁
    private void _lock(bool flag)
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
    }

    /// <summary>
    /// Copies a data reply into mMainInfo and decides the player's position in the shown guild.
    /// </summary>
    private void _process_unionmain_data(MsgGuildMainData data)
    {
        mUnionBase.PlayerGuildID = data.player_guild_id;
        // When the shown guild is not the player's, the position is Rangers if the player has no
        // guild (id 0 or less) and Stranger if the player belongs elsewhere; otherwise it comes
        // from the server number.
        if (mGuildID != mUnionBase.PlayerGuildID)
        {
            mPlayerPosition = (mUnionBase.PlayerGuildID <= 0) ? GuildPosition.Rangers : GuildPosition.Stranger;	// 已踢出
        }
        else
        {
            mPlayerPosition = tool_position2GuildPosition(data.player_guild_position);
        }

        // The member list is rebuilt from scratch on each reply.
        mMainInfo.member.Clear();
        mMainInfo.brief.id = data.guild.guild_id;
        mMainInfo.brief.name = data.guild.guild_name;
        mMainInfo.brief.level = data.guild.guild_lv;
        mMainInfo.brief.wealth = data.guild.exp;
        mMainInfo.brief.wealth_max = data.guild.max_exp;
        mMainInfo.brief.father_name = data.guild.ceo_nick;
        mMainInfo.brief.father_id = data.guild.ceo;
        mMainInfo.brief.num = data.guild.current_member;
        mMainInfo.brief.max = data.guild.max_member;
        mMainInfo.brief.creator_name = data.guild.creator_nick;
        mMainInfo.brief.bulletin_in = data.guild.in_message;
        mMainInfo.brief.bulletin_out = data.guild.out_message;

        foreach (Guild_Member member in data.members)
        {
            UnionMemberInfo mi = new UnionMemberInfo();
            mi.id = member.player_id;
            mi.school = member.school;
            mi.nick = member.nickname;
            mi.position = member.position;
            mi.level = member.lv;
            mi.contribute = member.contribution;
            // Activity is measured from last_sign_time when it is positive, else from join_time;
            // e.g. a last_sign_time of 0 falls back to join_time.
            mi.active = mUnionBase.tool_get_active(data.current_time, (member.last_sign_time > 0 ? member.last_sign_time : member.join_time));
            mMainInfo.member.Add(mi);
        }

    }

    /// <summary>
    /// A player guild id different from the shown one yields eRetGuildKick; otherwise the position
    /// is set with the same thresholds as tool_position2GuildPosition and eRetSuccess is returned.
    /// </summary>
    private NvUnionMainDataNetworkRet _process_unionmain_guildbase(MsgGuildBase data)
    {
        mUnionBase.PlayerGuildID = data.player_guild_id;
        if (mGuildID != mUnionBase.PlayerGuildID)
        {
            return NvUnionMainDataNetworkRet.eRetGuildKick;
        }

        mPlayerPosition = (data.player_guild_position < 8) ? GuildPosition.Member:((data.player_guild_position < 9) ? GuildPosition.VP : GuildPosition.Ceo);
        return NvUnionMainDataNetworkRet.eRetSuccess;
    }

    /// <summary>
    /// Called every frame from a Wait state with the current mNetRet; nothing happens while it is
    /// Null.
    /// </summary>
    private void _process_network_ret(NvUnionMainDataNetworkRet ret, NvUnionMainState state)
    {
        if (ret == NvUnionMainDataNetworkRet.Null)
        {
            return;
        }

        // Any result first returns the dialog to Opened, so its buttons work while popups show;
        // the kick and assign success branch below replaces that with WillGetData.
        mState = NvUnionMainState.Opened;

        // The three guild results show the stored server title and message; their OK callbacks
        // reload data or switch to the guild list.
        if (ret == NvUnionMainDataNetworkRet.eRetGuildKick)
        {
            // 公会已被移出弹窗
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnGuildKickOK);
        }
        else if (ret == NvUnionMainDataNetworkRet.eRetGuildAuthority)
        {
            // 无权限弹窗
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnGuildAuthorityOK);
        }
        else if (ret == NvUnionMainDataNetworkRet.eRetGuildError)
        {
            // 其余错误弹窗
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnGuildErrorOK);
        }
        else if (ret == NvUnionMainDataNetworkRet.eRetSuccess)
        {
            if (state == NvUnionMainState.WaitData)
            {
                // Only a data load rebuilds the UI; other successes show a popup, switch dialogs
                // or trigger a reload.
                StartCoroutine("update_ui");
            }
            else if (state == NvUnionMainState.WaitApplyJoin)
            {
                // 申请成功弹窗
                string message = mLocalMgr.GetValue("GuildApplyJoinOK");
                (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(message, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
            }
            else if (state == NvUnionMainState.WaitQuit)
            {
                mUnionBase.SwitchDlg(NvUnion.UnionDlg.LIST);
            }
            else if (state == NvUnionMainState.WaitKick || state == NvUnionMainState.WaitAssign)
            {
                // Kick and assign reload the guild data so the member list shows the change.
                mState = NvUnionMainState.WillGetData;
            }
        }
    }

    // 屏蔽NvMessage组件的现象
    private bool _setUnionMainVisibleCallback(Transform tr, object args)
    {
        // Called for each widget under the dialog by Utility.enumWidgets; args carries the
        // visibility flag passed by Open.
        bool visible = (bool)args;

        // The buttons are matched by GameObject name and left untouched, since update_ui and
        // default_ui decide their visibility.
        for (int i = 0; i < (int)NvUnionMainButton.btnMax; i++)
        {
            if (tr.gameObject.name == mButton[i].gameObject.name)
            {
                return true;
            }
        }

        // Objects with NvUIBase are switched through setVisible; others have their collider and
        // active flag set directly. Buttons and NvUIBase objects return true, the rest false.
        NvUIBase b = tr.GetComponent<NvUIBase>();
        if (b != null)
        {
            b.setVisible(visible);
            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = visible;
            }

            tr.gameObject.active = visible;
            return false;
        }
    }

    // 服务器职位 转 公会职位
    private GuildPosition tool_position2GuildPosition(int position)
    {
        // Server numbers below 8 become Member, 8 becomes VP and 9 or more Ceo; e.g. 1 and 0 both
        // give Member.
        return (position < 8) ? GuildPosition.Member : ((position < 9) ? GuildPosition.VP : GuildPosition.Ceo);
    }

    // 公会职位 转 服务器职位
    private int tool_GuildPosition2position(GuildPosition position)
    {
        // Inverse mapping: Ceo 9, VP 8, Member 1 and any other position 0; Member round-trips
        // through 1, while 0 converts back to Member.
        return (position == GuildPosition.Ceo) ? 9 : ((position == GuildPosition.VP) ? 8 : ((position == GuildPosition.Member) ? 1 : 0));
    }
}
