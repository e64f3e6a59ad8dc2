/*
 * Raid boss list dialog with three tabs, fight, defeat and flee, that filter the bosses in a
 * MsgRaidBossList by boss_status. Each server request goes through the raid area model of the
 * scene's NvRaidBossController and locks the dialog until its receive callback unlocks it. A
 * received list is stored by SetMsg, then Apply refreshes the counters, tab badges and rows of the
 * current tab, reusing pooled row objects. Choosing a row requests boss detail and opens the
 * detail dialog once its avatar is ready. Giving up all fleeing bosses removes them locally and
 * reapplies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class NvUIRaidBossListDlg : NvRaidDlgBase
{
    /// <summary>
    /// Defeat and Flee values are compared directly with boss_status, and the Fight tab takes every
    /// status that is neither 2 nor 3, including 0 and 1.
    /// </summary>
    public enum BossTabType
    {
	    Fight = 0, 
	    
        Defeat = 2, 
	    
        Flee = 3
    }

    public UILabel m_PVPNumLab;

    public UILabel m_BossNumLab;

    /// <summary>
    /// Resource path used to load the row prefab the first time a row is needed, if no prefab is
    /// assigned.
    /// </summary>
    public string      m_FrameName = string.Empty;
    
    public GameObject  m_FrameNamePrefab;

    /// <summary>
    /// Pool of row objects reused across tab switches and refreshes. It only grows, and surplus
    /// rows are deactivated rather than destroyed.
    /// </summary>
    private List<GameObject> m_ItemList = new List<GameObject>();

    public UITable           mGrid;

    private string m_BossListNumText = string.Empty;

    private NvSoundController 		m_SoundCtr 		= null;
    private NvPlayerManager			m_PlayerMgr 	= null;
    private NvRaidBossController    m_RaidBossCtr   = null;
    private ChargeSceneController	m_ChargeSceneCtrl = null;

    private MsgRaidBossList m_Msg;

    private MsgRaidBossDetail m_MsgDetail;

    private int m_CurChooseBossId;

    public NvUIRaidBossListDlg.BossTabType m_CurrListType;

    /// <summary>
    /// One button per enum member, so three. ShiftList maps Fight to button 0, Defeat to 1 and Flee
    /// to 2.
    /// </summary>
    public UIButton[] m_listTabBtns = new UIButton[Enum.GetValues(typeof(NvUIRaidBossListDlg.BossTabType)).Length];

    public GameObject m_DefeatNumber;

    public GameObject m_FleeNumber;

    // Methods
    public override void OnAwake()
    {
        base.OnAwake();
        return;
    }

    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
        m_SoundCtr = Singlton<NvSoundController>.getInstance();
        NvLocalizationManager manager1 = Singlton<NvLocalizationManager>.getInstance();
        this.m_PlayerMgr = Singlton<NvPlayerManager>.getInstance();
        this.m_RaidBossCtr = GameObject.FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;
        string text0 = manager1.GetValue("RaidBossListNum");
        m_BossListNumText = text0;
        Array.ConvertAll<Int32, System.Object>(new int[3], (System.Converter<int,object>)((int x) => { return x; }));
    }

    protected override void OnDlgBeginEffect(NvUIDialogBase.EDialogEffect effect)
    {
        // Apply runs when the creating effect starts, so SetMsg must already have supplied a list,
        // because ApplyCountNumber and ApplyList read m_Msg directly. The lock taken here is
        // released in OnDlgInit.
        if (effect == NvUIDialogBase.EDialogEffect.Creating)
        {
            this.Apply();
            this.Lock();
        }
        return;
    }

    protected override void OnDlgEndEffect(NvUIDialogBase.EDialogEffect effect)
    {
        return;
    }

    protected override void OnDlgInit()
    {
        base.OnDlgInit();
        this.Unlock();
    }

    public void SetMsg(MsgRaidBossList msg)
    {
        this.m_Msg = msg;
    }

    public void Show(bool flag)
    {
        this.m_PVPNumLab.gameObject.SetActiveRecursively(flag);
        this.m_BossNumLab.gameObject.SetActiveRecursively(flag);
    }

    public void Apply()
    {
        // Labels and badges are refreshed first, then the rows of the remembered tab
        // m_CurrListType are rebuilt.
        this.Show(true);
        this.ApplyBossLab();
        this.ApplyPlayerDate();
        this.ApplyCountNumber();
        this.ShiftList(this.m_CurrListType);
    }

    public void OnDeleteAllFlee()
    {
        Utility.DebugLogWarning("===============OnDeleteAllFlee", null, false);
        NvLocalizationManager locmgr = Singlton<NvLocalizationManager>.getInstance();
        string strMessage = locmgr.GetValue("RaidBossDeleteAllConfirm");
        NvCommonUIManager uimgr = Singlton<NvCommonUIManager>.getInstance();
        uimgr.showMessageBox(strMessage, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_YesNo, this.OnDeleteAllOK, true, true, null, null, true); 
    }

    private void OnDeleteAllOK(int result, object userContext)
    {
        // Only result code 3 from the yes/no box sends the give-up-all request; any other result
        // does nothing.
        if (result == 3)
        {
            this.RequestGiveUpAll();
        }
    }

    public void OnShiftFightList(){
        this.ShiftList(BossTabType.Fight);
    }
    
    public void OnShiftDefeatList(){
        this.ShiftList(BossTabType.Defeat);
    }
    
    public void OnShiftFleeList(){
        this.ShiftList(BossTabType.Flee);
    }

    private void ShiftList(NvUIRaidBossListDlg.BossTabType type)
    {
        this.ApplyList(type);
        this.m_CurrListType = type;
        // Subtracting one and clamping at zero turns enum values 0, 2 and 3 into button indices 0,
        // 0, 1 and 2 respectively.
        int idx = Mathf.Max(0, (int)type -1);
        for(int i=0; i<m_listTabBtns.Length; ++i){
            if(i == idx ){
                this.SetBtnStyle(this.m_listTabBtns[i], true);
            }
            else{
                this.SetBtnStyle(this.m_listTabBtns[i], false);
            }
        }
    }

    /// <summary>
    /// Styles a tab by swapping "_off" and "_on" in the name of the first child UISprite. Names
    /// without those parts stay unchanged.
    /// </summary>
    private void SetBtnStyle(UIButton btn, bool bActive){
        UISprite spr = btn.gameObject.GetComponentInChildren<UISprite>();
        if(spr != null){
            if(bActive){
                spr.spriteName = spr.spriteName.Replace("_off","_on");
            }
            else{
                spr.spriteName = spr.spriteName.Replace("_on","_off");
            }
        }
    }
    private void RequestBossDetail(int bossid)
    {
        // Cleared so the detail callback only ever sees the reply to this request.
        m_MsgDetail = null;
        this.m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossDetail(this, bossid,
            new NvRaidBossModel.delegateOnReceiveMsg(this.OnReceiveBossDetail), true);
        this.Lock();
    }

    public void RequestBossList()
    {
        // The old list is dropped until OnReceiveBossList stores the new one.
        m_Msg = null;
        this.m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossList(this,
            new NvRaidBossModel.delegateOnReceiveMsg(this.OnReceiveBossList), true);
        this.Lock();
    }

    private void RequestGiveUpAll()
    {
        this.m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossGiveUpAll(this,
            new NvRaidBossModel.delegateOnReceiveMsg(this.OnReceiveBossGiveUp), true);
        this.Lock();
    }

    private void ApplyBossLab()
    {
        if (m_Msg != null)
        {
            NvPlayerManager playerMgr = Singlton<NvPlayerManager>.getInstance();
            // The limit defaults to the list count and is replaced by boss_list_max when cost
            // settings exist. For example, 5 bosses with a max of 20 read as the localized text
            // followed by "5/20".
            int num = this.m_Msg.boss_list.Count;
            if (playerMgr.CurrentPlayer != null)
            {
                if (playerMgr.CurrentPlayer.CostSettings != null)
                {
                    CostConst costConst = playerMgr.CurrentPlayer.CostSettings.Clone();
                    num = costConst.boss_list_max;
                }
            }
            this.m_BossNumLab.text = NvGlobalFunc.TextColorWhite + this.m_BossListNumText + m_Msg.boss_list.Count + "/" +
                                     num.ToString();
        }
    }

    private void ApplyPlayerDate()
    {
        if (this.m_PlayerMgr != null)
        {
            if (this.m_PlayerMgr.CurrentPlayer != null)
            {
                this.m_PVPNumLab.text = this.m_PlayerMgr.CurrentPlayer.energy_pvp.ToString(); 
            } 
        } 
    }

    private void ApplyCountNumber()
    {
        // Status 3 feeds the flee badge and status 2 feeds the defeat badge. Each badge is hidden
        // when its count is zero.
        int temp = m_Msg.boss_list.Count(x => x.Value.boss_status == 3);
        if (temp > 0)
        {
            if (m_FleeNumber != null)
            {
                m_FleeNumber.SetActive(true);
                m_FleeNumber.GetComponentInChildren<UILabel>().text = temp.ToString();
            }
        }
        else
        {
            if ( m_FleeNumber!= null)
            {
                m_FleeNumber.SetActive(false);
            }
        }

        int temp1 = m_Msg.boss_list.Count(x => x.Value.boss_status == 2);
        if (temp1 > 0)
        {
            if (m_DefeatNumber != null)
            {
                m_DefeatNumber.SetActive(true);
                m_DefeatNumber.GetComponentInChildren<UILabel>().text = temp1.ToString();
            }
        }
        else
        {
            if (m_DefeatNumber != null)
            {
                m_DefeatNumber.SetActive(false);
            }
        }
    }

    private IEnumerable<KeyValuePair<string, RaidBossBase>> GetTypeList(NvUIRaidBossListDlg.BossTabType type, Dictionary<string, RaidBossBase> allList)
    {
        switch(type)
        {
            case NvUIRaidBossListDlg.BossTabType.Flee:
                return allList.Where(x => x.Value.boss_status == (int)type);
                
            case NvUIRaidBossListDlg.BossTabType.Defeat:
                return allList.Where(x => x.Value.boss_status == (int)type); 
                
            case NvUIRaidBossListDlg.BossTabType.Fight:
            // Fight is also the fallback for any other tab value.
            default:
                return allList.Where(x => x.Value.boss_status != (int)NvUIRaidBossListDlg.BossTabType.Defeat &&
                                          x.Value.boss_status != (int)NvUIRaidBossListDlg.BossTabType.Flee);
        }
    }

    private void ApplyList(NvUIRaidBossListDlg.BossTabType type)
    {
        Dictionary<string, RaidBossBase> boss_list = m_Msg.boss_list;

        int itemcount = 0;

        // Every pooled row is deactivated first, and the loop below reactivates only as many as
        // the filtered list needs.
        for(int i = 0;i<m_ItemList.Count;++i){
            m_ItemList[i].SetActiveRecursively(false);
        }

        foreach (KeyValuePair<string, RaidBossBase> boss in GetTypeList(type, boss_list))
        {
            int num = 0;
            // Keys that do not parse as an integer get no row and do not advance itemcount. The
            // parsed number is passed to the row as its boss id.
            if (Int32.TryParse(boss.Key, out num))
            {
                if (this.m_FrameNamePrefab == null)
                {
                    this.m_FrameNamePrefab = NvGlobalFunc.ResourceLoad(this.m_FrameName, null) as GameObject;
                }
                if (this.m_FrameNamePrefab != null)
                {
                    GameObject itemObj = null;
                    if(itemcount<m_ItemList.Count){
                        itemObj = m_ItemList[itemcount];
                        itemObj.SetActiveRecursively(true);
                    }
                    else{
                        itemObj = Utility.Instantiate(m_FrameNamePrefab) as GameObject; 
                        m_ItemList.Add(itemObj);
                    }
                    
                    // Each reused or new row is renamed with its position, put under the grid,
                    // reset to the grid origin and scaled by the screen ratio before the grid
                    // repositions it.
                    itemObj.name = this.m_FrameNamePrefab.name + "_" + itemcount;
                    itemObj.transform.parent = this.mGrid.transform;
                    itemObj.transform.localPosition = Vector3.zero;
                    itemObj.transform.localRotation = Quaternion.identity;
                    itemObj.transform.localScale = Utility.GetScreenRatio();
                    
                    UIPanel panel = itemObj.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        // Any UIPanel on the row is destroyed, leaving the row to be drawn by the
                        // panel that encloses the grid.
                        UnityEngine.Object.Destroy(panel);
                    }
                    NvRaidBossListItem item = itemObj.GetComponent<NvRaidBossListItem>();
                    if (item != null)
                    {
                        item.SetBoss(this.m_Msg, boss.Value, num, new NvRaidBossListItem.CallbackClick(this.OnShowBoss));
                    }
                    itemcount++;
                }
            }
        }
        this.mGrid.repositionNow = true;
        mGrid.Reposition();
        // Expects a UIDraggablePanel on the grid's parent. It is reset only when it has children
        // and is active.
        UIDraggablePanel parent = this.mGrid.transform.parent.GetComponent<UIDraggablePanel>();
        if(parent.transform.childCount>0 && parent.gameObject.active){
            parent.ResetPosition();
        }
    }

    private void OnShowBoss(int bossid)
    {
        Utility.DebugLog("==========>>>>>>>OnShowBoss ");
        // The id is kept so OnReceiveBossDetail can hand it to the detail dialog.
        this.m_CurChooseBossId = bossid;
        this.RequestBossDetail(this.m_CurChooseBossId);
        this.Lock();
    }

    private void OnBtnAddPvpEnergyClicked()
    {
        Utility.DebugLog("==========>>>>>>> PVP OnBtnAddPvpEnergyClicked ");
        SceneManager manager1 = Singlton<SceneManager>.getInstance();
        // If no charge controller is loaded, the charge scene is added and the dialog stays locked
        // until onLoadChargeSceneForPvP unlocks it; otherwise that callback runs at once.
        ChargeSceneController ctlr =  GameObject.FindObjectOfType(typeof( ChargeSceneController)) as ChargeSceneController; 
        if(ctlr == null){
            Lock();
            manager1.AddScene("ChargeScene", new SceneLoadItem.delegateCallBack(this.onLoadChargeSceneForPvP), true);
        
        }else{
            onLoadChargeSceneForPvP(string.Empty);
        }
    }


    private void onLoadChargeSceneForPvP(string scenename)
    {
        Unlock();
        m_ChargeSceneCtrl = GameObject.FindObjectOfType( typeof ( ChargeSceneController )) as ChargeSceneController;
        // After a purchase, ApplyPlayerDate refreshes the PvP energy label.
        m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(this.ApplyPlayerDate));
    }


    private void OnPressQuit()
    {
        this.closeDialog();
    }

    private void OnPressRefresh()
    {
        // Uses the same receive callback as RequestBossList, so the reply replaces m_Msg and
        // reapplies the view.
        this.m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossList(this,
            new NvRaidBossModel.delegateOnReceiveMsg(this.OnReceiveBossList), true);
    }

    public void OnReceiveBossDetail(object mobj)
    {
		this.Unlock();
        this.m_MsgDetail = (mobj as MsgRaidBossDetail);
        // The detail dialog is created first, then its message, avatar-ready callback and boss id
        // are set and the avatar is prepared. The dialog opens only when
        // OnBossDetailAvatarPrepOver fires.
        this.m_RaidBossCtr.m_RaidAreaView.CreateBossDetail(delegate(NvUIDialogBase dlg)
        {
            NvUIRaidBossDetailDlg raidBossDetail = this.m_RaidBossCtr.m_RaidAreaView.GetBossDetail();
            raidBossDetail.SetMsg(this.m_MsgDetail, new OnElementTriggered(this.OnBossDetailAvatarPrepOver), this.m_CurChooseBossId);
            raidBossDetail.ApplyAvatar();
        }
        );
    }

    public void OnBossDetailAvatarPrepOver(object sender, object context)
    {
        this.m_RaidBossCtr.m_RaidAreaView.OpenBossDetail();
    }

    public void OnReceiveBossList(object mobj)
    {
		this.Unlock();//lock在RequestBossList处开始
        // A reply that is not a MsgRaidBossList leaves m_Msg null before Apply runs.
        MsgRaidBossList msgRaidBossList = mobj as MsgRaidBossList;
        this.SetMsg(msgRaidBossList);
        this.Apply();
    }

    public void OnReceiveBossGiveUp(object mobj)
    {
        Unlock();
        MsgBase msg = mobj as MsgBase;
        if (msg != null)
        {
            if (msg.isSuccess)
            {
                if (this.m_Msg != null)
                {
                    if( this.m_Msg.boss_list != null)
                    {
                        // Keys are collected first and removed afterwards, because removing from a
                        // Dictionary while enumerating it throws InvalidOperationException.
                        List<string> ary_id = new List<string>();
                        foreach (KeyValuePair<string, RaidBossBase> kvp in m_Msg.boss_list)
                        {
                            if (kvp.Value.boss_status == (int) NvUIRaidBossListDlg.BossTabType.Flee)
                            {
                                ary_id.Add(kvp.Key);
                            }
                        }
                        for(int i = 0 ; i< ary_id.Count ; ++i)
                        {
                            m_Msg.boss_list.Remove(ary_id[i]);
                        }
                    }
                }
                // Only a successful reply changes the view; the Unlock above runs for every reply.
                this.Apply();
            }
        }
    }

    protected void OnDlgClose()
    {
        base.OnDlgClose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnMsgError(object userObj)
    {
        NvRaidBossModel.MsgErrorInstance instance = userObj as NvRaidBossModel.MsgErrorInstance;
        uint msgid = instance.msgid;
        // For message id 100004 carrying a MsgError, the server's title and message are shown, and
        // confirming the box refetches the list through GetBossDetailFalse. Every other error goes
        // to the base handler.
        if (msgid == 100004u && instance.msg != null && instance.msg is MsgError)
        {
            MsgError msgError = instance.msg as MsgError;
            NvCommonUIManager.MessageDescriptor msgDesc = new NvCommonUIManager.MessageDescriptor();
            msgDesc.errorBase = msgError;
            msgDesc.title = msgError.err.message.title;
            msgDesc.details = msgError.err.message.message;
            NvCommonUIManager uimgr = Singlton<NvCommonUIManager>.getInstance();
            uimgr.showMessageBox(msgDesc.details, msgDesc.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, GetBossDetailFalse , true ,false, null, null, false);
            Unlock();
        }
        else
        {
			base.OnMsgError(userObj);
        }

    }

    private void GetBossDetailFalse(int result,object userObj)
    {
        // Any result from the error box triggers a fresh list request, which locks until the reply
        // arrives.
        RequestBossList();
    }
}
