/*
 * Runs a shop dialog as a per-frame state machine. Open sets the ready state and caches
 * singletons. Update then requests the shop list, waits for the reply, plays the opening animation
 * and calls OnShopItemBuild, and on close plays the closing animation and destroys the root
 * object. Network replies reach OnPlayerDataOk and OnPlayerDataFailed through listeners registered
 * on the shop proxy. A successful buy reply deducts the stored total from the matching currency
 * and shows the item-use message. Lock toggles a blocking collider and the loading indicator
 * around each request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クラス名：NvShopDlg
/// クラス概要：ショップダイアログ
/// </summary>
public class NvShopDlg : NvTimerListener, IPlayerDataListener
{
    /// <summary>
    /// Holds the in and out clips named by m_AniIn and m_AniOut; its game object is activated when
    /// opening and deactivated at E_OVER.
    /// </summary>
    public Animation m_UIAni;
    /// <summary>
    /// Collider shown by Lock while a request is pending; if it is null, Lock returns early and the
    /// loading indicator and baffle are not touched either.
    /// </summary>
    public BoxCollider mBlock;

    /// <summary>
    /// Clone of the item confirmed in OnSubBuyConfirm; a buy reply deducts currency only while this
    /// is non-null, and then clears it.
    /// </summary>
    private ShopItemInfo mSelectItemData = null;
    private NvPlayer mCurrentPlayer = null;
    private NvShopProxy m_ShopProxy = null;
    private NvLocalizationManager m_LocalizeMgr = null;
    private NvShopDlgListener m_ShopDlgListener = null;
    public string m_AniIn = string.Empty;
    public string m_AniOut = string.Empty;
    public GameObject m_ShopItemFramePerfab = null;
    public string m_ShopItemPrefabURL = string.Empty;
    public string mItemUseMsgUrl = null;
    public GameObject mItemUseMsgPrefab = null;
    /// <summary>
    /// Quantity and total price from the last confirmation; both stay -1 until the first
    /// confirmation.
    /// </summary>
    private int mItemNum = -1;
    private int mTotalPrice = -1;
    [SerializeField]
    public NvUIListClipCreateHelper m_CommonCreateHelper;
    [SerializeField]
    public NvUIListClipCreateHelper m_HotCreateHelper;

    private ChargeSceneController mChargeSceneCtrl = null;
    private NvItemUseMessage mItemUseMsg = null;
    private NvCommonUIManager mCommonUIManager = null;

    public UITable m_HotGrid = null;
    public UITable m_NormalGrid = null;
    public Transform[] m_CommonClip = new Transform[2];
    public Transform[] m_HotClip = new Transform[2];
    public Transform m_TrSubPop = null;
    private int m_WaitForCount = 3;

    /// <summary>
    /// Current state, advanced by Update and set from outside it by Open, OnClose and the shop-list
    /// reply.
    /// </summary>
    private E_PRO m_Pro = E_PRO.E_NONE;

    /// <summary>
    /// 処理状態
    /// </summary>
    private enum E_PRO
    {
        E_NONE,             // 停止
        E_READY,            // 準備
        E_NETTING,          // 通信中
        E_REQUESTED,        // 通信完了
        E_OPENING,          // 開いてるトコ
        E_OPENED,           // 完全に『開』状態
        E_CLOSING,          // 閉じてるトコ
        E_CLOSED,           // 完全に『閉』状態
        E_OVER,             // 終了
        E_IDOL,             // 待機

        _NUM,
    }

    /// <summary>
    /// True from Open until E_OVER resets the state to E_NONE, so it stays true during the closing
    /// animation.
    /// </summary>
    public bool IsOpened
    {
        get
        {
            return m_Pro != E_PRO.E_NONE;
        }
    }

    // ダイアログを開く
    public void Open()
    {
        // E_READY makes the next Update call InternalInit, which sends the list request.
        m_Pro = E_PRO.E_READY;
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer as NvPlayer;
        m_LocalizeMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        m_ShopDlgListener = Singlton.getInstance("NvShopDlgListener") as NvShopDlgListener;
        mCommonUIManager= Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        mChargeSceneCtrl= NvPlayerManager.getInstance().ChargeController;
        InitItemUseMsg();

        if(mChargeSceneCtrl != null&&mChargeSceneCtrl.m_IxdalorBalanceCtrl!=null)
        {
            // The event is static, so removing before adding keeps repeated Open calls from
            // stacking the handler on it.
            IxdalorBalanceController.m_EventOK -=HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
            IxdalorBalanceController.m_EventOK +=HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
        }
    }
    /// <summary>
    /// Re-reads the current player after the balance event, so later deductions in OnPlayerDataOk
    /// apply to that player object.
    /// </summary>
    void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK(string message)
    {
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer as NvPlayer;
    }

    /// <summary>
    /// Loads each prefab only when its field is null; ClearFrames nulls both, so the next open
    /// loads them again. The elapsed time is logged at error level.
    /// </summary>
    private void InitFramePerfab()
    {
        float bt = Time.realtimeSinceStartup;
        if (m_ShopItemFramePerfab == null)
        {
            m_ShopItemFramePerfab = (NvGlobalFunc.ResourceLoad(m_ShopItemPrefabURL) as GameObject);
        }
        if(mItemUseMsgPrefab == null)
        {
            mItemUseMsgPrefab = (NvGlobalFunc.ResourceLoad(mItemUseMsgUrl) as GameObject);
        }
        float pass = Time.realtimeSinceStartup - bt;
        Debug.LogError("InitFramePerfab++>>>pass: " + pass);
    }

    /// <summary>
    /// Creates the item-use message under the system UI camera transform, removes the copy's own
    /// UIPanel, wires its OK button to OnItemUseOk and keeps it hidden until a purchase succeeds.
    /// </summary>
    private void InitItemUseMsg()
    {
        if(mItemUseMsgPrefab == null)
        {
            InitFramePerfab();
        }

        GameObject _obj = Utility.Instantiate(mItemUseMsgPrefab) as GameObject;
        _obj.name = mItemUseMsgPrefab.name;
        if (_obj.GetComponent<UIPanel>() != null)
        {
            Destroy(_obj.GetComponent<UIPanel>());
        }
        NvGlobalFunc.SetLayer(_obj, "UILayer");
        _obj.transform.parent = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).SystemUICameraTransform;
        
        mItemUseMsg = _obj.GetComponent<NvItemUseMessage>() as NvItemUseMessage;
        mItemUseMsg.init(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
        mItemUseMsg.mBtnOk.eventOnClick += this.OnItemUseOk;
        mItemUseMsg.setVisible(false);
        _obj = null;
    }
    
    /// <summary>
    /// Passing true blocks input while a request is pending; passing false is also done on every
    /// reply and failure.
    /// </summary>
    private void Lock(bool flag)
    {
        if (mBlock == null)
            return;
        mBlock.gameObject.SetActive(flag);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
    }

    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    private void Update()
    {
        // E_NETTING, E_IDOL and E_NONE do nothing here; only the shop-list reply moves E_NETTING
        // on, and only OnClose moves E_IDOL on.
        switch (m_Pro)
        {
            case E_PRO.E_READY:
                // InternalInit runs once; the state becomes E_NETTING right after it, and the
                // reply callback later overwrites that with E_REQUESTED.
                InternalInit();
                m_Pro = E_PRO.E_NETTING;
                break;
            case E_PRO.E_NETTING:
                break;
            case E_PRO.E_REQUESTED:
                m_Pro = E_PRO.E_OPENING;
                break;
            case E_PRO.E_OPENING:
                // Without m_UIAni the state stays E_OPENING and this check repeats every frame.
                if (null != m_UIAni)
                {
                    m_UIAni.gameObject.SetActiveRecursively(true);
                    m_TrSubPop.gameObject.SetActiveRecursively(false);
                    Lock(false);
                    // Anchors under the dialog are switched off through EnableAnchors before the
                    // in-animation starts.
                    Utility.enumWidgets(this.m_UIAni.transform, this.EnableAnchors, false);
                    m_UIAni.Play(this.m_AniIn); //「開」アニメ開始
                    m_Pro = E_PRO.E_OPENED;
                }
                break;
            case E_PRO.E_OPENED:
                // Polls each frame until the in-animation ends, then builds the list and parks in
                // E_IDOL.
                if (false == m_UIAni.IsPlaying(this.m_AniIn))
                {
                    // The coroutine runs on its own; OnShopItemBuild is called straight away and
                    // does not wait for it.
                    StartCoroutine(WaitForGC());
                    OnShopItemBuild();
                    m_Pro = E_PRO.E_IDOL;                    
                }
                break;
            case E_PRO.E_CLOSING:
                if (null != m_UIAni)
                {
                    m_UIAni.Play(this.m_AniOut); //「閉」アニメ開始
                    m_Pro = E_PRO.E_CLOSED;
                }
                break;
            case E_PRO.E_CLOSED:
                // Polls until the out-animation ends.
                if (false == m_UIAni.IsPlaying(this.m_AniOut))
                {
                    m_Pro = E_PRO.E_OVER;
                }
                break;
            case E_PRO.E_OVER:
                m_UIAni.gameObject.SetActiveRecursively(false);
                // The state is reset before TryToDestroy, so IsOpened already reports false while
                // the root is being destroyed.
                m_Pro = E_PRO.E_NONE;
                TryToDestroy();
                break;
        }
    }

    /// <summary>
    /// Waits 0.2 seconds and then ends without doing anything else.
    /// </summary>
    private IEnumerator WaitForGC()
    {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    private void OnClose()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        // Frames are cleared and input unlocked before E_CLOSING is set; the closing animation
        // itself starts on the next Update.
        ClearFrames();
        Lock(false);
        
        if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
        {
            IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
        }
        m_Pro = E_PRO.E_CLOSING;
		NvGlobalFunc.SetEnableCamera(true);
    }

    /// <summary>
    /// Clears both list helpers, forgets both prefabs, makes the grid widgets visible again, then
    /// destroys every NvShopItemFrame found in the scene, whichever parent holds it.
    /// </summary>
    private void ClearFrames()
    {
        m_CommonCreateHelper.ClearAllItem(false);
        m_HotCreateHelper.ClearAllItem(false);
        m_ShopItemFramePerfab = null;
        mItemUseMsgPrefab = null;
        Utility.enumWidgets(this.m_HotGrid.transform, this.setVisibleCallback, true);
        Utility.enumWidgets(this.m_NormalGrid.transform, this.setVisibleCallback, true);
        NvShopItemFrame[] allFrames = (FindObjectsOfType(typeof(NvShopItemFrame)) as NvShopItemFrame[]);
        if (allFrames.Length > 0)
        {
            foreach (NvShopItemFrame fm in allFrames)
            {
                Destroy(fm.gameObject);
            }
        }
    }

    /// <summary>
    /// Gameオブジェクトを消す。
    /// </summary>
    private void TryToDestroy()
    {
		// The listener is told first; destroying the root then takes the whole hierarchy with it
		// and triggers OnDestroy, which unregisters from the proxy.
		m_ShopDlgListener.OnCloseDlg();
		Destroy(gameObject.transform.root.gameObject);
        NvGlobalFunc.TryToGC();
    }

    /// <summary>
    /// プロキシを登録して、ショップリストを取ってくる。
    /// </summary>
    private void InternalInit()
	{
        // The proxy is fetched and registered only on the first open that has a player; afterwards
        // only the prefabs are (re)loaded.
        if (mCurrentPlayer != null && m_ShopProxy == null)
        {
            m_ShopProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Shop) as NvShopProxy;
            registerProxy();
        }
        InitFramePerfab();
    }

    /// <summary>
    /// プロキシ登録の初期化
    /// </summary>
    private void registerProxy()
    {
        // Both message ids are registered before the list request goes out, and input stays locked
        // until OnPlayerDataOk or OnPlayerDataFailed unlocks it.
        if (null != m_ShopProxy)
        {
            m_ShopProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST, this);
            m_ShopProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY, this);
            m_ShopProxy.RequestShopItemList(1);
            Lock(true);
        }
    }
    private void unregisterProxy()
    {
        if (null != m_ShopProxy)
        {
            m_ShopProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST, this);
            m_ShopProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY, this);
        }
    }

    /// <summary>
    /// Unregisters from the proxy and destroys the separately parented item-use message, which
    /// would not go away with this hierarchy.
    /// </summary>
    void OnDestroy()
    {
        unregisterProxy();
        if (mItemUseMsg != null)
        {
            Destroy(mItemUseMsg.gameObject);
            mItemUseMsg = null;
        }
    }
    /// <summary>
    /// Every reply ends with Lock(false), whichever message id it carries.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        switch ((NetworkUtils.ENetworkCmd)(int)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST:
                m_Pro = E_PRO.E_REQUESTED;
            break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY:
                m_TrSubPop.gameObject.SetActiveRecursively(false);
                MsgBase msg = msgObj as MsgBase;
                // Example: confirming 3 items at 100 stores mTotalPrice 300 and mItemNum 3; a
                // successful COIN reply lowers mCoin by 300 and sets itemMaxNum to 3 before the
                // message plays.
                if (msg.isSuccess && mSelectItemData != null)
                {
                    switch ((NvShopProxy.PAY_TYPE)mSelectItemData.pay_type)
                    {
                        case NvShopProxy.PAY_TYPE.COIN:
                            mCurrentPlayer.mCoin -= mTotalPrice;
                            break;
                        case NvShopProxy.PAY_TYPE.NCOIN:
                            mCurrentPlayer.money -= mTotalPrice;
                            break;
                        case NvShopProxy.PAY_TYPE.EVENT_POINT:
                            mCurrentPlayer.maturity -= mTotalPrice;
                            break;
                    }
                    // The gotten-item record gets the purchased quantity so the item-use message
                    // can show it.
                    m_ShopProxy.mItemGotten.itemMaxNum = mItemNum;
                    mItemUseMsg.Play(m_ShopProxy.mItemGotten);
                    mSelectItemData = null;                   
                }
            break;
        }
        Lock(false);
    }
    /// <summary>
    /// A failure only unlocks input; the state is unchanged, so a failed list request leaves the
    /// dialog in E_NETTING.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Lock(false);
    }

    /// <summary>
    /// リスト内容を構築する。
    /// </summary>
    private void OnShopItemBuild()
    {
        // Grids and the sub popup are looked up by object name only when they were not assigned in
        // the inspector.
        if (m_HotGrid == null)
            m_HotGrid = GameObject.Find("HotGrid").GetComponent<UITable>();
        if (m_NormalGrid == null)
            m_NormalGrid = GameObject.Find("NormalGrid").GetComponent<UITable>();
        if(m_TrSubPop == null)
            m_TrSubPop = GameObject.Find("BuySubPop").GetComponent<Transform>();

        InitShopItemFrame(m_ShopProxy);
    }

    /// <summary>
    /// アイテムフレームを初期化する
    /// </summary>
    /// <param name="proxy"></param>
    /// <returns></returns>
    private NvUIListCreaterItem GetCommonCreater(NvShopProxy proxy)
    {
        // Describes how to fill the normal grid from the proxy's common item list: horizontal
        // layout with the grid's padding and columns used as the line width.
        NvUIListCreaterItem creater = new NvUIListCreaterItem();
        creater.mdata = proxy.m_CommonItemList.ToArray();
        creater.prefab = m_ShopItemFramePerfab;
        creater.m_UIPanel = m_NormalGrid.transform.parent.gameObject.GetComponent<UIPanel>();
        creater.direction = ArrangeDirection.horizontal;
        creater.m_Padding = m_NormalGrid.padding;
        creater.m_MaxLine = m_NormalGrid.columns;
        creater.m_ProcessInstance =
            delegate(GameObject obj, object arg)
            {
                // The first element of the argument array is the item for this instance; its clone
                // is passed to the frame.
                object[] args = arg as object[];
                ShopItemInfo _data = args[0] as ShopItemInfo;
                
                obj.name = m_ShopItemFramePerfab.name;
                obj.transform.parent = m_NormalGrid.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                // Position and rotation are reset under the grid, and scale is set to the screen
                // ratio.
                obj.transform.localScale = Utility.GetScreenRatio();
                if (obj.GetComponent<UIPanel>() != null)
                {
                    Destroy(obj.GetComponent<UIPanel>());
                }
                
                NvShopItemFrame _item = obj.GetComponent<NvShopItemFrame>() as NvShopItemFrame;
                _item.SetData(_data.Clone(), m_LocalizeMgr, proxy.m_Dict, proxy.m_Res, proxy.CurrentTime);
                // Each frame's buy button routes to OnItemBuy, which finds the frame again through
                // the button's parent.
                _item.m_BtnBuy.eventOnClick += OnItemBuy;
            };
        return creater;
    }

    /// <summary>
    /// アイテムフレームを初期化する
    /// </summary>
    /// <param name="proxy"></param>
    private void InitShopItemFrame(NvShopProxy proxy)
    {
    }

    /// <summary>
    /// Uses the cached charge controller, or fetches it again; if it is still missing, AsyncBuy
    /// waits for it.
    /// </summary>
    private void CallBuy()
    {
        if(mChargeSceneCtrl == null)
        {
            mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
            
            if(mChargeSceneCtrl == null)
            {
                StartCoroutine("AsyncBuy");
                return;
            }
        }
        
        mChargeSceneCtrl.InsuffientNCoin();
    }

    /// <summary>
    /// Checks once per frame until the player manager exposes a charge controller, then calls the
    /// same method as CallBuy.
    /// </summary>
    private IEnumerator AsyncBuy()
    {
        while(mChargeSceneCtrl == null)
        {
            yield return null;
            mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
        }
        
        mChargeSceneCtrl.InsuffientNCoin();
    }

    private void OnItemUseOk(object sender, object context)
    {
        mItemUseMsg.setVisible(false);
    }

    /// <summary>
    /// The sub popup is shown even when sender is null; only the filling of the BuyPanel needs the
    /// sender.
    /// </summary>
    private void OnItemBuy(object sender, object context)
    {
        m_TrSubPop.gameObject.SetActiveRecursively(true);
        if (sender != null)
        {
            NvShopItemFrame item = ((sender as NvUIButton).gameObject.transform.parent as Transform).GetComponent<NvShopItemFrame>();
            NvShopSubDlg subDlg = ((m_TrSubPop.transform as Transform).FindChild("BuyPanel") as Transform).GetComponent<NvShopSubDlg>();
            // Removing before adding keeps a single confirm and cancel handler however many times
            // the popup is opened.
            subDlg.m_BtnConfirm.eventOnClick -= this.OnSubBuyConfirm;
            subDlg.m_BtnCancel.eventOnClick -= this.OnSubBuyCancel;
            subDlg.m_BtnConfirm.eventOnClick += this.OnSubBuyConfirm;
            subDlg.m_BtnCancel.eventOnClick += this.OnSubBuyCancel;
            subDlg.SetDisplay(item.mData, m_LocalizeMgr, m_ShopProxy.m_Dict, m_ShopProxy.m_Res, mCurrentPlayer);
        }
    }

    private void OnSubBuyConfirm(object sender, object context)
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        if (sender != null)
        {
            NvShopSubDlg subDlg = ((m_TrSubPop.transform as Transform).FindChild("BuyPanel") as Transform).GetComponent<NvShopSubDlg>();
            // Example: 2 items at 150 gives 300; with mHoldMoney 250 the shortage branch runs,
            // with 300 or more the request is sent.
            int total_price = subDlg.mGoodNum * subDlg.mPrice;
            if (subDlg.mHoldMoney < total_price)
            {
                switch ((NvShopProxy.PAY_TYPE)(subDlg.mData.pay_type))
                {
                    // A COIN shortage goes to the charge flow, the NCOIN and EVENT_POINT shortages
                    // show a message box, and any other pay type does nothing.
                    case NvShopProxy.PAY_TYPE.COIN:
                        CallBuy();
                        break;
                    case NvShopProxy.PAY_TYPE.NCOIN:
                        mCommonUIManager.showMessageBox(m_LocalizeMgr.GetValue("MoneyNoEnough"), "", NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
                        break;
                    case NvShopProxy.PAY_TYPE.EVENT_POINT:
                        mCommonUIManager.showMessageBox(m_LocalizeMgr.GetValue("MaturityNoEnough"), "", NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
                        break;
					default:
						break;
                }
            }
            else
            {
                // The selection, total and quantity are stored right after the request is sent, so
                // the buy reply can deduct them.
                m_ShopProxy.RequestInShopBuy(subDlg.mData.good_id, subDlg.mGoodNum, subDlg.mData.event_id);
                mSelectItemData = subDlg.mData.Clone();
                mTotalPrice = total_price;
                mItemNum = subDlg.mGoodNum;
                Lock(true);
            }
        }
    }

    private void OnSubBuyCancel(object sender, object context)
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click");
        // Hides the popup without sending anything; the stored selection is left as it was.
        m_TrSubPop.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Inactivateする時、UIをDisableする
    /// </summary>
    /// <param name="tr"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    private bool EnableAnchors(Transform tr, object args)
    {
        // Sets the enabled flag of the node's UIAnchor from the boolean argument; nodes without
        // one are left alone.
        UIAnchor _component = tr.GetComponent<UIAnchor>();
        if (_component != null)
        {
            _component.enabled = (bool)args;
        }

        return false;
    }

    private bool setVisibleCallback(Transform tr, object args)
    {
        // A node with NvUIBase only gets setVisible; any other node gets its collider toggled and
        // its game object activated or deactivated.
        bool visiblity = (bool)args;

        NvUIBase _ui = tr.GetComponent<NvUIBase>() as NvUIBase;
        if (_ui != null)
        {
            _ui.setVisible(visiblity);
            return true;
        }
        if (tr.collider != null)
        {
            tr.collider.enabled = visiblity;
        }
        tr.gameObject.SetActive(visiblity);
        return false;
    }
}
