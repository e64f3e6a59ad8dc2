/*
 * Drives one row of the friends list: it shows a friend's portrait, cover, name, level, ID and
 * rank progress, and turns on the sub-frame and buttons for the list the row belongs to.
 * SetFrameType should run before SetFriendDetail, because the search branch of SetFriendDetail
 * reads m_FrameType. Each button handler plays a click sound, shows the loading indicator and
 * calls a FriendsSceneModel request with a callback. Most callbacks reload every friend list and
 * pass the result to a FriendsSceneController method. For MY_FRIENDS rows, ShowDetail opens the
 * rival scene and keeps FriendDlg locked until the rival dialog ends.
 */
using UnityEngine;
using System.Collections;

public class FriendFrame : MonoBehaviour
{
    /// <summary>
    /// Set when the rival scene is opened and cleared when its dialog ends, so a second tap can't
    /// open it again.
    /// </summary>
    private bool m_IsShowingDetail;

    /// <summary>
    /// Set only by SetFrameType, and true only for MY_FRIENDS rows.
    /// </summary>
    private bool m_CanShowDetail;

    /// <summary>
    /// Stays IN_APP until SetFrameType is called.
    /// </summary>
    private FriendsSceneController.E_FRIEND_TYPE m_FrameType = FriendsSceneController.E_FRIEND_TYPE.IN_APP;
    /// <summary>
    /// The shown friend; every request handler sends its player_id.
    /// </summary>
    private FriendBase m_Data;
    public FriendsSceneModel m_Model;
    public FriendsSceneController m_Ctrl;

    public UISprite m_FdHead;
    public UISprite m_FdCover;
    public UILabel m_FdName;
    public UILabel m_FdLv;
    public UILabel m_FdId;
    public UILabel m_FdTime;
    public UILabel m_FDRank;

    public GameObject m_FdMainFrame;
    public GameObject m_FdInAppFrame;
    public GameObject m_FdRequestFrame;
    public GameObject m_FdSearchFrame;

    public GameObject m_FdInAppCancelBtn;

    public GameObject m_FdReqAgreeBtn;
    public GameObject m_FdReqIgnoreBtn;

    public GameObject m_FdSearchCancelBtn;

    public UILabel m_SearchInfoLbl;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public FriendBase GetData()
    {
        return m_Data;
    }

    public void SetFrameType(FriendsSceneController.E_FRIEND_TYPE type)
    {
        m_FrameType = type;

        // For any of the four listed types, exactly one sub-frame is active; for any other type
        // value, all four stay hidden.
        m_FdMainFrame.SetActiveRecursively(type == FriendsSceneController.E_FRIEND_TYPE.MY_FRIENDS ? true : false);
        m_FdInAppFrame.SetActiveRecursively(type == FriendsSceneController.E_FRIEND_TYPE.IN_APP ? true : false);
        m_FdRequestFrame.SetActiveRecursively(type == FriendsSceneController.E_FRIEND_TYPE.REQUEST ? true : false);
        m_FdSearchFrame.SetActiveRecursively(type == FriendsSceneController.E_FRIEND_TYPE.SEARCH ? true : false);

        if (m_FrameType == FriendsSceneController.E_FRIEND_TYPE.MY_FRIENDS)
        {
            m_CanShowDetail = true;
        }
        else
        {
            m_CanShowDetail = false;
        }
    }
    public void SetFriendDetail(FriendBase data, FriendsSceneModel model, FriendsSceneController controller)
    {
        m_Data = data;
        m_Model = model;
        m_Ctrl = controller;

        // set portrait
        m_FdHead.spriteName = data.portraitName;
        //set cover
        m_FdCover.spriteName = Utility.School2SpriteName(data.school);

        // The name is wrapped in the color tag for its rank and closed by the NGUI "[-]" tag.
        m_FdName.text = Utility.RankBattleColorCode(data.rank_up_rank) + data.nickname + "[-]";
        m_FdLv.text = "LV:" + data.lv.ToString();
        m_FdId.text = "ID:" + data.player_id.ToString();

        // Below the top rank, this shows the next rank and the training progress. For example,
        // rank 2 with battle_step 3 shows rank 3's localized name, then ": 3/" and MAX_TRAIN_NUM.
        if (data.rank_up_rank < Utility.MaxRank())
        {
            m_FDRank.text = Utility.RankBattleColorCode(data.rank_up_rank + 1)
                + ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue(Utility.Rank2LocKey(data.rank_up_rank + 1))
                + "[-]: "+ data.battle_step + "/" + NvTrainManager.MAX_TRAIN_NUM;
        }
        else
        {
            m_FDRank.text = Utility.RankBattleColorCode(data.rank_up_rank)
                 + ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("FriendTrainingClear")
                 + "[-]";
        }

        // In search rows the label starts hidden and is shown if the friend is in a list; lists
        // are keyed by the enum's int value as a string, and the later checks overwrite the text,
        // so MY_FRIENDS wins over REQUEST, which wins over IN_APP.
        if (m_FrameType == FriendsSceneController.E_FRIEND_TYPE.SEARCH)
        {
            m_SearchInfoLbl.gameObject.active = false;
            if (m_Model.m_FriendsAll.friend_list[((int)FriendsSceneController.E_FRIEND_TYPE.IN_APP).ToString()].Contains(m_Data))
            {
                m_SearchInfoLbl.gameObject.active = true;
                m_SearchInfoLbl.text = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("SearchFriendInApp");
                m_FdSearchCancelBtn.SetActiveRecursively(false);
            }
            if (m_Model.m_FriendsAll.friend_list[((int)FriendsSceneController.E_FRIEND_TYPE.REQUEST).ToString()].Contains(m_Data))
            {
                m_SearchInfoLbl.gameObject.active = true;
                m_SearchInfoLbl.text = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("SearchFriendInReq");
                m_FdSearchCancelBtn.SetActiveRecursively(false);
            }
            if (m_Model.m_FriendsAll.friend_list[((int)FriendsSceneController.E_FRIEND_TYPE.MY_FRIENDS).ToString()].Contains(m_Data))
            {
                m_SearchInfoLbl.gameObject.active = true;
                m_SearchInfoLbl.text = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("SearchFriednInFriend");
                m_FdSearchCancelBtn.SetActiveRecursively(false);
            }
        }

        // 不显示自己的按钮
        if (data.player_id == NvPlayerManager.getInstance().CurrentPlayer.playerId)
        {
            // This runs after the search branch, so for the player's own row it hides every action
            // button whatever the frame type.
            m_FdInAppCancelBtn.SetActiveRecursively(false);
            m_FdReqAgreeBtn.SetActiveRecursively(false);
            m_FdReqIgnoreBtn.SetActiveRecursively(false);
            m_FdSearchCancelBtn.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Fills only the portrait, cover, name, level and ID fields, with no rank color; m_Data, the
    /// model and the controller are not set here.
    /// </summary>
    public void SetFriendDetailInBattle(UserBaseData data)
    {
        m_FdHead.spriteName = data.portraitName;
        //set cover
        m_FdCover.spriteName = Utility.School2SpriteName(data.school);
        m_FdName.text = data.nickname;
        m_FdLv.text = "LV:" + data.lv.ToString();
        m_FdId.text = "ID:" + data.player_id.ToString();
    }
    /// <summary>
    /// Ignores repeated taps on the request button until RequestFriendFinished clears it.
    /// </summary>
    private bool reqLocking = false;
    public void RequestFriend()
    {
        if (reqLocking)
        {
            return;
        }
        reqLocking = true;

        NvSoundController soundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        soundController.PlaySe("se_click", false);
        NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));
        uimanager.ShowLoadingIndicator(true, false);
        m_Model.RequestFriend(m_Data.player_id.ToString(), new FriendsSceneModel.RequestFinished(RequestFriendFinished));
    }
    void RequestFriendFinished()
    {
        // After clearing the lock, this reruns the last search so its results refresh; for any
        // other search type nothing is reloaded.
        reqLocking = false;
        if (m_Ctrl.m_SearchType == FriendsSceneController.E_SEARCH_TYPE.LV_SEARCH)
        {
            m_Ctrl.FinishLvSearch();
        }
        else if (m_Ctrl.m_SearchType == FriendsSceneController.E_SEARCH_TYPE.ID_SEARCH)
        {
            m_Ctrl.FinishIdSearch();
        }
    }
    public void IgnoreRequest()
    {
        NvSoundController soundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        soundController.PlaySe("se_click", false);
        NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));
        uimanager.ShowLoadingIndicator(true, false);
        m_Model.IgnoreFriend(m_Data.player_id.ToString(), new FriendsSceneModel.RequestFinished(IgnoreRequestFinished));
    }
    void IgnoreRequestFinished()
    {
        // After an ignore, all friend lists are reloaded and handed to the controller's GotNewReq.
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(m_Ctrl.GotNewReq));
    }
    public void AcceptRequest()
    {
        NvSoundController soundController = (NvSoundController)((object)Singlton.getInstance("NvSoundController"));
        soundController.PlaySe("se_click", false);
        NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));
        uimanager.ShowLoadingIndicator(true, false);
        m_Model.AcceptFriend(m_Data.player_id.ToString(), new FriendsSceneModel.RequestFinished(AcceptRequestFinished));
    }
    void AcceptRequestFinished()
    {
        // After an accept, all lists are reloaded and handed to the controller without switching
        // to the my-friends frame.
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(m_Ctrl.GotAllFriendsWithoutEnterMyFriendsFrame));
    }

    void OnConfirmCancelApply(int result, object userContext)
    {
        Utility.DebugLog("!!!!!!!!!!!!!!OnConfirmCancelApply = "+result);
        // Only result 1 sends the cancel; any other result closes the box and sends nothing.
        if (result == 1)
        {
            NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));
            uimanager.ShowLoadingIndicator(true, false);
            m_Model.CancelApplyFriend(m_Data.player_id.ToString(), new FriendsSceneModel.RequestFinished(CancelApplyFinished));
        }
    }
    /// <summary>
    /// Only asks for confirmation; the cancel request is sent from OnConfirmCancelApply.
    /// </summary>
    public void CancelApply()
    {
        NvLocalizationManager manager = (NvLocalizationManager)((object)Singlton.getInstance("NvLocalizationManager"));
        NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));

        uimanager.showMessageBox(manager.GetValue("FriendCancelApply"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, new NvUIDialogBase.OnEndModal(OnConfirmCancelApply), true, true, null);
    }
    void CancelApplyFinished()
    {
        // After a cancel, all lists are reloaded and handed to the controller's GotNewInApp.
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(m_Ctrl.GotNewInApp));
    }

    void OnPressDelete()
    {
        NvLocalizationManager manager = (NvLocalizationManager)((object)Singlton.getInstance("NvLocalizationManager"));
        NvCommonUIManager uimanager = (NvCommonUIManager)((object)Singlton.getInstance("NvCommonUIManager"));

        uimanager.showMessageBox(manager.GetValue("DeleteFriend"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, new NvUIDialogBase.OnEndModal(ConfirmDelete), false, true, null, null, false);

    }
    void ConfirmDelete(int code, object userContext)
    {
        // Only code 3 sends the delete; no loading indicator is shown for it.
        if (code == 3)
        {
            m_Model.RequestDeleteFriend(m_Data.player_id.ToString(), new FriendsSceneModel.RequestFinished(DeleteComplete));
        }
    }
    void DeleteComplete()
    {
        m_Model.RequesAllFriendList(new FriendsSceneModel.RequestFinished(m_Ctrl.GotAllFriends));
        // The popup closes right after the reload is started, without waiting for it to finish.
        m_Ctrl.popupDlg.Close();
    }

    void ShowDetail()
    {
        // The guards run in this order: wrong frame type, already open, then no data.
        if (!m_CanShowDetail)
        {
            return;
        }
        if (m_IsShowingDetail)
        {
            return;
        }
        if (m_Data == null)
        {
            return;
        }
        // The lock is held until HandleRivaleventOnDlgEnd releases it.
        FriendDlg.Lock(true);
        m_IsShowingDetail = true;
		
        SceneManager sceneManager = (SceneManager)Singlton.getInstance("SceneManager");
        // The record carries only ID, nickname and level; it is put in both rival views' static
        // fields before AddScene is called.
        BattleHistoryRecord record = new BattleHistoryRecord();
        record.player_id = this.m_Data.player_id;
        record.nickname = m_Data.nickname;
        record.lv = m_Data.lv;
        NvRivalSceneView.mRival = record;
        NvRivalScenePetView.mRival = record;
        sceneManager.AddScene("Scene_Rival", OnSceneLoaded, true);
    }

    void HandleRivaleventOnDlgEnd()
    {
        FriendDlg.Lock(false);
        m_IsShowingDetail = false;
    }
    void OnSceneLoaded(string name)
    {
        StartCoroutine(WaitToAddEvtEnd());
    }
    /// <summary>
    /// Polls once per frame until a NvRivalSceneDialog exists, then attaches the end handler.
    /// </summary>
    IEnumerator WaitToAddEvtEnd()
    {
        while (FindObjectOfType(typeof(NvRivalSceneDialog)) == null)
        {
            yield return 1;
        }

        NvRivalSceneDialog rivalDlg = FindObjectOfType(typeof(NvRivalSceneDialog)) as NvRivalSceneDialog;
        // Removing before adding keeps the handler attached only once, even if this runs again.
        rivalDlg.eventOnDlgEnd -= new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
        rivalDlg.eventOnDlgEnd += new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
    }
}
