/*
 * Drives a friends screen with four tabs: friend list, in-app, requests and search. It turns the
 * data held by FriendsSceneModel into pooled row objects. Start asks the model for all friend
 * lists, and the GotAllFriends callback refreshes badges through GotData before rebuilding the
 * list with MakeAllFriendsFrame and CreateFriend. Searches by ID or level use a second row pool
 * and call Lock until FinishIdSearch or FinishLvSearch runs. Update runs a refresh cooldown, a
 * one-frame table re-sort countdown and the ID search button state. m_CurrentFrame decides which
 * view RefreshDone rebuilds and whether selecting a row opens the popup dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FriendsSceneController : MonoBehaviour
{
    /// <summary>
    /// 各フレーム管理
    /// </summary>
    public enum E_FRIEND_TYPE : int
    {
        /// <summary>
        /// The numeric values double as string keys into friend_list. For example, REQUEST is 2, so
        /// its rows are read from key "2" and MY_FRIENDS from "3".
        /// </summary>
        IN_APP          = 1,
        REQUEST,
        MY_FRIENDS,
        SEARCH,
    }

    /// <summary>
    /// ○○で探す
    /// </summary>
    public enum E_SEARCH_TYPE : int
    {
        LV_SEARCH       = 0,
        ID_SEARCH       = 1,
    }

    public E_SEARCH_TYPE  m_SearchType;
    public FriendsSceneModel m_Model;

    /// <summary>
    /// Prefab cloned for every row in both pools; each clone must carry a FriendFrame with a
    /// "HighLight" child for CreateFriend and OnFriendSelect.
    /// </summary>
    public UnityEngine.Object m_DummyFriend;
    public GameObject m_FriendFrame;
    public GameObject m_SearchFrame;

    public GameObject m_FriendBtn;
    public GameObject m_InAppBtn;
    public GameObject m_RequestBtn;
    public GameObject m_SearchBtn;
    public GameObject m_QuitBtn;

    // List panel
    public UIDraggablePanel m_FriendsListPanel;
    public UIDraggablePanel m_SearchListPanel;
    public UITable m_FriendsContainer;
    public UITable m_SearchContainer;

    public GameObject m_InAppIndicate;
    public GameObject m_ReqIndicate;
    public UILabel m_InAppNumLbl;
    public UILabel m_ReqNumLbl;
    public UILabel m_FriendsNumLbl;
    public UISprite m_FriendsNumBg;

    // search frame
    public GameObject m_PreciseTab;
    public GameObject m_LvTab;
    public GameObject m_IdSearch;
    public UIInput m_IdInput;
    public GameObject m_IdSearchBtn;
    public UILabel m_MyId;
    public UILabel m_NotFound;
    public GameObject m_LvSearch;
    public GameObject m_LvSearchBtn;
    public Collider m_Collider;

    /// <summary>
    /// When MakeAllFriendsFrame builds a row whose player_id matches, it resets this to -1 and
    /// selects that row, so the auto-selection happens once.
    /// </summary>
    public static int lastBattleFriendId = -1;

    // 自動sorting
    private int m_FriendsContainerSorting = 0;

    /// <summary>
    /// Row pools are only hidden and reused, never destroyed, so each grows to the largest count it
    /// has shown.
    /// </summary>
    private List<GameObject> m_FriendsList = new List<GameObject>();
    private List<GameObject> m_SearchList = new List<GameObject>();

    /// <summary>
    /// Set by every Enter* method before rows are built, so OnFriendSelect during a rebuild already
    /// sees the new tab.
    /// </summary>
    public E_FRIEND_TYPE m_CurrentFrame = E_FRIEND_TYPE.MY_FRIENDS;

    // 全更新クールタイム
    private   float         m_RefreshCDTime =5.0f;
    public GameObject m_RefreshBtn;

    /// <summary>
    /// Seconds accumulated by Update while the refresh button is cooling down.
    /// </summary>
    private float           m_StartRefreshTime = 0.0f;	
    /// <summary>
    /// Starts at STAT_ACTIVE so the first Update enables the refresh button.
    /// </summary>
    private REFRESH_CD_STAT m_RefreshStatus = REFRESH_CD_STAT.STAT_ACTIVE;

    /// <summary>
    /// Refreshボタンの状態
    /// </summary>
    public enum REFRESH_CD_STAT
    {
        /// <summary>
        /// STAT_CD counts up, STAT_ACTIVE is a one-frame step that enables the button, and
        /// STAT_NULL is idle until the next refresh press.
        /// </summary>
        STAT_CD         = 0,
        STAT_ACTIVE     ,
        STAT_NULL       ,
    }

    //****************************************
    // init

    private void Awake()
    {  
        Vector3 ratio = Utility.GetScreenRatio();
        // The collider starts inactive; UnLock is what activates it after a search finishes.
        m_Collider.gameObject.active = false;

        // Cached for Lock and UnLock, which check it for null before use.
        m_CommonUIManager  = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
    }

    // Use this for initialization
    void Start()
    {
        m_SearchFrame.SetActive(false);
        m_SearchListPanel.gameObject.SetActive(false);

        m_InAppIndicate.SetActive(false);
        m_ReqIndicate.SetActive(false);

        // Asynchronous request; GotAllFriends runs on completion, and its GotData call hides the
        // loading indicator shown next.
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(GotAllFriends));

        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);

        m_InAppIndicate.SetActive(false);
        m_ReqIndicate.SetActive(false);

        // Every handler that plays a sound relies on this assignment.
        m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;

        // Tutorial checks run only when a tutorial is currently active.
        if (mTutorial != null)
            mTutorial.TutorialChkActive("FriendUI");

        m_SndCtrl.PlayBgm("bgm_world", 0.2f, 0.5f);
    }

    void Update()
    {
        switch (m_RefreshStatus)
        {
            // battle使うをCDをつける
            case REFRESH_CD_STAT.STAT_ACTIVE:
                {

                    m_StartRefreshTime = 0;
                    ActiveRefreshBtn(true);
                    // Moving to STAT_NULL makes the enable happen once rather than every frame.
                    m_RefreshStatus = REFRESH_CD_STAT.STAT_NULL;
                }
                break;

            // cdを始める
            case REFRESH_CD_STAT.STAT_CD:
                {
                    m_StartRefreshTime += Time.deltaTime;

                    // With the 5.0 second cooldown, the button returns on the first frame after
                    // more than 5.0 seconds have built up; STAT_ACTIVE then enables it on the
                    // following frame.
                    if (m_StartRefreshTime > m_RefreshCDTime)
                    {
                        m_RefreshStatus = REFRESH_CD_STAT.STAT_ACTIVE;
                    }
                }
                break;
        }

        // sorting自動出来る
        if (m_FriendsContainerSorting > 0)
        {
            // Each pending count requests one more reposition on a later frame; rebuilds set it to
            // 1 so the table sorts again after the new rows settle.
            m_FriendsContainerSorting--;
            m_FriendsContainer.repositionNow = true;
        }

        // Id検索ボタン判定
        if (m_SearchFrame.active && m_IdSearch.active)
        {
            int i = 0;

            // "123" parses, while empty text, "12a" or a value beyond int range such as
            // "99999999999" does not. Only a successful parse makes the ID search usable.
            if (int.TryParse(m_IdInput.text, out i))
            {
                // The sprite changes only on a transition. For example, typing "5" while
                // m_CanSearchById is false shows "search", then sets m_CanSearchById true and
                // m_SearchBtnChged false, so later frames do nothing until the text stops parsing.
                if (!m_SearchBtnChged && !m_CanSearchById)
                {
                    m_SearchBtnChged = true;

                    UISprite us = m_IdSearchBtn.GetComponentInChildren<UISprite>();
                    us.spriteName = "search";
                }

                if (!m_CanSearchById)
                {
                    m_CanSearchById = true;
                    m_SearchBtnChged = false;
                }
            }
            else
            {
                // Mirror of the branch above: the first frame the text no longer parses switches
                // the sprite to "idsearches_off" and clears m_CanSearchById.
                if (!m_SearchBtnChged && m_CanSearchById)
                {
                    m_SearchBtnChged = true;

                    UISprite us = m_IdSearchBtn.GetComponentInChildren<UISprite>();
                    us.spriteName = "idsearches_off";
                }

                if (m_CanSearchById)
                {
                    m_CanSearchById = false;
                    m_SearchBtnChged = false;
                }
            }
        }
    }

    /// <summary>
    /// Refresh callback; it rebuilds whichever tab is showing, while the search tab only gets its
    /// badges and count label updated.
    /// </summary>
    private void RefreshDone()
    {
        switch (m_CurrentFrame)
        {
            case E_FRIEND_TYPE.IN_APP:
                GotNewInApp();
                break;

            case E_FRIEND_TYPE.MY_FRIENDS:
                GotAllFriends();
                break;

            case E_FRIEND_TYPE.REQUEST:
                GotNewReq();
                break;

            case E_FRIEND_TYPE.SEARCH:
                GotData();
                break;
        }
    }

    //****************************************
    // callback
    public void GotAllFriends()
    {
        GotData();

        // GotData runs first so badges and the count label match the data before the rows are
        // rebuilt.
        EnterMyFriendsFrameWithoutSE();
        m_FriendsContainerSorting = 1;
    }
    /// <summary>
    /// Despite its name, this shows the request tab through GotNewReq.
    /// </summary>
    public void GotAllFriendsWithoutEnterMyFriendsFrame()
    {
        GotNewReq();
    }

    public void GotNewInApp()
    {
        GotData();

        EnterInAppFrameWithoutSE();
        m_FriendsContainerSorting = 1;
    }

    public void GotNewReq()
    {
        GotData();

        EnterReqFrameWithoutSE();
        m_FriendsContainerSorting = 1;
    }

    /// <summary>
    /// Updates the in-app and request badges and the friend count label from m_FriendsAll, then
    /// hides the loading indicator. It reads keys "1", "2" and "3" of friend_list.
    /// </summary>
    public void GotData()
    {
        FriendsAll all = m_Model.m_FriendsAll;
		
        Utility.DebugLog( "===================> refresh data = " + m_Model.m_FriendsAll.max_friend_num );
		
        int num = all.friend_list[((int)E_FRIEND_TYPE.IN_APP).ToString( )].Count;
        // A badge is shown only for a count above zero; at zero its old number stays in the label
        // but is hidden.
        if (num > 0)
        {
            m_InAppIndicate.SetActive(true);
            m_InAppNumLbl.text = num.ToString();
        }
        else
        {
            m_InAppIndicate.SetActive(false);
        }

        num = all.friend_list[((int)E_FRIEND_TYPE.REQUEST).ToString()].Count;
        if (num > 0)
        {
            m_ReqIndicate.SetActive(true);
            m_ReqNumLbl.text = num.ToString();
        }
        else
        {
            m_ReqIndicate.SetActive(false);
        }

        // Builds the localized "FriendNum" text followed by, for example, "12/ 50" for 12 friends
        // out of a maximum of 50.
        m_FriendsNumLbl.text =  ( Singlton.getInstance( "NvLocalizationManager" ) as NvLocalizationManager ).GetValue( "FriendNum" ) +
			all.friend_list[((int)E_FRIEND_TYPE.MY_FRIENDS).ToString()].Count.ToString() + "/ "+
				all.max_friend_num;

        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
    }
    
    //****************************************
    // callback of ui
    private void EnterMyFriendsFrame()
    {
        m_SndCtrl.PlaySe("se_click");

        EnterMyFriendsFrameWithoutSE();
    }

    /// <summary>
    /// Order matters: tab sprites, row rebuild, frame switch, then the sort countdown, so the newly
    /// filled table is repositioned.
    /// </summary>
    private void EnterMyFriendsFrameWithoutSE()
    {
        m_CurrentFrame = E_FRIEND_TYPE.MY_FRIENDS;

        // Each tab button needs a child named "Background" holding a UISprite.
        UISprite ud = m_FriendBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "friend_on";
        ud = m_InAppBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "InApplication_off";
        ud = m_RequestBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "request_off";
        ud = m_SearchBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "search_off";

        MakeAllFriendsFrame(E_FRIEND_TYPE.MY_FRIENDS);
        
        EnterFriendsFrame();
        m_FriendsContainerSorting = 1;

        m_FriendsNumLbl.gameObject.SetActive(true);
        m_FriendsNumBg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the friend list and hides the search views; the scroll reset is deferred through the
    /// coroutine.
    /// </summary>
    private void EnterFriendsFrame()
    {
        m_FriendFrame.SetActive(true);
        m_SearchFrame.SetActive(false);
        m_FriendsListPanel.gameObject.SetActive(true);
        m_SearchListPanel.gameObject.SetActive(false);

        // repos list
        StartCoroutine(WaitForRePosition());
    }

    /// <summary>
    /// Waits two frames before resetting the scroll position, so the table's reposition requests on
    /// those frames run first.
    /// </summary>
    IEnumerator WaitForRePosition()
    {
        yield return null;
        yield return null;
        m_FriendsListPanel.ResetPosition();
    }

    //****************************************
    // panel operate
    private void MakeAllFriendsFrame(E_FRIEND_TYPE type)
    {
        // Row count for the tab's key in friend_list.
        int count = m_Model.m_FriendsAll.friend_list[((int)type).ToString()].Count;

        // Every pooled row is hidden first; only the first count rows are shown again below.
        for (int i = 0; i < m_FriendsList.Count; ++i)
        {
            m_FriendsList[i].SetActive(false);
        }

        for (int i = 0; i < count; ++i)
        {
            GameObject container;

            // With 5 pooled rows and count 7, rows 0 to 4 are reused and 5 and 6 are created; with
            // count 3, rows 3 and 4 stay hidden.
            if (i >= m_FriendsList.Count)
            {
                container = Utility.Instantiate(m_DummyFriend) as GameObject;
                // The row name is set only on creation and equals its pool index.
                container.name = i.ToString();

                container.transform.parent = m_FriendsContainer.transform;
                container.transform.localScale = Vector3.one;
                container.transform.localPosition = Vector3.zero;

                // Clicks on a list row send OnFriendSelect to this controller with the row object.
                UIButtonMessage bm = container.AddComponent<UIButtonMessage>();
                bm.target = gameObject;
                bm.functionName = "OnFriendSelect";

                m_FriendsList.Add(container);
            }
            else
            {
                container = m_FriendsList[i];
                m_FriendsList[i].SetActive(true);
            }

            FriendBase base1 = m_Model.m_FriendsAll.friend_list[((int)type).ToString()][i];
            
            CreateFriend(type, base1, container);

            // The id is reset before selecting, so a rebuild during the selection cannot select
            // the row again.
            if ( lastBattleFriendId == base1.player_id )
            {
                lastBattleFriendId = -1;
                OnFriendSelect( container.gameObject );
            }
        }

        // Repositions at once; the sorting countdown set by callers repeats this on a later frame.
        m_FriendsContainer.repositionNow = true;
        m_FriendsContainer.Reposition();

    }

    /// <summary>
    /// Fills one row: clears any highlight left from a previous selection on a pooled row, then
    /// hands the data, model and controller to its FriendFrame.
    /// </summary>
    private void CreateFriend(E_FRIEND_TYPE type, FriendBase data, GameObject frame)
    {
        FriendFrame f = frame.GetComponent<FriendFrame>();

        f.transform.FindChild("HighLight").gameObject.SetActive(false);
        f.SetFrameType(type);
        f.SetFriendDetail(data, m_Model, this);
    }

    //****************************************
    // callbacks
    private void EnterInAppFrame()
    {
        m_SndCtrl.PlaySe("se_click");

        EnterInAppFrameWithoutSE();
    }

    private void EnterInAppFrameWithoutSE()
    {
        m_CurrentFrame = E_FRIEND_TYPE.IN_APP;

        UISprite ud = m_FriendBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "friend_off";
        ud = m_InAppBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "InApplication_on";
        ud = m_RequestBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "request_off";
        ud = m_SearchBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "search_off";

        MakeAllFriendsFrame(E_FRIEND_TYPE.IN_APP);

        EnterFriendsFrame();
        m_FriendsContainerSorting = 1;

        // The friend count label is shown only on the friend list tab.
        m_FriendsNumLbl.gameObject.SetActive(false);
        m_FriendsNumBg.gameObject.SetActive(false);
    }

    private void EnterReqFrame()
    {
        m_SndCtrl.PlaySe("se_click");

        EnterReqFrameWithoutSE();
    }
    private void EnterReqFrameWithoutSE()
    {
        m_CurrentFrame = E_FRIEND_TYPE.REQUEST;

        UISprite ud = m_FriendBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "friend_off";
        ud = m_InAppBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "InApplication_off";
        ud = m_RequestBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "request_on";
        ud = m_SearchBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "search_off";

        MakeAllFriendsFrame(E_FRIEND_TYPE.REQUEST);

        EnterFriendsFrame();
        m_FriendsContainerSorting = 1;

        m_FriendsNumLbl.gameObject.SetActive(false);
        m_FriendsNumBg.gameObject.SetActive(false);
    }

    /// <summary>
    /// The search tab always opens on level search. ChangeLvTab plays the click sound, and the
    /// previous level results are shown again; none are shown if m_FriendsByLv is null.
    /// </summary>
    private void EnterSearchFrame()
    {
        m_CurrentFrame = E_FRIEND_TYPE.SEARCH;

        UISprite ud = m_FriendBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "friend_off";
        ud = m_InAppBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "InApplication_off";
        ud = m_RequestBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "request_off";
        ud = m_SearchBtn.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "search_on";

        m_FriendFrame.SetActive(false);
        m_SearchFrame.SetActive(true);
        m_FriendsListPanel.gameObject.SetActive(false);
        m_SearchListPanel.gameObject.SetActive(true);

        m_NotFound.gameObject.SetActive(false);

        ChangeLvTab();
        MakeSearchFriendByLvFrame();
        m_SearchListPanel.ResetPosition();
    }

    private void ChangePreciseTab()
    {
        m_NotFound.gameObject.SetActive(false);
        m_SndCtrl.PlaySe("se_click");

        ClearSearchResult();
        // Shows the player's own ID next to the ID input.
        m_MyId.text = NvPlayerManager.getInstance().CurrentPlayer.playerId.ToString();

        UISprite ud = m_PreciseTab.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "preciseSearch_on";
        ud = m_LvTab.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "levelSearch_off";

        m_IdSearch.SetActive(true);
        m_LvSearch.SetActive(false);

        // Resets the ID button to its disabled look; if the input still holds a number, Update
        // switches it back on the next frame because m_SearchBtnChged is false after every
        // transition.
        m_CanSearchById = false;
        UISprite us = m_IdSearchBtn.GetComponentInChildren<UISprite>();
        us.spriteName = "idsearches_off";

        // Copies any typed text into the input's child label.
        UILabel lbl = m_IdInput.GetComponentInChildren<UILabel>();
        if (!String.IsNullOrEmpty(m_IdInput.text))
        {
            lbl.text = m_IdInput.text;
        }
    }

    /// <summary>
    /// 探す方類。
    /// </summary>
    private void ChangeLvTab()
    {
        m_SearchType = E_SEARCH_TYPE.LV_SEARCH;

        m_NotFound.gameObject.SetActive(false);
        m_SndCtrl.PlaySe("se_click");

        // Switching tabs hides earlier results without discarding the pooled rows.
        ClearSearchResult();
        UISprite ud = m_PreciseTab.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "preciseSearch_off";
        ud = m_LvTab.transform.FindChild("Background").GetComponent<UISprite>();
        ud.spriteName = "levelSearch_on";

        m_MyId.text = NvPlayerManager.getInstance().CurrentPlayer.playerId.ToString();
        m_IdSearch.SetActive(false);
        m_LvSearch.SetActive(true);
    }

    /// <summary>
    /// ID検索呼び出し
    /// </summary>
    private void SearchById()
    {
        m_SearchType = E_SEARCH_TYPE.ID_SEARCH;

        // m_CanSearchById is true only while Update has seen the input parse as an int.
        if (m_CanSearchById)
        {
            m_SndCtrl.PlaySe("se_click");
            ClearSearchResult();

            Lock();

            // The raw input text is sent; FinishIdSearch runs when the request completes.
            m_Model.RequestSearchFriendById(m_IdInput.text, new FriendsSceneModel.RequestFinished(FinishIdSearch));
        }
        else
        {
            m_SndCtrl.PlaySe("se_unable");
        }
    }

    /// <summary>
    /// 検索した結果をリセット
    /// </summary>
    public void ClearSearchResult()
    {
        // Only hides rows; the pool and the model's results are kept.
        for (int i = 0; i < m_SearchList.Count; ++i)
        {
            m_SearchList[i].SetActive(false);
        }
    }

    /// <summary>
    /// ID検索終了。result.
    /// </summary>
    public void FinishIdSearch()
    {
        // Unlocks before building, so the input returns even when no result came back.
        UnLock();

        // A null result leaves the rows hidden by the earlier ClearSearchResult.
        if (m_Model.m_FriendById != null)
            MakeSearchFriendByIdFrame();

        GotData();
    }

    /// <summary>
    /// Time of the last accepted level search, in unscaled seconds since startup.
    /// </summary>
    float m_LastRealTime = 0.0f;
    private NvCommonUIManager m_CommonUIManager;

    /// <summary>
    /// 検索呼び出し
    /// </summary>
    private void SearchByLv()
    {
        // Throttle: if the last search was at 10.0, a press at 10.3 (0.3 apart) shows
        // "OperatorTooFast", and one at 10.6 proceeds. Rejected presses do not move the timestamp.
        if (Time.realtimeSinceStartup - m_LastRealTime > 0.5f)
        {
            m_LastRealTime = Time.realtimeSinceStartup;
        }
        else
        {
            string errorTxt = ( Singlton.getInstance( "NvLocalizationManager" ) as NvLocalizationManager  ).GetValue( "OperatorTooFast" );
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(errorTxt, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
            return;
        }

        m_SndCtrl.PlaySe("se_click");
        ClearSearchResult();

        // The request is issued before Lock; FinishLvSearch undoes the lock.
        m_Model.RequestSearchFriendByLv(new FriendsSceneModel.RequestFinished(FinishLvSearch));

        Lock();
    }

    /// <summary>
    /// 検索終了。result.
    /// </summary>
    public void FinishLvSearch()
    {
        UnLock();

        if (m_Model.m_FriendsByLv != null)
            MakeSearchFriendByLvFrame();

        GotData();
    }

    /// <summary>
    /// 検索結果出力
    /// </summary>
    private void MakeSearchFriendByIdFrame()
    {
        // At most one row: 1 only when the result and its tgt_player are both non-null.
        int count = 0;

        if (m_Model.m_FriendById != null)
        {
            if (m_Model.m_FriendById.tgt_player != null)
                count = 1;
        }

        Utility.DebugLog("=================>make search id frame");

        // Every pooled search row is hidden first, the same pooling rule as MakeAllFriendsFrame.
        for (int i = 0; i < m_SearchList.Count; ++i)
        {
            m_SearchList[i].SetActive(false);
        }

        for (int i = 0; i < count; ++i)
        {
            GameObject container;

            // clean up container
            if (i >= m_SearchList.Count)
            {
                container = Utility.Instantiate(m_DummyFriend) as GameObject;

                container.transform.parent = m_SearchContainer.transform;
                container.transform.localScale = Vector3.one;
                container.transform.localPosition = Vector3.zero;

                m_SearchList.Add(container);
            }
            else
            {
                container = m_SearchList[i];
                m_SearchList[i].SetActiveRecursively(true);
            }

            CreateFriend(E_FRIEND_TYPE.SEARCH, m_Model.m_FriendById.tgt_player, container);

        }

        // Called after the rows are built; the search panel must carry a TeleportFrom2 component.
        TeleportFrom2 tf = m_SearchListPanel.GetComponent<TeleportFrom2>();
        tf.ApplyPostion();
    }

    /// <summary>
    /// 探す結果出力
    /// </summary>
    private void MakeSearchFriendByLvFrame()
    {
        // A null result shows nothing without the not-found label; an empty list shows the label.
        int count = 0;

        if (m_Model.m_FriendsByLv != null)
        {
            count = m_Model.m_FriendsByLv.list.Count;

            if (count == 0)
            {
                m_NotFound.gameObject.SetActive(true);
            }
        }

        // Rows beyond the new count stay hidden, while rows below it are reused or created.
        for (int i = 0; i < m_SearchList.Count; ++i)
        {
            m_SearchList[i].SetActive(false);
        }

        for (int i = 0; i < count; ++i)
        {
            GameObject container;

            // clean up container
            if (i >= m_SearchList.Count)
            {
                container = Utility.Instantiate(m_DummyFriend) as GameObject;

                container.transform.parent = m_SearchContainer.transform;
                container.transform.localScale = Vector3.one;
                container.transform.localPosition = Vector3.zero;

                m_SearchList.Add(container);
            }
            else
            {
                container = m_SearchList[i];
                m_SearchList[i].SetActive(true);
            }
            CreateFriend(E_FRIEND_TYPE.SEARCH, m_Model.m_FriendsByLv.list[i], container);
        }

        TeleportFrom2 tf = m_SearchListPanel.GetComponent<TeleportFrom2>();
        tf.ApplyPostion();
        
    }

    //****************************************
    // select fren
    private FriendFrame selectedFrame = null;

    /// <summary>
    /// Optional; when unset, selecting a friend only highlights the row.
    /// </summary>
    public FriendDlg popupDlg;
    /// <summary>
    /// True while the ID input parses as an int; it gates SearchById and drives the button sprite
    /// in Update.
    /// </summary>
    private bool m_CanSearchById;
    /// <summary>
    /// Pairs with m_CanSearchById in Update so the button sprite is set only on the frame the state
    /// flips.
    /// </summary>
    private bool m_SearchBtnChged;

    /// <summary>
    /// Reached from row clicks and from the auto-selection in MakeAllFriendsFrame. A single row is
    /// highlighted at a time because the previous one is cleared first.
    /// </summary>
    private void OnFriendSelect(GameObject obj)
    {
        ClearFriendSelect();

        selectedFrame = obj.GetComponent<FriendFrame>();

        // Objects without a FriendFrame leave nothing selected.
        if (selectedFrame != null)
        {
            selectedFrame.transform.FindChild("HighLight").gameObject.SetActive(true);

            // The dialog opens only on the friend list tab; the other tabs just highlight the row.
            if (m_CurrentFrame == E_FRIEND_TYPE.MY_FRIENDS && popupDlg != null)
            {
                // Passes the friend's player_id and the remaining and maximum challenge counts
                // from m_FriendsAll.
                popupDlg._Open(FriendDlg.ConfirmState.Closed, selectedFrame.GetData().player_id, m_Model.m_FriendsAll.remain_friend_challenge, m_Model.m_FriendsAll.max_friend_challenge, selectedFrame);
            }
        }
    }

    /// <summary>
    /// Removes the highlight from the current row, if any, and forgets it.
    /// </summary>
    private void ClearFriendSelect()
    {
        if (selectedFrame != null)
        {
            selectedFrame.transform.FindChild("HighLight").gameObject.SetActive(false);
        }

        selectedFrame = null;
    }

    /// <summary>
    /// Plays the quit sound and then leaves this scene through the SceneManager.
    /// </summary>
    public void OnPressQuit()
    {
        m_SndCtrl.PlaySe("se_quit");

        (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite");
    }

    //************************************************
    // refresh data
    private void OnPressRefresh()
    {
        // Only reachable while ActiveRefreshBtn(true) has set the button's functionName.
        m_SndCtrl.PlaySe("se_click");

        // RefreshDone rebuilds the current tab when the data arrives.
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(RefreshDone));

        m_StartRefreshTime = 0;
        // Disabling the button and entering STAT_CD starts the cooldown that Update counts down.
        ActiveRefreshBtn(false);
        m_RefreshStatus = REFRESH_CD_STAT.STAT_CD;
    }

    /// <summary>
    /// Disables the button by clearing the message name, so clicks send nothing. For example, false
    /// gives "refresh_off" and an empty functionName.
    /// </summary>
    private void ActiveRefreshBtn(bool active)
    {
        UISprite us = m_RefreshBtn.GetComponentInChildren<UISprite>();
        us.spriteName = active ? "refresh_on" : "refresh_off";

        UIButtonMessage um = m_RefreshBtn.GetComponent<UIButtonMessage>();
        if (active)
            um.functionName = "OnPressRefresh";
        else
            um.functionName = string.Empty;
    }
    
    /// <summary>
    /// Deactivates the collider's object and shows the loading indicator for a pending search.
    /// </summary>
    private void Lock()
    {
        if (m_Collider != null && m_Collider.gameObject.active)
            m_Collider.gameObject.active = false;

        if (m_CommonUIManager != null)
            m_CommonUIManager.ShowLoadingIndicator(true, false);
    }

    /// <summary>
    /// Reverses Lock: reactivates the collider's object and hides the loading indicator.
    /// </summary>
    private void UnLock()
    {
        if (m_Collider != null && !m_Collider.gameObject.active)
            m_Collider.gameObject.active = true;

        if (m_CommonUIManager != null)
            m_CommonUIManager.ShowLoadingIndicator(false, false);
    }

    /// <summary>
    /// Current tutorial captured in Start; it is null when no tutorial is active.
    /// </summary>
    private NvTutorial mTutorial;
    //****************************************

    private NvSoundController m_SndCtrl;
}
