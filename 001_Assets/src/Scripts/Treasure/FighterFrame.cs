    /*
     * Fills one opponent row in a treasure battle list and handles its fight and detail buttons.
     * SetDraggablePanel must run before SetUserData, because the item sprite comes from the stored
     * model. Fight checks PVP energy. When energy is short, it shows a message box whose close
     * opens the PVP energy purchase. Otherwise it sends a battle or revenge request through the
     * model and turns off the DailyChallenge layer's UICamera. ShowDetail loads the rival scene; a
     * coroutine waits for its dialog to settle, hides the treasure tab and hooks the dialog events
     * that restore the tab and allow another detail view.
     */
    using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxdalorUnity;
public class FighterFrame :MonoBehaviour
{

    public UILabel m_PlayerName;
    public UILabel m_PlayerLv;
    public UILabel m_PlayerId;
    public UISprite m_PlayerIcon;
    public UISprite m_PlayerCover;
    public UISprite m_PlayerBattleSucc;
    public UISprite m_ButtonRob;
   
     public UISprite m_ItemSprite;
    public GameObject m_ExamineBtn;
    public UIDragPanelContents m_DragContents;
     
    private BattleHistoryRecord m_FighterData;
    private UserBaseData m_UserData;
    private int m_CollectionId;
    /// <summary>
    /// Blocks repeated Fight calls. Fight sets it when a request starts, and only FightErrorPrcs or
    /// the FightOnce setter clear it.
    /// </summary>
    private bool m_FightOnce = false;
    private TreasureBattleListModel m_Model;
    /// <summary>
    /// Set while the rival scene is shown and cleared when the rival dialog raises its end event.
    /// </summary>
    private bool m_IsShowingDetail = false;
    private ChargeSceneController m_ChargeSceneCtrl;
    private TreasureHuntTab m_TreasureHuntTab;
    
    #region public
    /// <summary>
    /// Gets or sets a value indicating whether [fight once].
    /// </summary>
    /// <value>
    /// <c>true</c> if [fight once]; otherwise, <c>false</c>.
    /// </value>
    public bool FightOnce
    {
        set
        {
            if (m_FightOnce != value)
            {
                m_FightOnce = value;
            }
        }
        get 
        {
            return m_FightOnce;
        }
    }
    #endregion

    void Awake()
	{
        // The examine button stays hidden until a battle record is set.
        m_ExamineBtn.SetActiveRecursively(false);
        m_TreasureHuntTab = FindObjectOfType(typeof(TreasureHuntTab)) as TreasureHuntTab;
	}
    void Update()
    {
    }

    /// <summary>
    /// 处理这个 SetDraggablePanel。
    /// </summary>
    public void SetDraggablePanel(UIDraggablePanel udp, TreasureBattleListModel model)
    {
        m_DragContents.draggablePanel = udp;
        m_Model = model;
    }
    /// <summary>
    /// 处理这个 SetFightDetail。
    /// </summary>
    public void SetFightDetail(BattleHistoryRecord data)
    {
        m_ExamineBtn.SetActiveRecursively(true);
        m_FighterData = data;
        // The record's result picks the win or fail sprite before the shared user fields are
        // filled.
        m_PlayerBattleSucc.spriteName = data.result == (int)BATTLE_RESULT.E_WIN ? "success" : "fail";
        SetUserData(data, data.collection_id);
    }

    public void OnEnable()
    {
        // On re-enable, the examine button is shown only when a battle record is held.
        if (m_FighterData != null)
        {
            m_ExamineBtn.SetActiveRecursively(true);
        }
        else
        {
            m_ExamineBtn.SetActiveRecursively(false);
        }
    }

    public void SetUserData(UserBaseData data, int collectionId,int mode = 0)
    {
        m_UserData = data;
        m_CollectionId = collectionId;
        m_PlayerName.text = Utility.RankBattleColorCode(data.rank) + data.nickname;
        m_PlayerId.text = "ID:" + data.player_id;
        m_PlayerLv.text = "LV:" + data.lv;
        m_ItemSprite.spriteName = m_Model.GetCollectImage(collectionId);
        if(mode != 0) 
        {
            if(m_ButtonRob != null)
            {
                // The scale is read before the sprite swap and written back after it, so the
                // button keeps its size.
                Vector3 tv = m_ButtonRob.transform.localScale;
                m_ButtonRob.spriteName = "rob";
                m_ButtonRob.transform.localScale = tv;
            }
        }
        // Plain user data has no battle result, so the win or fail sprite is hidden.
        // SetFightDetail passes a BattleHistoryRecord, which keeps it.
        if(!(data is BattleHistoryRecord))
        {
            m_PlayerBattleSucc.gameObject.SetActiveRecursively(false);
        }

        m_PlayerIcon.spriteName = data.portraitName;
        m_PlayerCover.spriteName = Utility.School2SpriteName(data.school);
    }
    IEnumerator ASyncBuy()
    {
        // Polls at the end of each frame until the charge controller exists, then opens the PVP
        // energy purchase.
        while (m_ChargeSceneCtrl == null)
        {
            yield return new WaitForEndOfFrame();
            m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
        }
        m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP);
    }

    /// <summary>
    /// Runs when the not-enough-energy box closes, whatever its result, and defers to ASyncBuy if
    /// the controller isn't ready.
    /// </summary>
    void OnEndModal(int result, object context)
    {
        if (m_ChargeSceneCtrl == null)
        {
            m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
            if (m_ChargeSceneCtrl == null)
            {
                StartCoroutine("ASyncBuy");
                return;
            }
        }
        m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP);
    }
    void Fight()
    {
        if (m_FightOnce)
        {
            return;
        }
        NvPlayer player = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer;
        // With 3 PVP energy and a cost of 5, for example, the message box is shown and no request
        // is sent.
        if (player.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP) < player.CostSettings.battle_cost_energy_pvp)
        {
            // 报错提示框.
            string ret = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NotEnoughPVPEnergyForChallenge");
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(ret, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, new NvUIDialogBase.OnEndModal(OnEndModal));
        }
        else
        {
            m_FightOnce = true;

            NvSoundController s = Singlton.getInstance("NvSoundController") as NvSoundController;
            s.PlaySe("se_click");
            Utility.DebugLog("==========> id is" + m_CollectionId);
            // A collection id of 0 sends no request, but the flag stays set and the camera below
            // is still turned off.
            if (m_CollectionId != 0)
            {
                // The list that owns this row decides between battle and revenge. If both
                // controllers are set, both requests go out and the tab index ends at 3.
                if (m_Model.m_HoldersController != null)
                {
                    TreasureHuntTab.g_TabIndex = 2;
                    m_Model.RequestBattle(m_CollectionId, m_UserData.player_id, FightErrorPrcs);
                }
                if (m_Model.m_HistoryController != null)
                {
                    TreasureHuntTab.g_TabIndex = 3;
                    m_Model.RequestRevenge(m_CollectionId, m_UserData.player_id, FightErrorPrcs);
                }
            }
            Camera theTargetCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("DailyChallenge"));
            UICamera theCamera = theTargetCamera.GetComponent<UICamera>();
            // Turning off that layer's UICamera stops its UI from taking input once the request is
            // sent.
            theCamera.enabled = false;
        }
        
    }
    
    void FightErrorPrcs(uint id, object msgobj, object userobj)
    {
        Utility.DebugLog("==========>battle error");
        // Clearing the flag lets Fight run again after a failed request.
        m_FightOnce = false;
    }

    //宝物详细界面
    void ShowDetail()
    {
        if (m_IsShowingDetail)
        {
            return;
        }
        if (m_FighterData == null)
        {
            return;
        }
        m_IsShowingDetail = true;
        SceneManager ss = Singlton.getInstance("SceneManager") as SceneManager;
        // The record is handed to both rival views through static fields before the scene is
        // requested.
        NvRivalSceneView.mRival = m_FighterData;
        NvRivalScenePetView.mRival = m_FighterData;
        ss.AddScene("Scene_Rival", new SceneLoadItem.delegateCallBack(OnSceneLoaded), true);
    }
    void HandleRivaleventOnDlgEnd()
    {
        Utility.DebugLog("&&&&&   HandleRivaleventOnDlgEnd");
        m_IsShowingDetail = false;
    }
    void HandleRivaleventOnDlgBeginClose()
    {
        m_TreasureHuntTab.SetCameraEnable(true);
        m_TreasureHuntTab.SetActive(true);
    }
    //添加事件
    void OnSceneLoaded(string name)
    {
        StartCoroutine(WaitToAddEvtEnd());
    }
    IEnumerator WaitToAddEvtEnd()
    {
        // Waits frame by frame until the dialog exists, has finished init and has stopped its
        // animation, and only then hides the tab underneath it.
        while (FindObjectOfType(typeof(NvRivalSceneDialog)) == null)
        {
            yield return 1;
        }
        NvRivalSceneDialog rivalDlg = (FindObjectOfType(typeof(NvRivalSceneDialog))) as NvRivalSceneDialog;
        while (!rivalDlg.IsInit())
        {
            yield return 1;
        }
        while (rivalDlg.m_IsPlayAnim)
        {
            yield return 1;
        }
        m_TreasureHuntTab.SetCameraEnable(false);
        m_TreasureHuntTab.SetActive(false);
        // Removing before adding keeps one subscription per handler, even if this runs twice for
        // the same dialog.
        rivalDlg.eventOnDlgEnd -= new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
        rivalDlg.eventOnDlgEnd += new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
        rivalDlg.eventOnDlgBeginClose -= new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgBeginClose);
        rivalDlg.eventOnDlgBeginClose += new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgBeginClose);
    }
}
