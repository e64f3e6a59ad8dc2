/*
 * Runs the scroll enchant screen. It lists the player's scrolls in a recycled grid, shows the
 * selected scroll's target icon, its gold and building-level requirements and up to three material
 * slots with owned and required counts, and sends scroll-use, sell and dungeon-availability
 * requests through the current player's proxies. Apply(true) builds the two popup dialogs, resets
 * the panel and registers this object as a listener. Server replies come back through
 * OnPlayerDataOk, which fills the list, the inventory and the counts. Static caches let a reopened
 * screen skip the list and inventory requests. A lock collider blocks input while a request is
 * pending, and a successful scroll use plays a tween, a shake and a forge scene before the result
 * dialog appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// シーン
/// </summary>
public class NvEnchantUISceneView : MonoBehaviour,IPlayerDataListener
						
{
	#region UI part
	/// <summary>ボタン機能
	private enum EFunction{
		/// <summary>売却</summary>
		eFunc_Sell,
		/// <summary>進める</summary>
		eFunc_Forward,
		/// <summary>付与する</summary>
		eFunc_Enchant,
		/// <summary>
		/// Count of function buttons; it sizes m_btnFunctionGroup, so the array order must match
		/// the enum: Sell at 0, Forward at 1, Enchant at 2. OnPanelInit also relies on these raw
		/// indices.
		/// </summary>
		_eFunc_Number_,
		
	}
	
	/// <summary>
	/// Only the counts here are used: _eType_Number minus eType_Material_1 is 5 - 2 = 3, the number
	/// of material slots.
	/// </summary>
	private enum EItemType{
		/// <summary>巻物</summary>
		eType_Scroll,
		/// <summary>付与対象</summary>
		eType_Target,
		/// <summary>素材</summary>
		eType_Material_1,
		eType_Material_2,
		eType_Material_3,
		_eType_Number,
	}
	
	/// <summary>
	/// Records what the last selection was, a scroll in the list or a material slot;
	/// OnFuncBtnClicked uses it to decide whether Sell or Forward acts.
	/// </summary>
	private enum EOnSlotStatus{
		/// <summary>なし</summary>
		eOn_None,
		/// <summary>巻物</summary>
		eOn_Scroll,
		/// <summary>素材</summary>
		eOn_Material,
		_eOn_Number,
	}
	
	private NvCommonUIManager mCommonUIManager = null;
	
	/// <summary>
	/// バック
	/// </summary>
	public NvUIListClipCreateHelper mScrollBagList = null;
	
	/// <summary>
	/// 巻物ボタンプレファブ
	/// </summary>
	public GameObject mScrollBagSlotPrefab = null;
	
	/// <summary>
	/// 巻物ボタン数
	/// </summary>
	public int mScrollSlotNumber = 0;
	
	/// <summary>
	/// 各種機能のボタン
	/// </summary>
	public NvUIButton[] m_btnFunctionGroup = new NvUIButton[(int)EFunction._eFunc_Number_];
	
	// Construction Equip Scene + start
	public NvUIImage			mEquipImg;
	/// <summary>
	/// Atlas used for every icon this view sets: scroll slots, the target image and the material
	/// slots.
	/// </summary>
	public UIAtlas				itemIconAtlas;
	// Construction Equip Scene + end
	private int mScrollListRow = 3;
	
	/// <summary>
	/// Only index 0 of the base and scroll display groups is used; material groups are indexed 0-2
	/// in m1, m2, m3 order.
	/// </summary>
	public NvMaterialDisplayGroup[] mMaterialDisplayGroup;
	public NvEquipBaseDisplayGroup[] mEquipBaseDisplayGroup;
	public NvScrollDisplayGroup[] mScrollDisplayGroup;
	/// <summary>
	/// Parallel to mMaterialDisplayGroup: ScrollUseAniInit reads mMaterialDisplayGroup[i] for each
	/// index here, so this array must not be longer.
	/// </summary>
	public NvUIImage[] mMaterialAniImg;
	
	/// <summary>
	/// Applied as localScale to icons, along with the sizes passed to the slot and sell dialog.
	/// </summary>
	private Vector3	 itemIconScale = new Vector3(64,64,0);

    /// <summary>
    /// Enabled by Lock while a server request is outstanding and disabled again by Unlock on each
    /// reply or failure.
    /// </summary>
    public BoxCollider m_LockDownCollider;

    /// <summary>
    /// Its m_IsPlayAnim flag is polled before the scroll grid is built; LockTab forwards to its
    /// Lock and Unlock.
    /// </summary>
    public NvEquipCraftUITab2 m_TabDlg = null;
	#endregion
	
	#region inner state
	
	/// <summary>
	/// Holds a reference to either the proxy's list or the static cache's list, never a separate
	/// copy; grid slot i shows entry i.
	/// </summary>
	List<NvPlayerData.NvScrollAttrData> mCharaEquipScrollList = new List<NvPlayerData.NvScrollAttrData>();
	/// <summary>
	/// Decides whether the Sell button (scroll) or the Forward button (material) acts on a click.
	/// </summary>
	private EOnSlotStatus						mOnSlotStatus = EOnSlotStatus.eOn_None;
	private NvPlayerData.NvScrollAttrData		mCurrentScrollData = null;
	private NvScrollItem						mSelectScrollItem = null;
	/// <summary>
	/// Set when the grid cannot be built because no slot prefab or slot count is set;
	/// InitCharaSelectOne consumes it and selects item 0.
	/// </summary>
	private bool m_selectDefaultOne = false;
	/// <summary>
	/// Starts at 3; setMaterialRequireDisplay resets it for each scroll to 1, 2 or 3, and the
	/// material, deduction and animation loops run over that many slots.
	/// </summary>
	private int mMaterialTypeNumber = (int)EItemType._eType_Number - (int)EItemType.eType_Material_1;
	
	/// <summary>
	/// Owned counts per material slot in m1, m2, m3 order; getCurrentMaterialData rebuilds it, and
	/// ResetMaterialRequireNumber subtracts from it after a use.
	/// </summary>
	private List<int>                    mCurrentMaterialAmount = new List<int>();  
	
	private NvPlayer							mCurrentPlayer  = null;
	private NvCharaScrollListProxy              mCharaScrollListProxy = null;
														//装備を作った所持Equipmentリスト
	private NvCharaScrollUseProxy               mCharaScrollUseProxy = null;
	//巻物を使った結果リスット
	private NvInventoryProxy					mInventoryProxy = null;
	
	//持っているEquipmentのリスト
	private bool								isGetInventory = false;
	/// <summary>
	/// Used to send sell requests and to receive their results.
	/// </summary>
	private NvShopProxy                         mShopProxy = null;
	/// <summary>
	/// Names and descriptions keyed by item id as a string; filled by UpdateEquipDict_Res and read
	/// for scrolls, materials and result items.
	/// </summary>
	private Dictionary<string, DictItem> equipDict = new Dictionary<string, DictItem>();

	/// <summary>
	/// Asks whether a material's dungeon can be entered.
	/// </summary>
	private	NvDungeonAvailProxy							 mDungeonAvailProxy = null;


	/// <summary>
	/// Resource entries per item id as a string; setResourceName and getEquipSmithData read the
	/// entry under key "0".
	/// </summary>
	private Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();

	/// <summary>
	/// Dungeon id and material id of the selected material slot, read by the Forward button.
	/// </summary>
	private int			mCurrentMaterialDungeon;
    private int			mCurrentMaterialID;
	/// <summary>
	/// True from an enchant request until the result dialog is confirmed or the server reports
	/// failure; blocks a second Enchant click.
	/// </summary>
	private bool		IsinEnchant = false;
	private NvLocalizationManager	mLocalMgr = null;
	private NvPlayerManager mPlayerMgr = null;
	private NvConstructionView mConstructionView = null;
	
	private bool m_inited = false;
	private NvSoundController	mSoundController = null;
	
	private SceneManager		mSceneMgr = null;
	
	/// <summary>
	/// Static, so it outlives this instance; LoadListData fills it and ReadCache2Data reads it when
	/// isCache is true.
	/// </summary>
	private static NvCharaScrollListDataCache   mCharaScrollListDataCache = null;
	private static Dictionary<int, NvInventoryProxy.NvOverlappableItem> mMaterialInventoryCache = null;
	/// <summary>
	/// Static flag: true after a list load, which makes registerProxy read the caches instead of
	/// requesting. Awake clears it, as do a successful use, a failed dungeon check and a sale.
	/// </summary>
	public static bool isCache=false; 
	#endregion
	
	/// <summary>
	/// Every request path calls this, and the matching reply handler or OnPlayerDataFailed calls
	/// Unlock.
	/// </summary>
	public void Lock()
	{
		if(m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = true;
		}
	}
	
	public void Unlock()
	{
		if(m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = false;
		}
	}

    private NvItemSellDlg mItemSellDlg = null;
    public GameObject mItemSellDlgPrefab = null;
    /// <summary>
    /// Quantity chosen in the sell dialog, kept between 1 and the dialog's maximum by the plus,
    /// decrease, min and max handlers.
    /// </summary>
    private int mItemSellNum = 0;

    private NvEquipSmithDialog mEquipSmithDialog = null;
    public GameObject mEquipSmithDialogPrefab = null;
    /// <summary>
    /// True while the scroll-use result dialog is shown, so CloseSubUIWhenMsgOpened knows to
    /// confirm it.
    /// </summary>
    private bool isSmithDlgPopUp = false;

    private bool m_IsOpen = false;

    /// <summary>
    /// Forwards to the tab dialog.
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
	
	int	timeCount=0;
	
	// Update is called once per frame
	protected void Update () 
	{
		// Lazy start: if the player was not ready when Apply ran, proxies are fetched once
		// CurrentPlayer appears. While it stays null, InternalInit still runs each frame, clearing
		// the grid and registering no proxies.
		if((mCurrentPlayer == null))
		{
			mCurrentPlayer  = NvPlayerManager.getInstance().CurrentPlayer;
			InternalInit();
			
		}
		
        // While a common message box is up, the sell dialog is hidden each frame and an open
        // result dialog is confirmed.
        if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
        {
            CloseSubUIWhenMsgOpened();
        }
	}
	/// <summary>
	/// Consumes the deferred default selection: unlocks the grid and selects the item stored under
	/// key 0, the first slot.
	/// </summary>
	private void InitCharaSelectOne()
    {
        if (m_selectDefaultOne)
        {
            m_selectDefaultOne = false;
            mScrollBagList.Lock(false);
            NvGridUpdateActive activedefault = null;
            mScrollBagList.m_AllItemDict.TryGetValue(0, out activedefault);
            if (activedefault != null)
            {
                this.OnListItemSelected(activedefault.gameObject);
            }
        }
    }
	
	///////////////////////////////////////////////////////
	#region Window 
	
	private void OnApplicationPause(bool bPause)
    {
        // On pause, the sell dialog is closed and a pending result dialog is confirmed.
        if (bPause)
        {
            CloseSubUIWhenMsgOpened();
        }
    }
	
	protected void Awake()
	{
		// Every slot of m_btnFunctionGroup must be assigned, since each is dereferenced here.
		foreach(NvUIButton button in m_btnFunctionGroup)
		{
			button.eventOnClick += OnFuncBtnClicked;
			button.eventOnClickWhileDisabled += OnFuncBtnClickedWhileDisabled;
		}
		// Looks up the shared managers by name; they are used across the class without null
		// checks.
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mSoundController = (Singlton.getInstance("NvSoundController") as NvSoundController);
		mSceneMgr		= (Singlton.getInstance (typeof(SceneManager).ToString()) as SceneManager);
		isCache = false;
		m_inited = true;
		m_IsOpen = false;
		
		mLocalMgr 			= (Singlton.getInstance (typeof(NvLocalizationManager).ToString()) as NvLocalizationManager);

        mPlayerMgr = (Singlton.getInstance(typeof(NvPlayerManager).ToString()) as NvPlayerManager);
		
		foreach(NvMaterialDisplayGroup group in mMaterialDisplayGroup )
		{{
				
				// Gives each material item a reference to this object.
				group.mMaterialItem.dlgControllr = this.gameObject;
			}
		}
	}
	
	/// <summary>
	/// シーン画面を開ける
	/// </summary>
	/// <param name='isopen'>
	/// Isopen.
	/// </param>
	public void Apply(bool isopen)
	{
		// Opening order matters: the object is activated first, the dialogs are created once and
		// reused, OnPanelInit hides the detail area, and only then does InternalInit register
		// listeners and send requests.
		m_IsOpen = isopen;
		if(isopen)
		{
		
			this.gameObject.SetActive(true);
			
			ScrollUseAniInit();

            // The sell dialog is built only while null; OnDlgClose destroys it, so the next open
            // builds and wires it again.
            if (mItemSellDlg == null)
            {
            GameObject itemselldlgObj = Utility.Instantiate(mItemSellDlgPrefab) as GameObject;
            itemselldlgObj.name = mItemSellDlgPrefab.name;
            // Removes the prefab's own UIPanel before the dialog is parented under the system UI
            // camera.
            if (itemselldlgObj.GetComponent<UIPanel>() != null)
            {
                Destroy(itemselldlgObj.GetComponent<UIPanel>());
            }
            itemselldlgObj.transform.parent = mCommonUIManager.SystemUICameraTransform;
            mItemSellDlg = itemselldlgObj.GetComponent<NvItemSellDlg>();
            mItemSellDlg.init(mCommonUIManager);
            // Handlers are attached only when the dialog is built, so they are never attached
            // twice.
            mItemSellDlg.mBtnOk.eventOnClick += OnSellOk;
            mItemSellDlg.mBtnCancel.eventOnClick += OnSellCancel;
            mItemSellDlg.mBtnPlus.eventOnClick += OnSellPlus;
            mItemSellDlg.mBtnDecrease.eventOnClick += OnSellDecrease;
            mItemSellDlg.mBtnMin.eventOnClick += OnSellMin;
            mItemSellDlg.mBtnMax.eventOnClick += OnSellMax;
            mItemSellDlg.setVisible(false);
            }

            // The result dialog follows the same build-once pattern as the sell dialog.
            if (mEquipSmithDialog == null)
            {
            GameObject equipsmithdlgObj = (Utility.Instantiate(mEquipSmithDialogPrefab)) as GameObject;
            equipsmithdlgObj.name = mEquipSmithDialogPrefab.name;
            if (equipsmithdlgObj.GetComponent<UIPanel>() != null)
            {
                Destroy(equipsmithdlgObj.GetComponent<UIPanel>());
            }
            equipsmithdlgObj.transform.parent = mCommonUIManager.SystemUICameraTransform;
            mEquipSmithDialog = equipsmithdlgObj.GetComponent<NvEquipSmithDialog>();
            mEquipSmithDialog.init(mCommonUIManager);
            mEquipSmithDialog.mBtnOk.eventOnClick += OnScrollUseResultOk;
            mEquipSmithDialog.setVisible(false);
            }
			
			OnPanelInit();

			InternalInit();
			// The enchant guard is cleared on each open.
			IsinEnchant = false;
			// Reset after InternalInit; it turns true when LoadInventoryData handles the inventory
			// reply, or when the cached path's ReadCache2Data runs a few frames later.
			// AsyncDisplayMaterialInfo waits for it.
			isGetInventory = false;
		}
        else
        {
			// The closing path stops listening and hides the dialogs but keeps them, unlike
			// OnDlgClose, which destroys them.
			unregisterProxy();
			
			if(mScrollBagList != null)
			{
				mScrollBagList.ClearAllItem(false);
			}
			
            if (mItemSellDlg != null)
            {
                mItemSellDlg.setVisible(false);
            }
            if (mEquipSmithDialog != null)
            {
                mEquipSmithDialog.setVisible(false);
            }
			
			
			
            this.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// 一覧idx
	/// </summary>
	private System.Collections.IEnumerator WaitForInitBagList()
	{
        // Polls every 0.1 s until the tab animation has finished, then builds the grid and selects
        // item 0. The creator's init callback also selects item 0.
        while(m_TabDlg.m_IsPlayAnim)
        {
            yield return new WaitForSeconds(0.1f);
        }
		if(mScrollBagSlotPrefab != null && mScrollSlotNumber > 0)
		{
			NvUIListCreaterItem ics = GetCreaterItem();
	        mScrollBagList.CreateItems(ics);
		}
        NvGridUpdateActive activedefault = null;
        mScrollBagList.m_AllItemDict.TryGetValue(0, out activedefault);
        if (activedefault != null)
        {
            this.OnListItemSelected(activedefault.gameObject);
        }
	}
	
    private NvUIListCreaterItem GetCreaterItem()
    {
        NvUIListCreaterItem ics = new NvUIListCreaterItem();
		object[] datas = null;
		// The grid always gets at least mScrollSlotNumber entries, so it is padded with empty
		// slots. For example, 5 scrolls with 12 slots gives 12 entries, the last 7 null; 20
		// scrolls with 12 slots gives 20.
		int dsize = mCharaEquipScrollList.Count > mScrollSlotNumber ? mCharaEquipScrollList.Count : mScrollSlotNumber;
		datas = new object[dsize];
		for (int i = 0; i < mCharaEquipScrollList.Count; ++i)
		{
			datas[i] = mCharaEquipScrollList[i];
		}
        ics.m_CheckPointOffset = 30;
        ics.m_ProcessInstance = ProcessBagItemInstance;
        ics.mdata = datas;
        ics.prefab = mScrollBagSlotPrefab;
        ics.direction = ArrangeDirection.vertical;
        ics.m_Padding = new Vector2(2, 4);
        ics.m_MaxLine = 3;
        ics.m_MaxGCItem = 4;
        ics.m_UIPanel = mScrollBagList.GetComponent<UIPanel>();
       
        // Runs once the creator has finished, selecting the first slot if it exists.
        ics.m_OnCreateInitOk = delegate()
        {
            NvGridUpdateActive activedefault = null;
            mScrollBagList.m_AllItemDict.TryGetValue(0, out activedefault);
            if (activedefault != null)
            {
                this.OnListItemSelected(activedefault.gameObject);
            }
        };
        return ics;
    }
	
	/// <summary>
	/// 巻物の中身を入れ替え
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	/// <param name='arg'>
	/// Argument.
	/// </param>
	private void ProcessBagItemInstance(GameObject obj, object arg)
    {
		
		// The creator passes an object array whose element 1 is the data index for this recycled
		// slot.
		object[] tmparg = arg as object[];
        int realIdx = (int)tmparg[1];
		
        NvScrollItem setItem = obj.GetComponent<NvScrollItem>();
		
		// Reparents the slot under the grid, scales it by the screen ratio and pushes it to z
		// -100.
		setItem.transform.parent = mScrollBagList.m_Grid.transform;
		setItem.transform.localScale = Utility.GetScreenRatio();
		setItem.transform.localPosition = new Vector3 ( setItem.transform.localPosition.x, setItem.transform.localPosition.y, -100.0f);
		UIPanel panel = setItem.GetComponent<UIPanel>();
        if (panel != null)
        {
            GameObject.Destroy(panel);
        }
		// Added once per slot object, so recycled slots keep a single sender; clicks reach
		// OnListItemSelected by method name, so renaming that method breaks the link.
		UIButtonMessage messageSender = setItem.GetComponent<UIButtonMessage>();
        if (messageSender == null)
        {
            messageSender = setItem.gameObject.AddComponent<UIButtonMessage>();
            messageSender.target = this.gameObject;
            messageSender.functionName = "OnListItemSelected";
        }
		
		// Moves the slot and all its descendants, inactive ones included, onto the GameUILayout
		// layer.
		Transform[] children = setItem.gameObject.GetComponentsInChildren<Transform>(true);
		for(int j = 0; j < children.Length; ++j)
		{
			children[j].gameObject.layer = LayerMask.NameToLayer("GameUILayout");
		}
		
        // Indices past the scroll list are padding and are shown as empty slots.
        if (realIdx < mCharaEquipScrollList.Count)
        {
			setItem.index = realIdx;
            // The icon comes from setResourceName type 0, the scroll itself; the amount and scroll
            // id come from the same data entry.
            setItem.SetItemSlot(itemIconAtlas, setResourceName(mCharaEquipScrollList[realIdx], 0), mCharaEquipScrollList[realIdx].amount, itemIconScale, mCharaEquipScrollList[realIdx].scroll_id);
			setItem.itemData = mCharaEquipScrollList[realIdx];
			// Recycled slots start unhighlighted; OnListItemSelected turns the highlight on.
			setItem.mItemSelect.setVisible(false);
        }
        else
        {
            setItem.ClearItemSlot();
        }
    }
	
    /// <summary>
    /// Builds the grid only when a prefab and a positive slot count exist; otherwise it just flags
    /// that a default selection is pending.
    /// </summary>
    private void InitScrollBagList()
    {
        if (mScrollBagSlotPrefab != null && mScrollSlotNumber > 0)
        {
			StartCoroutine(WaitForInitBagList());
		}
        else
        {
            m_selectDefaultOne = true;
        }
    }
	
	/// <summary>
	/// 初期UI
	/// </summary>
	private void InternalInit()
	{
		// Each proxy is fetched once per instance and stays null while there is no player.
		if(mCurrentPlayer != null && mCharaScrollListProxy == null)
			mCharaScrollListProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaScrollList) as NvCharaScrollListProxy;
		if(mCurrentPlayer != null && mCharaScrollUseProxy == null)
			mCharaScrollUseProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaScrollUse) as NvCharaScrollUseProxy;
		if(mCurrentPlayer != null && mInventoryProxy == null)
			mInventoryProxy = mCurrentPlayer.GetProxy ((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
		if (mCurrentPlayer != null && mDungeonAvailProxy == null)
			mDungeonAvailProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_DungeonAvail) as NvDungeonAvailProxy;
		if (mCurrentPlayer != null && mShopProxy == null)
			mShopProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Shop) as NvShopProxy;
		
		// Clears old slots before registering, so stale entries are gone before new data arrives.
		mScrollBagList.ClearAllItem(false);

		registerProxy();
	}
	
	/// <summary>
	/// StartCoroutine runs up to the first yield at once, so the two frame waits make
	/// ReadCache2Data run after Apply has returned. Without them, Apply's isGetInventory = false
	/// would overwrite the true that ReadCache2Data sets.
	/// </summary>
	private System.Collections.IEnumerator AsyncReadCache2Data()
	{
		for (int i = 0; i < 2; ++i)
		{
			yield return new WaitForEndOfFrame();
		}
		
		ReadCache2Data();
	}
	
	/// <summary>
	/// Registers for five message types. The list and inventory are requested only when isCache is
	/// false; each request locks input, and the matching reply unlocks it.
	/// </summary>
	private void registerProxy()
	{
		if(mCharaScrollListProxy != null)
		{
			mCharaScrollListProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST, this);
			if(isCache == false)
			{
				mCharaScrollListProxy.RequestCharaScrollList(EScrollType.EST_EQUIP);
				Lock();
			}
			else if(isCache)
			{
				// Started by name, so it can also be stopped by name.
				StartCoroutine("AsyncReadCache2Data");
			}
			
		}
		
		if(mCharaScrollUseProxy != null)
		{
			mCharaScrollUseProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP, this);
		}
		if(mInventoryProxy != null)
		{
			mInventoryProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
			// When cached, the inventory is not requested again; the static
			// mMaterialInventoryCache is used instead.
			if(!isCache)
			{
				mInventoryProxy.RequestOverlappableItemInventory();
				Lock();
			}
		}
		if (mDungeonAvailProxy != null)
		{
			mDungeonAvailProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL, this);
		}
		if (mShopProxy != null)
		{
			mShopProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
		}
	}
	
	
	/// <summary>
	/// Must list the same proxies and message ids as registerProxy, or stale callbacks would reach
	/// this object after closing.
	/// </summary>
	private void unregisterProxy()
	{
		if(mCharaScrollListProxy != null)
			mCharaScrollListProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST, this);
		if(mCharaScrollUseProxy != null)
			mCharaScrollUseProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP, this);
		if(mInventoryProxy != null)
			mInventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
		if (mDungeonAvailProxy != null)
			mDungeonAvailProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL, this);
		if (mShopProxy != null)
		{
			mShopProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
		}
	}

    /// <summary>
    /// Locks input without unlocking, hides the detail area, stops listening and destroys both
    /// dialogs so the next Apply(true) rebuilds them.
    /// </summary>
    public void OnDlgClose()
	{
       	Lock();
		
		setScrollDisplay(false);
		setEquipBaseDisplay(false);
		mEquipImg.setVisible(false);
		
		for(int i = 0; i < m_btnFunctionGroup.Length; ++i)
		{
			m_btnFunctionGroup[i].setVisible(false);
		}
		
		if(mScrollBagList != null)
		{
			mScrollBagList.ClearAllItem(false);
		}
		
		unregisterProxy();

        if (mItemSellDlg != null)
        {
            Destroy(mItemSellDlg.gameObject);
        }
        if (mEquipSmithDialog != null)
        {
            Destroy(mEquipSmithDialog.gameObject);
        }
        mItemSellDlg = null;
        mEquipSmithDialog = null;
	}
	
	/// <summary>
	/// ボタンがクリックされたリアクション制御
	/// </summary>
	/// <param name='sender'>
	/// Sender.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	private void OnFuncBtnClickedWhileDisabled(object sender, object context) 
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm ("se_unable");
	}
	
	/// <summary>
	/// One handler serves all three buttons, told apart by reference against m_btnFunctionGroup.
	/// </summary>
	private void OnFuncBtnClicked(object sender, object context) 
	{
		NvUIButton button = sender as NvUIButton;
		
		// Sell opens the quantity dialog only when a scroll is selected. The maximum is the slot's
		// shown count and the unit price is price/2 in integer division, so a price of 25 gives
		// 12.
		if(button == m_btnFunctionGroup[(int)EFunction.eFunc_Sell] && (mOnSlotStatus == EOnSlotStatus.eOn_Scroll))
		{
            mItemSellNum = 1;
            NvItemInfo itemInfo = new NvItemInfo();
            itemInfo.itemName = equipDict["" + mCurrentScrollData.scroll_id].name;
            itemInfo.iconName = mCurrentScrollData.iconName;
            itemInfo.iconScale = itemIconScale;
            itemInfo.itemMaxNum = int.Parse(mSelectScrollItem.mItemNumber.text);
            itemInfo.itemPrice = mCurrentScrollData.price/2;
            itemInfo.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");
            mItemSellDlg.Play(itemInfo);
		}
		
		// Forward acts only on a selected material. Two specific material ids get a localized info
		// box; any other asks the server whether the material's dungeon is available.
		if(button == m_btnFunctionGroup[(int)EFunction.eFunc_Forward] && (mOnSlotStatus == EOnSlotStatus.eOn_Material))
		{
			if(mCurrentMaterialID==200100)
			{
				string str = mLocalMgr.GetValue("GetMaterialIronInfo");
				mCommonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false,true, null, null);	
			}
			else if(mCurrentMaterialID==200200)
			{
				string str = mLocalMgr.GetValue("GetMaterialWaterInfo");
				mCommonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false,true, null, null);	
			}
			else
			{
				//send dungeon avail
				mDungeonAvailProxy.RequestDungeonAvail(mCurrentMaterialDungeon);
				Lock();
			}
		}
		
		// A bag-full equipment slot stops the request with a message. Otherwise IsinEnchant is set
		// and the scroll-use request is sent for the selected scroll's id and type.
		if(button == m_btnFunctionGroup[(int)EFunction.eFunc_Enchant] && !IsinEnchant)
		{
            if (mCurrentPlayer.isBagFull(E_SLOT_TYPE.E_EQUIPMENT))
            {
                String equip = mLocalMgr.GetValue("Equip");
                equip += mLocalMgr.GetValue("BagisFull");
                mCommonUIManager.showMessageBox(equip, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null);
				IsinEnchant=false;
      
                return;
            }

            // Without the scroll-use proxy nothing is sent, and IsinEnchant stays false.
            if (mCharaScrollUseProxy != null)
            {
			    IsinEnchant=true;
			    int curScrollId = mCurrentScrollData.scroll_id;
			    int scrollType = mCurrentScrollData.scroll_type;
			
			    mCharaScrollUseProxy.RequestCharaScrollUse(curScrollId, scrollType);
			    Lock();
			}
		}
	}
	
    private void OnSellDlgEndModel(int result)
    {

    }
	#endregion
	///////////////////////////////////////////////////////

	public void OnPlayerDataOk ( NvPlayer player,  uint msgId,  object msgObj,  object userObj )
	{
		// Replies are routed by message id to the matching loader or result handler.
		switch((NetworkUtils.ENetworkCmd)msgId)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST:
			LoadListData();
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_EQUIP:
			// On success, amounts are reduced first so the redrawn counts and the Enchant enable
			// state reflect the spent materials. Both this view's and the equipment view's caches
			// are cleared so the next open requests fresh data. IsinEnchant stays true until
			// OnScrollUseResultOk.
			if(mCharaScrollUseProxy.isSuccess)
			{
				mCurrentPlayer.equip_in_bag++;
				
				ResetMaterialRequireNumber(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);

                bool enchantflag1 = setMaterialRequireDisplay(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);
                if (enchantflag1)
                {
                    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(true);
                }
                else
                {
                    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(false);
                }

				Unlock();
				isCache = false;
				NvEquipmentUISceneView.isCache = false;
				
				ScrollUseAniFunction();
			}
			else
			{
				IsinEnchant=false;
				Unlock();
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_DUNGEON_AVAIL:
			// A value of 1 stores the dungeon id and switches to the area scene; any other value
			// just unlocks and clears the cache.
			if(mCurrentPlayer.dungeon_avail == 1)
			{
				mPlayerMgr.SetDungeonId(mCurrentMaterialDungeon);
				Unlock();
				ChangeToArea();
			}
			else
			{
				Unlock();
				isCache = false;
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL:
            // Updates only the slot's shown count: text "5" with 3 sold becomes "2", and 5 sold
            // clears the slot. A count of 1 is cleared directly; the scroll list itself is left as
            // is.
            int itemNum = int.Parse(mSelectScrollItem.mItemNumber.text);
            if (itemNum > 1)
            {
                itemNum -= mItemSellNum;
                if (itemNum > 0)
                {
                    mSelectScrollItem.mItemNumber.text = "" + itemNum;
                }
                else
                {
					mSelectScrollItem.ClearItemSlot();
					OnPanelInit();
                }
            }
            else if (itemNum <= 1)
            {
				mSelectScrollItem.ClearItemSlot();
				OnPanelInit();
            }
			Unlock();
			isCache = false;
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
			// Stores the material inventory and unlocks input.
			LoadInventoryData();
			Unlock();
			break;
		}
	}
	private void ChangeToArea()
	{
		(Singlton.getInstance (typeof(AreaSceneSingltonControler).ToString()) as AreaSceneSingltonControler).Open(false);
	}
	
	/// <summary>
	/// Marks the cache valid and shares the proxy's scroll list. It copies the list, dictionary and
	/// resource entries into a fresh static cache, merges names and resources, then builds the
	/// grid.
	/// </summary>
	private void LoadListData()
	{
		isCache = true;
		mCharaEquipScrollList = mCharaScrollListProxy.CharaEquipScrollList;
		
		UpdateEquipDict_Res(mCharaScrollListProxy.ScrollDict, mCharaScrollListProxy.ScrollRes);
		
		mCharaScrollListDataCache = new NvCharaScrollListDataCache();
		
		mCharaScrollListDataCache.mCharaEquipScrollList.Clear();
		
		foreach(NvPlayerData.NvScrollAttrData data in mCharaScrollListProxy.CharaEquipScrollList)
		{
			mCharaScrollListDataCache.mCharaEquipScrollList.Add(data);
		}
		
		mCharaScrollListDataCache.mScrollDict.Clear();
		
		foreach(KeyValuePair<string, DictItem> data in mCharaScrollListProxy.ScrollDict)
		{
			mCharaScrollListDataCache.mScrollDict.Add(data.Key, data.Value);
		}
		
		mCharaScrollListDataCache.mScrollRes.Clear();
		
		foreach(KeyValuePair<string, Dictionary<string, CommonRes>> data in mCharaScrollListProxy.ScrollRes)
		{
			mCharaScrollListDataCache.mScrollRes.Add(data.Key, data.Value);
		}
		
		InitScrollBagList();
		Unlock();
	}
	
	/// <summary>
	/// Restores the screen from the static caches without requests; isGetInventory is set because
	/// the material cache stands in for an inventory reply.
	/// </summary>
	private void ReadCache2Data()
	{
		Lock();
		isGetInventory = true;
		mCharaEquipScrollList = mCharaScrollListDataCache.mCharaEquipScrollList;
		UpdateEquipDict_Res(mCharaScrollListDataCache.mScrollDict, mCharaScrollListDataCache.mScrollRes);
		InitScrollBagList();
		Unlock();
	}
	
	
	/// <summary>
	/// Replaces the static material cache with what the inventory proxy returns and unblocks
	/// AsyncDisplayMaterialInfo.
	/// </summary>
	private void LoadInventoryData()
	{
		isGetInventory = true;
		mMaterialInventoryCache = new Dictionary<int, NvInventoryProxy.NvOverlappableItem>();
		mMaterialInventoryCache.Clear();
		mMaterialInventoryCache = mInventoryProxy.GetItemsCache(1);
	}
	
	/// <summary>
	/// Every failed request lands here and only re-enables input.
	/// </summary>
	public void OnPlayerDataFailed ( NvPlayer player,  uint msgId,  string errMessage,  object userObj )
	{
		Unlock();
	}
	
	#region display
	/// <summary>
	/// Resets the detail side: material slots locked, scroll and base info hidden, target image
	/// hidden, Sell and Forward hidden, Enchant disabled.
	/// </summary>
	private void OnPanelInit()
	{
		foreach(NvMaterialDisplayGroup group in mMaterialDisplayGroup)
		{
			group.mMaterialItem.LockItem();
		}
		
		setScrollDisplay(false);
		mEquipBaseDisplayGroup[0].mGoldName.text = mLocalMgr.GetValue("Gold");
		setEquipBaseDisplay(false);
		mEquipImg.setVisible(false);
		
		m_btnFunctionGroup[0].setVisible(false);
		m_btnFunctionGroup[1].setVisible(false);
		m_btnFunctionGroup[2].setEnable(false);
	}
	
	private void setEquipBaseDisplay(bool flag)
	{
		mEquipBaseDisplayGroup[0].mGoldName.setVisible(flag);
		mEquipBaseDisplayGroup[0].mGoldNumber.setVisible(flag);
		mEquipBaseDisplayGroup[0].mBuildingBaseLine.setVisible(flag);
		mEquipBaseDisplayGroup[0].mBuildingRequipLv.setVisible(flag);
	}
	
	private void setScrollDisplay(bool flag)
	{
		mScrollDisplayGroup[0].mScrollName.setVisible(flag);
		mScrollDisplayGroup[0].mScrollDesc.setVisible(flag);
	}
	
	/// <summary>
	/// Type selects the id: 0 the scroll, 1 the target, 2-4 materials m1-m3
	/// (setMaterialRequireDisplay passes 2 + slot). It returns an empty string when the id has no
	/// resource entry.
	/// </summary>
	private string setResourceName (NvPlayerData.NvScrollAttrData data, int type)
	{
		string spriteName = string.Empty;
		switch (type)
		{
		case 0: 		// 巻物
			if (resource.ContainsKey ("" + data.scroll_id))
				spriteName = resource ["" + data.scroll_id] ["0"].res_filename;
			break;
		case 1: 		// 対象個別
			if (resource.ContainsKey ("" + data.target_id))
				spriteName = resource ["" + data.target_id] ["0"].res_filename;
			break;
		case 2: 		// 対象個別
			if (resource.ContainsKey ("" + data.m1_id))
				spriteName = resource ["" + data.m1_id] ["0"].res_filename;
			break;
		case 3: 		// 対象個別
			if (resource.ContainsKey ("" + data.m2_id))
				spriteName = resource ["" + data.m2_id] ["0"].res_filename;
			break;
		case 4: 		// 対象個別
			if (resource.ContainsKey ("" + data.m3_id))
				spriteName = resource ["" + data.m3_id] ["0"].res_filename;
			break;
		}
		return spriteName;
	}
	
	/// <summary>
	/// 左のスクロールリストでアイテムを選択した時
	/// </summary>
	/// <param name='sender'>
	/// Sender.
	/// </param>
	private void OnListItemSelected(GameObject sender)
	{
        // Clicks before the list proxy exists are ignored. An empty slot clears the previous
        // highlight, resets the panel and is remembered, so clicking it again does nothing.
        if (mCharaScrollListProxy != null)
        {
			NvScrollItem item = sender.GetComponent<NvScrollItem>();
			if (item.itemData == null)
			{
				if(mSelectScrollItem != null && mSelectScrollItem != item)
				{
					mSelectScrollItem.mItemSelect.setVisible(false);
					OnPanelInit();
					mSelectScrollItem = item;
				}
				return;
			}
			if (item != null && item.itemData != null)
			{
				item.mItemSelect.setVisible(true);
				if(mSelectScrollItem != null && mSelectScrollItem != item)
				{
					mSelectScrollItem.mItemSelect.setVisible(false);
				}
				mSelectScrollItem = item;
				
				// Clears any material-slot highlight, since the selection is now a scroll.
				for(int i = 0; i < (int)EItemType._eType_Number - (int)EItemType.eType_Material_1; ++i)
				{
					mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
				}
				
				mOnSlotStatus = EOnSlotStatus.eOn_Scroll;
				m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(true);
				
				NvPlayerData.NvScrollAttrData data = item.itemData as NvPlayerData.NvScrollAttrData;
				mCurrentScrollData = data;
				
				// Stores the icon name on the scroll data for the sell dialog to show.
				mCurrentScrollData.iconName = setResourceName(data, 0);
				mScrollDisplayGroup[0].mScrollName.text = equipDict["" + data.scroll_id ].name;
				mScrollDisplayGroup[0].mScrollDesc.text = equipDict["" + data.scroll_id ].description;
				
				setScrollDisplay(true);

				// Material counts may not be loaded yet, so they are filled in by a coroutine that
				// waits for the inventory.
				StartCoroutine("AsyncDisplayMaterialInfo");
				
			}
			
		}
	}
	
	/// <summary>
	/// Waits one end of frame, then polls each frame until isGetInventory is true; then it fills
	/// the owned counts, redraws the requirements and enables Enchant only if all are met.
	/// </summary>
	private IEnumerator AsyncDisplayMaterialInfo ()
	{
		yield return new WaitForEndOfFrame ();
		
		do
		{
			yield return null;
		} while (!isGetInventory);
		
		getCurrentMaterialData();
		
		bool enchantflag = setMaterialRequireDisplay(mCurrentScrollData);
		
		
		if (enchantflag)
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(true);
		}
		else 
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(false);
		}
	}
	
	/// <summary>
	/// アイテム制御系担当
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void OnDisplayItemSelected(NvUIMaterialItem item)
	{
		if(mCharaScrollListProxy != null && item != null)
		{
			for(int i = 0; i < (int)EItemType._eType_Number - (int)EItemType.eType_Material_1; ++i)
			{
				if (i != item.index)
					mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
			}
			
			// With mMaterialTypeNumber 2, valid indices are 0 and 1, so a click on index 2 is
			// locked and hidden here.
			if(item.index > mMaterialTypeNumber - 1)
			{
				mMaterialDisplayGroup[item.index].mMaterialItem.SelectItem(false);
				mMaterialDisplayGroup[item.index].mMaterialItem.LockItem();
				
				mMaterialDisplayGroup[item.index].mMaterialName2.setVisible(false);
				mMaterialDisplayGroup[item.index].mMaterialDesc.setVisible(false);
				
				m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
				return;
			}
			if(item.isEmpty)
			{
				return;
			}

			mMaterialDisplayGroup[item.index].mMaterialName2.text = equipDict["" + mMaterialDisplayGroup[item.index].mMaterialID ].name;
			mMaterialDisplayGroup[item.index].mMaterialDesc.text = equipDict["" + mMaterialDisplayGroup[item.index].mMaterialID ].description;
			
			mMaterialDisplayGroup[item.index].mMaterialName2.setVisible(true);
			mMaterialDisplayGroup[item.index].mMaterialDesc.setVisible(true);
			
			mMaterialDisplayGroup[item.index].mMaterialItem.SelectItem(true);
			mOnSlotStatus = EOnSlotStatus.eOn_Material;
			m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
			
			// Forward is shown only when the slot has a nonzero dungeon id.
			bool haveDungen = (mMaterialDisplayGroup[item.index].mMaterialDungeonID == 0);
			m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(!haveDungen);
			mCurrentMaterialDungeon = mMaterialDisplayGroup[item.index].mMaterialDungeonID;
            mCurrentMaterialID = mMaterialDisplayGroup[item.index].mMaterialID;
			mSoundController.PlaySe("se_choose",false);
			
		}
	}
	
	/// <summary>
	/// Fills three owned counts. When isCache is false it asks the inventory proxy; when true it
	/// reads the static material cache. A missing material counts 0 and clears that slot unless it
	/// is locked.
	/// </summary>
	private void getCurrentMaterialData()
	{
		mCurrentMaterialAmount.Clear();
		if (isCache == false)
		{
			if(mInventoryProxy != null)
			{
				NvInventoryProxy.NvOverlappableItem tmpItem = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id);
				if(tmpItem != null)
				{
					mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
				}
				else
				{
					mCurrentMaterialAmount.Add(0);
					if(!mMaterialDisplayGroup[0].mMaterialItem.isLock)
						mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
				}
				
				tmpItem = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id);
				if(tmpItem != null)
				{
					mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
				}
				else
				{
					mCurrentMaterialAmount.Add(0);
					if(!mMaterialDisplayGroup[1].mMaterialItem.isLock)
						mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
				}
				
				tmpItem = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id);
				if(tmpItem != null)
				{
					mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
				}
				else
				{
					mCurrentMaterialAmount.Add(0);
					if(!mMaterialDisplayGroup[2].mMaterialItem.isLock)
						mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
				}
			}
		}
		else if (isCache == true && mMaterialInventoryCache != null)
		{
			NvInventoryProxy.NvOverlappableItem tmpItem = null;

			if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m1_id))
			{
				tmpItem = mMaterialInventoryCache[mCurrentScrollData.m1_id];
				mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
			}
			else
			{
				mCurrentMaterialAmount.Add(0);
				if (!mMaterialDisplayGroup[0].mMaterialItem.isLock)
						mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
			}
			
			tmpItem = null;

			if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m2_id))
			{
				tmpItem = mMaterialInventoryCache[mCurrentScrollData.m2_id];
				mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
			}
			else
			{
				mCurrentMaterialAmount.Add(0);
				if (!mMaterialDisplayGroup[1].mMaterialItem.isLock)
						mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
			}
			
			tmpItem = null;
			
			if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m3_id))
			{
				tmpItem = mMaterialInventoryCache[mCurrentScrollData.m3_id];
				mCurrentMaterialAmount.Add(tmpItem.overlappedCount);
			}
			else
			{
				mCurrentMaterialAmount.Add(0);
				if (!mMaterialDisplayGroup[2].mMaterialItem.isLock)
						mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
			}
		}
		
		// Overrides the first count for ids whose integer quotient by 100000 is 1 (equip list
		// cache) or 3 (craft list cache); for example 312345 / 100000 = 3. The overrides index
		// slots 0-2, so they rely on the three entries added above.
		if (mCurrentScrollData.m1_id / 100000 == 1)
		{
			if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey (mCurrentScrollData.m1_id.ToString ()))
			{
				mCurrentMaterialAmount[0] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m1_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[0] = 0;
			}
		}
		else if (mCurrentScrollData.m1_id / 100000 == 3)
		{
			if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey (mCurrentScrollData.m1_id.ToString ()))
			{
				mCurrentMaterialAmount[0] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m1_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[0] = 0;
			}
		}
		
		if (mCurrentScrollData.m2_id / 100000 == 1)
		{
			if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey (mCurrentScrollData.m2_id.ToString ()))
			{
				mCurrentMaterialAmount[1] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m2_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[1] = 0;
			}
		}
		else if (mCurrentScrollData.m2_id / 100000 == 3)
		{
			if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey (mCurrentScrollData.m2_id.ToString ()))
			{
				mCurrentMaterialAmount[1] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m2_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[1] = 0;
			}
		}
		
		if (mCurrentScrollData.m3_id / 100000 == 1)
		{
			if (NvEquipCraftUITab.mEquipListDataCache.mEquipCollection.ContainsKey (mCurrentScrollData.m3_id.ToString ()))
			{
				mCurrentMaterialAmount[2] = NvEquipCraftUITab.mEquipListDataCache.mEquipCollection[mCurrentScrollData.m3_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[2] = 0;
			}
		}
		else if (mCurrentScrollData.m3_id / 100000 == 3)
		{
			if (NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.ContainsKey (mCurrentScrollData.m3_id.ToString ()))
			{
				mCurrentMaterialAmount[2] = NvEquipCraftUITab.mCraftListDataCache.mCraftCollection[mCurrentScrollData.m3_id.ToString ()];
			}
			else
			{
				mCurrentMaterialAmount[2] = 0;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Builds the result dialog for the produced item. The name is wrapped in the quality colour
	/// tag and "[-]", "%l" in the base line is replaced by the required level, and a blank line
	/// follows.
	/// </summary>
	private void getEquipSmithData(NvPlayerData.NvEquipAttrData data)
	{
        string icon = resource["" + data.equip_id]["0"].res_filename;
		List<string> lefttop = new List<string>();
		string name = Utility.SetItemQualityColor(data.rank) + equipDict["" + data.equip_id].name + "[-]";
		lefttop.Add(name);
		string	school = Utility.School2IconSpriteName(data.req_school);
		int	reqlv = data.equip_lv;
        String tmpStr = mLocalMgr.GetValue("ItemBaseLine");
        tmpStr = tmpStr.Replace("%l", "" +data.req_lv);
        lefttop.Add (tmpStr);
        lefttop.Add("");
		
		
		// Eight base stats go into attrs and five elemental ones into louders, in a fixed display
		// order.
		List<NvEquipmentAttrItem> attrs = new List<NvEquipmentAttrItem>();
		List<NvEquipmentAttrItem> louders = new List<NvEquipmentAttrItem>();

		NvEquipmentAttrItem attr = GetAttrItem("HP", data.hp);
		attrs.Add(attr);
		attr = GetAttrItem("STR", data.str);
		attrs.Add(attr);
		attr = GetAttrItem("WIZ", data.wiz);
		attrs.Add(attr);
		attr = GetAttrItem("DEF", data.def);
		attrs.Add(attr);
		attr = GetAttrItem("RES", data.res);
		attrs.Add(attr);
		attr = GetAttrItem("DEX", data.dex);
		attrs.Add(attr);
		attr = GetAttrItem("MP", data.mp);
		attrs.Add(attr);
		attr = GetAttrItem("SPR", data.spr);
		attrs.Add(attr);
		attr = GetAttrItem("FIRE", data.fire);
		louders.Add(attr);
		attr = GetAttrItem("WATER", data.water);
		louders.Add(attr);
		attr = GetAttrItem("AIR", data.air);
		louders.Add(attr);
		attr = GetAttrItem("EARTH", data.earth);
		louders.Add(attr);
		attr = GetAttrItem("THUNDER", data.thunder);
		louders.Add(attr);

        mEquipSmithDialog.Play(icon, school, reqlv, lefttop, attrs, louders);
        isSmithDlgPopUp = true;
		
	}
	
	/// <summary>
	/// A zero value shows the localized "showAttrNull" text instead of "0".
	/// </summary>
	private NvEquipmentAttrItem GetAttrItem(string name, int showvalue)
	{
		NvEquipmentAttrItem attr = new NvEquipmentAttrItem();
		attr.curname = mLocalMgr.GetValue(name) + mLocalMgr.GetValue("Colon");
		string tmp = mLocalMgr.GetValue("showAttrNull");
		attr.curvalue = showvalue == 0 ? tmp : showvalue.ToString();
		return attr;
	}
	
	
	/// <summary>
	/// Merges only new keys; existing entries are kept, so repeated loads never call Add with a
	/// duplicate key.
	/// </summary>
	private void UpdateEquipDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
	{
		if (dict != null)
		{
			foreach(KeyValuePair<string, DictItem> data in dict)
			{
				if (!equipDict.ContainsKey(data.Key))
				{
					equipDict.Add(data.Key, data.Value);
				}
			}
		}
		
		if (res != null)
		{
			foreach(KeyValuePair<string, Dictionary<string, CommonRes>> data in res)
			{
				if (!resource.ContainsKey(data.Key))
				{
					resource.Add(data.Key, data.Value);
				}
			}
		}
	}
		
	/// <summary>
	/// Returns true only if money covers the cost, the building level meets the requirement and
	/// every active material slot has enough. Each shortfall is wrapped in [ff0000]...[-], so
	/// owning 2 of 5 shows "[ff0000]2[-]/5".
	/// </summary>
	private bool setMaterialRequireDisplay(NvPlayerData.NvScrollAttrData data)
	{
		bool enchantFlag = true;
		// 装飾画（View対象）
		mEquipImg.atlas = itemIconAtlas;
        mEquipImg.spriteName = setResourceName(data, 1);
		mEquipImg.transform.localScale = itemIconScale;
		mEquipImg.setVisible(true);

		// 右上部作業場Info、自身所持金
		string  numberFormat = "" + data.cost;
		if(mCurrentPlayer.money < data.cost)
		{
			numberFormat = "[ff0000]" + data.cost +"[-]";
			enchantFlag = false;
		}
		mEquipBaseDisplayGroup[0].mGoldNumber.text = "" + numberFormat;
        
		// 必要建築Lv
		int buildingLV = GetBuildingLv();
		
        String tmpStr = mLocalMgr.GetValue("SmithBuildBaseLine");
		string levelFormat = "" + data.equip_bldg_lv;
		if(buildingLV < data.equip_bldg_lv)
		{
			enchantFlag = false;
			levelFormat = "[ff0000]" + data.equip_bldg_lv +"[-]";
		}

		// The level line goes wholly into mBuildingBaseLine, so the separate label is blanked.
		mEquipBaseDisplayGroup[0].mBuildingRequipLv.text = string.Empty;

        tmpStr = tmpStr.Replace("%l", levelFormat);

		mEquipBaseDisplayGroup[0].mBuildingBaseLine.text = tmpStr;
		
		setEquipBaseDisplay(true);
		
		// A zero m2_amount means one material and locks slots 1 and 2; a zero m3_amount means two
		// and locks slot 2; otherwise all three are used.
		mMaterialTypeNumber = 0;
		if(data.m2_amount == 0)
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
		
			
		// Reads mCurrentMaterialAmount by slot, so getCurrentMaterialData must run first. Each
		// slot also stores its material and dungeon id for OnDisplayItemSelected.
		for(int i = 0; i < mMaterialTypeNumber; ++i)
		{
			string name = string.Empty;
            string amount = string.Empty;
			switch(i)
			{
			case 0:
                name = "" + equipDict["" + data.m1_id].name;
				
				if(mCurrentMaterialAmount[i] < data.m1_amount)
				{
					amount = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m1_amount;
					enchantFlag = false;
				}
				else
				{
					amount = "" + mCurrentMaterialAmount[i] + "/" + data.m1_amount;
				}
				mMaterialDisplayGroup[i].mMaterialID = data.m1_id;
				mMaterialDisplayGroup[i].mMaterialDungeonID = data.m1_dungeon;
				break;
			case 1:
                name = "" + equipDict["" + data.m2_id].name;
		
				if(mCurrentMaterialAmount[i] < data.m2_amount)
				{
					amount = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m2_amount;
					enchantFlag = false;
				}
				else
				{
					amount = "" + mCurrentMaterialAmount[i] + "/" + data.m2_amount;
				}
				mMaterialDisplayGroup[i].mMaterialID = data.m2_id;
				mMaterialDisplayGroup[i].mMaterialDungeonID = data.m2_dungeon;
				break;
			case 2:
				name = "" + equipDict["" + data.m3_id].name;

				if(mCurrentMaterialAmount[i] < data.m3_amount)
				{
					amount = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m3_amount;
					enchantFlag = false;
				}
				else
				{
					amount = "" + mCurrentMaterialAmount[i] + "/" + data.m3_amount;
				}
				mMaterialDisplayGroup[i].mMaterialID = data.m3_id;
				mMaterialDisplayGroup[i].mMaterialDungeonID = data.m3_dungeon;
				break;
			}

            int itemid = -1;
            mMaterialDisplayGroup[i].mMaterialItem.SetMaterialItem(setResourceName(data,2 + i), itemIconScale, amount, name, itemid);
		}
		
		return enchantFlag;
	}

  	//				
    //	部分消費量制御
	//
    private void ResetMaterialRequireNumber( NvPlayerData.NvScrollAttrData data)
	{
		// Subtracts each active slot's requirement from the local count, so 7 owned with 3
		// required leaves 4. Ids with quotient 1 or 3 by 100000 change only that count; others
		// also push a negative amount, here -3, into the inventory proxy.
		for( int i = 0; i < mMaterialTypeNumber;++i)
		{
			MaterialAtom atom = new MaterialAtom();
			
			switch(i)
			{
			case 0:
				mCurrentMaterialAmount[i] -= data.m1_amount;
                if (mCurrentScrollData.m1_id / 100000 == 1 ||
                    mCurrentScrollData.m1_id / 100000 == 3)
                {
                    break;
                }

                atom = new MaterialAtom();
                atom.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemId;
                atom.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemType;
				atom.amount = -data.m1_amount;
				mInventoryProxy.AddOrUpdateOverlappedItem(atom, "10100", string.Empty, string.Empty);
				break;
			case 1:
				mCurrentMaterialAmount[i] -= data.m2_amount;
                if (mCurrentScrollData.m2_id / 100000 == 1 ||
                    mCurrentScrollData.m2_id / 100000 == 3)
                {
                    break;
                }
                atom = new MaterialAtom();
                atom.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemId;
                atom.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemType;
				atom.amount = -data.m2_amount;
				mInventoryProxy.AddOrUpdateOverlappedItem(atom, "10100", string.Empty, string.Empty);
				break;
			case 2:
				mCurrentMaterialAmount[i] -= data.m3_amount;
                if (mCurrentScrollData.m3_id / 100000 == 1 ||
                    mCurrentScrollData.m3_id / 100000 == 3)
                {
                    break;
                }

                atom = new MaterialAtom();
                atom.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemId;
                atom.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemType;
				atom.amount = -data.m3_amount;
				mInventoryProxy.AddOrUpdateOverlappedItem(atom, "10100", string.Empty, string.Empty);
				break;
			}
			
		}
		
		// After the deduction, the building proxy's construction detail is marked dirty.
		NvPlayerBuildingProxy proxy = (mCurrentPlayer.GetProxy((int)(NvProxy.EProxyType.ePT_Building)) as NvPlayerBuildingProxy);
		proxy.SetConsDetailDirty();
	}
	#region scroll use ani
	
	/// <summary>
	/// Hides each animation image and puts it back on its material slot's position; runs on open
	/// and when any tween finishes.
	/// </summary>
	private void ScrollUseAniInit()
	{
		for(int i = 0; i < mMaterialAniImg.Length; ++i)
		{
			mMaterialAniImg[i].setVisible(false);
			mMaterialAniImg[i].atlas = null;
			mMaterialAniImg[i].transform.localPosition = mMaterialDisplayGroup[i].mMaterialItem.transform.localPosition;
		}
	}
	
	/// <summary>
	/// Blocks input with the baffle and locks the list. Then it copies each active slot's sprite
	/// onto an animation image and tweens it to the target image in 0.4 s, each tween reporting to
	/// ScrollUseAniFinish.
	/// </summary>
	private void ScrollUseAniFunction()
	{
		mCommonUIManager.EnableBaffle(true);
		mScrollBagList.Lock(true);
		for(int i = 0; i < mMaterialTypeNumber; ++i)
		{
			mMaterialAniImg[i].setVisible(true);
			mMaterialAniImg[i].atlas = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.atlas;
			mMaterialAniImg[i].spriteName = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.spriteName;
			mMaterialAniImg[i].transform.localScale = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.transform.localScale;
		}
		
		// Three entries, the most material slots there can be.
		TweenPosition[] tween = new TweenPosition[3];
		for( int i = 0; i < mMaterialTypeNumber; ++i)
		{
			tween[i] = TweenPosition.Begin(mMaterialAniImg[i].gameObject, 0.4f, mEquipImg.transform.localPosition);
			tween[i].style = UITweener.Style.Once;
			tween[i].eventReceiver = this.gameObject;
			tween[i].callWhenFinished = "ScrollUseAniFinish";
		}
		mSoundController.PlaySe("se_forging",false);
	}
	
	/// <summary>
	/// Every finished tween resets the images, but only the tween on image 0, present for any
	/// scroll, continues to the shake, so the chain runs once.
	/// </summary>
	private void ScrollUseAniFinish(UITweener tw)
	{
		ScrollUseAniInit();
		if (tw.gameObject == mMaterialAniImg[0].gameObject)
		{
			ScrollUseShakeFunction();
		}
	}
	
	private void ScrollUseShakeFunction()
	{
		// A random angle with a magnitude of 0.02-0.05 shakes the target image for 0.5 s; iTween
		// then sends ForgeAni to this object.
		float radius = UnityEngine.Random.Range(0f,360f);
		float move = UnityEngine.Random.Range(0.02f, 0.05f);
		Vector3 distance = new Vector3(move * Mathf.Cos(radius), move * Mathf.Sin(radius), 0);
		Hashtable tween = iTween.Hash("oncompletetarget",this.gameObject, "oncomplete", "ForgeAni","amount",distance,"time" ,0.5f);
		iTween.ShakePosition(mEquipImg.gameObject, tween);
	}
	
	private void ForgeAni()
	{
		// Loads the forge scene and calls AfterForgeAniLoad once it is in.
		mSceneMgr.AddScene ("ForgeScene", AfterForgeAniLoad);
	}
	
	private void AfterForgeAniLoad (string name)
	{
		// Removing then adding the handler keeps exactly one subscription even if the scene loads
		// again.
		var finishAnim = FindObjectOfType (typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
		finishAnim.mOnFinsih -= OnForgeAniFinish;
		finishAnim.mOnFinsih += OnForgeAniFinish;

	}
	
	/// <summary>
	/// Ends the animation block and shows the produced item from the scroll-use proxy.
	/// </summary>
	private void OnForgeAniFinish()
	{
		mCommonUIManager.EnableBaffle(false);
		mScrollBagList.Lock(false);
		getEquipSmithData(mCharaScrollUseProxy.EquipTargetItem);
	}
	#endregion

    /// <summary>
    /// Gets the instances of one building type and returns the first one's level; a null list gives
    /// 0 and an empty list gives -1.
    /// </summary>
    private int GetBuildingLv()  // 与"工房"相关建筑()建筑等级
	{
		int level = -1;
        List<NvPlayerBuildingProxy.NvBuildingInstance> instancelist = null;

        NvPlayerBuildingProxy bproxy = (mCurrentPlayer.GetProxy((int)(NvProxy.EProxyType.ePT_Building)) as NvPlayerBuildingProxy);
        bproxy.GetAllBuildingInstance(600003, out instancelist);
        if (instancelist == null)
        {
            return 0;
        }
        foreach (NvPlayerBuildingProxy.NvBuildingInstance instance in instancelist)
        {
            return instance.level;
        }
		
		return level;
	}
    /////////////////////////////////////////////////////////弹窗通知服务器
    private void OnSellOk(object sender, object context)
    {
        // Sends the sale for the selected scroll id, its reg_date and the chosen quantity; input
        // stays locked until the sell reply.
        mShopProxy.RequestShopSell(mCurrentScrollData.scroll_id, mCurrentScrollData.reg_date, mItemSellNum);
        Lock();
        mItemSellDlg.setVisible(false);
    }

    private void OnSellCancel(object sender, object context)
    {
        mItemSellDlg.setVisible(false);
    }

    private void OnSellPlus(object sender, object context)
    {
        // Clamps at the dialog's maximum; the coin label is quantity × unit price, so 3 × 12 shows
        // 36.
        mItemSellNum++;
        if (mItemSellNum >= mItemSellDlg.mItemMaxNum)
        {
            mItemSellNum = mItemSellDlg.mItemMaxNum;
        }
        mItemSellDlg.mLblItemNum.text = "" + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = "" + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    private void OnSellDecrease(object sender, object context)
    {
        // Clamps at 1, so the quantity never reaches 0.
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

    private void OnScrollUseResultOk(object sender, object context)
    {
        // One scroll was spent, so the slot count drops by one, and the last one clears the slot
        // and resets the panel. This also ends the enchant state; CloseSubUIWhenMsgOpened calls it
        // with null arguments.
        int itemNum = int.Parse(mSelectScrollItem.mItemNumber.text);
        if (itemNum > 1)
        {
            mSelectScrollItem.mItemNumber.text = "" + (itemNum - 1);
        }
        else if (itemNum == 1)
        {
            mSelectScrollItem.ClearItemSlot();
			OnPanelInit();
        }
		IsinEnchant=false;
        mEquipSmithDialog.setVisible(false);
        isSmithDlgPopUp = false;
    }

    /// <summary>
    /// Closes popups under a message box or on pause; an open result dialog is confirmed rather
    /// than just hidden, so the scroll count and enchant state still update.
    /// </summary>
    private void CloseSubUIWhenMsgOpened()
    {
        if (mItemSellDlg != null)
            mItemSellDlg.setVisible(false);
        if (isSmithDlgPopUp)
        {
            OnScrollUseResultOk(null, null);
        }
    }

    /////////////////////////////////////////////////////
}
