/*
 * Drives an equipment screen: a list of character heads, four equipped slots for the chosen
 * character, a paged bag of equipment slots, a description panel and sell and strengthen dialogs.
 * Apply(true) waits until the tab animation has stopped. It then registers this view with the
 * player-data proxies. That either requests the character list from the server or replays the
 * static cache in NvEquipCraftUITab.mEquipListDataCache, and it builds the avatar, bag pager and
 * slot event wiring through a chain of callbacks. Clicks and drags send requests, and Lock blocks
 * input until OnPlayerDataOk applies the reply and calls Unlock. The static isCache flag decides
 * whether the next open refetches the list or reads the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements IPlayerDataListener through OnPlayerDataOk and OnPlayerDataFailed, which the proxies
/// call after registerProxy has added this view under each proxy's message id.
/// </summary>
public class NvEquipmentUISceneView : NvTimerListener, IPlayerDataListener
{
	/// <summary>
	/// Three action buttons. DisplayEquipData shows 0 and 1 together when the selected equipment
	/// can still be strengthened, or only 2 when its cost is 0, and every clear path hides all
	/// three.
	/// </summary>
	public GameObject[] m_btnFunctionGroup = new GameObject[3];
	/// <summary>
	/// Equipped slots, indexed by equip_type - 1. SetEquipOnField fills index i from dictionary key
	/// "i+1", so an item with equip_type 3 sits at index 2 under key "3".
	/// </summary>
	public NvEquipDeployingSlot[] mEquipOnField = new NvEquipDeployingSlot[4];
	/// <summary>
	/// One entry per character, indexed by the head item's mCharaID, which ProcessHeadItemInstance
	/// sets to the list position. Server replies replace the entry at mCharaIndex with the result
	/// of SetEquipChangeData.
	/// </summary>
	private List<NvPlayerData.NvCharaAttrData> mCharaAttrList = new List<NvPlayerData.NvCharaAttrData>();
	/// <summary>
	/// Holds only pets whose position is above 0. WaitForLoadListData fills it, and
	/// WaitSetCharaAttr passes it to the card portrait.
	/// </summary>
	private List<NvPlayerData.NvPetAttrData> mPetsOnField = new List<NvPlayerData.NvPetAttrData>();
	private NvCommonUIManager mCommonUIManager;

	#region store bag

	private int mStoreListRowNumber = 2;
	public NvUIStoreList mStoreList;
	private GameObject m_listView;
	public GameObject mStoreListItemPrefab;
	/// <summary>
	/// Bag slots for the rows of the current page, filled from the pager's page items in
	/// InitStoreBagList. A slot's index is its row within the page, and
	/// listPage.PageIndexToTotalIndex turns it into the position in the whole bag.
	/// </summary>
	public NvEquipSlot[] newEquipInBag = new NvEquipSlot[10];
	#endregion
	public NvEquipDescription mEquipDesc;
	private GameObject EquipmentDescription;
	public BoxCollider m_LockDownCollider;//点击头像的锁定碰撞

	#region EventControl
	/// <summary>
	/// Holds whichever slot, bag or equipped, currently draws the highlight box, so the next
	/// selection can turn that box off.
	/// </summary>
	private NvEquipSlotBase mLastSelectedDeployingSlot;
	/// <summary>
	/// Drop target of the last drop that carried a context. OnSell, OnEnchant and the strengthen
	/// reply fall back to a clone of its data when mSelectedSlot has none.
	/// </summary>
	private NvEquipSlotBase mLastDroppedSlot;
	/// <summary>
	/// Slot that the sell, strengthen and shop-sell reply act on. Selecting, beginning a drag or
	/// dropping sets it.
	/// </summary>
	private NvEquipSlotBase mSelectedSlot;
	/// <summary>
	/// Equipped slot of the same type as the selected bag item, shown with its focus marker. Its
	/// data is the comparison item passed to ApplyDescription.
	/// </summary>
	private NvEquipDeployingSlot mLastFocusDeployingSlot;
	/// <summary>
	/// Created in OnEquipOnDrop for a take-off. It holds the target bag row and a clone of the
	/// removed item until the take-off reply writes them back into the pager.
	/// </summary>
	NvEquipSlot mDropSlot;

	/// <summary>
	/// InitAfterCreateAvatar hands this event to mStoreList once, and OnItemSelected raises it with
	/// this view as sender.
	/// </summary>
	public event OnElementTriggered eventOnItemSelected;
	#endregion

	#region new equip store page table
	public UITable newEquipTable;
	public NvUITablePager listPage;

	private NvEquipSlot mLastDragSlot;
	/// <summary>
	/// Count of unlocked bag positions across all pages, read from the player's equip_slot. A
	/// position whose total index is this value or higher shows as LOCKED, and OnSucceedOpened
	/// raises it by one.
	/// </summary>
	int currSlotCount;//上一次激活的背包數量
	public NvUIListClipCreateHelper mCharaheadList;		// 角色头像列表
	public NvCharaHeadItem m_LastSelectHead;
	public NvEquipCraftUITab2 m_TabDlg;

	/// <summary>
	/// Rows per bag page. It sizes PreInitList and bounds the row loop in OnPageChange, so it must
	/// not exceed the length of newEquipInBag.
	/// </summary>
	public static readonly int TABLE_PAGE_MAX = 10;

	private GameObject mCharaheadPrefab;
	public string mCharaheadPrefabName = string.Empty;
	#endregion

	/// <summary>
	/// Guards the one-time subscriptions in InitAfterCreateAvatar so a second init does not
	/// subscribe the same handlers twice.
	/// </summary>
	private bool m_inited = false;
	private bool slotFlag;

	private NvAtlasRecorder m_AtlasRecorder;
	private AtlasHoldTable m_AtlasTable;
	private NvLocalizationManager mLocalMgr;
	private SceneManager mSceneMgr;
	[SerializeField]
	private NvAvatarShow mAvatarShow;
	private NvCardProtrait mCardProtrait;
	private NvCardBG mCardBG;

	#region Selected Attr
	private NvPlayer mCurrentPlayer;
	private NvCharaListDataProxy mCharaListDataProxy;
	private CharaGuildInfo guild_info;
	private int mCharaIndex = 0;

	private NvCharaEquipPutOnProxy mCharaEquipPutOnProxy;
	private int mCurrentCharaID = 0;
	private int mCurrentCharaRegDate = 0;

	private NvCharaEquipTakeOffProxy mCharaEquipTakeOffProxy;
	private NvShopProxy mShopProxy;

	private int mCurrentEquipID = 0;
	private int mCurrentEquipRegDate = 0;

	private NvCharaEquipStrengthenProxy mCharaEquipStrengthenProxy;
	private Dictionary<string, DictItem> equipDict = new Dictionary<string, DictItem>();
	private Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();

	private bool isGetEquipStrengthenResult;
	#endregion

	bool m_realselectDefaultOne = false;
	/// <summary>
	/// The setter writes only on a change, so the property acts like a plain field.
	/// WaitForSetCharaAttr and WaitForSetCharaAttr2 set it, and SetCharaSelectOne consumes it once.
	/// </summary>
	bool m_selectDefaultOne
	{
		get { return m_realselectDefaultOne; }
		set
		{
			if (m_realselectDefaultOne != value)
			{
				m_realselectDefaultOne = value;
			}
		}
	}

	bool m_IsOpen=false;

	/// <summary>
	/// Reports the lock state from the collider alone. Without a collider it reports false, even
	/// while Lock has locked the lists.
	/// </summary>
	public bool IsLock()
	{
		if (m_LockDownCollider != null)
		{
			return m_LockDownCollider.enabled;
		}

		return false;

	}
	/// <summary>
	/// Drag start locks the tab dialog, and both drop handlers unlock it, so a drag cannot switch
	/// tabs part way.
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
	/// Blocks input while a request or avatar load is pending. Setting isLoadAvatar makes
	/// OnCharaItemSelected ignore head clicks. Unlike Unlock it uses mCharaheadList and mStoreList
	/// without checking them, so both must be assigned.
	/// </summary>
	public void Lock()
	{
		Debug.LogError("########################==>>>Lock!!!");

		if (m_LockDownCollider != null)
			m_LockDownCollider.enabled = true;
		mCharaheadList.Lock(true);//虽然锁定了这边还是可以滑动
		mStoreList.LockStatus(true);
		isLoadAvatar = true;
	}

	/// <summary>
	/// Undoes Lock. The null checks let teardown paths call it after the lists have been released.
	/// </summary>
	public void Unlock()
	{
		Debug.LogError("########################==>>>Unlock!!!");
		if (m_LockDownCollider != null)
			m_LockDownCollider.enabled = false;
		if (mCharaheadList != null)
		{
			mCharaheadList.Lock(false);
		}
		if (mStoreList!=null)
		{
			mStoreList.LockStatus(false);
		}

		isLoadAvatar = false;
	}

	/// <summary>
	/// Sets slotFlag for the rest of this frame, because the next Update clears it, and forwards
	/// the item to eventOnItemSelected subscribers.
	/// </summary>
	void OnItemSelected(NvUIItemSlot item)
	{
		slotFlag = true;
		if (eventOnItemSelected != null)
		{
			eventOnItemSelected(this, item);
		}
	}

	/// <summary>
	/// Runs every frame. While the common message box is open, the strengthen and sell dialogs are
	/// closed and the view is unlocked on each frame, so no dialog stays layered above the message
	/// box.
	/// </summary>
	protected void Update()
	{
		if (slotFlag)
		{
			slotFlag = false;
		}

        if (mCurrentPlayer == null)
        {
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        }

		if(mCommonUIManager!=null&&mCommonUIManager.IsMessageBoxOpen)
		{
			CloseSubUIWhenMsgOpened();
		}
        
    }
    
    /// <summary>
    /// Unity calls this with true when the app is paused. Only that case closes the sub-dialogs,
    /// and resuming does nothing.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
		if(bPause)//暂停才执行
		{
			CloseSubUIWhenMsgOpened();
		}
    }

    /// <summary>
    /// Resolves the shared singletons once. mStoreList must already be assigned because its
    /// ListView is read here. The static isCache is reset so the first open after this Awake asks
    /// the server for fresh data.
    /// </summary>
    protected void Awake()
    {
        mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController;
		m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
        m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
   

        m_listView = mStoreList.ListView;
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mCursorManager = NvCursorManager.getInstance();
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;

        //prepare for data changed action.
		isCache = false;

		m_IsOpen=false;
    }

	/// <summary>
	/// Opening hides the action buttons and defers the real init to WaitForInit. Closing
	/// unregisters the proxy listeners so replies do not reach a hidden view. It hides the dialogs
	/// and clears the avatar, head list and bag list but keeps them for the next open, unlike
	/// TryToClearView, which destroys them.
	/// </summary>
	public void Apply(bool isopen)
    {
		m_IsOpen=isopen;
        if (isopen)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < m_btnFunctionGroup.Length; i++)
            {
                m_btnFunctionGroup[i].SetActive(false); //button管理下
            }
            WaitForInit();//等待头像加载结束再初始化背包
        }
        else
        {
            unregisterProxy();
            if (mEquipmentStrengthenDialog != null)
                mEquipmentStrengthenDialog.CloseView();
            if (mEquipSellDlg != null)
                mEquipSellDlg.setVisible(false);
            if (mAvatarShow != null)
            {
                mAvatarShow.setVisible(false);
				mAvatarShow.Clear(false);
            }
            if (mCharaheadList != null)
            {
                mCharaheadList.ClearAllItem(false);
            }
            if (mStoreList != null)
            {
                mStoreList.clearList();
            }
            gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Hands RealToInit to the timer controller with IsCanInit as its condition. IsCanInit turns
	/// true once the tab dialog has stopped its animation.
	/// </summary>
	private void WaitForInit()
	{
		mEquipDesc.EquipDataVisible(false);

		Unlock();

		m_TimerCtr.SetTimer(this, RealToInit, null,IsCanInit,null);
	}

	bool IsCanInit(object arg)
	{
		return !m_TabDlg.IsPlayingAnim(); 

	}

	/// <summary>
	/// InternalInit starts loading data at once, and the loading coroutines wait on
	/// mAvatarShow.IsCreatOk. The avatar, bag and slot-event chain is built only when the avatar
	/// show has not been created yet, so a later open reuses the earlier setup.
	/// </summary>
	void RealToInit(object arg)
	{
		InternalInit();

		if(!mAvatarShow.IsCreatOk())
		{
			mAvatarShow.setVisible(false);
			mAvatarShow.CreateAvatarShow(new Utility.InstCallBack(InitAfterCreateAvatar));

			
		}
	}


	/// <summary>
	/// Start of a callback chain: clear the description, load the head prefab, build the bag pager,
	/// subscribe once, load the sell-dialog prefab, then wire slot events and set m_IsBagInit.
	/// </summary>
	void InitAfterCreateAvatar(UnityEngine.Object _obj)
	{
		ClearEquipDisplay();

		// when show view with diff chara, charaheadprefab is null...
		mCharaheadPrefab = NvGlobalFunc.ResourceLoad(mCharaheadPrefabName) as GameObject;

		// Cleared before the bag is rebuilt so that WaitSetCharaAttr waits until
		// InitAfterEquipSellDlg has wired the new bag slots.
		m_IsBagInit = false;
		InitStoreBagList(delegate(UnityEngine.Object obj)
		{
			if (!m_inited)
			{
				m_inited = true;
				mStoreList.eventOnItemSelected += eventOnItemSelected;

				mAvatarShow.eventOnAvatarLoaded += OnAvatarLoaded;
				mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

				isRefreshCharaHeadList = false;
				mCurrentEquipID = 0;
			}
			InitAfterInitStrengthenDlg(null);
		});
	}

	/// <summary>
	/// Loads only the sell dialog prefab. InitEquipSellDlg creates the dialog itself later, on the
	/// first OnSell.
	/// </summary>
	void InitAfterInitStrengthenDlg(UnityEngine.Object obj)
	{
		mEquipSellDlgPrefab = (NvGlobalFunc.ResourceLoad(mEquipSellDlgPrefabName) as GameObject);
		InitAfterEquipSellDlg(null);
	}

	void InitAfterEquipSellDlg(UnityEngine.Object obj)
	{
		// Removing each handler before adding it keeps one subscription per handler across
		// repeated inits. Removing a delegate that was never added is a no-op in C#.
		foreach (NvEquipDeployingSlot equipDepSlot in mEquipOnField)
		{
			equipDepSlot.eventOnBeginDrag -= OnEquipSlotBeginDrag;
			equipDepSlot.eventOnSelected -= OnEquipSlotSelected;
			equipDepSlot.eventOnDrop -= OnEquipOnDrop;
			equipDepSlot.eventOnDropExchange -= OnEquipSlotOnDropExchange;

			equipDepSlot.eventOnBeginDrag += OnEquipSlotBeginDrag;
			equipDepSlot.eventOnSelected += OnEquipSlotSelected;
			equipDepSlot.eventOnDrop += OnEquipOnDrop;
			equipDepSlot.eventOnDropExchange += OnEquipSlotOnDropExchange;
		}

		// Every entry of newEquipInBag must be set here. InitStoreBagList sets them only on its
		// prefab path.
		foreach (NvEquipSlot equipSlot in newEquipInBag)
		{
			equipSlot.eventOnBeginDrag -= OnEquipSlotBeginDrag;
			equipSlot.eventOnSelected -= OnEquipSlotSelected;
			equipSlot.eventOnDrop -= OnEquipOnDrop;
			equipSlot.eventOnDropExchange -= OnEquipSlotOnDropExchange;

			equipSlot.eventOnBeginDrag += OnEquipSlotBeginDrag;
			equipSlot.eventOnSelected += OnEquipSlotSelected;
			equipSlot.eventOnDrop += OnEquipOnDrop;
			equipSlot.eventOnDropExchange += OnEquipSlotOnDropExchange;
		}

		// Lets WaitSetCharaAttr continue to the bag slots.
		m_IsBagInit = true;
	}


	/// <summary>
	/// Always ends by calling callback. With an existing dialog it hides the dialog first, and with
	/// no prefab it calls straight away. Otherwise the callback runs only after the prefab's
	/// atlases have preloaded and the dialog has been created, hidden and wired to OnSellOk and
	/// OnSellCancel.
	/// </summary>
	void InitEquipSellDlg(Utility.InstCallBack callback)
	{
		if (mEquipSellDlg == null)
		{
			if (mEquipSellDlgPrefab != null)
			{
                string[] depAtlas = m_AtlasRecorder.GetUINeedAtlas(mEquipSellDlgPrefab.name);
                m_AtlasTable.PreLoadAtlasTex(depAtlas, delegate()
                {
                    GameObject instDlg = (GameObject)Utility.Instantiate(mEquipSellDlgPrefab);
                    instDlg.name = mEquipSellDlgPrefab.name;
                    // Removes the prefab's own UIPanel before the instance is parented under the
                    // system UI camera transform.
                    if (instDlg.GetComponent<UIPanel>() != null)
                        Destroy(instDlg.GetComponent<UIPanel>());
                    instDlg.transform.parent = mCommonUIManager.SystemUICameraTransform;
                    mEquipSellDlg = instDlg.GetComponent<NvEquipCraftSellDialog>();
                    mEquipSellDlg.init(mCommonUIManager);
                    mEquipSellDlg.mBtnOk.eventOnClick += OnSellOk;
                    mEquipSellDlg.mBtnCanel.eventOnClick += OnSellCancel;
                    mEquipSellDlg.setVisible(false);

                    if (callback != null)
                        callback(null);
                });
			}
			else
			{
				if (callback != null)
					callback(null);
			}
		}
		else
		{
			mEquipSellDlg.setVisible(false);
			if (callback != null)
				callback(null);
		}
	}

	/// <summary>
	/// Follows the same three paths as InitEquipSellDlg. Both the Cancel and Ensure buttons lead to
	/// OnStrengthenCancel, and a new dialog is closed at once so it only opens through Play.
	/// </summary>
	void InitEquipmentStrengthenDialogPrefab(Utility.InstCallBack callback)
	{
		if (mEquipmentStrengthenDialog == null)
		{
			if (mEquipmentStrengthenDialogPrefab != null)
			{
                string[] depAtlas = m_AtlasRecorder.GetUINeedAtlas(mEquipmentStrengthenDialogPrefab.name);
                m_AtlasTable.PreLoadAtlasTex(depAtlas, delegate()
                {
                    GameObject instDlg = (GameObject)Utility.Instantiate(mEquipmentStrengthenDialogPrefab);
                    instDlg.name = mEquipmentStrengthenDialogPrefab.name;
                    if (instDlg.GetComponent<UIPanel>() != null)
                        Destroy(instDlg.GetComponent<UIPanel>());
                    instDlg.transform.parent = mCommonUIManager.SystemUICameraTransform;
                    mEquipmentStrengthenDialog = instDlg.GetComponent<NvEquipmentStrengthenDialog>();
                    mEquipmentStrengthenDialog.init(mCommonUIManager);
                    mEquipmentStrengthenDialog.mBtnOk.eventOnClick += OnStrengthenOk;
                    mEquipmentStrengthenDialog.mBtnCancel.eventOnClick += OnStrengthenCancel;
                    mEquipmentStrengthenDialog.mBtnEnsure.eventOnClick += OnStrengthenCancel;
                    isOnStrengthenEnsure = false;

                    mEquipmentStrengthenDialog.CloseView();

                    if (callback != null)
                        callback(null);

                });
			}
			else
			{
				if (callback != null)
					callback(null);
			}
		}
		else
		{
			mEquipmentStrengthenDialog.CloseView();
			if (callback != null)
				callback(null);
		}
	}


	/// <summary>
	/// Runs when the pager changes page. Each row is marked LOCKED, STORED or EMPTY from its total
	/// position and its slot's data. The selection, focus and description are cleared because the
	/// rows now hold other items.
	/// </summary>
	void OnPageChange(object sender, EventArgs e)
	{
		NvUIPagerBase table = sender as NvUIPagerBase;

		int pageNo = table.GetCurrPage();
		List<IPageElement> pageItemList = table.GetPageItemList();

		for (int i = 0; i < TABLE_PAGE_MAX; i++)
		{
			NvEquipSlot slot = newEquipInBag[i] as NvEquipSlot;
			if (slot != null)
			{
				// Total position is pageNo * pageMax + i. With pageMax 10, page 1 and row 3 that
				// is 13, so with currSlotCount 12 the row is locked, and with 14 it is usable.
				if (pageNo * table.pageMax + i >= currSlotCount)
				{
					slot.ForceSlotAvailable = false;
				}
				else
				{
					slot.ForceSlotAvailable = true;
				}
			}

			NvUIStoreListItemBase item = listPage.FindElement(
				listPage.PageIndexToTotalIndex(i)) as NvUIStoreListItemBase;
			if (item != null)
			{

				if (pageNo * table.pageMax + i >= currSlotCount)
				{
					item.status = NvUIStoreListItemBase.ITEM_STATUS.LOCKED;
				}
				else
				{
					if (slot != null && slot.mData != null)
					{
						item.status = NvUIStoreListItemBase.ITEM_STATUS.STORED;
					}
					else
					{
						item.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
					}
				}
			}
		}

		if (mSelectedSlot != null)
		{
			mSelectedSlot.ShowHighLightBox(false);
			mSelectedSlot = null;
		}

		if (mLastFocusDeployingSlot != null)
		{
			mLastFocusDeployingSlot.SetFocusVisible(false);
			mLastFocusDeployingSlot = null;
		}

		ClearEquipDisplay();
	}


	/// <summary>
	/// currSlotCount is refreshed from the player on every build. Without an item prefab the pager
	/// is not touched: the list only scrolls back and unlocks before the callback.
	/// </summary>
	void InitStoreBagList(Utility.InstCallBack callback)
	{
		currSlotCount = mCurrentPlayer.equip_slot;

		if (mStoreListItemPrefab != null)
		{
            string[] depAtlas = m_AtlasRecorder.GetUINeedAtlas(mStoreListItemPrefab.name);
            m_AtlasTable.PreLoadAtlasTex(depAtlas, delegate()
            {
                if (listPage == null)
                {
                    // The pager is looked up once and kept in listPage for later builds.
                    listPage = NvUITablePager.GetPager(newEquipTable);
                }
                listPage.gameObject.layer = this.gameObject.layer;
                listPage.elementPrefab = mStoreListItemPrefab;

                // 为避免重复添加委托，加上判断条件
                if (listPage.GetPageItemList().Count == 0)
                {
                    listPage.PageFreshEvt += OnPageChange;
                    listPage.PreInitList(TABLE_PAGE_MAX);
                }

                List<IPageElement> tmpList = listPage.GetPageItemList();

                // Binds page item i to newEquipInBag[i]. The pager must not hold more items than
                // that array has entries. Every item starts EMPTY and available until RefreshList
                // and OnPageChange set the real state.
                for (int i = 0;
                    i < tmpList.Count;
                    i++)
                {
                    NvUIStoreListItemBase newItem = tmpList[i] as NvUIStoreListItemBase;

                    if (newItem != null)
                    {

                        newItem.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
                        newItem.gameObject.layer = this.gameObject.layer;
                        // Puts every transform under the item on this view's layer, not only the
                        // item root.
                        newItem.GetComponentsInChildren<Transform>().ToList().ForEach(delegate(Transform x)
                        {
                            x.gameObject.layer = this.gameObject.layer;
                        });
                        newEquipInBag[i] = newItem.GetComponentInChildren<NvEquipSlot>();
                        newEquipInBag[i].SetInit();
                        //clear data and message...
                        newEquipInBag[i].index = newItem.index = i;

                        newEquipInBag[i].SlotAvailable = true;
                    }
                    else
                    {
                        Utility.DebugLogError("item not  NvUIStoreListItemBase !!");
                    }
                }

                if (callback != null)
                    callback(null);
            });
		}
		else
		{
			mStoreList.resetListPosition();
			mStoreList.LockStatus(false); // scroll back, always unlock the bag scroll.

			if (callback != null)
				callback(null);
		}
    }

    /// <summary>
    /// UIButtonMessage calls this by name on a head click. A click is ignored during a drag, while
    /// Lock is active, or before the list proxy exists. The clicked head loses its mask and the
    /// previous head gets its mask back.
    /// </summary>
    void OnCharaItemSelected(GameObject sender)
    {
		if(mCursorManager.IsDragging)
		{
			return;
		}
		if (mCharaListDataProxy != null && !isLoadAvatar)
        {

            NvCharaHeadItem item = sender.GetComponent<NvCharaHeadItem>();
            item.mMaskIcon.setVisible(false);
            if (m_LastSelectHead != null && m_LastSelectHead != item)
            {
                m_LastSelectHead.mMaskIcon.setVisible(true);
            }
            m_LastSelectHead = item;

            // mCharaIndex changes only inside the callback, after the card data is set. Lock stays
            // on until the avatar's load event calls OnAvatarLoaded.
            SetCharaAttr(mCharaAttrList[item.mCharaID], guild_info, delegate(UnityEngine.Object realobj)
            {
                mCharaIndex = item.mCharaID;
                Lock();
                mAvatarShow.CreateAvatar(mCharaAttrList[mCharaIndex].chara_id, 1, mCharaAttrList[mCharaIndex].rank);
                mEquipDesc.EquipDataVisible(false);
                m_btnFunctionGroup[0].gameObject.SetActive(false);
                m_btnFunctionGroup[1].gameObject.SetActive(false);
                m_btnFunctionGroup[2].gameObject.SetActive(false);

                SetEquipOnField(mCharaAttrList[mCharaIndex].equip);
                SetStoreItemForbid(mCharaAttrList[mCharaIndex].school);

                //old focus set.
                if (mLastFocusDeployingSlot != null)
                {

                    mLastFocusDeployingSlot.SetFocusVisible(false);
                    mLastFocusDeployingSlot = null;
                }

                // last selected update
                if (mSelectedSlot != null)
                {
                    mSelectedSlot.ShowHighLightBox(false);
                }
                if (mLastSelectedDeployingSlot != null)
                {

                    mLastSelectedDeployingSlot.ShowHighLightBox(false);
                    mLastSelectedDeployingSlot = null;
                }
            });
        }
    }

    /// <summary>
    /// Wraps the character list into an object array for the list creator. The completion lambda
    /// calls callback with no null check, so callers must pass one.
    /// </summary>
    private NvUIListCreaterItem GetHeadCreaterItem(Utility.InstCallBack callback)
    {
        NvUIListCreaterItem generatarOrg = new NvUIListCreaterItem();
        object[] dataList = null;
        int num = mCharaAttrList.Count;
        dataList = new object[num];
        for (int i = 0; i < mCharaAttrList.Count; ++i)
        {
            dataList[i] = mCharaAttrList[i];
        }

        generatarOrg.m_CheckPointOffset = 20.0f;
        generatarOrg.m_ProcessInstance = ProcessHeadItemInstance;
        generatarOrg.mdata = dataList;
        generatarOrg.prefab = mCharaheadPrefab;
        generatarOrg.direction = ArrangeDirection.vertical;
        generatarOrg.m_Padding = new Vector2(1, 0);
        generatarOrg.m_MaxLine = 0;
        generatarOrg.m_MaxGCItem = 2;
        generatarOrg.m_UIPanel = mCharaheadList.GetComponent<UIPanel>();
        generatarOrg.m_OnCreateInitOk = () => { callback(null); };
        return generatarOrg;
    }

    /// <summary>
    /// Sets up one created head. args[1] is its position in the data list, which becomes mCharaID.
    /// The click forwarder is added only when missing, so a reused instance keeps the target it
    /// already has. Every head starts masked until it is selected.
    /// </summary>
    private void ProcessHeadItemInstance(GameObject obj, object arg)
    {
        object[] args = arg as object[];
        int index = (int)args[1];

        NvCharaHeadItem item = obj.GetComponent<NvCharaHeadItem>();
        item.transform.parent = mCharaheadList.m_Grid.transform;
        item.transform.localScale = Utility.GetScreenRatio();
        item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, -100);
        UIPanel dlgPanel = item.GetComponent<UIPanel>();
        if (dlgPanel != null)
        {
            UnityEngine.Object.Destroy(dlgPanel);
        }

        UIButtonMessage comp = item.GetComponent<UIButtonMessage>();
        if (comp == null)
        {
            comp = item.gameObject.AddComponent<UIButtonMessage>();
            comp.target = this.gameObject;
            comp.functionName = "OnCharaItemSelected";
        }

        item.mCharaID = index;
        //刚开始都设置为mask那张
        item.mMaskIcon.setVisible(true);
        item.SetStar(mCharaAttrList[index].star, mCharaAttrList[index].star_exp, mCharaAttrList[index].star_exp_max);
        item.SetHeadSprite(mCharaAttrList[index].charaPortrait, Utility.School2SpriteName(mCharaAttrList[index].school));

        //隊長
        item.SetOnTeamVisible(!(mCharaAttrList[index].position == 0));

    }

	/// <summary>
	/// Polls every 0.1 s until the tab animation stops. callback then runs only when the list
	/// creator reports that the items are made.
	/// </summary>
	IEnumerator WaitForInitHeadList(Utility.InstCallBack callback)
	{
		while (m_TabDlg.m_IsPlayAnim)
		{
			yield return new WaitForSeconds(0.1f);
		}

		if (mCharaheadPrefab != null)
        {
            // init.
            NvUIListCreaterItem item = GetHeadCreaterItem(delegate(UnityEngine.Object obj)
            {
                callback(obj);
            });

            mCharaheadList.CreateItems(item);//create
        }
	}

	/// <summary>
	/// Builds the heads once until isRefreshCharaHeadList is cleared. Later calls only reset the
	/// existing items and call back at once. The flag is set even when the prefab is missing.
	/// </summary>
	void BuildCharaHeadList(Utility.InstCallBack callback)
	{
		if (!isRefreshCharaHeadList)
		{
			isRefreshCharaHeadList = true;

			if (mCharaheadPrefab != null)
			{
				StartCoroutine(WaitForInitHeadList(callback));
			}
			else
			{
				WaitForEndForBuildCharaHead(callback);
			}
		}
		else
		{
			WaitForEndForBuildCharaHead(callback);
		}
	}

	/// <summary>
	/// Calls back before resetting the items.
	/// </summary>
	void WaitForEndForBuildCharaHead(Utility.InstCallBack callback)
	{
		if (callback != null)
		{
			callback(null);
		}

		mCharaheadList.ResetAllItem();
	}

	public void OnDlgClose()
	{
		Utility.DebugLogWarning("======> NvEquipmentUISceneView!! OnDlgClose!!!!!");
		TryToClearView();
	}

	/// <summary>
	/// Teardown when the dialog closes. Unlike Apply(false), it destroys both sub-dialogs and the
	/// equipped slot objects. It also drops the references to the avatar show, store list, list
	/// view and mEquipOnField.
	/// </summary>
	void TryToClearView()
	{
		Lock();//先锁住不然点装备 到下一个界面退出武器界面重新进入会出exception...
		unregisterProxy();

		if (mEquipmentStrengthenDialog != null)
		{
			mEquipmentStrengthenDialog.transform.parent = null;
			UnityEngine.Object.Destroy(mEquipmentStrengthenDialog.gameObject);
			mEquipmentStrengthenDialog = null;
		}

		if (mEquipSellDlg != null)
		{
			mEquipSellDlg.transform.parent = null;
			UnityEngine.Object.Destroy(mEquipSellDlg.gameObject);
			mEquipSellDlg = null;
		}

		if(m_listView != null)
		{
			m_listView.SetActiveRecursively(false);
			m_listView = null;
		}

		if (mAvatarShow != null)
		{
			mAvatarShow.setVisible(false);
			mAvatarShow.Clear(true);
			mAvatarShow = null;
		}

		if (mCharaheadList != null)
		{
			mCharaheadList.ResetAllItem();
		}

		if (mStoreList != null)
		{
            mStoreList.ToggleDraggableCamera(false);
			mStoreList.clearList();
			mStoreList = null;
		}

		if (listPage != null)
		{
			listPage.Clear(true);

		}

		if (mEquipOnField != null)
		{
			for (int i = 0; i < mEquipOnField.Length; i++)
			{
				if (mEquipOnField[i] != null)
				{
					UnityEngine.Object.Destroy(mEquipOnField[i].gameObject);
				}
			}
			mEquipOnField = null;
		}
	}

	#region do strengthen

	/// <summary>
	/// False when the shown item's cost is 0, which DisplayEquipData takes as fully strengthened
	/// and shows only the third button.
	/// </summary>
	bool mEnchantDisplayFlag = true;

	/// <summary>
	/// mCurrentEquipID is 0 until SetEquipDataDisplay records a shown item, so nothing opens before
	/// a selection. The dialog's name comes from equipDict under the equip_id string, and
	/// mSelectedSlot must be set.
	/// </summary>
	void OnSell()
	{
		InitEquipSellDlg(delegate(UnityEngine.Object obj)
		{
			// prevent double click top close this dailog when this loading.
			if (NvCursorManager.getInstance().IsDragging)
			{
				return;
			}

			if (mCurrentEquipID != 0)
			{
				NvPlayerData.NvEquipAttrData data = mSelectedSlot.mData;
				NvPlayerData.NvEquipAttrData data2 = null;

				if (mLastDroppedSlot != null)
				{
					data2 = mLastDroppedSlot.mData;
				}

				if (data == null && data2 != null)
				{
					data = data2.Clone();
				}

				NvItemInfo itemInfo = new NvItemInfo();
				itemInfo.itemName = equipDict["" + data.equip_id].name;
				itemInfo.iconName = data.iconName;
				itemInfo.itemPrice = data.sell_price;
				itemInfo.iconScale = this.itemIconScale;
				itemInfo.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");

				mEquipSellDlg.Play(itemInfo, data.rank);
			}
		});
	}

	/// <summary>
	/// Locks while the dialog loads, and the drag and not-enough-money exits unlock again. An
	/// affordable item sends the preview request with third argument 1. isGetEquipStrengthenResult
	/// makes the reply open the dialog.
	/// </summary>
	void OnEnchant()
	{
		Lock();
		InitEquipmentStrengthenDialogPrefab(delegate(UnityEngine.Object obj)
		{
			// prevent double click top close this dailog when this loading.
			if (NvCursorManager.getInstance().IsDragging)
			{
				Unlock();
				return;
			}

			if (mCurrentEquipID != 0)
			{
				NvPlayerData.NvEquipAttrData data = mSelectedSlot.mData;
				NvPlayerData.NvEquipAttrData data2 = null;
				if (mLastDroppedSlot != null)
				{
					data2 = mLastDroppedSlot.mData;
				}
				if (data == null && data2 != null)
				{
					data = data2.Clone();
				}

				// With cost 500 and money 300 the request is not sent, and the message shows the
				// localized text followed by 500.
				if (data.cost > mCurrentPlayer.money)
				{
					Unlock();
					string confirmText = mLocalMgr.GetValue("MsgError_NotEnoughGoldEquip") + data.cost;
					mCommonUIManager.showMessageBox(confirmText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null,false,true);
				}
				else
				{
					mCharaEquipStrengthenProxy.RequestCharaEquipStrengthen(mCurrentEquipID, mCurrentEquipRegDate, 1);
					mStrengthenID = 1;
					isGetEquipStrengthenResult = true;
					Lock();
				}
			}
		});
	}

	/// <summary>
	/// Applies server replies, chosen by the message id cast to a network command. Each equipment
	/// branch sets isCache false so the next open refetches, and then unlocks.
	/// </summary>
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		switch ((NetworkUtils.ENetworkCmd)msgId)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                LoadListData();
				break;
			// Put-on reply: the equipped item takes its icon from resource entry "0" of its id.
			// The character entry is updated and the bag count drops by one.
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_PUT_ON:
				mStoreList.DraggableCameraEnable(true);

				NvPlayerData.NvEquipAttrData data = mCharaEquipPutOnProxy.Equip.Clone();
				if (resource.ContainsKey("" + data.equip_id))
				{
					string iconName = resource["" + data.equip_id]["0"].res_filename;
					data.iconName = iconName;
				}
				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].SetEquipChangeData(mCharaAttrList[mCharaIndex], data, true);

				SetCharaAttr(mCharaAttrList[mCharaIndex], guild_info);
				mCurrentPlayer.equip_in_bag--;

				for (int i = 0; i < mEquipOnField.Length; i++)
				{
					mEquipOnField[i].Show();
				}
				// Only the focus of the slot that received the item is cleared, using equip_type -
				// 1.
				mEquipOnField[data.equip_type - 1].SetFocusVisible(false);
				mEquipDesc.EquipDataVisible(false);

				#region set data for put off 
				// After a drag exchange, mLastDragSlot is the bag row involved. It receives the
				// item the message reports as taken off, or is emptied when none came back.
				if (mLastDragSlot != null)
				{
					MsgCharaEquipPutOn msgData = msgObj as MsgCharaEquipPutOn;
					NvPlayerData.NvEquipAttrData oldData = null;
					if (msgData != null)
					{
						oldData = msgData.old_equip;
					}
					if (oldData != null)
					{
						if (resource.ContainsKey("" + oldData.equip_id))
						{
							string iconName = resource["" + oldData.equip_id]["0"].res_filename;
							oldData.iconName = iconName;
						}
						listPage.SetContext(listPage.PageIndexToTotalIndex(mLastDragSlot.index), oldData);
					}
					else
					{
                        listPage.SetContext(listPage.PageIndexToTotalIndex(mLastDragSlot.index), null);
					}
					mLastDragSlot = null;
				}

				m_btnFunctionGroup[0].gameObject.SetActive(false);
				m_btnFunctionGroup[1].gameObject.SetActive(false);
				m_btnFunctionGroup[2].gameObject.SetActive(false);

				if(mTutorial!=null)
					mTutorial.TutorialChkInside("EquipUI");
				#endregion

				mSoundController.PlaySe("se_put", false);

				//prepare for data changed action.
				isCache = false;
				Unlock();
				break;
			// Take-off reply: relies on mDropSlot from OnEquipOnDrop. The removed item is written
			// back to the recorded bag row as a clone, and the bag count rises by one.
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_TAKE_OFF:
				mStoreList.DraggableCameraEnable(true);

				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].SetEquipChangeData(mCharaAttrList[mCharaIndex], mCharaEquipTakeOffProxy.Equip, false);
				SetCharaAttr(mCharaAttrList[mCharaIndex], guild_info);
				mCurrentPlayer.equip_in_bag++;

                listPage.SetContext(listPage.PageIndexToTotalIndex(mDropSlot.index), mDropSlot.mData.Clone());

				mEquipOnField[mDropSlot.mData.equip_type - 1].SetFocusVisible(false);
				mEquipDesc.EquipDataVisible(false);
				m_btnFunctionGroup[0].gameObject.SetActive(false);
				m_btnFunctionGroup[2].gameObject.SetActive(false);
				m_btnFunctionGroup[1].gameObject.SetActive(false);
				//prepare for data changed action.
				isCache = false;
				Unlock();
				break;
			// Shop-sell reply: selling an equipped item removes it from the character, and selling
			// a bag item lowers the bag count. Either way the selected slot loses its icon,
			// highlight and data.
			case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL:
				// this from put on equipment
				if (mSelectedSlot is NvEquipDeployingSlot)
				{
					NvPlayerData.NvEquipAttrData tmpData = mSelectedSlot.mData.Clone();
					mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].SetEquipChangeData(mCharaAttrList[mCharaIndex], tmpData, false);
					SetCharaAttr(mCharaAttrList[mCharaIndex], guild_info);
					(mSelectedSlot as NvEquipDeployingSlot).ImgType.setVisible(true);
				}
				else if (mSelectedSlot is NvEquipSlot)
				{
					((NvEquipSlot)mSelectedSlot).SetForbidVisible(false);
					mEquipOnField[mSelectedSlot.mData.equip_type - 1].SetFocusVisible(false);

					mCurrentPlayer.equip_in_bag--;
				}
				mEquipDesc.EquipDataVisible(false);
				m_btnFunctionGroup[0].gameObject.SetActive(false);
				m_btnFunctionGroup[2].gameObject.SetActive(false);
				m_btnFunctionGroup[1].gameObject.SetActive(false);
				mSelectedSlot.ImgItemIcon.setVisible(false);
				mSelectedSlot.ShowHighLightBox(false);
				mSelectedSlot.mData = null;

				//prepare for data changed action.
				isCache = false;
				Unlock();
				break;
			// Strengthen replies come in two phases, chosen by isGetEquipStrengthenResult. True is
			// the preview reply from a request with argument 1, which fills and opens the dialog.
			// False is the confirm reply from OnStrengthenOk, which applies the new data.
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_STRENGTHEN:
				if (mCharaEquipStrengthenProxy.isSuccess)
				{
					if (isGetEquipStrengthenResult)
					{
						isGetEquipStrengthenResult = false;
						NvPlayerData.NvEquipAttrData tmpData = mSelectedSlot.mData;
						NvPlayerData.NvEquipAttrData tmpData2 = null;
						if (mLastDroppedSlot != null)
						{
							tmpData2 = mLastDroppedSlot.mData;
						}
						if (tmpData == null && tmpData2 != null)
						{
							tmpData = tmpData2.Clone();
							mSelectedSlot.mData = tmpData2.Clone();
						}

						NvPlayerData.NvEquipAttrData tmpData1 = mCharaEquipStrengthenProxy.EquipData;

						mEquipDesc.SetEquipStrengthenDisplayData(mLocalMgr, tmpData, tmpData1);

						NvEquipmentStrengthenInfo itemInfo = new NvEquipmentStrengthenInfo();
						itemInfo.equipName = equipDict["" + tmpData1.equip_id].name;
						itemInfo.rank = tmpData1.rank;
						itemInfo.curLv = tmpData.equip_lv;
						itemInfo.newLv = tmpData1.equip_lv;
						itemInfo.coinName = mLocalMgr.GetValue("CostCoin") + mLocalMgr.GetValue("Colon");
						// With cost 200 and CostRate 0.8 the coin text is "200     160": the full
						// price, then the rate-adjusted price truncated to int. A cost of 0 marks
						// the item as at max.
						string szCoinValue = "" + tmpData.cost;
						if(tmpData.cost == 0)
						{
							itemInfo.isMax = true;
						}
						else
						{
							itemInfo.isMax = false;
						}
						// Any rate other than exactly 1f counts as having a rate.
						itemInfo.HasRate = mCharaEquipStrengthenProxy.CostRate == 1f ? false : true;
						if (itemInfo.HasRate)//if has rate 
						{
							szCoinValue = "" + tmpData.cost + "     " + (int)(tmpData.cost * mCharaEquipStrengthenProxy.CostRate);
						}
						itemInfo.coinNum = szCoinValue;
						itemInfo.iconName = tmpData.iconName;
						itemInfo.iconScale = this.itemIconScale;

						//here to add info
						itemInfo.m_EquipBaseAttr = mEquipDesc._equipBaseAttr;
						itemInfo.m_EquipWXAttr = mEquipDesc._equipWXAttr;

						mEquipmentStrengthenDialog.Play(itemInfo);
						isPopUpStrengthenDlg = true;
					}
					else if (!isGetEquipStrengthenResult)
					{
						NvPlayerData.NvEquipAttrData nexData = mCharaEquipStrengthenProxy.EquipData.Clone();

						NvPlayerData.NvEquipAttrData lastData = mSelectedSlot.mData;
						NvPlayerData.NvEquipAttrData tmpData2 = null;
						if (mLastDroppedSlot != null)
						{
							tmpData2 = mLastDroppedSlot.mData;
						}
						if (lastData == null && tmpData2 != null)
						{
							lastData = tmpData2.Clone();
						}
						// Merges the old slot data with the returned item. For an equipped slot
						// the old item is removed from the character and the new one added before
						// the card is refreshed.
						mSelectedSlot.mData = mSelectedSlot.SetSlotBaseData(lastData, nexData);
						if (mSelectedSlot is NvEquipDeployingSlot)
						{
							mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].SetEquipChangeData(mCharaAttrList[mCharaIndex], lastData, false);
							mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].SetEquipChangeData(mCharaAttrList[mCharaIndex], nexData, true);
							SetCharaAttr(mCharaAttrList[mCharaIndex], guild_info);

							// The character's equipment is keyed by the equip_type string, and its
							// icon name is copied from the updated slot.
							mCharaAttrList[mCharaIndex].equip["" + mSelectedSlot.mData.equip_type].iconName = mSelectedSlot.mData.iconName;
						}

						if (mSelectedSlot is NvEquipSlot)
						{
							// A bag item is compared with the focused equipped item only when that
							// slot exists and holds data.
							if (mLastFocusDeployingSlot != null && mLastFocusDeployingSlot.mData == null)
							{
								ApplyDescription(mSelectedSlot.mData);
							}
							else if (mLastFocusDeployingSlot == null)
							{
								ApplyDescription(mSelectedSlot.mData);
							}
							else
							{
								ApplyDescription(mSelectedSlot.mData, mLastFocusDeployingSlot.mData);
							}
						}
						else if (mSelectedSlot is NvEquipDeployingSlot)
						{
							ApplyDescription(mSelectedSlot.mData);
						}

						//prepare for data changed action.
						isCache = false;

						Unlock();

						// Set by OnStrengthenOk. The animation's finish callback later calls
						// OnStrengthenUpdateInfo.
						if (isOnStrengthenEnsure)
						{
							isOnStrengthenEnsure = false;
							EnchantAni();
						}
					}

				}
				else if (!mCharaEquipStrengthenProxy.isSuccess)
				{
					OnStrengthenFailedMsgFunction();
				}
				break;
		}
	}

	/// <summary>
	/// UI To up strengthenInfo
	/// </summary>
	void OnStrengthenUpdateInfo()
	{
		// Runs after the strengthen animation. At cost 0 the dialog shows the new item as max on
		// both sides. If the next step is affordable, a new preview is requested and the dialog
		// locked until its reply. Otherwise the dialog closes.
		if (mSelectedSlot.mData.cost == 0)//max 强化等级时
		{
			NvPlayerData.NvEquipAttrData nexData = mCharaEquipStrengthenProxy.EquipData.Clone();
			NvPlayerData.NvEquipAttrData srcData = mSelectedSlot.mData;
			mEquipDesc.SetEquipStrengthenDisplayData(mLocalMgr, nexData, nexData);

			NvEquipmentStrengthenInfo itemInfo = new NvEquipmentStrengthenInfo();
			itemInfo.equipName = equipDict["" + nexData.equip_id].name;
			itemInfo.rank = nexData.rank;
			itemInfo.curLv = nexData.equip_lv;
			itemInfo.newLv = nexData.equip_lv;
			itemInfo.coinName = mLocalMgr.GetValue("CostCoin") + mLocalMgr.GetValue("Colon");
			string szCoinValue = "" + (int)(nexData.cost * mCharaEquipStrengthenProxy.CostRate);
			if (nexData.cost == 0)
			{
				itemInfo.isMax = true;
				itemInfo.strMax = mLocalMgr.GetValue("StrMax");
			}
			else
			{
				itemInfo.isMax = false;
			}
			itemInfo.HasRate =  mCharaEquipStrengthenProxy.CostRate == 1f ? false : true;
			itemInfo.coinNum = szCoinValue;
			itemInfo.iconName = srcData.iconName;
			itemInfo.iconScale = this.itemIconScale;
			
			//here to add info
			itemInfo.m_EquipBaseAttr = mEquipDesc._equipBaseAttr;
			itemInfo.m_EquipWXAttr = mEquipDesc._equipWXAttr;

			mEquipmentStrengthenDialog.Play(itemInfo);
			isPopUpStrengthenDlg = true;
		}
		else if (mSelectedSlot.mData.cost <= mCurrentPlayer.money)
		{
			mCurrentEquipID = mSelectedSlot.mData.equip_id;
			mCurrentEquipRegDate = mSelectedSlot.mData.reg_date;
			mCharaEquipStrengthenProxy.RequestCharaEquipStrengthen(mCurrentEquipID, mCurrentEquipRegDate, 1);
			mStrengthenID = 1;
			isGetEquipStrengthenResult = true;
			Lock();
			mEquipmentStrengthenDialog.LockStatus(true);
		}
		else
		{
			mEquipmentStrengthenDialog.LockStatus(false);
			mEquipmentStrengthenDialog.CloseView();
		}
	}

	/// <summary>
	/// A message appears only when no strengthen dialog was shown and the last request was a
	/// preview (mStrengthenID 1). One error code gets the not-enough-gold text with the item's
	/// cost, and any other error shows the server's text.
	/// </summary>
	void OnStrengthenFailedMsgFunction()
	{
		mEquipmentStrengthenDialog.CloseView();

		Unlock();

		if (!isPopUpStrengthenDlg && mStrengthenID == 1)
		{
			if (mCharaEquipStrengthenProxy.ErrorCode == 720033)
			{
				string confirmText = mLocalMgr.GetValue("MsgError_NotEnoughGoldEquip") + mSelectedSlot.mData.cost;
				mCommonUIManager.showMessageBox(confirmText, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null,false,true);
			}
			else
			{
				string errorMsg = mCharaEquipStrengthenProxy.ErrorMsg;
				mCommonUIManager.showMessageBox(errorMsg, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
			}
		}
		isPopUpStrengthenDlg = false;
	}

	void LoadListData()
	{
        StartCoroutine(WaitForLoadListData());
    }

    /// <summary>
    /// Fills both this view and the static cache from the list proxy and sets isCache, so the next
    /// registerProxy reads the cache. It then waits for the avatar before building the heads.
    /// </summary>
    IEnumerator WaitForLoadListData()
    {
        isCache = true;
        // set cache data.
        NvEquipCraftUITab.mEquipListDataCache = new NvCharaListDataCache();
        mCharaAttrList.Clear();
        NvEquipCraftUITab.mEquipListDataCache.mCharaList.Clear();
        foreach (NvPlayerData.NvCharaAttrData item in mCharaListDataProxy.CharaList)
        {
            mCharaAttrList.Add(item);
            NvEquipCraftUITab.mEquipListDataCache.mCharaList.Add(item);
        }
        mPetsOnField.Clear();
        foreach (NvPlayerData.NvPetAttrData pet in mCharaListDataProxy.PetList)
        {
            if (pet.position > 0)
            {
                mPetsOnField.Add(pet);
            }
        }
        guild_info = mCharaListDataProxy.GuildInfo;

        UpdateEquipDict_Res(mCharaListDataProxy.CharaDict, mCharaListDataProxy.CharaRes);

        NvEquipCraftUITab.mEquipListDataCache.mCharaDict.Clear();
        foreach (KeyValuePair<string, DictItem> data1 in mCharaListDataProxy.CharaDict)
        {
            NvEquipCraftUITab.mEquipListDataCache.mCharaDict.Add(data1.Key, data1.Value);
        }
        NvEquipCraftUITab.mEquipListDataCache.mCharaRes.Clear();
        foreach (KeyValuePair<string, Dictionary<string, CommonRes>> data2 in mCharaListDataProxy.CharaRes)
        {
            NvEquipCraftUITab.mEquipListDataCache.mCharaRes.Add(data2.Key, data2.Value);
        }

        while (!mAvatarShow.IsCreatOk())
        {
            yield return new WaitForSeconds(0.03f);
        }

        BuildCharaHeadList(WaitForSetCharaAttr);
    }
    /// <summary>
    /// Acts as a click on the head with key 0, once per load, so a character is selected when the
    /// screen opens.
    /// </summary>
    void SetCharaSelectOne()
    {
        if (m_selectDefaultOne)
        {
            m_selectDefaultOne = false;

            mCharaheadList.Lock(false);

            OnCharaItemSelected(mCharaheadList.m_AllItemDict[0].gameObject);
        }
    }
    /// <summary>
    /// Fresh-data path: shows character 0 and fills the bag from the proxy. The cache's bag gets
    /// clones of non-null entries, indexed by the cache array's length, so the proxy array must be
    /// at least that long.
    /// </summary>
    void WaitForSetCharaAttr(UnityEngine.Object instobj)
    {
        mCharaheadList.Lock(false);

        // first load, fake click the 0
        m_selectDefaultOne = true;

        SetCharaAttr(mCharaAttrList[0], guild_info, delegate(UnityEngine.Object realobj)
        {
            mCardProtrait.OnCardBackInit();
            SetEquipInNewBagTable(mCharaListDataProxy.EquipInBag);
            for (int i = 0; i < NvEquipCraftUITab.mEquipListDataCache.mEquipInBag.Length; i++)
            {
                NvEquipCraftUITab.mEquipListDataCache.mEquipInBag[i] = null;
                if (mCharaListDataProxy.EquipInBag[i] != null)
                {
                    NvEquipCraftUITab.mEquipListDataCache.mEquipInBag[i] = mCharaListDataProxy.EquipInBag[i].Clone();
                }
            }
            NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.Clear();
            foreach (KeyValuePair<string, int> data in mCharaListDataProxy.EquipCollection)
            {
                NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.Add(data.Key, data.Value);
            }

            Unlock();

            if (mTutorial != null)
                mTutorial.TutorialChkInside("EquipUI");

            SetCharaSelectOne();
        });
    }

    /// <summary>
    /// Cache path: clears isRefreshCharaHeadList so the heads are rebuilt, and locks until
    /// WaitForSetCharaAttr2 unlocks. guild_info and mPetsOnField are not read from the cache and
    /// keep this instance's last values.
    /// </summary>
    void ReadCache2Data()
    {
        isRefreshCharaHeadList = false;
        Lock();
        mCharaAttrList.Clear();
        foreach (NvPlayerData.NvCharaAttrData item in NvEquipCraftUITab.mEquipListDataCache.mCharaList)
        {
            mCharaAttrList.Add(item);
        }
        UpdateEquipDict_Res(NvEquipCraftUITab.mEquipListDataCache.mCharaDict, NvEquipCraftUITab.mEquipListDataCache.mCharaRes);
        BuildCharaHeadList(WaitForSetCharaAttr2);
    }

    /// <summary>
    /// Same as WaitForSetCharaAttr, but the bag comes from the cached array and the cache is left
    /// unchanged.
    /// </summary>
    void WaitForSetCharaAttr2(UnityEngine.Object obj)
    {
        mCharaheadList.Lock(false);
        // first load, fake click the 0
        m_selectDefaultOne = true;

        SetCharaAttr(mCharaAttrList[0], guild_info, delegate(UnityEngine.Object realobj)
        {
            mCardProtrait.OnCardBackInit();
            SetEquipInNewBagTable(NvEquipCraftUITab.mEquipListDataCache.mEquipInBag);
            Unlock();
            SetCharaSelectOne();
        });
    }

    /// <summary>
    /// Every failed reply only lifts Lock. Slots and lists keep whatever local changes they have.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Unlock();
    }


    /// <summary>
    /// Gets each proxy once, by id, from the current player. The other proxies are fetched only
    /// after the list proxy exists.
    /// </summary>
    void InternalInit()
    {
        if (mCurrentPlayer != null && mCharaListDataProxy == null)
        {
            mCharaListDataProxy = mCurrentPlayer.GetProxy(4) as NvCharaListDataProxy;
        }
        if (mCurrentPlayer != null && mCharaListDataProxy != null && mCharaEquipPutOnProxy == null)
        {
            mCharaEquipPutOnProxy = mCurrentPlayer.GetProxy(7) as NvCharaEquipPutOnProxy;

        }
        if (mCurrentPlayer != null && mCharaListDataProxy != null && mCharaEquipTakeOffProxy == null)
        {
            mCharaEquipTakeOffProxy = mCurrentPlayer.GetProxy(8) as NvCharaEquipTakeOffProxy;

        }
        if (mCurrentPlayer != null && mCharaListDataProxy != null && mShopProxy == null)
        {
            mShopProxy = mCurrentPlayer.GetProxy(23) as NvShopProxy;

        }
        if (mCurrentPlayer != null && mCharaListDataProxy != null && mCharaEquipStrengthenProxy == null)
        {
            mCharaEquipStrengthenProxy = mCurrentPlayer.GetProxy(10) as NvCharaEquipStrengthenProxy;

        }
        registerProxy();
    }

	/// <summary>
	/// Each proxy gets this view under its own message id. The list proxy also starts loading: a
	/// server request with Lock when there is no cache, or the cache reader coroutine, started by
	/// name.
	/// </summary>
	void registerProxy()
	{
		if (mCharaListDataProxy != null)
		{
			mCharaListDataProxy.RegisterPlayerDataListener(60001u, this);

			if (!isCache)
			{
				mCharaListDataProxy.RequestCharaListdata(mCurrentPlayer.playerId.ToString());
				isRefreshCharaHeadList = false;
				Lock();
			}
            else if(isCache)
            {
                StartCoroutine("AsyncReadCache2Data");
            }
		}
		if (mCharaEquipPutOnProxy != null)
		{
			mCharaEquipPutOnProxy.RegisterPlayerDataListener(60004u, this);
		}
		if (mCharaEquipTakeOffProxy != null)
		{
			mCharaEquipTakeOffProxy.RegisterPlayerDataListener(60005u, this);
		}
		if (mShopProxy != null)
		{
			mShopProxy.RegisterPlayerDataListener(70002u, this);
		}
		if (mCharaEquipStrengthenProxy != null)
		{
			mCharaEquipStrengthenProxy.RegisterPlayerDataListener(60007u, this);
		}
	}

	/// <summary>
	/// Mirrors registerProxy with the same ids, so Apply(false) and TryToClearView stop all replies
	/// to this view.
	/// </summary>
	void unregisterProxy()
	{
		if (mCharaListDataProxy != null)
		{
			mCharaListDataProxy.UnregisterPlayerDataListener(60001u, this);
		}
		if (mCharaEquipPutOnProxy != null)
		{
			mCharaEquipPutOnProxy.UnregisterPlayerDataListener(60004u, this);
		}
		if (mCharaEquipTakeOffProxy != null)
		{
			mCharaEquipTakeOffProxy.UnregisterPlayerDataListener(60005u, this);
		}
		if (mShopProxy != null)
		{
			mShopProxy.UnregisterPlayerDataListener(70002u, this);
		}
		if (mCharaEquipStrengthenProxy != null)
		{
			mCharaEquipStrengthenProxy.UnregisterPlayerDataListener(60007u, this);
		}
	}
	#region 20121018
	/// <summary>
	/// Starts WaitSetCharaAttr, and callback is optional.
	/// </summary>
	void SetCharaAttr(NvPlayerData.NvCharaAttrData data, CharaGuildInfo guildInfo, Utility.InstCallBack callback = null)
	{
		StartCoroutine(WaitSetCharaAttr(data, guildInfo, callback));
	}

	/// <summary>
	/// Waits for the avatar, then takes the portrait and background scripts from it once. Records
	/// the character id and reg date that put-on and take-off requests send, and pushes school and
	/// level into the equipped slots. The bag slots are updated after waiting for m_IsBagInit. The
	/// callback always receives null.
	/// </summary>
	IEnumerator WaitSetCharaAttr(NvPlayerData.NvCharaAttrData data, CharaGuildInfo guildInfo, Utility.InstCallBack callback)
	{
		GameObject realobj = null;

        while (!mAvatarShow.IsCreatOk())
            yield return new WaitForSeconds(0.03f);

        if (mCardProtrait == null)
        {
            mCardProtrait = mAvatarShow.AvatarConverScript as NvCardProtrait;
            mCardProtrait.OnCardBackInit();
        }
        if (mCardBG == null)
        {
            mCardBG = mAvatarShow.AvatarBGScript as NvCardBG;
        }

        if (mCardProtrait != null)
        {
            mCardProtrait.SetAttr(mCurrentPlayer, data, mPetsOnField.ToArray(), guildInfo);
            mCardProtrait.playerChatBt.SetActive(false);
        }
        if (mCardBG != null)
        {
            mCardBG.SetRank(data.rank);
        }
		if (!mAvatarShow.m_Avatarvis)
		{
			mAvatarShow.setVisible(true);
		}

        mCurrentCharaID = data.chara_id;
        mCurrentCharaRegDate = data.reg_date;

        foreach (NvEquipDeployingSlot slot in mEquipOnField)
        {
            slot.mCharaSchool = data.school;
            slot.mCharaLv = data.chara_lv;
        }

		while (!m_IsBagInit)
			yield return new WaitForSeconds(0.03f);

        foreach (var slot in newEquipInBag)
        {
            slot.mCharaSchool = data.school;
            slot.mCharaLv = data.chara_lv;
        }
		if (callback != null)
		{
			callback(realobj);
		}
	}
	#endregion

	/// <summary>
	/// Empties all four slots first, so a slot with no matching key is hidden. A null dictionary
	/// hides all four.
	/// </summary>
	void SetEquipOnField(Dictionary<string, NvPlayerData.NvEquipAttrData> EquipDict)
	{
		for (int i = 0; i < mEquipOnField.Length; i++)
		{
			mEquipOnField[i].mData = null;
		}

		for (int i = 0; i < mEquipOnField.Length; i++)
		{
			if (EquipDict != null)
			{
				if (EquipDict.ContainsKey("" + (i + 1)))
				{
					NvPlayerData.NvEquipAttrData dataa = EquipDict["" + (i + 1)];
					if (dataa == null)
					{
						Utility.DebugLogError("===>>>> data ==null");
					}
					ApplyDeployingEquipOnField(dataa, mEquipOnField[i]);
				}
				else
				{
					ApplyDeployingEquipOnField(null, mEquipOnField[i]);
				}
			}
			else if (EquipDict == null)
			{
				ApplyDeployingEquipOnField(null, mEquipOnField[i]);
			}
		}
	}

	/// <summary>
	/// Level and school come from mCharaAttrList[mCharaIndex], so mCharaIndex must already point at
	/// the shown character.
	/// </summary>
	void ApplyDeployingEquipOnField(NvPlayerData.NvEquipAttrData data, NvEquipDeployingSlot slot)
	{
		if (data != null)
		{
			slot.Show(data);
		}
		else
		{
			slot.Hide();
		}

		slot.ShowHighLightBox(false);
		slot.Lock(false);

		slot.mCharaLv = mCharaAttrList[mCharaIndex].chara_lv;
		slot.mCharaSchool = mCharaAttrList[mCharaIndex].school;
	}

	/// <summary>
	/// The school argument is not read here. Each bag slot updates its own forbid marker.
	/// </summary>
	void SetStoreItemForbid(int school)
	{
		for (int i = 0; i <newEquipInBag.Length; ++i)
		{
            newEquipInBag[i].SetForbidVisible();
		}
	}

	/// <summary>
	/// Pushes the whole array into the pager and sets the bag count to its non-null entries. For
	/// example, an array of 30 with 7 items gives equip_in_bag 7.
	/// </summary>
	private void SetEquipInNewBagTable(NvPlayerData.NvEquipAttrData[] srcList)
	{
        listPage.RefreshList(srcList.ToList<IPageElementContext>());

        foreach (NvEquipSlot slot in newEquipInBag)
        {
	        slot.SetForbidVisible();
        }

	    var result = srcList.ToList();
        result.RemoveAll(item => item == null);
	    mCurrentPlayer.equip_in_bag = result.Count;
	}

    /// <summary>
    /// Records the id and reg date that sell and strengthen requests use, and a cost of 0 clears
    /// mEnchantDisplayFlag.
    /// </summary>
    private void SetEquipDataDisplay(NvPlayerData.NvEquipAttrData data, NvPlayerData.NvEquipAttrData onFieldData = null)
    {
        mEquipDesc.SetEquipDataDisplay(mLocalMgr, data, equipDict, onFieldData);
        mCurrentEquipID = data.equip_id;
        mCurrentEquipRegDate = data.reg_date;
        if (data.cost == 0)
        {
            mEnchantDisplayFlag = false;
        }
        else
        {
            mEnchantDisplayFlag = true;
        }
    }

    private void ClearEquipDisplay()
    {
        mEquipDesc.ClearEquipDisplay();

        m_btnFunctionGroup[0].SetActive(false);
        m_btnFunctionGroup[2].SetActive(false);
        m_btnFunctionGroup[1].SetActive(false);
    }

    /// <summary>
    /// Takes level and school from equipped slot 0 because WaitSetCharaAttr gives every equipped
    /// slot the same character values.
    /// </summary>
    private void DisplayEquipData()
    {
        if (mEnchantDisplayFlag)
        {
            m_btnFunctionGroup[0].SetActive(true);
            m_btnFunctionGroup[1].SetActive(true);
            m_btnFunctionGroup[2].SetActive(false);
        }
        else
        {
            m_btnFunctionGroup[0].gameObject.SetActive(false);
            m_btnFunctionGroup[1].gameObject.SetActive(false);
            m_btnFunctionGroup[2].gameObject.SetActive(true);
        }
        mEquipDesc.DisplayEquipData(mLocalMgr, mEquipOnField[0].mCharaLv, mEquipOnField[0].mCharaSchool);


    }
    #endregion

    /// <summary>
    /// Slots inside a bag row are checked first. A LOCKED row opens the slot purchase, and an item
    /// focuses the equipped slot of its type. Clicking an equipped slot clears that focus. A slot
    /// with data then becomes the selected, highlighted slot, and its description is compared with
    /// the focused item when there is one.
    /// </summary>
    void OnEquipSlotSelected(object sender, object context)
    {
        //此方法一定执行窃的目的是要知道装备的哪一个slot被按下...也就能知道现在UI操作区的装备是要装备还是要仓库的呢...
        NvTutorial tt = NvTutorialManager.getInstance().CurrentTutorial;
        if (tt != null)
        {
            tt.TutorialCancleStrengthBt();
        }

        NvEquipSlotBase data = sender as NvEquipSlotBase;
        Transform tra = data.transform.parent;//由NvUIStoreListItemBase下segment的信息决定要不要移动...

        //锁显示部分
        if (tra.GetComponent<NvUIStoreListItemBase>() != null)
        {
            NvUIStoreListItemBase segment = tra.GetComponent<NvUIStoreListItemBase>();
            if (segment.status == NvUIStoreListItemBase.ITEM_STATUS.LOCKED)
            {
                CallBuy(0);
                return;
            }
            if (segment.status == NvUIStoreListItemBase.ITEM_STATUS.EMPTY && data.mData == null)
            {
                mEquipDesc.EquipDataVisible(false);
                m_btnFunctionGroup[0].SetActive(false);
                m_btnFunctionGroup[2].SetActive(false);
                m_btnFunctionGroup[1].SetActive(false);

                if (mLastFocusDeployingSlot != null)
                {
                    mLastFocusDeployingSlot.SetFocusVisible(false);
                    mLastFocusDeployingSlot = null;
                }
            }

            if (data.mData != null)
            {
                if (tt != null)
                    tt.TutorialStrength(E_TUTORIAL_SUB_STEP.STEP_11_3_CLICK_STRENGTHEN);

                mEquipOnField[data.mData.equip_type - 1].SetFocusVisible(true);
                //上一次焦点跟当前的不符合时 上次取消
                if (mLastFocusDeployingSlot != null && mLastFocusDeployingSlot.mEquipType != data.mData.equip_type)
                {
                    mLastFocusDeployingSlot.SetFocusVisible(false);
                    mLastFocusDeployingSlot = null;
                }

                mLastFocusDeployingSlot = mEquipOnField[data.mData.equip_type - 1];
            }

        }

        if (data.GetComponent<NvEquipDeployingSlot>() != null)
        {
            if (data.mData == null)
            {
                mEquipDesc.EquipDataVisible(false);
                m_btnFunctionGroup[0].gameObject.SetActive(false);
                m_btnFunctionGroup[2].gameObject.SetActive(false);
                m_btnFunctionGroup[1].gameObject.SetActive(false);
            }

            if (mLastFocusDeployingSlot != null)
            {
                mLastFocusDeployingSlot.SetFocusVisible(false);
                mLastFocusDeployingSlot = null;
            }
        }


        if (mLastSelectedDeployingSlot != null)
        {
            mLastSelectedDeployingSlot.ShowHighLightBox(false);
            mLastSelectedDeployingSlot = null;
        }




        if (data.HasData && data.mData != null)
        {
            if (data is NvEquipSlot)
            {
                if (mLastFocusDeployingSlot != null && mLastFocusDeployingSlot.mData == null)
                {
                    ApplyDescription(data.mData);
                }
                else
                {
                    ApplyDescription(data.mData, mLastFocusDeployingSlot.mData);
                }
            }
            else if (data is NvEquipDeployingSlot)
            {
                ApplyDescription(data.mData);
            }

            mSelectedSlot = data;
            mLastSelectedDeployingSlot = data;
            mLastSelectedDeployingSlot.ShowHighLightBox(true);

            // equiment sound here.
            mSoundController.PlaySe("se_choose", false);
        }
    }

    /// <summary>
    /// Clears the earlier focus and highlight, shows the dragged item's description and makes it
    /// the selected slot. The tab stays locked until a drop handler runs.
    /// </summary>
    void OnEquipSlotBeginDrag(object sender, object context)
    {
		LockTab(true);
        //拖拽也要知道是哪一个slot
        if (sender != null)
        {
            NvEquipSlotBase data = sender as NvEquipSlotBase;

            if (mLastFocusDeployingSlot != null)
            {
                mLastFocusDeployingSlot.SetFocusVisible(false);
                mLastFocusDeployingSlot = null;
            }

            if (mLastSelectedDeployingSlot != null)
            {
                mLastSelectedDeployingSlot.ShowHighLightBox(false);
                mLastSelectedDeployingSlot = null;
            }


            if (data.mData != null)
            {
                if (data is NvEquipSlot)
                {
                    if (mLastFocusDeployingSlot != null && mLastFocusDeployingSlot.mData == null)
                    {
                        ApplyDescription(data.mData);
                    }
                    else if (mLastFocusDeployingSlot != null)
                    {
                        ApplyDescription(data.mData, mLastFocusDeployingSlot.mData);
                    }
                    else
                    {
                        ApplyDescription(data.mData);
                    }
                }
                else if (data is NvEquipDeployingSlot)
                {
                    ApplyDescription(data.mData);
                }

                mSelectedSlot = data;
            }
        }
    }

    /// <summary>
    /// sender is the drop target and context the dragged slot. Dropping on an equipped slot
    /// requests a put-on. Dropping an equipped item on an empty bag row requests a take-off and
    /// records mDropSlot. Dropping it on a filled row requests a put-on of that row's item.
    /// Bag-to-bag moves only update highlight and focus, with no request.
    /// </summary>
    void OnEquipOnDrop(object sender, object context)
    {
        //不管是装备还是要取下来 都要知道是哪一个slot哪一个context
		LockTab(false);
		if (context != null)
		{
            NvPlayerData.NvEquipAttrData data = (context as NvEquipSlotBase).mData;
            if (sender is NvEquipDeployingSlot)
			{
                mCharaEquipPutOnProxy.RequestCharaEquipPutOn(data.equip_id, data.reg_date, mCurrentCharaID, mCurrentCharaRegDate);
                Lock();
			}
            else if (sender is NvEquipSlot)
            {
                if (context is NvEquipDeployingSlot)
                {
                    NvEquipSlot slot = sender as NvEquipSlot;
                    if (slot.mData == null)
                    {
                        NvPlayerData.NvEquipAttrData dataa = (context as NvEquipDeployingSlot).mData;
                        if (dataa != null)
                        {
                            mCharaEquipTakeOffProxy.RequestCharaEquipTakeOff(dataa.equip_id, dataa.reg_date, mCurrentCharaID, mCurrentCharaRegDate);
							Lock();

                            mDropSlot = new NvEquipSlot();
                            mDropSlot.index = (sender as NvEquipSlot).index;
                            mDropSlot.mData = (context as NvEquipDeployingSlot).mData.Clone();

                        }
                    }
                    else
                    {
                        NvPlayerData.NvEquipAttrData dataa = slot.mData;
                        mCharaEquipPutOnProxy.RequestCharaEquipPutOn(dataa.equip_id, dataa.reg_date, mCurrentCharaID, mCurrentCharaRegDate);
						Lock();
                    }


                }
                else if (context is NvEquipSlot)
                {
                    if (mLastSelectedDeployingSlot != null)
                    {
                        mLastSelectedDeployingSlot.ShowHighLightBox(false);
                    }


                    NvPlayerData.NvEquipAttrData data2 = (context as NvEquipSlot).mData;
                    if (data2 != null)
                    {
                        mLastSelectedDeployingSlot = sender as NvEquipSlotBase;
                        mLastSelectedDeployingSlot.ShowHighLightBox(true);

                        mEquipOnField[data2.equip_type - 1].SetFocusVisible(true);
                        //上一次焦点跟当前的不符合时 上次取消
                        if (mLastFocusDeployingSlot != null && mLastFocusDeployingSlot.mEquipType != data2.equip_type)
                        {
                            mLastFocusDeployingSlot.SetFocusVisible(false);
                            mLastFocusDeployingSlot = null;
                        }

                        mLastFocusDeployingSlot = mEquipOnField[data2.equip_type - 1];
                    }

                }
            }

			// With a context, both the last-dropped and selected slots become the target. A drop
			// without a context only clears mLastDroppedSlot.
			mLastDroppedSlot = sender as NvEquipSlotBase;
			mSelectedSlot = sender as NvEquipSlotBase;
		}else
		{
			mLastDroppedSlot = null;
		}
    }

    /// <summary>
    /// Runs the normal drop logic first, so any request carries the data from before the swap, then
    /// swaps the slots' contents locally. The bag slot involved is kept in mLastDragSlot for the
    /// put-on reply.
    /// </summary>
    void OnEquipSlotOnDropExchange(object sender, object context)
    {
        //知道是哪一个sender哪一个context就表示可以换装备了...
		LockTab(false);
        NvEquipSlotBase selected = context as NvEquipSlotBase;
		NvEquipSlotBase dropSlot = sender as NvEquipSlotBase;

		OnEquipOnDrop(sender, context);
		dropSlot.Exchange(selected);

        if (sender is NvEquipSlot && context is NvEquipDeployingSlot)
        {
            //关键的交换动作也要知道是哪一个slot才行
            mLastDragSlot = sender as NvEquipSlot;
        }
        else if (sender is NvEquipDeployingSlot && context is NvEquipSlot)
        {
            mLastDragSlot = context as NvEquipSlot;
        }

        if (sender is NvEquipSlot && context is NvEquipSlot)
        {
            NvEquipSlot data = sender as NvEquipSlot;
            NvEquipSlot selected2 = context as NvEquipSlot;

            if (data.mData != null && selected2.mData != null)
            {
                SetStoreItemForbid(mCharaAttrList[mCharaIndex].school);
            }
        }
    }

    /// <summary>
    /// A null item clears the buttons but still makes the description panel visible.
    /// </summary>
    void ApplyDescription(NvPlayerData.NvEquipAttrData data, NvPlayerData.NvEquipAttrData onFieldData = null)
    {
        //预防一下如果装备变了 但是要刷新 但没点击现有窗口info的情况...
        if (data == null)
        {
            ClearEquipDisplay();
        }

        mEquipDesc.EquipDataVisible(true);

        if (data != null)
        {
            SetEquipDataDisplay(data, onFieldData);

            DisplayEquipData();
        }
    }

    /// <summary>
    /// Merges only keys not seen before, so a key that arrives again keeps the value stored first.
    /// </summary>
    void UpdateEquipDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
    {
        if (dict != null)
        {
            foreach (KeyValuePair<string, DictItem> item in dict)
            {
                if (!equipDict.ContainsKey(item.Key))
                {
                    equipDict.Add(item.Key, item.Value);
                }
            }
        }
        if (res != null)
        {
            foreach (KeyValuePair<string, Dictionary<string, CommonRes>> item in res)
            {
                if (!resource.ContainsKey(item.Key))
                {
                    resource.Add(item.Key, item.Value);
                }
            }
        }
    }

	#region on strengthen

	/// <summary>
	/// -1 before any request, 1 after a preview request and 0 after a confirm request.
	/// OnStrengthenFailedMsgFunction reads it.
	/// </summary>
	private int mStrengthenID = -1;
	public string mEquipSellDlgPrefabName = string.Empty;
	private Vector3 itemIconScale = new Vector3(64, 64, 0);

	/// <summary>
	/// Sends the confirm request with third argument 0 for the recorded item. Clearing
	/// isGetEquipStrengthenResult sends the reply to the confirm branch. isOnStrengthenEnsure makes
	/// that branch play the animation, and the dialog stays locked until the animation finishes.
	/// </summary>
	void OnStrengthenOk(object sender, object context)
	{
		NvTutorial tt = NvTutorialManager.getInstance().CurrentTutorial;
		if (tt != null)
			tt.TutorialStrength(E_TUTORIAL_SUB_STEP.STEP_11_5_CLOSE_STR);

		this.mCharaEquipStrengthenProxy.RequestCharaEquipStrengthen(this.mCurrentEquipID, this.mCurrentEquipRegDate, 0);
		this.mStrengthenID = 0;
		this.isGetEquipStrengthenResult = false;
		isOnStrengthenEnsure = true;
		ApplyDescription(mSelectedSlot.mData);
		mEquipmentStrengthenDialog.LockStatus(true);
	}

	void OnStrengthenCancel(object sender, object context)
	{
		if(mEquipmentStrengthenDialog!=null)
			mEquipmentStrengthenDialog.CloseView();
		isPopUpStrengthenDlg = false;
		Unlock();
	}

	#endregion

	#region on sell

	void OnShowOtherAttr(object sender, object context)
	{
	}

	/// <summary>
	/// Sells the item recorded by SetEquipDataDisplay and locks until the shop-sell reply unlocks.
	/// </summary>
	void OnSellOk(object sender, object context)
	{
        Lock();
        mShopProxy.RequestShopSell(mCurrentEquipID, mCurrentEquipRegDate, 1);
        mEquipSellDlg.setVisible(false);
    }

    void OnSellCancel(object sender, object context)
    {
		mEquipSellDlg.setVisible(false);
    }

	/// <summary>
	/// Returns 0 when there is no instance list, the first instance's level when there is one, and
	/// -1 for an empty list.
	/// </summary>
	private int GetBuildingLv()
	{
		int lv = -1;
		List<NvPlayerBuildingProxy.NvBuildingInstance> result = null;
		NvPlayerBuildingProxy temproxy = mCurrentPlayer.GetProxy(0) as NvPlayerBuildingProxy;
		temproxy.GetAllBuildingInstance(600003, out result);
		if (result == null)
		{
			return 0;
		}
		else
		{
			foreach (NvPlayerBuildingProxy.NvBuildingInstance data in result)
			{
				return data.level;//--->> return building level
			}
			return lv;
		}
	}
	#endregion

	#region save memory function
	private enum EFunction : int
	{
		eFunc_Sell = 0,//0
		eFunc_Enchant = 1,//1
		eFunc_OnlySell = 2,//2
		_eFunc_Number_,
	}

	/// <summary>
	/// Set by Lock and cleared by Unlock. Head clicks are ignored while it is true.
	/// </summary>
	private bool isLoadAvatar = false;
    private NvCursorManager mCursorManager;

    private NvEquipmentStrengthenDialog mEquipmentStrengthenDialog;
    private NvTutorial mTutorial;
    public GameObject mEquipmentStrengthenDialogPrefab;

	bool isOnStrengthenEnsure = false;

	bool isPopUpStrengthenDlg = false;

	#region for sell dlg sell dialog controller in here temp
	NvEquipCraftSellDialog mEquipSellDlg;
    ChargeSceneController chargeCtrl ;
	GameObject mEquipSellDlgPrefab;
    #endregion
    NvTimerController m_TimerCtr;

    NvSoundController mSoundController;

	/// <summary>
	/// Adds the enchant scene, then blocks input with the baffle, the head list lock and the
	/// disabled store list until OnEnchantAniFinish restores them.
	/// </summary>
	void EnchantAni()
	{
		mSceneMgr.AddScene("EnchantScene", AfterEnchantAniLoad, false);
		mCommonUIManager.EnableBaffle(true);
		mCharaheadList.Lock(true);
		mStoreList.setEnable(false);
	}

	/// <summary>
	/// Removing the handler before adding it keeps one subscription on the found animation object.
	/// </summary>
	void AfterEnchantAniLoad(string name)
	{
		AutoDestroyAfterAnim mEnchantAni = GameObject.FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
		mEnchantAni.mOnFinsih -= OnEnchantAniFinish;
		mEnchantAni.mOnFinsih += OnEnchantAniFinish;
	}

	/// <summary>
	/// Restores input. A successful confirm reply moves on to the next strengthen step, and a
	/// failure shows the error message.
	/// </summary>
	void OnEnchantAniFinish()
	{
		mCommonUIManager.EnableBaffle(false);
		mCharaheadList.Lock(false);
		mStoreList.setEnable(true);
		mEquipmentStrengthenDialog.LockStatus(false);
		if (mCharaEquipStrengthenProxy.isSuccess)
		{
			if (!isGetEquipStrengthenResult)
			{
				OnStrengthenUpdateInfo();
			}
		}
		else if (!mCharaEquipStrengthenProxy.isSuccess)
		{
			OnStrengthenFailedMsgFunction();
		}
	}
	#region registe property check
	/// <summary>
	/// False while the bag is being rebuilt. WaitSetCharaAttr waits on it before touching
	/// newEquipInBag.
	/// </summary>
	bool m_IsBagInit = false;
	#endregion

	#region cache
    //check the cache and read with conditions..
	public static bool isCache = false;
    bool isRefreshCharaHeadList = false;

    /// <summary>
    /// Waits two frames before reading the cache.
    /// </summary>
    IEnumerator AsyncReadCache2Data()
    {
        int i = 0;
        while (i < 2)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }
        ReadCache2Data();
    }
	#endregion


    /// <summary>
    /// Polls once per frame until the charge controller exists, then requests the slot price, and
    /// OnGetSlotPrice opens the purchase.
    /// </summary>
    IEnumerator AsyncGetSlotPrice()
    {
		while (chargeCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			chargeCtrl = NvPlayerManager.getInstance().ChargeController;

		}
		chargeCtrl.m_Model.RequestExtendSlot(0, 1, OnGetSlotPrice); // type >>> (1 == 装備) (0 == 停車場)
    }

    void OnGetSlotPrice()
    {
        CallBuy(0);
    }


    /// <summary>
    /// When the charge controller is not ready, AsyncBuy waits for it and then does the same as the
    /// code below. On success, OnSucceedOpened runs.
    /// </summary>
    void CallBuy(int number)
    {
        if (chargeCtrl == null)
        {
            chargeCtrl = NvPlayerManager.getInstance().ChargeController;
            if (chargeCtrl == null)
            {
				StartCoroutine("AsyncBuy");
                return;
            }
        }

        chargeCtrl.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_GEARS);
        chargeCtrl.m_ExtendCtrl.m_CustomCB = OnSucceedOpened;
    }

    /// <summary>
    /// Unlocks the first locked position. With currSlotCount 12, total element 12 becomes EMPTY,
    /// its row slot becomes available, and the count becomes 13 and is written back to the player.
    /// If that element is not found, only the count changes.
    /// </summary>
    void OnSucceedOpened()
    {
        // unlock current curpage index.
        NvUIStoreListItemBase tmp = listPage.FindElement(currSlotCount) as NvUIStoreListItemBase;
        if (tmp)
        {
            tmp.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
            int x = listPage.TotalIndex2PageIndex(currSlotCount);
            (newEquipInBag[x]).GetComponent<NvEquipSlot>().SlotAvailable = true;
        }
        currSlotCount++;
        mCurrentPlayer.equip_slot = currSlotCount;
    }

	IEnumerator AsyncBuy()
    {
		while (chargeCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			chargeCtrl = NvPlayerManager.getInstance().ChargeController;

		}
        chargeCtrl.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_GEARS);
        chargeCtrl.m_ExtendCtrl.m_CustomCB = OnSucceedOpened;
    }
    #endregion

	/// <summary>
	/// Lifts the Lock that OnCharaItemSelected set before creating the avatar.
	/// </summary>
	void OnAvatarLoaded(object sender, object context)
	{
		Unlock();
	}

    #region 強化確認窗口關閉時需要把強化窗口一起關掉 不然就會一直蓋在people panel
    /// <summary>
    /// Runs on every frame while the message box is open and when the app pauses. It closes both
    /// sub-dialogs, clears the popped-up flag and unlocks.
    /// </summary>
    void CloseSubUIWhenMsgOpened()
    {
        if (mEquipmentStrengthenDialog != null)
        {
            mEquipmentStrengthenDialog.CloseView();


        }
		isPopUpStrengthenDlg = false;

        if (mEquipSellDlg != null)
        {
            mEquipSellDlg.setVisible(false);
        }

		Unlock();
    }
    #endregion
}
