/*
 * Runs an inventory bag panel that lists stackable items, shows details for the selected one, and
 * lets the player sell it or use it once or in bulk. Apply(true) resolves the inventory, shop and
 * reward proxies, registers this object as their listener and requests the inventory. The
 * inventory reply fills mInventoryGroup, and the scroll list is built once the item dialog
 * animation ends. Selecting a slot sets mSelectItem and mCurrentItemData, which the sell and use
 * handlers read. Server requests call Lock, and each OnPlayerDataOk or OnPlayerDataFailed reply
 * ends with Unlock. Sell and use replies adjust the cached stack count locally, and the whole
 * inventory is re-requested once a stack runs out.
 */
using System.Collections;
using System.Collections.Generic;
using BridaFen.Voltage.Shared.ServerApi;
using UnityEngine;

public class NvItemUISceneView : MonoBehaviour, IPlayerDataListener
{
    /// <summary>
    /// Upper bound on the count sent in one bulk-use request. A stack of 250 is requested as 100,
    /// while a stack of 30 is requested as 30.
    /// </summary>
    public static int MULTI_ITEM_USE_MAX = 100;

    /// <summary>
    /// Index of each button in m_btnFunctionGroup. eFunc_UseAll is implicitly 2, and _eFunc_Number_
    /// (3) is the count that sizes the array.
    /// </summary>
    private enum EFunction
    {
        eFunc_Sell = 0,
        eFunc_Use = 1,
        eFunc_UseAll,

        _eFunc_Number_,
    }

    /// <summary>
    /// Elements must be ordered sell, use, use-all. Awake subscribes every element, so a null entry
    /// raises a NullReferenceException there.
    /// </summary>
    public NvUIButton[] m_btnFunctionGroup = new NvUIButton[(int)EFunction._eFunc_Number_];

    /// <summary>
    /// Enabled by Lock while a server request is outstanding, together with m_BagList.Lock(true).
    /// </summary>
    public Collider m_LockDownCollider;

    public NvUIListClipCreateHelper m_BagList;
    public GameObject mItemBagSlotPrefab;
    /// <summary>
    /// Minimum number of slots shown. GetCreaterItem pads the list with empty slots when there are
    /// fewer items than this.
    /// </summary>
    public int mItemSlotNumber = 12;
    /// <summary>
    /// Cached inventory list, indexed by NvScrollItem.index. Sell and use replies decrement counts
    /// here directly, without waiting for a fresh inventory.
    /// </summary>
    private List<NvInventoryProxy.NvOverlappableItem> mInventoryGroup = new List<NvInventoryProxy.NvOverlappableItem>();

    public UIAtlas itemIconAtlas;

    public NvItemDisplayGroup mItemDisplayGroup;
    public NvUIItemDialog m_ItemDlg;

    // Item selling
    public static int mItemSellNum = 0;
    /// <summary>
    /// Created lazily by InitSellDlg and null until its asynchronous instantiation completes.
    /// </summary>
    private NvItemSellDlg mItemSellDlg;
    public GameObject mItemSellDlgPrefab;

    // Item using
    public GameObject mItemUseMsgPrefab;
    /// <summary>
    /// Created lazily by InitUseMsgDlg and null until its asynchronous instantiation completes.
    /// </summary>
    private NvItemUseMessage mItemUseMsg;
    /// <summary>
    /// Rewards from the last successful use reply, cleared and refilled before each reward message
    /// is shown.
    /// </summary>
    private List<NvItemInfo> mRewardList = new List<NvItemInfo>();
    /// <summary>
    /// Index of the reward to display, reset to 0 whenever a reward message or the no-reward box
    /// closes.
    /// </summary>
    private int mRewardNum = -1;
    /// <summary>
    /// Count the server reports as consumed, which is subtracted from the cached stack.
    /// </summary>
    private int mRewardConsume = 0;

    // Proxy
    private NvGetRewardProxy mGetRewardProxy;

    /// <summary>
    /// Message box opened by this panel, reset to null once its callback has run.
    /// </summary>
    private NvUIDialogBase mMsgBox = null;

    // Use-able Item ID
    private int mCanUseItemStartID = 203001;

    /// <summary>
    /// True while the application is paused. The next reward-message handler returns early once and
    /// resets it, so that reward display is skipped.
    /// </summary>
    private bool isFromInterrupt;

    private NvCommonUIManager mCommonUIManager;
    private Vector3 itemIconScale = new Vector3(64, 64, 0);

    /// <summary>
    /// Blocks a second use request until the previous one is answered or its reward message is
    /// handled.
    /// </summary>
    private bool isUsing = false;

    private int mItemListRow = 3;

    /// <summary>
    /// Item that the sell and use handlers act on. It is set by OnListItemSelected and cleared when
    /// an inventory reply drops the selection.
    /// </summary>
    private NvInventoryProxy.NvOverlappableItem mCurrentItemData = null;
    /// <summary>
    /// Slot whose index locates the sold or used entry in mInventoryGroup when a sell or use reply
    /// arrives.
    /// </summary>
    private NvScrollItem mSelectItem = null;
    private bool m_selectDefaultOne = false;

    private NvPlayer mCurrentPlayer;
    private NvInventoryProxy mInventoryProxy;
    private NvShopProxy mShopProxy;

    private NvLocalizationManager mLocalMgr;

    // Init flag
    private bool m_inited = false;
	/// <summary>
	/// Last value passed to Apply.
	/// </summary>
	private bool m_IsOpen = false;

    /// <summary>
    /// Blocks input during a request. The collider is only switched on when it is off, but the list
    /// lock is applied every time.
    /// </summary>
    public void Lock()
    {
        if (m_LockDownCollider != null && !m_LockDownCollider.enabled)
        {
            m_LockDownCollider.enabled = true;
        }
        m_BagList.Lock(true);
    }

    /// <summary>
    /// Releases both locks that Lock set. The collider is only touched when it is currently
    /// enabled.
    /// </summary>
    public void Unlock()
    {
        if (m_LockDownCollider != null && m_LockDownCollider.enabled)
        {
            m_LockDownCollider.enabled = false;
        }
        m_BagList.Lock(false);
    }

    /// <summary>
    /// Polled every frame. While a shared message box is open, both sub-dialogs are hidden and the
    /// panel is unlocked.
    /// </summary>
    void Update()
    {
        if (m_selectDefaultOne == true)
        {
        }
        if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
        {
            CloseSubUIWhenMsgOpened();
        }
    }

    /// <summary>
    /// Pausing hides the sub-dialogs and sets isFromInterrupt, so the next reward-message handler
    /// is skipped once. Resuming clears the flag.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            isFromInterrupt = true;
            CloseSubUIWhenMsgOpened();
        }
        else
        {
            isFromInterrupt = false;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Every function button routes here. OnFuncBtnClicked tells them apart by comparing the
        // sender reference against the array slots.
        foreach (NvUIButton btn in m_btnFunctionGroup)
        {
            btn.eventOnClick += OnFuncBtnClicked;
        }

        mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
    }

    /// <summary>
    /// Opening ensures both dialogs are being created, resets the use and message state, hides the
    /// details, then resolves the proxies and requests the inventory. Closing unregisters the
    /// listeners, empties the list and hides the dialogs without destroying them.
    /// </summary>
    public void Apply(bool isopen)
    {
		m_IsOpen = isopen;
		
        if (isopen)
        {
            gameObject.SetActive(true);
            
            // The localization manager is fetched only on the first open and reused afterwards.
            if (!m_inited)
            {
                m_inited = true;
                mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            }
            
            // With a null callback these calls only start instantiation on the first open. The
            // dialog fields stay null until it finishes.
            InitSellDlg(null);
            InitUseMsgDlg(null);
            mMsgBox = null;
            isUsing = false;
            isFromInterrupt = false;
            OnPanelInit();
            InternalInit();
        }
        else
        {
            unregisterProxy();
            if (m_BagList != null)
                m_BagList.ClearAllItem(false);
            if (mItemSellDlg != null)
                mItemSellDlg.setVisible(false);
            if (mItemUseMsg != null)
                mItemUseMsg.setVisible(false);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the list description. The data array holds max(item count, mItemSlotNumber) entries,
    /// with items first and null after them. For example, 5 items and 12 slots give 5 items plus 7
    /// empty slots, while 20 items give 20 entries.
    /// </summary>
    private NvUIListCreaterItem GetCreaterItem()
    {
        NvUIListCreaterItem neie = new NvUIListCreaterItem();
        object[] pstPatchs = null;
        int numb = mInventoryGroup.Count > mItemSlotNumber ? mInventoryGroup.Count : mItemSlotNumber;
        pstPatchs = new object[numb];
        for (int i = 0; i < mInventoryGroup.Count; i++)
            pstPatchs[i] = mInventoryGroup[i];

        neie.m_CheckPointOffset = 50f;
        neie.m_ProcessInstance = ProcessBagItemInstance;
        neie.mdata = pstPatchs;
        neie.prefab = mItemBagSlotPrefab;
        neie.direction = ArrangeDirection.vertical;
        neie.m_Padding = new Vector2(2.0f, 4.0f);
        neie.m_MaxLine = 3;
        neie.m_MaxGCItem = 8;
        neie.m_UIPanel = m_BagList.GetComponent<UIPanel>();
        // After creation, the slot stored under key 0 is selected automatically, so the first
        // item's details appear without a click.
        neie.m_OnCreateInitOk = delegate()
        {
            NvGridUpdateActive tmp = null;
            m_BagList.m_AllItemDict.TryGetValue(0, out tmp);
            if (tmp != null)
            {
                OnListItemSelected(tmp.gameObject);
            }
        };

        return neie;
    }

    /// <summary>
    /// Configures one pooled slot instance. arg is an object array whose element 1 holds the slot
    /// index. A UIPanel on the instance is destroyed, and a UIButtonMessage targeting
    /// OnListItemSelected is added only when none exists yet.
    /// </summary>
    private void ProcessBagItemInstance(GameObject obj, object arg)
    {
        object[] items = arg as object[];
        int index = (int)items[1];

        NvScrollItem ss = obj.GetComponent<NvScrollItem>();
        ss.transform.parent = m_BagList.m_Grid.transform;
        ss.transform.localScale = Utility.GetScreenRatio();
        
        // Keeps the x and y set by the list and forces z to -100.
        ss.transform.localPosition = new Vector3(ss.transform.localPosition.x, ss.transform.localPosition.y, -100f);
        ss.name = mItemBagSlotPrefab.name;
        
        UIPanel panel = ss.GetComponent<UIPanel> ();
        if (panel != null) 
        {
            Destroy(panel);
        }
        UIButtonMessage mesg = ss.GetComponent<UIButtonMessage>();
        if (mesg == null)
        {
            mesg = ss.gameObject.AddComponent<UIButtonMessage>();
            mesg.target = this.gameObject;
            mesg.functionName = "OnListItemSelected";
        }
        // Indices beyond the inventory count are the padding slots and are shown empty.
        if (index < mInventoryGroup.Count)
        {
            ss.SetItemSlot(itemIconAtlas, mInventoryGroup[index].itemIcon, mInventoryGroup[index].overlappedCount, itemIconScale, mInventoryGroup[index].itemId);
            ss.itemData = mInventoryGroup[index];
            ss.index = index;
            ss.mItemSelect.setVisible(false);
        }
        else
        {
            ss.ClearItemSlot();
        }
    }

    /// <summary>
    /// Instantiates the sell dialog once, parents it under the system UI camera, wires its six
    /// buttons and hides it. The callback receives the dialog immediately when it already exists,
    /// or after instantiation otherwise.
    /// </summary>
    private void InitSellDlg(Utility.InstCallBack callback)
    {
        if (mItemSellDlg == null)
        {
            Utility.InstantiateAsyn(mItemSellDlgPrefab, delegate(Object obj)
            {
                GameObject go = obj as GameObject;
                go.name = mItemSellDlgPrefab.name;
                if (go.GetComponent<UIPanel>() != null) 
                {
                    Destroy (go.GetComponent<UIPanel>());
                }
                go.transform.parent = mCommonUIManager.SystemUICameraTransform;
                mItemSellDlg = go.GetComponent<NvItemSellDlg>();
                mItemSellDlg.init(mCommonUIManager);
                mItemSellDlg.mBtnOk.eventOnClick += OnSellOk;
                mItemSellDlg.mBtnCancel.eventOnClick += OnSellCancel;
                mItemSellDlg.mBtnPlus.eventOnClick += OnSellPlus;
                mItemSellDlg.mBtnDecrease.eventOnClick += OnSellDecrease;
                mItemSellDlg.mBtnMin.eventOnClick += OnSellMin;
                mItemSellDlg.mBtnMax.eventOnClick += OnSellMax;
                mItemSellDlg.setVisible(false);
                if (callback != null)
                {
                    callback(mItemSellDlg);
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback(mItemSellDlg);
            }
        }
    }

    /// <summary>
    /// Same pattern as InitSellDlg for the reward message. It also moves the object onto the
    /// UILayer layer and wires the single and multi OK buttons.
    /// </summary>
    private void InitUseMsgDlg(Utility.InstCallBack callback)
    {
        if (mItemUseMsg == null)
        {
            Utility.InstantiateAsyn(mItemUseMsgPrefab, delegate(Object obj)
            {
                GameObject go = obj as GameObject;
                go.name = mItemUseMsgPrefab.name;
                if (go.GetComponent<UIPanel>() != null)
                {
                    Destroy (go.GetComponent<UIPanel>());
                }

                NvGlobalFunc.SetLayer(go, "UILayer");

                go.transform.parent = mCommonUIManager.SystemUICameraTransform;
                
                mItemUseMsg = go.GetComponent<NvItemUseMessage>();
                mItemUseMsg.init(mCommonUIManager);
                mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;
                mItemUseMsg.mBtnMultiOK.eventOnClick += OnItemAllUseOk;
                mItemUseMsg.setVisible(false);
                if (callback != null)
                {
                    callback(mItemUseMsg);
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback(mItemUseMsg);
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds while the item dialog animation plays, then builds the list. Nothing
    /// is built when the slot prefab is missing or the slot count is not positive.
    /// </summary>
    private IEnumerator WaitForInitBagList()
    {
        while(m_ItemDlg.m_IsPlayAnim)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (mItemBagSlotPrefab != null && mItemSlotNumber > 0)
        {
            NvUIListCreaterItem neie = GetCreaterItem();
            m_BagList.CreateItems(neie);
        }
    }
    
    private void InitItemBagList()
    {
        StartCoroutine(WaitForInitBagList());
    }

    // Interlnal Init
    private void InternalInit()
    {
        // Proxies are cached across opens and looked up only while null. The list is cleared
        // before registering, because registering requests the inventory and its reply rebuilds
        // the list.
        if (mCurrentPlayer == null)
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        if (mCurrentPlayer != null && mInventoryProxy == null)
        {
            mInventoryProxy = mCurrentPlayer.GetProxy(2) as NvInventoryProxy;
        }

        if (mCurrentPlayer != null && mShopProxy == null)
        {
            mShopProxy = mCurrentPlayer.GetProxy(23) as NvShopProxy;
        }
        if (mCurrentPlayer != null && mGetRewardProxy == null)
        {
            mGetRewardProxy = mCurrentPlayer.GetProxy(27) as NvGetRewardProxy;
        }

        m_BagList.ClearAllItem(false);

        registerProxy();
    }

    private void registerProxy()
    {
        if (mInventoryProxy != null)
        {
            mInventoryProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
            // The inventory request locks the panel. The MATERIAL_INVENTORY reply rebuilds the
            // list, and OnPlayerDataOk then unlocks.
            mInventoryProxy.RequestOverlappableItemInventory();
            Lock();
        }
        if (mShopProxy != null)
        {
            mShopProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
        }
        if (mGetRewardProxy != null)
        {
            // Both single-use and bulk-use reward replies are delivered to OnPlayerDataOk.
            mGetRewardProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM, this);
            mGetRewardProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_MULTI_ITEM, this);

            mGetRewardProxy.LoadLocalMgr(mLocalMgr);
        }
    }

    /// <summary>
    /// Removes this object as listener for the four message types that registerProxy registers.
    /// </summary>
    private void unregisterProxy()
    {
        if (mInventoryProxy != null)
        {
            mInventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);

            mGetRewardProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_MULTI_ITEM, this);
        }
        if (mShopProxy != null)
        {
            mShopProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
        }
        if (mGetRewardProxy != null)
        {
            mGetRewardProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM, this);
        }
    }

    /// <summary>
    /// Destroys both dialogs. Unity's overloaded == makes destroyed objects compare equal to null,
    /// so the next InitSellDlg and InitUseMsgDlg calls create new ones.
    /// </summary>
    public void OnDlgClose()
    {
        m_BagList.ClearAllItem(false);
        unregisterProxy();
        if (mItemSellDlg != null)
            Destroy(mItemSellDlg.gameObject);
        if (mItemUseMsg != null)
            Destroy(mItemUseMsg.gameObject);
    }


    /// <summary>
    /// Re-enables the use button after one second, whether or not the reward reply has arrived.
    /// </summary>
    IEnumerator waitForUse()
    {
        yield return new WaitForSeconds(1f);
        if (m_btnFunctionGroup[(int)EFunction.eFunc_Use] != null)
            m_btnFunctionGroup[(int)EFunction.eFunc_Use].setEnable(true);
    }

    #region UI Overrides
    // Important General Operations
    private void OnFuncBtnClicked(object sender, object context)
    {
        NvUIButton button = sender as NvUIButton;

        if(button == m_btnFunctionGroup[(int)EFunction.eFunc_Sell])
        {
            // Selling starts at a quantity of 1 and offers at most the whole stack. The price is
            // half the listed price using integer division, so a price of 75 sells for 37 each.
            mItemSellNum = 1;
            NvItemInfo item = new NvItemInfo();
            item.itemName = mCurrentItemData.itemName;
            item.iconName = mCurrentItemData.itemIcon;
            item.iconScale = itemIconScale;
            item.itemMaxNum = mCurrentItemData.overlappedCount;
            item.itemPrice = mCurrentItemData.price/2;
            item.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");
            mItemSellDlg.Play(item);
        }
        else if(button == m_btnFunctionGroup[(int)EFunction.eFunc_Use])
        {
            // For a single use, the button is disabled for one second by waitForUse. isUsing stays
            // true until a reward is shown or the request fails.
            if (isUsing == false)
            {
                isUsing = true;
                // Disabled frequently use button
                if (m_btnFunctionGroup[(int)EFunction.eFunc_Use] != null)
                    m_btnFunctionGroup[(int)EFunction.eFunc_Use].setEnable(false);

                // wait for a while enable the use button again
                StartCoroutine(waitForUse());

                mGetRewardProxy.RequestGetReward(mCurrentItemData.itemId);
                Lock();
            }
        }
        else if (button == m_btnFunctionGroup[(int)EFunction.eFunc_UseAll])
        {
            if (isUsing == false)
            {
                // Bulk use asks for confirmation first. Only result 1 sends the request, with the
                // count capped at MULTI_ITEM_USE_MAX.
                mMsgBox = mCommonUIManager.showMessageBox(
                    mLocalMgr.GetValue ("MsgItemMultiUseInfo"),
                    string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel,
                    delegate(int result, object userContext)
                {
                    if (result == 1)
                    {
                        isUsing = true;
                        int useCount = mCurrentItemData.overlappedCount;
                        if (useCount > MULTI_ITEM_USE_MAX)
                        {
                            useCount = MULTI_ITEM_USE_MAX;
                        }

                        mGetRewardProxy.RequestGetRewardAll(mCurrentItemData.itemId, useCount);
                        Lock();
                        mMsgBox = null;
                    }
                }, false, true);
                mMsgBox.name = "MsgItemUseInfo";
            }
        }
    }
    #endregion

    #region NvIPlayerDataListener implementation
    /// <summary>
    /// Dispatches each reply by message id. Whatever the branch, the panel is unlocked afterwards.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
        case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
            // Replaces the cached list and rebuilds the slots. Any previous selection is
            // unhighlighted, the detail panel is hidden and the current item is cleared.
            mInventoryGroup = mInventoryProxy.GetItems(7, true);
            InitItemBagList();
            if (mSelectItem != null && mSelectItem.itemData != null)
            {
                m_selectDefaultOne = false;
                mSelectItem.mItemSelect.setVisible(false);
                mCurrentItemData = null;
                OnPanelInit();
                mSelectItem = null;
            }

            break;
        case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL:
            // Update proxy local data
            MaterialAtom item = new MaterialAtom();
            // A negative amount is sent to the proxy to remove the sold count. The building
            // proxy's construction details are marked dirty.
            item.material_id = mInventoryGroup[mSelectItem.index].itemId;
            item.material_type = mInventoryGroup[mSelectItem.index].itemType;
            item.amount = -mItemSellNum;
            mInventoryProxy.AddOrUpdateOverlappedItem(item);
            //Update the building proxys.
            var playerBuilding = mCurrentPlayer.GetProxy (0) as NvPlayerBuildingProxy;
            playerBuilding.SetConsDetailDirty();
            // Local stack update. For example, a stack of 5 with 2 sold shows 3. A stack of 2 with
            // 2 sold reaches 0, so the slot is cleared and the full inventory is re-requested. A
            // stack of 1 goes straight to the re-request.
            if (mInventoryGroup[mSelectItem.index].overlappedCount > 1)
            {
                // Update mInventoryGroup
                mInventoryGroup[mSelectItem.index].overlappedCount -= mItemSellNum;
                if (mInventoryGroup[mSelectItem.index].overlappedCount > 0)
                {
                    mSelectItem.SetItemNumber(mInventoryGroup[mSelectItem.index].overlappedCount);
                    DisplayItemName(mInventoryGroup[mSelectItem.index]);
                }
                else
                {
                    mSelectItem.ClearItemSlot();
                    mSelectItem = null;
                    OnPanelInit();

                    mInventoryProxy.RequestOverlappableItemInventory();
                    Lock();
                    ClearStoreList();
                }
            }
            else
            {
                mSelectItem.ClearItemSlot();
                mSelectItem = null;
                OnPanelInit();

                mInventoryProxy.RequestOverlappableItemInventory();
                Lock();
                ClearStoreList();
            }
            break;

        case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM:
        case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_MULTI_ITEM:
            if (mGetRewardProxy.isSuccess)
            {
                // Uses the count reported by the server rather than the requested count. The stack
                // update follows the same rules as the sell branch, but no inventory request is
                // made here.
                mRewardConsume = mGetRewardProxy.RewardMultiConsume;

                if (mInventoryGroup[mSelectItem.index].overlappedCount > 1)
                {
                    mInventoryGroup[mSelectItem.index].overlappedCount -= mRewardConsume;
                    if (mInventoryGroup[mSelectItem.index].overlappedCount > 0)
                    {
                        mSelectItem.SetItemNumber(mInventoryGroup[mSelectItem.index].overlappedCount);
                        DisplayItemName(mInventoryGroup[mSelectItem.index]);
                    }
                    else
                    {
                        mSelectItem.ClearItemSlot();
                        mSelectItem = null;
                        OnPanelInit();
                    }
                }
                else
                {
                    mSelectItem.ClearItemSlot();
                    mSelectItem = null;
                    OnPanelInit();
                }
                mRewardList.Clear();
                // Single-use rewards come from RewardList, and bulk-use rewards come from the
                // values of RewardMultiDict.
                if (msgId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM)
                {
                    foreach (NvItemInfo info in mGetRewardProxy.RewardList)
                    {
                        mRewardList.Add(info);
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, NvItemInfo> pair in mGetRewardProxy.RewardMultiDict)
                    {
                        mRewardList.Add(pair.Value);
                    }
                }
                // More than one reward opens the multi-reward message, and exactly one opens the
                // single message. With no rewards, a message box appears whose close handler
                // refreshes the inventory.
                if (mRewardList.Count > 1)
                {
                    OnCloseItemMultiUseMsg(0, null);
                }
                else if (mRewardList.Count == 1)
                {
                    OnCloseItemUseMsg(0, null);
                }
                else
                {
                    mMsgBox = mCommonUIManager.showMessageBox(
                        mLocalMgr.GetValue ("MsgItemNoUseInfo"),
                        string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                        OnCloseItemNoUseMsg, false, true);
                    mMsgBox.name = "MsgItemUseInfo";
                }
            }
            else if (!mGetRewardProxy.isSuccess)
            {
                // Clearing isUsing on failure lets the player retry the use.
                isUsing = false;
            }

            break;
        }
        Unlock();
    }

    /// <summary>
    /// Only unlocks the panel. isUsing and the current selection are left unchanged.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Unlock();
    }
    #endregion

    /// <summary>
    /// Hides the name, description, level and all three function buttons. It serves as the reset
    /// state when nothing is selected.
    /// </summary>
    private void OnPanelInit()
    {
        mItemDisplayGroup.mItemName.setVisible(false);
        mItemDisplayGroup.mItemDesc.setVisible(false);
        mItemDisplayGroup.mItemRegLevel.setVisible(false);
        
        m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
        m_btnFunctionGroup[(int)EFunction.eFunc_Use].setVisible(false);
        m_btnFunctionGroup[(int)EFunction.eFunc_UseAll].setVisible(false);
    }

    /// <summary>
    /// Clicking an empty slot while a different slot is selected clears the selection. Clicking a
    /// filled slot highlights it, unhighlights the previous one, shows Sell and fills in the
    /// details.
    /// </summary>
    private void OnListItemSelected(GameObject sender)
    {
        if (mInventoryProxy != null)
        {
            NvScrollItem scrollItem = sender.GetComponent<NvScrollItem>();

            if(scrollItem.itemData == null && mSelectItem != null && mSelectItem != scrollItem)
            {
                mSelectItem.mItemSelect.setVisible(false);
                OnPanelInit();
                mSelectItem = null;
                return;
            }

            if(scrollItem != null && scrollItem.itemData != null)
            {
                scrollItem.mItemSelect.setVisible(true);
                if(mSelectItem != null && mSelectItem != scrollItem)
                {
                    mSelectItem.mItemSelect.setVisible(false);
                }
                mSelectItem = scrollItem;
                m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(true);

                NvInventoryProxy.NvOverlappableItem item = (scrollItem.itemData as NvInventoryProxy.NvOverlappableItem);
                mCurrentItemData = item;
                DisplayItemData(item);
            }
        }
    }

    /// <summary>
    /// The name line appends " [-]X" and the count, so a stack of 5 ends in " [-]X5". The required
    /// level replaces %l and is wrapped in red color markup when the current player's level is
    /// below it.
    /// </summary>
    private void DisplayItemData(NvInventoryProxy.NvOverlappableItem data)
    {
        mItemDisplayGroup.mItemName.text = data.itemName + (" [-]X" + data.overlappedCount.ToString());
        mItemDisplayGroup.mItemDesc.text = data.itemDesc;
        mItemDisplayGroup.mItemName.setVisible(true);
        mItemDisplayGroup.mItemDesc.setVisible(true);

        if(data.req_lv != 0)
        {
            string strTitle = mLocalMgr.GetValue("ItemRequestLevel");
            string reqLevel = (NvPlayerManager.getInstance().CurrentPlayer.level >= data.req_lv) ?
                data.req_lv.ToString() : ("[ff0000]" + data.req_lv + "[-]");
            mItemDisplayGroup.mItemRegLevel.text = strTitle.Replace("%l", reqLevel);
            mItemDisplayGroup.mItemRegLevel.setVisible(true);
        }
        else
        {
            mItemDisplayGroup.mItemRegLevel.setVisible(false);
        }

        // Use appears for ids at or above mCanUseItemStartID. Use All additionally needs a stack
        // above 1 and a nonzero if_multi.
        if(data.itemId >= mCanUseItemStartID)
        {
            m_btnFunctionGroup[(int)EFunction.eFunc_Use].setVisible(true);
            m_btnFunctionGroup[(int)EFunction.eFunc_UseAll].setVisible(data.overlappedCount > 1 && data.if_multi != 0);
        }
        else
        {
            m_btnFunctionGroup[(int)EFunction.eFunc_Use].setVisible(false);
            m_btnFunctionGroup[(int)EFunction.eFunc_UseAll].setVisible(false);
        }
    }

    /// <summary>
    /// Refreshes only the name-and-count line after a partial sell or use leaves the stack above
    /// zero.
    /// </summary>
    private void DisplayItemName(NvInventoryProxy.NvOverlappableItem data)
    {
        mItemDisplayGroup.mItemName.text = data.itemName + (" [-]X" + data.overlappedCount.ToString());
    }

    // item Sell Dlg Process
    private void OnSellOk(object sender, object context)
    {
        // Sends the id, reg_date and chosen quantity, then hides the dialog at once. The stack
        // itself is updated when the SHOP_SELL reply arrives.
        mShopProxy.RequestShopSell(mCurrentItemData.itemId, mCurrentItemData.reg_date, mItemSellNum);
        Lock();
        mItemSellDlg.setVisible(false);
    }
    private void OnSellCancel(object sender, object context)
    {
        mItemSellDlg.setVisible(false);
    }
    private void OnSellPlus(object sender, object context)
    {
        // Clamps to the dialog's mItemMaxNum. The coin label shows quantity times mItemPrice, for
        // example 3 × 37 = 111.
        mItemSellNum++;
        if (mItemSellNum >= mItemSellDlg.mItemMaxNum)
        {
            mItemSellNum = mItemSellDlg.mItemMaxNum;
        }
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }
    private void OnSellDecrease(object sender, object context)
    {
        // The quantity never drops below 1.
        mItemSellNum--;
        if (mItemSellNum <= 1)
        {
            mItemSellNum = 1;
        }
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }
    private void OnSellMin(object sender, object context)
    {
        // Resets the quantity to 1 and recomputes the coin label.
        mItemSellNum = 1;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }
    private void OnSellMax(object sender, object context)
    {
        // Sets the quantity to the dialog's mItemMaxNum, so the coin label shows the value of the
        // whole allowed amount.
        mItemSellNum = mItemSellDlg.mItemMaxNum;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    private void CloseSubUIWhenMsgOpened()
    {
        if (mItemUseMsg != null)
            mItemUseMsg.setVisible(false);
        if (mItemSellDlg != null)
            mItemSellDlg.setVisible(false);

        // Unlocking here releases any pending request lock while a shared message box covers the
        // panel.
        Unlock();
    }

    #region ItemUseMessageDlg Operations
    /// <summary>
    /// Called directly with (0, null) from the reward reply and shows the first reward. It is
    /// skipped once when the app was just paused.
    /// </summary>
    private void OnCloseItemUseMsg(int number, object obj)
    {
        if (isFromInterrupt == true)
        {
            isFromInterrupt = false;
            return;
        }
        mRewardNum = 0;
        mItemUseMsg.setVisible(false);
        if (mRewardList.Count > mRewardNum)
        {
            mItemUseMsg.Play(mRewardList[mRewardNum]);
        }
        else
        {
            Utility.DebugLogWarning("=====> reward list is empty");
        }
        isUsing = false;
        mMsgBox = null;
    }

    /// <summary>
    /// Shows all rewards in one multi-reward message. It is skipped once after a pause, like the
    /// single variant.
    /// </summary>
    private void OnCloseItemMultiUseMsg(int number, object obj)
    {
        if (isFromInterrupt == true)
        {
            isFromInterrupt = false;
            return;
        }
        mRewardNum = 0;
        mItemUseMsg.setVisible(false);

        mItemUseMsg.PlayMulti(mRewardList);

        isUsing = false;
        mMsgBox = null;
    }

    /// <summary>
    /// Close handler of the no-reward box. It resets the use state, hides the details, re-requests
    /// the inventory and empties the slots.
    /// </summary>
    private void OnCloseItemNoUseMsg(int number, object obj)
    {
        mRewardNum = 0;
        isUsing = false;
        mMsgBox = null;
        OnPanelInit();

        mInventoryProxy.RequestOverlappableItemInventory();
        Lock();
        ClearStoreList();
    }

    /// <summary>
    /// Closing the reward message refreshes the inventory. ClearStoreList empties the visible slots
    /// until the inventory reply rebuilds them.
    /// </summary>
    private void OnItemUseOk(object sender, object context)
    {
        OnPanelInit();
        mItemUseMsg.setVisible(false);
        mInventoryProxy.RequestOverlappableItemInventory();
        Lock();
        ClearStoreList();
    }

    /// <summary>
    /// Same refresh sequence as OnItemUseOk, used by the multi-reward OK button.
    /// </summary>
    private void OnItemAllUseOk(object sender, object context)
    {
        OnPanelInit();
        mItemUseMsg.setVisible(false);
        mInventoryProxy.RequestOverlappableItemInventory();
        Lock();
        ClearStoreList();
    }
    #endregion

    /// <summary>
    /// Empties every created slot's display while keeping the slot objects in the list.
    /// </summary>
    private void ClearStoreList()
    {
        foreach (var ui in m_BagList.m_AllItemDict.Values)
        {
            NvScrollItem si = ui.GetComponent<NvScrollItem>();
            si.ClearItemSlot();
        }
    }
}
