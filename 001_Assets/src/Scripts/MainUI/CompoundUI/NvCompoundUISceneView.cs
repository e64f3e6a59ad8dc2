/*
 * Runs a crafting-scroll screen. Apply(true) fetches the player's craft scroll list and material
 * inventory through player proxies, or reads them from static caches filled on an earlier open,
 * and fills a virtualized bag list of scroll slots. Selecting a scroll shows its target item, gold
 * cost, required building level and up to three materials with owned and required counts. Server
 * replies come back through OnPlayerDataOk, which drives listing, compounding, dungeon jumps,
 * selling and inventory loading; most requests call Lock before sending, and the reply or
 * OnPlayerDataFailed calls Unlock. A successful compound deducts materials locally, plays a tween,
 * a shake and a loaded merge scene, then shows the result dialog. The static isCache flag decides
 * whether a reopened view asks the server again or replays the cached data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IPlayerDataListener so that proxies registered in registerProxy deliver replies to
/// OnPlayerDataOk and OnPlayerDataFailed.
/// </summary>
public class NvCompoundUISceneView : NvTimerListener, IPlayerDataListener
{
	/// <summary>
	/// Values are used as indices into m_btnFunctionGroup, so that array must hold the sell,
	/// forward and compound buttons in this order.
	/// </summary>
	private enum EFunction : int
	{
		eFunc_Sell,
		eFunc_Forward,
		eFunc_Compound,
		_eFunc_Number_
	}

	/// <summary>
	/// Cast to int and passed to setResourceName to choose which id of a scroll record is looked
	/// up: 0 scroll_id, 1 target_id, 2 to 4 m1_id to m3_id. setMaterialRequireDisplay passes i+2
	/// for material slot i.
	/// </summary>
	private enum EItemType : int
	{
		eType_Scroll,
		eType_Target,
		eType_Material_1,
		eType_Material_2,
		eType_Material_3,
		_eType_Number
	}

	/// <summary>
	/// Records which panel the function buttons act on: sell works only in eOn_Scroll and forward
	/// only in eOn_Material.
	/// </summary>
	private enum EOnSlotStatus : int
	{
		eOn_None,
		eOn_Scroll,
		eOn_Material,
		_eOn_Number
	}
	

	// others
	private NvCommonUIManager mCommonUIManager = null;
	
	// scroll bag
	public NvUIListClipCreateHelper mScrollBagList = null;
	public GameObject mScrollBagSlotPrefab = null;
	/// <summary>
	/// Minimum number of slots in the bag list, with the rest padded with empty slots. If it is 0,
	/// InitScrollBagList and WaitForInitBagList never build the list.
	/// </summary>
	public int mScrollSlotNumber = 0;
	private int mScrollListRow = 3;
	/// <summary>
	/// itemIconScale sizes bag slot icons, the sell dialog icon and the material icons;
	/// craftIconScale sizes only the target image in setMaterialRequireDisplay.
	/// </summary>
	private Vector3 itemIconScale = new Vector3(64f, 64f, 0f);
	private Vector3 craftIconScale = new Vector3(80f, 80f, 0f);
	// brief scroll list
	private List<NvPlayerData.NvScrollAttrData> mCharaCraftScrollList = new List<NvPlayerData.NvScrollAttrData>();
	
	// detail border
	public UIAtlas itemIconAtlas;
	public NvUIImage mCraftImg;
	public GameObject mCraftOffset;
	/// <summary>
	/// ShowRank indexes entries 0 to 2, so at least three stars are required.
	/// </summary>
	public List<NvUIImage> mRankStar;
	// material X 3
	public NvMaterialDisplayGroup[] mMaterialDisplayGroup = null;
	public NvEquipBaseDisplayGroup[] mCraftBaseDisplayGroup = null;
	
	public NvScrollDisplayGroup[] mScrollDisplayGroup = null;
	
	/// <summary>
	/// The WaitForInit loop indexes this array up to mMaterialAniBasePos.Length (3), and
	/// ScrollUseAniInit indexes mMaterialAniBasePos up to this array's length, so it needs exactly
	/// three entries.
	/// </summary>
	public NvMaterialAniBase[] mMaterAniBase = null;
	
	// function X 3
	public NvUIButton[] m_btnFunctionGroup = new NvUIButton[3];
	
	/// <summary>
	/// Owned counts in m1, m2, m3 order, rebuilt by getCurrentMaterialData.
	/// setMaterialRequireDisplay and ResetMaterialRequireNumber index it by slot number.
	/// </summary>
	private List<int> mCurrentMaterialAmount = new List<int>();

	/// <summary>
	/// Enabled while locked so that it takes input away from the panel during pending requests.
	/// </summary>
	public BoxCollider m_LockDownCollider = null;
	
	// txt resource
	private Dictionary<string, DictItem> craftDict = new Dictionary<string, DictItem>();
	private Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string,CommonRes>>();
    /// <summary>
    /// Start positions of mMaterAniBase, captured on each open so that ScrollUseAniInit can put the
    /// flying icons back after a tween.
    /// </summary>
    private Vector3[] mMaterialAniBasePos = new Vector3[3];

	public NvNinjutsuUISceneDialog m_TabDlg = null;
	/// <summary>
	/// Switched to eOn_Scroll by OnListItemSelected and to eOn_Material by OnDisplayItemSelected.
	/// </summary>
	private EOnSlotStatus mOnSlotStatus = EOnSlotStatus.eOn_Scroll;
	private NvPlayerData.NvScrollAttrData mCurrentScrollData = null;
	/// <summary>
	/// Bag slot last clicked, which may be an empty slot. Its mItemNumber label is the count shown
	/// to the player; selling and compounding parse and decrement that label.
	/// </summary>
	private NvScrollItem mSelectScrollItem = null;
	/// <summary>
	/// Set by InitScrollBagList and consumed once by InitSeletDefaultOne, which then selects the
	/// slot stored under key 0.
	/// </summary>
	private bool m_selectDefaultOne = false;
    /// <summary>
    /// 合成支面板界面 是否已经从服务端获得了 支列表的数据
    /// 通过点击TAB后加载 四个界面的逻辑
    /// 是永到加载 合成界面数据库的地方
    /// </summary>
    public static bool isCache = false;
	/// <summary>
	/// Set by setMaterialRequireDisplay to 1, 2 or 3. It bounds ResetMaterialRequireNumber and the
	/// animation loops, and OnDisplayItemSelected uses it to reject slots past the used ones.
	/// </summary>
	private int mMaterialTypeNumber = 0;
	
	// player proxy
	private NvPlayer mCurrentPlayer = null;
	private NvCharaScrollListProxy mCharaScrollListProxy = null;
	private MsgCharaScrollList msgCharaScrollList = null;
	private NvCharaScrollUseProxy mCharaScrollUseProxy = null;
	private NvInventoryProxy mInventoryProxy = null;
	/// <summary>
	/// Gate polled by AsyncDisplayMaterialInfo. LoadInventoryData and ReadCache2Data set it true,
	/// and WaitForInit resets it on each open.
	/// </summary>
	private bool isGetInventory = false;
	// item sell proxy
	private NvShopProxy mShopProxy = null;
	private NvDungeonAvailProxy mDungeonAvailProxy = null;
	
	/// <summary>
	/// Both are copied from the clicked material slot in OnDisplayItemSelected and read by the
	/// forward button.
	/// </summary>
	private int mCurrentMaterialDungeon = 0;
	private int mCurrentMaterialID = 0;
	
	/// <summary>
	/// Blocks a second compound request from the moment one is sent until the result dialog is
	/// confirmed or the server reports failure.
	/// </summary>
	private bool IsinCompound = false;
	
	// local string manager
	private NvLocalizationManager mLocalMgr = null;
	
	// player manager
	private NvPlayerManager mPlayerMgr = null;
	
	private NvConstructionView mConstructionView = null;

    private bool m_IsOpen = false;
	
	private bool m_inited = false;
	
	private NvTutorial mTutorial = null;
    private NvSoundController mSoundController = null;
    private SceneManager mSceneMgr = null;
    /// <summary>
    /// Static, so these caches outlive this component. LoadListData and LoadInventoryData fill
    /// them, and ReadCache2Data and getCurrentMaterialData read them whenever isCache is true.
    /// </summary>
    private static NvCharaScrollListDataCache mCharaScrollListDataCache = null;
    private static Dictionary<int, NvInventoryProxy.NvOverlappableItem> mMaterialInventoryCache = null;

    // sell dialog
    private NvItemSellDlg mItemSellDlg = null;
    public GameObject mItemSellDlgPrefab = null;
    /// <summary>
    /// Quantity chosen in the sell dialog. It starts at 1 and the dialog handlers keep it between 1
    /// and the dialog's mItemMaxNum.
    /// </summary>
    private int mItemSellNum = 0;

    // compound result dialog
    private NvCraftCompoundDialog mCraftCompoundDlg = null;
    public GameObject mCraftCompoundDlgPrefab = null;
    /// <summary>
    /// True from getCraftCompoundData until OnScrollUseResultOk, so that CloseSubUIWhenMsgOpened
    /// knows the result dialog must be dismissed.
    /// </summary>
    private bool isCompoundDlgPopUp = false;

    /// <summary>
    /// Lock and Unlock set fixed states with no counter, so with several requests pending the first
    /// Unlock releases the panel.
    /// </summary>
    public void Lock()
    {
        if (mScrollBagList != null)
        {
            mScrollBagList.Lock(true);
        }

        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = true;
        }
    }

    public void Unlock()
    {
        if (mScrollBagList != null)
        {
            mScrollBagList.Lock(false);
        }

        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = false;
        }
    }
    /// <summary>
    /// Forwards to m_TabDlg, which must be assigned.
    /// </summary>
    public void LockTab(bool islock)
    {
        if (islock)
        {
            m_TabDlg.Lock();
        }
        else
        {
            m_TabDlg.Unlock();
        }
    }
    /// <summary>
    /// Fetches the current player lazily; until one exists, every frame retries and runs
    /// InternalInit, which clears the bag list. While any message box is open, each frame closes
    /// the sell and result dialogs.
    /// </summary>
    protected void Update()
	{
		if (mCurrentPlayer == null)
		{
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
			InternalInit();
		}
		
        {
            if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
            {
                CloseSubUIWhenMsgOpened();
            }
        }
	}

    /// <summary>
    /// Unity calls this with true when the application is paused, so no sell or result dialog is
    /// left open across the pause.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        if (bPause == true)
        {
            CloseSubUIWhenMsgOpened();
        }
    }

	/// <summary>
	/// Subscribes to each function button once, so every entry of m_btnFunctionGroup must be
	/// non-null here.
	/// </summary>
	protected void Awake()
	{
		// func init
		foreach (NvUIButton funcBtn in m_btnFunctionGroup)
		{
			funcBtn.eventOnClick += new OnElementTriggered(OnFuncBtnClicked);
			funcBtn.eventOnClickWhileDisabled += new OnElementTriggered(OnFuncBtnClickedWhileDisabled);
		}

        mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
        mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        NvCompoundUISceneView.isCache = false;//每次切换到合成支界面时 必须从服务端重新加载数据
		m_inited = true;
		m_IsOpen = false;
        mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        mPlayerMgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
        // Gives every material display item this GameObject as its dlgControllr.
        foreach(NvMaterialDisplayGroup obj in  mMaterialDisplayGroup)
        {
            obj.mMaterialItem.dlgControllr = this.gameObject;
        }
    }

    /// <summary>
    /// Entry point from outside: true shows the panel and starts loading, false tears down
    /// listeners and hides it.
    /// </summary>
    public void Apply(bool isopen)
    {
        m_IsOpen = isopen;

        WaitForInit();
    }

    /// <summary>
    /// Runs synchronously despite its name. The open branch creates the dialogs if absent, resets
    /// the detail panel and starts the data requests. The close branch unregisters listeners and
    /// hides everything without destroying the dialogs.
    /// </summary>
    void WaitForInit()
    {
        if (m_IsOpen == true)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < mMaterialAniBasePos.Length; i++)
            {
                mMaterialAniBasePos[i] = mMaterAniBase[i].transform.localPosition;
            }
            ScrollUseAniInit();
            bool iscreatesell = false;
            // This if has no braces, so it guards only the single InstantiateAsyn call; the dialog
            // is created once and reused across opens until OnDlgClose or OnDestroy destroys it.
            if (mItemSellDlg == null)
            Utility.InstantiateAsyn(mItemSellDlgPrefab, delegate(Object realdlg)
            {
                GameObject gobj = realdlg as GameObject;
                gobj.name = mItemSellDlgPrefab.name;

                // 获取出售面板对象
                if (gobj.GetComponent<UIPanel>() != null)
                {
                    Destroy(gobj.GetComponent<UIPanel>());
                }
                gobj.transform.parent = mCommonUIManager.SystemUICameraTransform;
                mItemSellDlg = gobj.GetComponent<NvItemSellDlg>();
                mItemSellDlg.init(mCommonUIManager);
                mItemSellDlg.mBtnOk.eventOnClick += new OnElementTriggered(OnSellOk);
                mItemSellDlg.mBtnCancel.eventOnClick += new OnElementTriggered(OnSellCancel);
                mItemSellDlg.mBtnPlus.eventOnClick += new OnElementTriggered(OnSellPlus);
                mItemSellDlg.mBtnDecrease.eventOnClick += new OnElementTriggered(OnSellDecrease);
                mItemSellDlg.mBtnMin.eventOnClick += new OnElementTriggered(OnSellMin);
                mItemSellDlg.mBtnMax.eventOnClick += new OnElementTriggered(OnSellMax);
                // Kept hidden until the sell button calls Play.
                mItemSellDlg.setVisible(false);
                iscreatesell = true;

            });
            bool iscreatecraft = false;
            // Same pattern as the sell dialog: created once asynchronously, wired to
            // OnScrollUseResultOk and hidden until getCraftCompoundData plays it.
            if (mCraftCompoundDlg == null)
            Utility.InstantiateAsyn(mCraftCompoundDlgPrefab, delegate(Object realdlg)
            {
                GameObject gobj = realdlg as GameObject;
                gobj.name = mCraftCompoundDlgPrefab.name;

                // 获取合成支面板对象
                if (gobj.GetComponent<UIPanel>() != null)
                {
                    Destroy(gobj.GetComponent<UIPanel>());
                }
                gobj.transform.parent = mCommonUIManager.SystemUICameraTransform;
                mCraftCompoundDlg = gobj.GetComponent<NvCraftCompoundDialog>();
                mCraftCompoundDlg.init(mCommonUIManager);
                mCraftCompoundDlg.mBtnOk.eventOnClick += new OnElementTriggered(OnScrollUseResultOk);
                mCraftCompoundDlg.setVisible(false);
                iscreatecraft = true;

            });
            // Resets the detail view before loading, so nothing is shown until a scroll is
            // selected.
            OnPanelInit();
            InternalInit();
            IsinCompound = false;
            // This reset runs after registerProxy but before anything sets the flag. In the cached
            // path, AsyncReadCache2Data sets it two frames later; otherwise the inventory reply
            // sets it.
            isGetInventory = false;
            if (mTutorial != null)
            {
                mTutorial.TutorialChkActive("CompoundUI");
            }
        }
        else
        {
            unregisterProxy();
            if (mScrollBagList != null)
            {
                mScrollBagList.ClearAllItem(false);
            }
            if (mItemSellDlg != null)
            {
                mItemSellDlg.setVisible(false);
            }
            if (mCraftCompoundDlg != null)
            {
                mCraftCompoundDlg.setVisible(false);
            }
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits in 0.1 second steps for the tab animation to end before building slots, then rechecks
    /// the prefab and slot count.
    /// </summary>
    IEnumerator WaitForInitBagList()
    {
        while (m_TabDlg.m_IsPlayAnim)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (null != mScrollBagSlotPrefab && mScrollSlotNumber > 0)
        {
            NvUIListCreaterItem createrItem = GetCreaterItem();
            mScrollBagList.CreateItems(createrItem);
        }
    }
    /// <summary>
    /// The data array has max(scroll count, mScrollSlotNumber) entries. For example, 2 scrolls and
    /// 12 slots give 12 entries whose last 10 are null, while 15 scrolls and 12 slots give 15. Null
    /// entries become empty slots in ProcessBagItemInstance.
    /// </summary>
    NvUIListCreaterItem GetCreaterItem()
    {
        NvUIListCreaterItem createItem = new NvUIListCreaterItem();
        object[] arr = null;
        int size = mCharaCraftScrollList.Count > mScrollSlotNumber ? mCharaCraftScrollList.Count : mScrollSlotNumber;

        arr = new object[size];
        for (int i = 0; i < mCharaCraftScrollList.Count; i++)
        {
            arr[i] = mCharaCraftScrollList[i];
        }

        createItem.m_CheckPointOffset = 30f;
        createItem.m_ProcessInstance = ProcessBagItemInstance;
        createItem.mdata = arr;
        createItem.prefab = mScrollBagSlotPrefab;
        createItem.direction = ArrangeDirection.vertical;
        createItem.m_Padding = new Vector2(2f, 4f);
        createItem.m_MaxLine = 3;
        createItem.m_MaxGCItem = 4;
        createItem.m_UIPanel = mScrollBagList.GetComponent<UIPanel>();
        // Once the list is built, it selects the item stored under key 0 so that the detail view
        // shows the first slot.
        createItem.m_OnCreateInitOk = delegate()
        {
            NvGridUpdateActive tmp = null;
            mScrollBagList.m_AllItemDict.TryGetValue(0, out tmp);
            if (tmp != null)
            {
                OnListItemSelected(tmp.gameObject);
            }
        };

        return createItem;
    }
    /// <summary>
    /// Called for each created slot. The argument is an object array whose element 1 is the slot
    /// index into mCharaCraftScrollList.
    /// </summary>
    void ProcessBagItemInstance(GameObject obj, System.Object arg)
    {
        object[] argArr = arg as object[];
        int idx = (int)argArr[1];

        NvScrollItem mScrollItem = obj.GetComponent<NvScrollItem>();
        mScrollItem.transform.parent = mScrollBagList.m_Grid.transform;
        mScrollItem.transform.localScale = Utility.GetScreenRatio();
        mScrollItem.transform.localPosition = new Vector3(mScrollItem.transform.localPosition.x, mScrollItem.transform.localPosition.y, -100f);
        // Passing true includes inactive children, so the whole slot hierarchy moves to the
        // GameUILayout layer.
        Transform[] transforms = mScrollItem.gameObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; ++i) {
            transforms[i].gameObject.layer = LayerMask.NameToLayer("GameUILayout");
        }
        UIPanel panel = mScrollItem.GetComponent<UIPanel>();
        if (panel != null)
        {
            Destroy(panel);
        }
        UIButtonMessage buttonMessage = mScrollItem.GetComponent<UIButtonMessage>();
        // The click route to OnListItemSelected is added only when the slot has no
        // UIButtonMessage; an existing one keeps its own target and function.
        if (buttonMessage == null)
        {
            buttonMessage = mScrollItem.gameObject.AddComponent<UIButtonMessage>();
            buttonMessage.target = this.gameObject;
            buttonMessage.functionName = "OnListItemSelected";
        }

        // Indices beyond the scroll count are the padding slots from GetCreaterItem and are
        // cleared.
        if (idx < mCharaCraftScrollList.Count)
        {
            mScrollItem.SetItemSlot(itemIconAtlas, setResourceName(mCharaCraftScrollList[idx], (int)EItemType.eType_Scroll), mCharaCraftScrollList[idx].amount, itemIconScale, mCharaCraftScrollList[idx].scroll_id);
            mScrollItem.itemData = mCharaCraftScrollList[idx];
            mScrollItem.index = idx;
            mScrollItem.mItemSelect.setVisible(false);

        }
        else
        {
            mScrollItem.ClearItemSlot();
        }
    }
	/// <summary>
	/// Building is deferred to WaitForInitBagList so that it does not start while the tab animation
	/// is still playing.
	/// </summary>
	private void InitScrollBagList()
	{
        m_selectDefaultOne = true;
		if (null != mScrollBagSlotPrefab && mScrollSlotNumber > 0)
		{
            StartCoroutine(WaitForInitBagList());
		}
	}

    private void InitSeletDefaultOne()
    {
        if(m_selectDefaultOne)
        {
            m_selectDefaultOne = false;
            mScrollBagList.Lock(false);
            NvGridUpdateActive tmp = null;
            mScrollBagList.m_AllItemDict.TryGetValue(0, out tmp);
            if (tmp != null)
            {
                OnListItemSelected(tmp.gameObject);
            }
        }
    }
	/// <summary>
	/// Each proxy is fetched only once per component, but the list is cleared and registerProxy
	/// runs on every call, which issues requests again when nothing is cached.
	/// </summary>
	private void InternalInit()
	{
		if (mCurrentPlayer != null && mCharaScrollListProxy == null)
		{
			mCharaScrollListProxy = (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaScrollList) as NvCharaScrollListProxy);
		}
		
		if (mCurrentPlayer != null && mCharaScrollUseProxy == null)
		{
			mCharaScrollUseProxy = (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaScrollUse) as NvCharaScrollUseProxy);
		}
		
		if (mCurrentPlayer != null && mInventoryProxy == null)
		{
			mInventoryProxy = (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy);
		}
		
		if (mCurrentPlayer != null && mDungeonAvailProxy == null)
		{
			mDungeonAvailProxy = (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_DungeonAvail) as NvDungeonAvailProxy);
		}
		
		if (mCurrentPlayer != null && mShopProxy == null)
		{
			mShopProxy = (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Shop) as NvShopProxy);
		}
		
		mScrollBagList.ClearAllItem(false);
		
		registerProxy();
	}

     /// <summary>
     /// Lets two frames end before replaying the cache, so the list is rebuilt after the opening
     /// frames instead of inside WaitForInit.
     /// </summary>
     IEnumerator AsyncReadCache2Data()
     {
         int i = 0;
         while ( i < 2)
         {
             yield return new WaitForEndOfFrame();
             ++i;
         }
         ReadCache2Data();
     }
	
	/// <summary>
	/// Without the cache, requests both the scroll list and the material inventory and locks until
	/// they answer. With the cache, it replays scroll data from mCharaScrollListDataCache and does
	/// not re-request the inventory; the material counts then come from mMaterialInventoryCache.
	/// </summary>
	private void registerProxy()
	{
		if (mCharaScrollListProxy != null)
		{
			mCharaScrollListProxy.RegisterPlayerDataListener(62001u, this);
			if (!isCache)
			{
				mCharaScrollListProxy.RequestCharaScrollList(EScrollType.EST_CRAFT);
				Lock();
			}
            else if (isCache== true)
            {
                StartCoroutine("AsyncReadCache2Data");
            }
		}
		
		if (mCharaScrollUseProxy != null)
		{
			mCharaScrollUseProxy.RegisterPlayerDataListener(62004u, this);
		}
		
		if (mInventoryProxy != null)
		{
			mInventoryProxy.RegisterPlayerDataListener(40001u, this);
		    if (!isCache)
		    {
		        mInventoryProxy.RequestOverlappableItemInventory();
		        Lock();
		    }
		}
		
		if (mDungeonAvailProxy != null)
		{
			mDungeonAvailProxy.RegisterPlayerDataListener(50004u, this);
		}
		
		if (mShopProxy != null)
		{
			mShopProxy.RegisterPlayerDataListener(70002u, this);
		}
	}
	
	/// <summary>
	/// Mirrors registerProxy so that no proxy calls back into a hidden or destroyed view.
	/// </summary>
	private void unregisterProxy()
	{
		if (mCharaScrollListProxy != null)
		{
			mCharaScrollListProxy.UnregisterPlayerDataListener(62001u, this);
		}
		
		if (mCharaScrollUseProxy != null)
		{
			mCharaScrollUseProxy.UnregisterPlayerDataListener(62004u, this);
		}
		
		if (mInventoryProxy != null)
		{
			mInventoryProxy.UnregisterPlayerDataListener(40001u, this);
		}
		
		if (mDungeonAvailProxy != null)
		{
			mDungeonAvailProxy.UnregisterPlayerDataListener(50004u, this);
		}
		
		if (mShopProxy != null)
		{
			mShopProxy.UnregisterPlayerDataListener(70002u, this);
		}
	}
	
	/// <summary>
	/// Leaves the view locked and destroys both dialogs, so the next WaitForInit creates them
	/// again.
	/// </summary>
	public void OnDlgClose()
	{
		Lock();
		
		setScrollDisplay(false);
		setCraftBaseDisplay(false);
		mCraftImg.setVisible(false);
		
		for (int i = 0; i < m_btnFunctionGroup.Length; ++i)
		{
			m_btnFunctionGroup[i].setVisible(false);
		}
		
		if (mScrollBagList != null)
		{
			mScrollBagList.ClearAllItem(false);
		}
		unregisterProxy();
		if (mItemSellDlg != null)
		{
			Destroy(mItemSellDlg.gameObject);
			mItemSellDlg = null;
		}
		if (mCraftCompoundDlg != null)
		{
			Destroy(mCraftCompoundDlg.gameObject);
			mCraftCompoundDlg = null;
		}
		if (mScrollBagList != null)
		{
			mScrollBagList.ClearAllItem(false);
		}
	}
	
	#region NGUI event handle
	/// <summary>
	/// Releases listeners and the dialogs parented under the system UI camera, since they are not
	/// children of this object.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		unregisterProxy();
		if (mScrollBagList != null)
		{
			mScrollBagList.ClearAllItem(false);
		}
		if (mItemSellDlg != null)
		{
			Destroy(mItemSellDlg.gameObject);
			mItemSellDlg = null;
		}
		if (mCraftCompoundDlg != null)
		{
			Destroy(mCraftCompoundDlg.gameObject);
			mCraftCompoundDlg = null;
		}
	}

	private void OnFuncBtnClickedWhileDisabled(object sender, object context)
	{
		NvSoundController soundctrl = Singlton.getInstance("NvSoundController") as NvSoundController;
		soundctrl.PlaySe("se_unable", false);
	}
	
	/// <summary>
	/// Identifies the button by reference against m_btnFunctionGroup. Sell opens the sell dialog
	/// for the selected scroll, forward asks whether the material's dungeon is available, and
	/// compound sends a scroll-use request.
	/// </summary>
	private void OnFuncBtnClicked(object sender, object context)
	{
		var uiBtn = sender as NvUIButton;
		if (uiBtn == m_btnFunctionGroup[(int)EFunction.eFunc_Sell])
		{
			if (mOnSlotStatus == EOnSlotStatus.eOn_Scroll)
			{
				{
					mItemSellNum = 1;
					NvItemInfo itemInfo = new NvItemInfo();
					itemInfo.itemName = craftDict["" + mCurrentScrollData.scroll_id].name;
					itemInfo.iconName = mCurrentScrollData.iconName;
					itemInfo.iconScale = itemIconScale;
					// The maximum sellable amount is read from the slot's label, which the sell
					// and compound handlers decrement locally.
					itemInfo.itemMaxNum = int.Parse(mSelectScrollItem.mItemNumber.text);
					// Integer division, so a price of 75 gives 37.
					itemInfo.itemPrice = mCurrentScrollData.price/2;
					itemInfo.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");
					mItemSellDlg.Play(itemInfo);
				}
			}
		}
		else if (uiBtn == m_btnFunctionGroup[(int)EFunction.eFunc_Forward])
		{
			if (mOnSlotStatus == EOnSlotStatus.eOn_Material)
			{
                // These two material ids get an information message instead of a dungeon request.
                if (mCurrentMaterialID == 200100)
                {
                    string unuseMessage = mLocalMgr.GetValue("GetMaterialIronInfo");
                    mCommonUIManager.showMessageBox(unuseMessage, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
                }
                else if (mCurrentMaterialID == 200200)
                {
                    string unuseMessage = mLocalMgr.GetValue("GetMaterialWaterInfo");
                    mCommonUIManager.showMessageBox(unuseMessage, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
                }
                else
                {
                    mDungeonAvailProxy.RequestDungeonAvail(mCurrentMaterialDungeon);
                    Lock();
                }

			}
		}
		else if (uiBtn == m_btnFunctionGroup[(int)EFunction.eFunc_Compound])
		{
			if (!IsinCompound)
			{
				// Takes the hundreds digit of target_id; for example, 301234 / 100 = 3012, and
				// 3012 % 10 = 2 > 1, so it counts as a skill scroll. ShowRank uses the same digit.
				bool isSkill = mCurrentScrollData.target_id/100 % 10 > 1; //判断是否合成技能卷
				
				// A full bag blocks only non-skill targets.
				if (mCurrentPlayer.isBagFull(E_SLOT_TYPE.E_NINJUTSU) && !isSkill)
				{
					string bagIsFull = mLocalMgr.GetValue("Craft") + mLocalMgr.GetValue("BagisFull");
					mCommonUIManager.showMessageBox(bagIsFull, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);

					IsinCompound = false;
				}
				else if (mCharaScrollUseProxy != null)
				{
				    if (mTutorial != null)
				    {
				        mTutorial.TutorialChkInside("CompoundUI");
				    }
                    IsinCompound = true;
				    mCharaScrollUseProxy.RequestCharaScrollUse(mCurrentScrollData.scroll_id, mCurrentScrollData.scroll_type);
				    Lock();
				}
			}
		}
	}

	private void OnSellDlgEndModel(int result)
	{
	}


	#endregion
	
	#region server callback handle
	/// <summary>
	/// Dispatches proxy replies by message id. Every shown branch except the compound success path
	/// calls Unlock at its end; the success path unlocks before starting the animation.
	/// </summary>
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		switch ((NetworkUtils.ENetworkCmd)msgId)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST:
                //重新将数据写入缓存
			    LoadListData();
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_CRAFT:
				// On success, both isCache flags are cleared so the next open reloads from the
				// server. Materials are deducted locally and the requirements are redrawn, which
				// can disable the compound button. IsinCompound stays true until the result dialog
				// is confirmed.
				if (mCharaScrollUseProxy.isSuccess)
				{
				    isCache = false;
				    NvNinjutsuUISceneView.isCache = false;
				    mCurrentPlayer.craft_in_bag++;
					ResetMaterialRequireNumber(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);
					bool enchantFlag = setMaterialRequireDisplay(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);
					if (enchantFlag)
					{
						m_btnFunctionGroup[(int)EFunction.eFunc_Compound].setEnable(true);
					}
					else
					{
						m_btnFunctionGroup[(int)EFunction.eFunc_Compound].setEnable(false);
					}
					Unlock();
					ScrollUseAniFunction();
				}
				else
				{
					IsinCompound = false;
					Unlock();
				}
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL:
				// A value of 1 stores the material's dungeon and opens the area scene; otherwise
				// the view only unlocks.
				if (mCurrentPlayer.dungeon_avail == 1)
				{
					mPlayerMgr.SetDungeonId(mCurrentMaterialDungeon);
					(Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler).Open(false, null, null);
				}
				Unlock();
			    isCache = false;
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL:
			{
				// Subtracts the sold quantity from the label; for example, a label of 5 with 3
				// sold shows 2. When the count reaches 0, or the label was 1 or less, the slot is
				// cleared and the detail panel reset.
				int num = int.Parse(mSelectScrollItem.mItemNumber.text);
				if (num > 1)
				{
					num -= mItemSellNum;
					if (num > 0)
					{
						mSelectScrollItem.mItemNumber.text = "" + num;
					}
					else
					{
						mSelectScrollItem.ClearItemSlot();
						OnPanelInit();
					}
				}
				else if (num <= 1)
				{
					mSelectScrollItem.ClearItemSlot();
					OnPanelInit();
				}
				Unlock();

			    isCache = false;
			}
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
                LoadInventoryData();
				Unlock();
				break;
		}
	}
    /// <summary>
    /// 加载支列表数据
    /// 并且自动缓存
    /// 再次进入合成界面的时候就不需要和服务端通信了
    /// 直接加载数据库
    /// </summary>
    private void LoadListData()
    {
        // Sets isCache so the next open replays the data. mCharaCraftScrollList refers to the
        // proxy's own list, while the cache receives its own list and dictionaries filled entry by
        // entry from the proxy.
        isCache = true;
        mCharaCraftScrollList = mCharaScrollListProxy.CharaCraftScrollList;
        UpdateCraftDict_Res(mCharaScrollListProxy.ScrollDict, mCharaScrollListProxy.ScrollRes);
        mCharaScrollListDataCache = new NvCharaScrollListDataCache();
        mCharaScrollListDataCache.mCharaCraftScrollList.Clear();
        foreach (var scroll in mCharaScrollListProxy.CharaCraftScrollList)
        {
            mCharaScrollListDataCache.mCharaCraftScrollList.Add(scroll);
        }

        mCharaScrollListDataCache.mScrollDict.Clear();
        foreach (var kv in mCharaScrollListProxy.ScrollDict)
        {
            mCharaScrollListDataCache.mScrollDict.Add(kv.Key, kv.Value);
        }

        mCharaScrollListDataCache.mScrollRes.Clear();
        foreach (var kv in mCharaScrollListProxy.ScrollRes)
        {
            mCharaScrollListDataCache.mScrollRes.Add(kv.Key, kv.Value);
        }

        InitScrollBagList();
        Unlock();
    }
    /// <summary>
    /// Also marks the inventory as available, because the material counts will come from the static
    /// mMaterialInventoryCache instead of a new request.
    /// </summary>
    private void ReadCache2Data()
    {
        Lock();
        // 刷新材料数据InventoryData
        isGetInventory = true;
        mCharaCraftScrollList = mCharaScrollListDataCache.mCharaCraftScrollList;
        UpdateCraftDict_Res(mCharaScrollListDataCache.mScrollDict, mCharaScrollListDataCache.mScrollRes);
        InitScrollBagList();
        Unlock();
        return;
    }
	/// <summary>
	/// Stores the proxy's items cache for argument 1 in the static cache and releases any
	/// AsyncDisplayMaterialInfo waiting on isGetInventory.
	/// </summary>
	private void LoadInventoryData()
	{
		isGetInventory = true;
		mMaterialInventoryCache = new Dictionary<int, NvInventoryProxy.NvOverlappableItem>();
		mMaterialInventoryCache.Clear();
		mMaterialInventoryCache = mInventoryProxy.GetItemsCache(1);
	}
	
	/// <summary>
	/// Only releases the lock; flags such as IsinCompound keep their values.
	/// </summary>
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
	    Unlock();
	}
	#endregion
	
	/// <summary>
	/// Returns the detail panel to its empty state. ShowRank(-1) falls to the default case and
	/// hides all stars.
	/// </summary>
	private void OnPanelInit()
	{
		for (int i = 0; i < mMaterialDisplayGroup.Length; ++i)
		{
			mMaterialDisplayGroup[i].mMaterialItem.LockItem();
		}
		
		setScrollDisplay(false);
		ShowRank(-1);
		
		mCraftBaseDisplayGroup[0].mGoldName.text = mLocalMgr.GetValue("Gold");
		setCraftBaseDisplay(false);
		mCraftImg.setVisible(false);
		
		m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Compound].setEnable(false);
	}

	private void setCraftBaseDisplay(bool flag)
	{
		mCraftBaseDisplayGroup[0].mGoldName.setVisible(flag);
		mCraftBaseDisplayGroup[0].mGoldNumber.setVisible(flag);
		mCraftBaseDisplayGroup[0].mBuildingBaseLine.setVisible(flag);
		mCraftBaseDisplayGroup[0].mBuildingRequipLv.setVisible(flag);
	}
	
	private void setScrollDisplay(bool flag)
	{
		mScrollDisplayGroup[0].mScrollName.setVisible(flag);
		mScrollDisplayGroup[0].mScrollDesc.setVisible(flag);
	}

	#region server data processing
	/// <summary>
	/// Keeps only entries with scroll_type 1 and merges text and resources without overwriting
	/// existing keys; it returns without changes beyond the clear when msgCharaScrollList is null.
	/// </summary>
	private void getCraftScrollData()
	{
		mCharaCraftScrollList.Clear();
        
        if (msgCharaScrollList != null)
        {
            foreach (var itemData in msgCharaScrollList.slist)
            {
                if (itemData.scroll_type == 1) //合成=1，技能=2
                {
                    mCharaCraftScrollList.Add(itemData);
                }
            }
            if (null != msgCharaScrollList.dict)
            {//将静态id所对应的文本属性值加载出来
                foreach (var txt in msgCharaScrollList.dict)
                {
                    if (!craftDict.ContainsKey(txt.Key))
                    {
                        craftDict.Add(txt.Key, txt.Value);
                    }
                }
            }
            
            if (null != msgCharaScrollList.resource)
            {
                foreach (var txt in msgCharaScrollList.resource)
                {
                    if (!resource.ContainsKey(txt.Key))
                    {
                        resource.Add(txt.Key, txt.Value);
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Picks the id by type and returns the res_filename of that id's "0" entry. The loop visits
	/// every resource entry but assigns only when the key equals the chosen id, so the result is an
	/// empty string if the id is absent or type is outside 0 to 4. An id that is present but has no
	/// "0" entry throws.
	/// </summary>
	private string setResourceName(NvPlayerData.NvScrollAttrData data, int type)
	{
		string resourceName = string.Empty;
		foreach (var itemDetail in resource)
		{
			switch (type)
            {
				case 0:
					if (itemDetail.Key == "" + data.scroll_id) //静态ID
					{
                        if (resource.ContainsKey("" + data.scroll_id))
                        {
                            resourceName = resource["" + data.scroll_id]["0"].res_filename;
                        }
					}
					break;
				case 1:
					if (itemDetail.Key == "" + data.target_id) //静态ID
					{
                        if (resource.ContainsKey("" + data.target_id))
                        {
                            resourceName = resource["" + data.target_id]["0"].res_filename;
                        }
					}
					break;
				case 2:
					if (itemDetail.Key == "" + data.m1_id) //静态ID
					{
                        if (resource.ContainsKey("" + data.m1_id))
                        {
                            resourceName = resource["" + data.m1_id]["0"].res_filename;
                        }
					}
					break;
				case 3:
					if (itemDetail.Key == "" + data.m2_id) //静态ID
					{
                        if (resource.ContainsKey("" + data.m2_id))
                        {
                            resourceName = resource["" + data.m2_id]["0"].res_filename;
                        }
					}
					break;
				case 4:
					if (itemDetail.Key == "" + data.m3_id) //静态ID
					{
                        if (resource.ContainsKey("" + data.m3_id))
                        {
                            resourceName = resource["" + data.m3_id]["0"].res_filename;
                        }
					}
					break;
			}
		}
		return resourceName;
	}

	/// <summary>
	/// Clicking an empty slot deselects the previous one, resets the panel and remembers the empty
	/// slot. Clicking a filled slot shows its name and description, which craftDict must contain,
	/// and starts loading material data.
	/// </summary>
	private void OnListItemSelected(GameObject sender)
	{
		if (mCharaScrollListProxy != null)
		{
			NvScrollItem scrollItem = sender.GetComponent<NvScrollItem>();
			
			
			if (scrollItem.itemData == null)
			{
				if (mSelectScrollItem != null && mSelectScrollItem != scrollItem)
				{
					mSelectScrollItem.mItemSelect.setVisible(false);
					OnPanelInit();
				}
				mSelectScrollItem = scrollItem;
				return;
			}
			
			if (scrollItem != null && scrollItem.itemData != null)
			{
				scrollItem.mItemSelect.setVisible(true);
				if (mSelectScrollItem != null && mSelectScrollItem != scrollItem)
				{
					mSelectScrollItem.mItemSelect.setVisible(false);
				}
				mSelectScrollItem = scrollItem;
				for (int i = 0; i < 3; ++i)
				{
					mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
				}
				mOnSlotStatus = EOnSlotStatus.eOn_Scroll;
				m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(true);
				NvPlayerData.NvScrollAttrData scrollData = scrollItem.itemData as NvPlayerData.NvScrollAttrData;
				mCurrentScrollData = scrollData;
				mCurrentScrollData.iconName = setResourceName(scrollData, (int)EItemType.eType_Scroll);
				mScrollDisplayGroup[0].mScrollName.text = craftDict["" + scrollData.scroll_id].name;
				mScrollDisplayGroup[0].mScrollDesc.text = craftDict["" + scrollData.scroll_id].description;
				setScrollDisplay(true);
				// Started by name, and each selection starts a new instance without stopping
				// earlier ones.
				StartCoroutine("AsyncDisplayMaterialInfo");
			}
		}
	}
	/// <summary>
	/// Waits one frame end, then polls once per frame until the inventory is available, so material
	/// counts are never drawn from unloaded data.
	/// </summary>
	IEnumerator AsyncDisplayMaterialInfo()
	{
		yield return new WaitForEndOfFrame();
		while (true)
		{
		    yield return null;
			if (isGetInventory) break;
		}
		getCurrentMaterialData();
		bool enchantFlag = setMaterialRequireDisplay(mCurrentScrollData);
		if (enchantFlag)
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Compound].setEnable(true);
		}
		else
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Compound].setEnable(false);
		}
	}
	
	/// <summary>
	/// A slot index past mMaterialTypeNumber - 1 is locked and hidden with both buttons. For
	/// example, with two materials, clicking index 2 gives 2 &gt; 1. Forward is shown only when the
	/// slot's dungeon id is non-zero.
	/// </summary>
	private void OnDisplayItemSelected(NvUIMaterialItem item)
	{
		if (mCharaScrollListProxy != null && item != null)
		{
			for (int i = 0; i < 3; ++i)
			{
				if (i != item.index)
				{
					mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
				}
			}
			if (item.index > mMaterialTypeNumber -1)
			{
				mMaterialDisplayGroup[item.index].mMaterialItem.SelectItem(false);
				mMaterialDisplayGroup[item.index].mMaterialItem.LockItem();
				mMaterialDisplayGroup[item.index].mMaterialName2.setVisible(false);
				mMaterialDisplayGroup[item.index].mMaterialDesc.setVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
				return;
			}
			if (item.isEmpty)
			{
				return;
			}
			
			mMaterialDisplayGroup[item.index].mMaterialName2.text = craftDict["" + mMaterialDisplayGroup[item.index].mMaterialID].name;
			mMaterialDisplayGroup[item.index].mMaterialDesc.text = craftDict["" + mMaterialDisplayGroup[item.index].mMaterialID].description;
			
			mMaterialDisplayGroup[item.index].mMaterialName2.setVisible(true);
			mMaterialDisplayGroup[item.index].mMaterialDesc.setVisible(true);
			mMaterialDisplayGroup[item.index].mMaterialItem.SelectItem(true);
			mOnSlotStatus = EOnSlotStatus.eOn_Material;
			
			m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
			bool msg = (mMaterialDisplayGroup[item.index].mMaterialDungeonID == 0);
			m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(!msg);
			
			mCurrentMaterialDungeon = mMaterialDisplayGroup[item.index].mMaterialDungeonID;
			mCurrentMaterialID = mMaterialDisplayGroup[item.index].mMaterialID;
			mSoundController.PlaySe("se_choose", false);
		}
	}
	
	/// <summary>
	/// Always fills counts in m1, m2, m3 order: from the inventory proxy on a fresh load, or from
	/// mMaterialInventoryCache when cached. A missing material counts as 0, and its display item is
	/// cleared unless locked.
	/// </summary>
	private void getCurrentMaterialData()
	{
		mCurrentMaterialAmount.Clear();


        //-----为了缓存 添加-----
        if (!isCache)
        {
            if (mInventoryProxy != null)
            {
                NvInventoryProxy.NvOverlappableItem tmpAmount = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id);
                if (tmpAmount != null)
                {
                    mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (!mMaterialDisplayGroup[0].mMaterialItem.isLock)
                    {
                        mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
                    }
                }

                tmpAmount = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id);
                if (tmpAmount != null)
                {
                    mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (!mMaterialDisplayGroup[1].mMaterialItem.isLock)
                    {
                        mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
                    }
                }

                tmpAmount = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id);
                if (tmpAmount != null)
                {
                    mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (!mMaterialDisplayGroup[2].mMaterialItem.isLock)
                    {
                        mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
                    }
                }
            }
        }
        else if (isCache && mMaterialInventoryCache != null)
        {
            NvInventoryProxy.NvOverlappableItem tmpAmount = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m1_id))
            {
                tmpAmount = mMaterialInventoryCache[mCurrentScrollData.m1_id];
                mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (!mMaterialDisplayGroup[0].mMaterialItem.isLock)
                {
                    mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
                }
            }

            tmpAmount = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m2_id))
            {
                tmpAmount = mMaterialInventoryCache[mCurrentScrollData.m2_id];
                mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (!mMaterialDisplayGroup[1].mMaterialItem.isLock)
                {
                    mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
                }
            }

            tmpAmount = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m3_id))
            {
                tmpAmount = mMaterialInventoryCache[mCurrentScrollData.m3_id];
                mCurrentMaterialAmount.Add(tmpAmount.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (!mMaterialDisplayGroup[2].mMaterialItem.isLock)
                {
                    mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
                }
            }
        }        
        //-----为了缓存 修改-----


        if (mCurrentScrollData.m1_id / 100000 == 1) //改用m1_id的数字来判断材料是装备还是支  装备=1，支=3
        {
            if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey(mCurrentScrollData.m1_id.ToString()))
            {
                mCurrentMaterialAmount[0] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m1_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[0] = 0;
            }
        }
        else if (mCurrentScrollData.m1_id / 100000 == 3)
        {
            if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey(mCurrentScrollData.m1_id.ToString()))
            {
                mCurrentMaterialAmount[0] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m1_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[0] = 0;
            }
        }

        if (mCurrentScrollData.m2_id / 100000 == 1) //改用m2_id的数字来判断材料是装备还是支  装备=1，支=3
        {
            if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey(mCurrentScrollData.m2_id.ToString()))
            {
                mCurrentMaterialAmount[1] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m2_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[1] = 0;
            }
        }
        else if (mCurrentScrollData.m2_id / 100000 == 3)
        {
            if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey(mCurrentScrollData.m2_id.ToString()))
            {
                mCurrentMaterialAmount[1] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m2_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[1] = 0;
            }
        }

        if (mCurrentScrollData.m3_id / 100000 == 1) //改用m3_id的数字来判断材料是装备还是支  装备=1，支=3
        {
            if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey(mCurrentScrollData.m3_id.ToString()))
            {
                mCurrentMaterialAmount[2] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m3_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[2] = 0;
            }
        }
        else if (mCurrentScrollData.m3_id / 100000 == 3)
        {
            if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey(mCurrentScrollData.m3_id.ToString()))
            {
                mCurrentMaterialAmount[2] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m3_id.ToString()];
            }
            else
            {
                mCurrentMaterialAmount[2] = 0;
            }
        }
    }
	
	/// <summary>
	/// Builds a five-line description for the result dialog: name, school with the required level
	/// substituted for %l, two empty lines, and the description. A missing resource logs a message
	/// and plays with an empty sprite name.
	/// </summary>
	private void getCraftCompoundData(NvPlayerData.NvCraftAttrData data)
	{
		
		string resourceName = string.Empty;
		if (resource.ContainsKey("" + data.craft_id))
		{
		    resourceName = resource["" + data.craft_id]["0"].res_filename;
		}
		else
		{
            Utility.DebugLog("Check it!  getCraftCompoundData resource.ContainsKey data.craft_id  null: " + data.craft_id);
		}
		List<string> infoList = new List<string>();
		
		infoList.Add(craftDict["" + data.craft_id].name);
		
		string school = mLocalMgr.GetValue(Utility.School2LocKey(data.req_school));
		string baseLine = mLocalMgr.GetValue("ItemBaseLine");
		baseLine = baseLine.Replace("%l", "" + data.req_lv);
		infoList.Add(string.Format("{0} {1}", school, baseLine));
		
		infoList.Add(string.Empty);
		infoList.Add(string.Empty);
		infoList.Add("" + craftDict["" + data.craft_id].description);
		mCraftCompoundDlg.Play(resourceName, infoList, data.craft_id);
		isCompoundDlgPopUp = true;
	}
	
	/// <summary>
	/// Merges new entries into craftDict and resource while keeping existing keys; null arguments
	/// are skipped.
	/// </summary>
	private void UpdateCraftDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
	{
		if (dict != null)
		{
			foreach (var itemDetail in dict)
			{
				if (!craftDict.ContainsKey(itemDetail.Key))
				{
					craftDict.Add(itemDetail.Key, itemDetail.Value);
				}
			}
		}
		
		if (res != null)
		{
			foreach (var itemDetail in res)
			{
				if (!resource.ContainsKey(itemDetail.Key))
				{
					resource.Add(itemDetail.Key, itemDetail.Value);
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Returns true only if money, building level and every used material meet the requirement.
	/// Each shortfall is wrapped in NGUI colour markup [ff0000]...[-]; for example, cost 500 with
	/// money 300 shows "[ff0000]500[-]" and returns false.
	/// </summary>
	private bool setMaterialRequireDisplay(NvPlayerData.NvScrollAttrData data)
	{
		bool enchantFlag = true;
		
		mCraftImg.atlas = itemIconAtlas;
		mCraftImg.spriteName = setResourceName(data, (int)EItemType.eType_Target);
		mCraftImg.transform.localScale = craftIconScale;
		mCraftImg.setVisible(true);
        // One to three stars from the hundreds digit of target_id, the same digit used for the
        // skill test.
        ShowRank(data.target_id/100 % 10);
		
		string goldNumber = "" + data.cost;
		if (mCurrentPlayer.money < data.cost)
		{
			goldNumber = "[ff0000]" + data.cost + "[-]";
			enchantFlag = false;
		}
        mCraftBaseDisplayGroup[0].mGoldNumber.text = "" + goldNumber;

		int mCraftBdayLevel = GetBuildingLv();
		string mLvNumber = "" + data.craft_bldg_lv;
		if (mCraftBdayLevel < data.craft_bldg_lv)
		{
			mLvNumber = "[ff0000]" + data.craft_bldg_lv + "[-]";
			enchantFlag = false;
		}
		// The required level is shown through the %l placeholder in the base line text, so this
		// label stays empty.
		mCraftBaseDisplayGroup[0].mBuildingRequipLv.text = string.Empty;

        string baseline = mLocalMgr.GetValue("NinjutsuBuildBaseLine");
        baseline = baseline.Replace("%l", mLvNumber);
        mCraftBaseDisplayGroup[0].mBuildingBaseLine.text = baseline;
        setCraftBaseDisplay(true);
		

		mMaterialTypeNumber = 0;
		// m2_amount of 0 means one material even if m3_amount is set; only when m2 is used does
		// m3_amount decide between two and three. Unused slots are locked.
		if (data.m2_amount == 0)
		{
			mMaterialTypeNumber = 1;
			mMaterialDisplayGroup[1].mMaterialItem.LockItem();
			mMaterialDisplayGroup[2].mMaterialItem.LockItem();
		}
		else if(data.m3_amount == 0)
		{
			mMaterialTypeNumber = 2;
			mMaterialDisplayGroup[2].mMaterialItem.LockItem();
		}
		else
		{
			mMaterialTypeNumber = 3;
		}

		for (int i = 0; i < mMaterialTypeNumber; ++i)
		{
			string nameStr = string.Empty;
			string numberStr = string.Empty;
            switch (i)
            {
				case 0:
					nameStr = craftDict["" + data.m1_id].name;
					// Owned 2 with 5 required shows "[ff0000]2[-]/5" and fails the check; owned 5
					// or more shows "5/5".
					if (mCurrentMaterialAmount[i] < data.m1_amount )
					{
		                numberStr = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m1_amount;
						enchantFlag = false;
					}
					else
					{
						numberStr = "" + mCurrentMaterialAmount[i] + "/" + data.m1_amount;
					}
					mMaterialDisplayGroup[i].mMaterialID = data.m1_id;
					mMaterialDisplayGroup[i].mMaterialDungeonID = data.m1_dungeon;
					break;
				case 1:
					nameStr = craftDict["" + data.m2_id].name;
					if (mCurrentMaterialAmount[i] < data.m2_amount )
					{
						numberStr = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m2_amount;
		                enchantFlag = false;
					}
					else
					{
		                numberStr = "" + mCurrentMaterialAmount[i] + "/" + data.m2_amount;
					}
					mMaterialDisplayGroup[i].mMaterialID = data.m2_id;
					mMaterialDisplayGroup[i].mMaterialDungeonID = data.m2_dungeon;
					break;
				case 2:
					nameStr = craftDict["" + data.m3_id].name;
					if (mCurrentMaterialAmount[i] < data.m3_amount )
					{
		                numberStr = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m3_amount;
		                enchantFlag = false;
					}
					else
					{
		                numberStr = "" + mCurrentMaterialAmount[i] + "/" + data.m3_amount;
					}
					mMaterialDisplayGroup[i].mMaterialID = data.m3_id;
					mMaterialDisplayGroup[i].mMaterialDungeonID = data.m3_dungeon;
					break;
			}
			
			int materialID = -1;
			switch (i)
			{
				case 0:
					materialID = data.m1_id;
					break;
				case 1:
					materialID = data.m2_id;
					break;
				case 2:
					materialID = data.m3_id;
					break;
			}
			mMaterialDisplayGroup[i].mMaterialItem.SetMaterialItem(setResourceName(data, i+2), itemIconScale, numberStr, nameStr, materialID);
		    
		}
		
		return enchantFlag;
	}

	/// <summary>
	/// Subtracts each used material's requirement from mCurrentMaterialAmount. Ids outside the
	/// equipment and craft ranges also get a negative-amount update in the inventory proxy, which
	/// requires FindMaterial to return a non-null item. Amounts come from the passed data and ids
	/// from mCurrentScrollData; OnListItemSelected makes them the same record.
	/// </summary>
	private void ResetMaterialRequireNumber(NvPlayerData.NvScrollAttrData data)
	{
		for (int i = 0; i < mMaterialTypeNumber; ++i)
		{
			MaterialAtom tmpMaterial = new MaterialAtom();
			switch (i)
			{
				case 0: 
					mCurrentMaterialAmount[i] -= data.m1_amount;
					if (mCurrentScrollData.m1_id / 100000 != 1 && mCurrentScrollData.m1_id / 100000 != 3) //改用m1_id的数字来判断材料是装备还是支  装备=1，支=3
					{
						tmpMaterial = new MaterialAtom();
						tmpMaterial.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemId;
						tmpMaterial.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemType;
						tmpMaterial.amount = -data.m1_amount;
						mInventoryProxy.AddOrUpdateOverlappedItem(tmpMaterial, string.Empty, string.Empty, string.Empty);
					}
					
					break;
				case 1:
					mCurrentMaterialAmount[i] -= data.m2_amount;
					if (mCurrentScrollData.m2_id / 100000 != 1 && mCurrentScrollData.m2_id / 100000 != 3) //改用m2_id的数字来判断材料是装备还是支  装备=1，支=3
					{
						tmpMaterial = new MaterialAtom();
						tmpMaterial.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemId;
						tmpMaterial.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemType;
						tmpMaterial.amount = -data.m2_amount;
						mInventoryProxy.AddOrUpdateOverlappedItem(tmpMaterial, string.Empty, string.Empty, string.Empty);
					}
					
					break;
				case 2:
					mCurrentMaterialAmount[i] -= data.m3_amount;
					if (mCurrentScrollData.m3_id / 100000 != 1 && mCurrentScrollData.m3_id / 100000 != 3) //改用m3_id的数字来判断材料是装备还是支  装备=1，支=3
					{
						tmpMaterial = new MaterialAtom();
						tmpMaterial.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemId;
						tmpMaterial.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemType;
						tmpMaterial.amount = -data.m3_amount;
						mInventoryProxy.AddOrUpdateOverlappedItem(tmpMaterial, string.Empty, string.Empty, string.Empty);
					}
					
					break;
			}
		}

        //再消耗支 建造物CD需要清理
        (mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy).SetConsDetailDirty();
	}

	/// <summary>
	/// Puts every flying icon back at its saved position and hides it.
	/// </summary>
	private void ScrollUseAniInit()
	{
		for (int i = 0; i < mMaterAniBase.Length; i++)
		{
			mMaterAniBase[i].transform.localPosition = mMaterialAniBasePos[i];
			mMaterAniBase[i].setVisible(false);
		}
	}

	/// <summary>
	/// Keeps the baffle and the list lock until OnMergeAniFinish. Each used material icon moves
	/// over 0.4 seconds to the target image, and every tween reports to ScrollUseAniFinish.
	/// </summary>
	private void ScrollUseAniFunction()
	{
        mCommonUIManager.EnableBaffle(true);
	    mScrollBagList.Lock(true);
		for (int i = 0; i < mMaterialTypeNumber; i++)
		{
			mMaterAniBase[i].SetImage(mMaterialDisplayGroup[i].mMaterialID, mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.atlas, mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.spriteName);
		}
		
		TweenPosition[] tweenpositions = new TweenPosition[3];
		for (int i = 0; i < mMaterialTypeNumber; i++)
		{
			tweenpositions[i] = TweenPosition.Begin(mMaterAniBase[i].gameObject, 0.4f, mCraftImg.transform.localPosition);
			tweenpositions[i].style = UITweener.Style.Once;
			tweenpositions[i].eventReceiver = this.gameObject;
			tweenpositions[i].callWhenFinished = "ScrollUseAniFinish";
		}

		mSoundController.PlaySe("se_combine", false);
	}

    /// <summary>
    /// Runs once per finished tween; only the tween of icon 0 continues the chain, so the shake
    /// starts once. Icon 0 always animates because at least one material is used.
    /// </summary>
    void ScrollUseAniFinish(UITweener tw)
    {
        ScrollUseAniInit();
        if (tw.gameObject == mMaterAniBase[0].gameObject)
        {
            ScrollUseShakeFunction();
        }
    }

    /// <summary>
    /// The offset has length equal to the intensity, between 0.02 and 0.05, in a random direction,
    /// since cos² + sin² = 1; for example, an intensity of 0.03 gives a vector of length 0.03.
    /// MergeAni is called when the shake ends.
    /// </summary>
    void ScrollUseShakeFunction()
    {
        float fDirect = Random.Range(0f, 360f);
        float fIntensity = Random.Range(0.02f, 0.05f);
        Vector3 amount = new Vector3(fIntensity * Mathf.Cos(fDirect), fIntensity * Mathf.Sin(fDirect), 0f);

        Hashtable args = iTween.Hash("oncompletetarget", this.gameObject
                                    , "oncomplete", "MergeAni"
                                    , "amount", amount
                                    , "time", 0.5f);

        iTween.ShakePosition(mCraftOffset, args);
    }

    void MergeAni()
    {
        mSceneMgr.AddScene("MergeScene", AfterMergeAniLoad, false);
    }

    /// <summary>
    /// Removing the handler before adding it keeps OnMergeAniFinish subscribed at most once on that
    /// object.
    /// </summary>
    void AfterMergeAniLoad(string name)
    {
        AutoDestroyAfterAnim nn = FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
        nn.mOnFinsih -= OnMergeAniFinish;
        nn.mOnFinsih += OnMergeAniFinish;
    }

	/// <summary>
	/// Releases the input blocks and shows the result dialog for the item the scroll-use proxy
	/// reports.
	/// </summary>
	void OnMergeAniFinish()
	{
        mCommonUIManager.EnableBaffle(false);
        mScrollBagList.Lock(false);
        getCraftCompoundData(mCharaScrollUseProxy.CraftTargetItem);
	}

	/// <summary>
	/// Returns 0 when no instance list comes back and the level of the first instance otherwise. An
	/// empty list returns -1, so any required level of 0 or more is then shown as unmet.
	/// </summary>
	private int GetBuildingLv()
	{
		int result = -1;
        List<NvPlayerBuildingProxy.NvBuildingInstance> tmpBuildings = null;
        NvPlayerBuildingProxy playerBuildingProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
        playerBuildingProxy.GetAllBuildingInstance(600008, out tmpBuildings);
        if (null == tmpBuildings)
        {
            return 0;
        }
		foreach (var locationInfo in tmpBuildings)
		{
			return locationInfo.level;
		}
		return result;
	}
	
	#region Sell Item Functions
	/// <summary>
	/// Sends the chosen quantity and keeps the panel locked until the shop reply decrements the
	/// slot.
	/// </summary>
	private void OnSellOk(object sender, object context)
	{
		mShopProxy.RequestShopSell(mCurrentScrollData.scroll_id, mCurrentScrollData.reg_date, mItemSellNum);
		Lock();
		mItemSellDlg.setVisible(false);
	}
	
	private void OnSellCancel(object sender, object context)
	{
		mItemSellDlg.setVisible(false);
	}
	
	/// <summary>
	/// Clamps to the dialog maximum; with a maximum of 4, a fifth press leaves 4. The coin label is
	/// quantity times the dialog price, so 4 at price 37 shows 148.
	/// </summary>
	private void OnSellPlus(object sender, object context)
	{
		mItemSellNum++;
		if (mItemSellNum >= mItemSellDlg.mItemMaxNum)
		{
			mItemSellNum = mItemSellDlg.mItemMaxNum;
		}
		mItemSellDlg.mLblItemNum.text = "" + mItemSellNum;
		mItemSellDlg.mLblCoinNum.text = "" + mItemSellNum * mItemSellDlg.mItemPrice;
	}
	
	/// <summary>
	/// Never goes below 1.
	/// </summary>
	private void OnSellDecrease(object sender, object context)
	{
		mItemSellNum--;
		if (mItemSellNum <= 1)
		{
			mItemSellNum = 1;
		}
		mItemSellDlg.mLblItemNum.text = "" + mItemSellNum;
		mItemSellDlg.mLblCoinNum.text = "" + mItemSellNum * mItemSellDlg.mItemPrice;
	}
	
	private void OnSellMin(object sender, object context)
	{
		mItemSellNum = 1;
		mItemSellDlg.mLblItemNum.text = "" + mItemSellNum;
		mItemSellDlg.mLblCoinNum.text = "" + mItemSellNum * mItemSellDlg.mItemPrice;
	}
	
	private void OnSellMax(object sender, object context)
	{
		mItemSellNum = mItemSellDlg.mItemMaxNum;
		mItemSellDlg.mLblItemNum.text = "" + mItemSellNum;
		mItemSellDlg.mLblCoinNum.text = "" + mItemSellNum * mItemSellDlg.mItemPrice;
	}
	
	#endregion
	
	#region Compound Functions
	/// <summary>
	/// Decrements the slot's displayed count by one, clearing the slot when it was 1; a count of 0
	/// or less leaves the label alone. It also runs with null arguments from
	/// CloseSubUIWhenMsgOpened.
	/// </summary>
	private void OnScrollUseResultOk(object sender, object context)
	{
		int num = int.Parse(mSelectScrollItem.mItemNumber.text);
		if (num > 1)
		{
			mSelectScrollItem.mItemNumber.text = "" + (num - 1);
		}
		else if (num == 1)
		{
			mSelectScrollItem.ClearItemSlot();
			OnPanelInit();
		}
		IsinCompound = false;
		if (mTutorial != null)
		{
		    mTutorial.TutorialChkInside("CompoundUI");
		}
		mCraftCompoundDlg.setVisible(false);
		isCompoundDlgPopUp = false;
	}
	#endregion
	
    /// <summary>
    /// Called every frame while a message box is open and on application pause. Confirming the
    /// result dialog here also clears IsinCompound.
    /// </summary>
    private void CloseSubUIWhenMsgOpened()
    {
        if (mItemSellDlg != null)
        {
            mItemSellDlg.setVisible(false);
        }
        // 关闭些材料兑换支的界面
        if (isCompoundDlgPopUp)
        {
            OnScrollUseResultOk(null, null);
        }
    }

    /// <summary>
    /// Ranks 0 and 1 both show one star, 2 shows two and 3 shows three; any other value, such as
    /// the -1 from OnPanelInit, hides all three.
    /// </summary>
    void ShowRank(int level)
    {
        switch (level)
        {
            case 0:
            case 1:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(false);
                mRankStar[2].setVisible(false);
                break;
            case 2:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(true);
                mRankStar[2].setVisible(false);
                break;
            case 3:
                mRankStar[0].setVisible(true);
                mRankStar[1].setVisible(true);
                mRankStar[2].setVisible(true);
                break;
            default:
                mRankStar[0].setVisible(false);
                mRankStar[1].setVisible(false);
                mRankStar[2].setVisible(false);
                break;
        }
    }
}
