/*
 * Runs the scroll-fusing screen. It lists the player's fuse scrolls in a scrolling grid and, for
 * the selected scroll, shows the target item, the gold cost, the required building level and up to
 * three materials with owned and needed counts. The enchant button is enabled only when every
 * requirement is met. Apply(true) creates the sell and result dialogs, resets the panel, looks up
 * the proxies and registers this view as their listener. Server replies come back through
 * OnPlayerDataOk, which fills the grid, updates counts after a sale, or runs the tween, shake,
 * forge-scene and result-dialog chain after a successful fuse. The static isCache flag and the
 * static caches let a reopened screen rebuild without new list or inventory requests, and
 * Lock/Unlock surround each request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NetworkUtils;
using System.Collections;

/// <summary>
/// Implements IPlayerDataListener so that the proxies registered in registerProxy report replies to
/// OnPlayerDataOk and OnPlayerDataFailed.
/// </summary>
public class ItemFuseUISceneView : MonoBehaviour,IPlayerDataListener
{
    /// <summary>
    /// Lock enables this collider and Unlock disables it, to block input over the panel while a
    /// request is pending; it may be left null because both methods check for that.
    /// </summary>
    public Collider 					m_LockDownCollider 		= null;
	
	public NvUIItemDialog m_ItemDlg;
    public NvUIListClipCreateHelper m_BagList;
    public GameObject mScrollBagSlotPrefab;
    /// <summary>
    /// Minimum number of grid cells. If the player has fewer scrolls, the extra cells are cleared:
    /// with 5 scrolls and 12 slots, cells 5 to 11 are empty.
    /// </summary>
    public int mScrollSlotNumber = 12;
	
	private int mScrollListRow = 3;
	
    public NvUIImage mEquipImg;
    public UIAtlas itemIconAtlas;
	
    /// <summary>
    /// Indexed by the EFunction values and sized by its count entry. Awake subscribes to every
    /// element, so each must be assigned in the inspector.
    /// </summary>
    public NvUIButton[] m_btnFunctionGroup = new NvUIButton[(int)EFunction._eFunc_Number_];
    /// <summary>
    /// Slot i shows material i+1 of the selected scroll (m1, m2, m3). Apply stores each group's
    /// array position as the item's index.
    /// </summary>
    public NvMaterialDisplayGroup[] mMaterialDisplayGroup = new NvMaterialDisplayGroup[3];
    public NvEquipBaseDisplayGroup[] mEquipBaseDisplayGroup = new NvEquipBaseDisplayGroup[1];
    public NvScrollDisplayGroup[] mScrollDisplayGroup = new NvScrollDisplayGroup[1];
	
    /// <summary>
    /// Icons that fly from the material slots to the target image during the fuse animation, one
    /// per material slot.
    /// </summary>
    public NvUIImage[] mMaterialAniImg = new NvUIImage[3];
	
    /// <summary>
    /// Scale applied to every item icon, the grid cells, the target image and the dialog icons.
    /// </summary>
    private Vector3 itemIconScale = new Vector3(64, 64, 0);
    /// <summary>
    /// Static, so every instance shares it. It is true once a scroll list has been loaded into the
    /// static cache; a successful fuse, a sale or a dungeon reply sets it back to false so the next
    /// open requests fresh data. Awake also resets it.
    /// </summary>
    public static bool isCache = false;

    /// <summary>
    /// Holds the proxy's or the cache's list object itself, not a copy, because it is assigned
    /// directly.
    /// </summary>
    private List<NvPlayerData.NvScrollAttrData> mCharaFuseScrollList = new List<NvPlayerData.NvScrollAttrData>();
    /// <summary>
    /// Owned count of each required material in slot order. getCurrentMaterialData rebuilds it, and
    /// setMaterialRequireDisplay and ResetMaterialRequireNumber index it by slot.
    /// </summary>
    private List<int> mCurrentMaterialAmount = new List<int>();


    /// <summary>
    /// Name and description entries keyed by the item id written as a decimal string, merged in by
    /// UpdateEquipDict_Res.
    /// </summary>
    private Dictionary<string, DictItem> equipDict = new Dictionary<string, DictItem>();
    /// <summary>
    /// Resource entries keyed by the item id as a string; the inner key "0" holds the icon file
    /// name that setResourceName reads.
    /// </summary>
    private Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();
    /// <summary>
    /// Order matters: the values index m_btnFunctionGroup, and the last entry gives its length.
    /// </summary>
    private enum EFunction
    {
        eFunc_Sell,
        eFunc_Forward,
        eFunc_Enchant,
        _eFunc_Number_
    }
	
    private enum EItemType
    {
        eType_Scroll,
        eType_Target,
        eType_Material_1,
        eType_Material_2,
        eType_Material_3,
        _eType_Number
    }
	
    /// <summary>
    /// Records what was last clicked. A scroll makes the sell button act, and a material slot makes
    /// the forward button act.
    /// </summary>
    private enum EOnSlotStatus
    {
        eOn_None,
        eOn_Scroll,
		eOn_Material,
        _eOn_Number
    }
    private EOnSlotStatus mOnSlotStatus;
	
    /// <summary>
    /// The selected scroll's data, used by the sell dialog, the fuse request and the material
    /// lookups.
    /// </summary>
    private NvPlayerData.NvScrollAttrData mCurrentScrollData = null;
    /// <summary>
    /// The grid cell currently highlighted. Its count label is parsed for the sell limit and
    /// decremented after a sale or a fuse.
    /// </summary>
    private NvScrollItem mSelectScrollItem;
	
    private bool m_selectDefaultOne = false;
	
    /// <summary>
    /// Number of material slots the selected scroll uses, 1 to 3, set by setMaterialRequireDisplay.
    /// It bounds the material loops and the animation loops.
    /// </summary>
    private int mMaterialTypeNumber = 0;
	
    private NvPlayer mCurrentPlayer;
    private NvCharaScrollListProxy mCharaScrollListProxy;
    private NvCharaScrollUseProxy mCharaScrollUseProxy;
    private NvInventoryProxy mInventoryProxy;
    /// <summary>
    /// Gate that AsyncDisplayMaterialInfo waits on. It is set once inventory data is available,
    /// either from a network reply or from the cache path.
    /// </summary>
    private bool isGetInventory = false;
    private NvShopProxy mShopProxy;
    private NvDungeonAvailProxy mDungeonAvailProxy;

    /// <summary>
    /// Dungeon and material id of the last selected material slot, saved for the forward button.
    /// </summary>
    private int mCurrentMaterialDungeon = 0;
    private int mCurrentMaterialID = 0; 
	
    /// <summary>
    /// True while a fuse request or its result is pending, so repeated enchant clicks send no
    /// second request. It is cleared on a failed fuse reply and when the result dialog is
    /// confirmed.
    /// </summary>
    private bool IsinFush = false;
	
    private NvLocalizationManager mLocalMgr;
    private NvPlayerManager mPlayerMgr;
    private NvConstructionView mConstructionView;
    private NvCommonUIManager mCommonUIManager;

    /// <summary>
    /// Makes the one-time setup in Apply run only on the first open.
    /// </summary>
    private bool m_inited = false;

    private NvSoundController mSoundController;
	
    private SceneManager mSceneMgr;
	
    /// <summary>
    /// Static caches that outlive close and reopen, so that a reopen with isCache true can skip the
    /// list and inventory requests.
    /// </summary>
    private static NvCharaScrollListDataCache mCharaScrollListDataCache;
    private static Dictionary<int, NvInventoryProxy.NvOverlappableItem> mMaterialInventoryCache;

    /// <summary>
    /// Locks both the optional blocking collider and the grid; every network request below is
    /// followed by this call.
    /// </summary>
    public void Lock()
    {
        if (m_LockDownCollider != null && m_LockDownCollider.enabled == false)
        {
            m_LockDownCollider.enabled = true;
        }
        m_BagList.Lock(true);
    }
	
    /// <summary>
    /// Undoes Lock. It is called on each handled reply and on every failed reply.
    /// </summary>
    public void Unlock()
    {
        if (m_LockDownCollider != null && m_LockDownCollider.enabled == true)
        {
            m_LockDownCollider.enabled = false;
        }
        m_BagList.Lock(false);
    }
	
	/// <summary>
	/// Checked every frame, so that any message box hides the sell dialog and dismisses a pending
	/// result dialog.
	/// </summary>
	void Update()
	{
		if (mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
		{
			CloseSubUIWhenMsgOpened();
		}
	}
	
	/// <summary>
	/// Closes the sub dialogs when the application is paused, in the same way as when a message box
	/// opens.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			CloseSubUIWhenMsgOpened();
		}
	}

	
    /// <summary>
    /// Subscribes every function button once for this object's lifetime. It resets the shared
    /// isCache flag, so the first open after this object is created fetches fresh data.
    /// </summary>
    void Awake()
    {
		for (int i = 0; i < m_btnFunctionGroup.Length; ++i)
		{
			m_btnFunctionGroup[i].eventOnClick += OnFuncBtnClicked;
			m_btnFunctionGroup[i].eventOnClickWhileDisabled += OnFuncBtnClickedWhileDisabled;
		}
		
        mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		
        isCache = false;
    }
    private bool m_IsOpen=false;
    /// <summary>
    /// Opening shows the object, creates missing dialogs, resets the panel and then registers for
    /// data; closing unregisters before hiding, so no reply reaches a hidden view.
    /// </summary>
    public void Apply(bool isopen)
    {
        m_IsOpen = isopen;
        if (isopen)
        {
            gameObject.SetActive(true);
			
            if (!m_inited)
            {
                m_inited = true;
				
                mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				
                mPlayerMgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
				
				// Gives each material item this object as its controller and its position in the
				// array as its index; OnDisplayItemSelected relies on that index.
				foreach (NvMaterialDisplayGroup material in mMaterialDisplayGroup)
				{
					material.mMaterialItem.dlgControllr = gameObject;
					material.mMaterialItem.index = Array.IndexOf(mMaterialDisplayGroup, material);
				}
				
            }
			
			// Puts the flying material icons back on their slots in case an earlier animation left
			// them elsewhere.
			ScrollUseAniInit();
			
            // The sell dialog is created only when missing. OnDlgClose destroys it and nulls the
            // field, so the next open builds a new one and subscribes its buttons again.
            if (mItemSellDlg == null)
            {
            GameObject tempObj = Utility.Instantiate(mItemSellDlgPrefab) as GameObject;
            tempObj.name = mItemSellDlgPrefab.name;
            // Any UIPanel on the new instance is removed before it is parented under the system UI
            // camera transform.
            if (tempObj.GetComponent<UIPanel>() != null)
            {
                Destroy(tempObj.GetComponent<UIPanel>());
            }
            tempObj.transform.parent = mCommonUIManager.SystemUICameraTransform;
            mItemSellDlg = tempObj.GetComponent<NvItemSellDlg>();
            mItemSellDlg.init(mCommonUIManager);
			
			// Handle Button event
			mItemSellDlg.mBtnOk.eventOnClick += OnSellOk;
			mItemSellDlg.mBtnCancel.eventOnClick += OnSellCancel;
			mItemSellDlg.mBtnPlus.eventOnClick += OnSellPlus;
			mItemSellDlg.mBtnDecrease.eventOnClick += OnSellDecrease;
			mItemSellDlg.mBtnMin.eventOnClick += OnSellMin;
			mItemSellDlg.mBtnMax.eventOnClick += OnSellMax;
			mItemSellDlg.setVisible(false);
            }
			
            // The result dialog follows the same rule as the sell dialog: it is created when
            // missing and destroyed in OnDlgClose.
            if (mFuseItemDialog == null)
            {
            GameObject tempObj2 = Utility.Instantiate(mFuseItemDialogPrefab) as GameObject;
            tempObj2.name = mFuseItemDialogPrefab.name;
            if (tempObj2.GetComponent<UIPanel>() != null)
            {
                Destroy(tempObj2.GetComponent<UIPanel>());
            }
            tempObj2.transform.parent = mCommonUIManager.SystemUICameraTransform;
            mFuseItemDialog = tempObj2.GetComponent<NvItemUseMessage>();
            mFuseItemDialog.init(mCommonUIManager);
            mFuseItemDialog.mBtnOk.eventOnClick += OnScrollUseResultOk;
            mFuseItemDialog.setVisible(false);
            }
            
            // The panel is reset before InternalInit, so an early data reply fills a clean panel.
            OnPanelInit();
			
			InternalInit();
			
			// Both flags are reset after InternalInit. This still works because the cache
			// coroutine and the network replies arrive on later frames and set isGetInventory to
			// true then.
			IsinFush = false;
			isGetInventory = false;
        }
        else
        {
            unregisterProxy();
            gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// Polls every 0.1 seconds until the item dialog's animation has finished, then builds the grid
	/// and selects the cell with key 0 if it exists.
	/// </summary>
	IEnumerator WaitForInitBagList()
	{
		while(m_ItemDlg.m_IsPlayAnim)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if (mScrollBagSlotPrefab != null && mScrollSlotNumber > 0)
		{
			NvUIListCreaterItem param = GetCreaterItem();
			
			m_BagList.CreateItems(param);
		}
		
		NvGridUpdateActive activedefault = null;
		
		m_BagList.m_AllItemDict.TryGetValue(0, out activedefault);
		
		if (activedefault != null)
		{
			OnListItemSelected(activedefault.gameObject);
		}
	}
	
	/// <summary>
	/// Describes the grid to build. The cell count is the larger of the scroll count and
	/// mScrollSlotNumber: 15 scrolls with 12 slots give 15 cells, while 5 scrolls give 12 cells and
	/// entries 5 to 11 stay null.
	/// </summary>
	private NvUIListCreaterItem GetCreaterItem()
	{
		NvUIListCreaterItem items = new NvUIListCreaterItem();
		
		object[] objs = null;
		
		int totalScrollBagSlotNumber = (mCharaFuseScrollList.Count > mScrollSlotNumber) ? mCharaFuseScrollList.Count : mScrollSlotNumber;
		
		objs = new object[totalScrollBagSlotNumber];
		
		for (int i = 0; i < mCharaFuseScrollList.Count; i++)
		{
			objs[i] = mCharaFuseScrollList[i];
		}
		
		items.m_CheckPointOffset = 30;
		items.m_ProcessInstance = ProcessBagItemInstance;
		items.mdata = objs;
		items.prefab = mScrollBagSlotPrefab;
		items.direction = ArrangeDirection.vertical;
		items.m_Padding = new Vector2(2, 4);
		items.m_MaxLine = 3;
		items.m_MaxGCItem = 4;
		items.m_UIPanel = m_BagList.GetComponent<UIPanel>();
		
		// After creation finishes, the cell with key 0 is selected here too, so the first scroll's
		// details appear without a click.
		items.m_OnCreateInitOk = delegate() {
			NvGridUpdateActive active = null;
			m_BagList.m_AllItemDict.TryGetValue(0, out active);
			
			if (active != null)
			{
				OnListItemSelected(active.gameObject);
			}
		};
		
		return items;
	}
	
    /// <summary>
    /// Starts the grid build as a coroutine so that it can wait for the dialog animation.
    /// </summary>
    private void InitScrollBagList()
    {	
		StartCoroutine(WaitForInitBagList());
    }
    /// <summary>
    /// Called for each cell the grid creates. arg must be an object array whose second element is
    /// the cell index.
    /// </summary>
    private void ProcessBagItemInstance(GameObject obj, object arg)
    {
        object[] args = arg as object[];
        int index = (int)args[1];
		
        NvScrollItem item = obj.GetComponent<NvScrollItem>();
        item.transform.parent = m_BagList.m_Grid.transform;
        item.transform.localScale = Utility.GetScreenRatio();
        // Keeps the cell's x and y but sets its depth to -100.
        item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, -100);
        UIPanel panel = item.GetComponent<UIPanel>();
        
        if (panel != null)
        {
            Destroy(panel);
        }
		
        // Adds a click relay only when the cell has none, so a cell that is processed again does
        // not get a second relay. The relay calls OnListItemSelected by name on this object.
        UIButtonMessage message = item.GetComponent<UIButtonMessage>();
        if (message == null)
        {
            message = item.gameObject.AddComponent<UIButtonMessage>();
            message.target = gameObject;
            message.functionName = "OnListItemSelected";
        }
		
        // Indices beyond the scroll list are blank cells, which are cleared rather than filled.
        if (index < mCharaFuseScrollList.Count)
        {
            item.SetItemSlot(itemIconAtlas, setResourceName(mCharaFuseScrollList[index], 0), mCharaFuseScrollList[index].amount, itemIconScale, mCharaFuseScrollList[index].scroll_id);
            item.itemData = mCharaFuseScrollList[index] as object;
            item.index = index;
			
			item.mItemSelect.setVisible(false);
        }
        else
        {
            item.ClearItemSlot();
        }
    }
	
    /// <summary>
    /// Each proxy is looked up once by its numeric id and kept in its field. The grid is cleared
    /// before the listeners are registered, so any reply fills an empty grid.
    /// </summary>
    private void InternalInit()
    {
        if (mCurrentPlayer == null)
        {
            mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        }
		
		if (mCurrentPlayer != null && mCharaScrollListProxy == null)
		{
			mCharaScrollListProxy = mCurrentPlayer.GetProxy(19) as NvCharaScrollListProxy;
		}

        if (mCurrentPlayer != null && mCharaScrollUseProxy == null)
        {
            mCharaScrollUseProxy = mCurrentPlayer.GetProxy(20) as NvCharaScrollUseProxy;
        }

        if (mCurrentPlayer != null && mInventoryProxy == null)
        {
            mInventoryProxy = mCurrentPlayer.GetProxy(2) as NvInventoryProxy;
        }

        if (mCurrentPlayer != null && mDungeonAvailProxy == null)
        {
            mDungeonAvailProxy = mCurrentPlayer.GetProxy(22) as NvDungeonAvailProxy;
        }

        if (mCurrentPlayer != null && mShopProxy == null)
        {
            mShopProxy = mCurrentPlayer.GetProxy(23) as NvShopProxy;
        }

        m_BagList.ClearAllItem(false);

        registerProxy();
    }

    /// <summary>
    /// Waits two end-of-frame points and then rebuilds from the cache, which leaves Apply time to
    /// finish its flag resets first.
    /// </summary>
    IEnumerator AsyncReadCache2Data()
    {
        for (int i = 0; i < 2; ++i)
            yield return new WaitForEndOfFrame();

        ReadCache2Data();

    }

    /// <summary>
    /// Registers this view for each proxy's reply id. With isCache false it requests the scroll
    /// list and the material inventory and locks input. With isCache true it replays the cached
    /// list and relies on the static material cache instead of a new inventory request.
    /// </summary>
    private void registerProxy()
    {
        if (mCharaScrollListProxy != null)
        {
            mCharaScrollListProxy.RegisterPlayerDataListener(62001u, this);

            if (isCache == false)
            {
                mCharaScrollListProxy.RequestCharaScrollList(EScrollType.EST_FUSE);
                Lock();
            }
            else if (isCache == true)
                StartCoroutine("AsyncReadCache2Data");

        }

        if (mCharaScrollUseProxy != null)
        {
            mCharaScrollUseProxy.RegisterPlayerDataListener(62005u, this);
        }
        if (mInventoryProxy != null)
        {
            mInventoryProxy.RegisterPlayerDataListener(40001u, this);
            if (isCache == false)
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
    /// Uses the same reply ids as registerProxy; if the two lists differ, this view stays
    /// registered after it closes.
    /// </summary>
    private void unregisterProxy()
    {
        if (mCharaScrollListProxy != null)
        {
            mCharaScrollListProxy.UnregisterPlayerDataListener(62001u, this);
        }

        if (mCharaScrollUseProxy != null)
        {
            mCharaScrollUseProxy.UnregisterPlayerDataListener(62005u, this);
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
    /// Clears the grid, stops listening and destroys both dialogs, so the next Apply(true)
    /// recreates them.
    /// </summary>
    public void OnDlgClose()
    {
        m_BagList.ClearAllItem(false);
        unregisterProxy();

        if (mItemSellDlg != null)
        {
            Destroy(mItemSellDlg.gameObject);
            mItemSellDlg = null;
        }

        if (mFuseItemDialog != null)
        {
            Destroy(mFuseItemDialog.gameObject);
            mFuseItemDialog = null;
        }
    }

	/// <summary>
	/// Only plays the refusal sound; disabled buttons start no action.
	/// </summary>
	private void OnFuncBtnClickedWhileDisabled(object sender, object context)
	{
        NvSoundController mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
        mSoundController.PlaySeAndFadeBgm("se_unable");
	}

    /// <summary>
    /// The three button checks are independent ifs, but each needs a different button, so one click
    /// runs at most one branch.
    /// </summary>
    private void OnFuncBtnClicked(object sender, object context)
    {
        NvUIButton btn = sender as NvUIButton;
        if (btn == m_btnFunctionGroup[(int)EFunction.eFunc_Sell] &&
            mOnSlotStatus == EOnSlotStatus.eOn_Scroll)
        {
            // The sale count starts at 1. The maximum is the count shown on the selected cell, and
            // the unit price is half the scroll price with integer division, so a price of 75
            // gives 37.
            mItemSellNum = 1;
            NvItemInfo info = new NvItemInfo();
            // The indexer lookup needs the scroll id, as a string, to be present in equipDict.
            info.itemName = equipDict[string.Empty + mCurrentScrollData.scroll_id].name;
            info.iconName = mCurrentScrollData.iconName;
            info.iconScale = itemIconScale;
            info.itemMaxNum = int.Parse(mSelectScrollItem.mItemNumber.text);
            info.itemPrice = mCurrentScrollData.price / 2;
            info.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");
            mItemSellDlg.Play(info);
        }
        if (btn == m_btnFunctionGroup[(int)EFunction.eFunc_Forward] &&
            mOnSlotStatus == EOnSlotStatus.eOn_Material)
        {
            // These two material ids show a localized message in an OK-only box instead of asking
            // about a dungeon.
            if (mCurrentMaterialID == 200100)
            {
                string str = mLocalMgr.GetValue("GetMaterialIronInfo");
                mCommonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);

            }
            else if (mCurrentMaterialID == 200200)
            {
                string str = mLocalMgr.GetValue("GetMaterialWaterInfo");
                mCommonUIManager.showMessageBox(str, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);

            }
            else
            {
                // Any other material asks the server about the material's dungeon; the answer
                // comes back in OnPlayerDataOk.
                mDungeonAvailProxy.RequestDungeonAvail(mCurrentMaterialDungeon);
                Lock();
            }
        }

        if (btn == m_btnFunctionGroup[(int)EFunction.eFunc_Enchant]
            && !IsinFush)
        {
            // A full equipment bag stops the fuse before any request is sent.
            if (mCurrentPlayer.isBagFull(E_SLOT_TYPE.E_EQUIPMENT))
            {
                string inventory_full_message = mLocalMgr.GetValue("Equip") + mLocalMgr.GetValue("BagisFull");
                mCommonUIManager.showMessageBox(inventory_full_message, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
                IsinFush = false;
            }
            else
            {
                if (mCharaScrollUseProxy != null)
                {
                    // The flag is set before the request so that further clicks are ignored until
                    // the result dialog is confirmed or the fuse fails.
                    IsinFush = true;
                    mCharaScrollUseProxy.RequestCharaScrollUse(mCurrentScrollData.scroll_id, mCurrentScrollData.scroll_type);
                    Lock();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on the reply id cast to ENetworkCmd. Ids without a case are ignored and leave the
    /// lock in place.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        switch ((ENetworkCmd)msgId)
        {
            case ENetworkCmd.eNC_MSG_CHARA_SCROLL_LIST:
                LoadListData();
                break;
            case ENetworkCmd.eNC_MSG_CHARA_SCROLL_USE_FUSE:
                if(mCharaScrollUseProxy.isSuccess == true)
                {
                    // On success the equipment count goes up by one. The material counts are
                    // reduced before the requirements are shown again, so the enchant button
                    // reflects what is left after this fuse.
                    mCurrentPlayer.equip_in_bag = mCurrentPlayer.equip_in_bag + 1;

                    ResetMaterialRequireNumber(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);

                    bool enchantFlag = setMaterialRequireDisplay(mSelectScrollItem.itemData as NvPlayerData.NvScrollAttrData);

					if (enchantFlag)
					{
						m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(true);
					}
					else
					{
						m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(false);
					}				
					
					Unlock();
					
					// Clears this view's cache flag and the equipment view's, so both request
					// fresh data the next time they open.
					isCache = false;
					NvEquipmentUISceneView.isCache = false;
					
					// Starts the animation chain. IsinFush stays true until OnScrollUseResultOk.
					ScrollUseAniFunction();
                }
                else
                {
                    IsinFush = false;
                    Unlock();
                }
                break;
            case ENetworkCmd.eNC_MSG_DUNGEON_AVAIL:
                // When the dungeon is available, the dungeon id is stored, the dialogs are torn
                // down and the area scene controller is opened with false.
                if (mCurrentPlayer.dungeon_avail == 1)
                {
                    mPlayerMgr.SetDungeonId(mCurrentMaterialDungeon);
                    OnDlgClose();
                    (Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler).Open(false);
                }
                Unlock();
                isCache = false;
                break;

            case ENetworkCmd.eNC_MSG_SHOP_SELL:
                // Updates the selected cell from its own count label: with 5 owned and 2 sold it
                // shows 3, and with 5 sold it reaches 0, so the cell is cleared and the panel is
                // reset. A count of 1 or less is cleared directly.
                int itemNumber = int.Parse(mSelectScrollItem.mItemNumber.text);
                if (itemNumber > 1)
                {
                    itemNumber -= mItemSellNum;
                    if (itemNumber > 0)
                        mSelectScrollItem.mItemNumber.text = string.Empty + itemNumber;
                    else
                    {
                        mSelectScrollItem.ClearItemSlot();
                        OnPanelInit();
                    }
                }
                else if (itemNumber <= 1)
                {
                    mSelectScrollItem.ClearItemSlot();
                    OnPanelInit();
                }
                Unlock();
                isCache = false;
                break;
            case ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
                LoadInventoryData();
                Unlock();
                break;
        }
    }
	
    /// <summary>
    /// Handles the scroll list reply: marks the cache valid, takes the proxy's list, merges its
    /// dictionaries, copies everything into a new static cache and builds the grid.
    /// </summary>
    private void LoadListData()
    {
        isCache = true;
        mCharaFuseScrollList = mCharaScrollListProxy.CharaFuseScrollList;
        UpdateEquipDict_Res(mCharaScrollListProxy.ScrollDict, mCharaScrollListProxy.ScrollRes);

        mCharaScrollListDataCache = new NvCharaScrollListDataCache();
        mCharaScrollListDataCache.mCharaFuseScrollList.Clear();
        foreach (NvPlayerData.NvScrollAttrData each in mCharaScrollListProxy.CharaFuseScrollList)
        {
            // The cache list is filled entry by entry, so it is a separate list holding the same
            // scroll objects. The inner resource dictionaries below are likewise shared rather
            // than copied.
            mCharaScrollListDataCache.mCharaFuseScrollList.Add(each as NvPlayerData.NvScrollAttrData);
        }

        mCharaScrollListDataCache.mScrollDict.Clear();
        foreach (KeyValuePair<string, DictItem> each in mCharaScrollListProxy.ScrollDict)
        {
            mCharaScrollListDataCache.mScrollDict.Add(each.Key, each.Value);
        }

        mCharaScrollListDataCache.mScrollRes.Clear();
        foreach (KeyValuePair<string, Dictionary<string, CommonRes>> each in mCharaScrollListProxy.ScrollRes)
        {
            mCharaScrollListDataCache.mScrollRes.Add(each.Key, each.Value);
        }

        InitScrollBagList();
        Unlock();
    }

    /// <summary>
    /// Rebuilds the screen from the static cache. It marks the inventory as ready because the
    /// material counts will then come from the static material cache.
    /// </summary>
    private void ReadCache2Data()
    {
        Lock();

        isGetInventory = true;
        mCharaFuseScrollList = mCharaScrollListDataCache.mCharaFuseScrollList;
        UpdateEquipDict_Res(mCharaScrollListDataCache.mScrollDict, mCharaScrollListDataCache.mScrollRes);

        InitScrollBagList();
        Unlock();
    }

    /// <summary>
    /// Stores the proxy's item cache in the static field that getCurrentMaterialData reads when
    /// isCache is true.
    /// </summary>
    private void LoadInventoryData()
    {
        isGetInventory = true;
        mMaterialInventoryCache = new Dictionary<int, NvInventoryProxy.NvOverlappableItem>();
        mMaterialInventoryCache.Clear();
        mMaterialInventoryCache = mInventoryProxy.GetItemsCache(1);
    }
	
    /// <summary>
    /// Any failed reply, whatever its id, only releases the input lock.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Unlock();
    }
	
    /// <summary>
    /// Resets the right-hand panel to its empty state: all three material slots locked, scroll and
    /// gold texts hidden, target image hidden, sell and forward hidden, enchant disabled.
    /// </summary>
    private void OnPanelInit()
    {
        foreach (NvMaterialDisplayGroup material in mMaterialDisplayGroup)
        {
            material.mMaterialItem.LockItem();
        }
		
        setScrollDisplay(false);
        mEquipBaseDisplayGroup[0].mGoldName.text = mLocalMgr.GetValue("Gold");
        setEquipBaseDisplay(false);
        mEquipImg.setVisible(false);
		
        m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);
        m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
        m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(false);
    }
	
    /// <summary>
    /// Only the gold name and number follow the flag; the two building labels are hidden on every
    /// call.
    /// </summary>
    private void setEquipBaseDisplay(bool flag)
    {
        mEquipBaseDisplayGroup[0].mGoldName.setVisible(flag);
        mEquipBaseDisplayGroup[0].mGoldNumber.setVisible(flag);
        mEquipBaseDisplayGroup[0].mBuildingBaseLine.setVisible(false);
        mEquipBaseDisplayGroup[0].mBuildingRequipLv.setVisible(false);		
    }
	
    private void setScrollDisplay(bool flag)
    {
        mScrollDisplayGroup[0].mScrollName.setVisible(flag);
        mScrollDisplayGroup[0].mScrollDesc.setVisible(flag);
    }
    
    /// <summary>
    /// Type selects the id to look up: 0 the scroll, 1 the target, and 2 to 4 materials m1 to m3,
    /// which is why callers pass 2 + slot. The result is an empty string when the id has no
    /// resource entry or the type is outside 0 to 4.
    /// </summary>
    private string setResourceName(NvPlayerData.NvScrollAttrData data, int type)
    {
		string resName = string.Empty;
		
        switch (type)
        {
            case 0:
                if(resource.ContainsKey(string.Empty + data.scroll_id))
                {
                    resName = resource[string.Empty+data.scroll_id]["0"].res_filename;
                }
                break;
            case 1:
                if(resource.ContainsKey(string.Empty+data.target_id))
                {
                    resName = resource[string.Empty+data.target_id]["0"].res_filename;
                }
                break;
            case 2:
                if(resource.ContainsKey(string.Empty+data.m1_id))
                {
                    resName = resource[string.Empty+data.m1_id]["0"].res_filename;
                }
                break;
            case 3:
                if(resource.ContainsKey(string.Empty+data.m2_id))
                {
                    resName = resource[string.Empty+data.m2_id]["0"].res_filename;
                }
                break;
            case 4:
                if(resource.ContainsKey(string.Empty+data.m3_id))
                {
                    resName = resource[string.Empty+data.m3_id]["0"].res_filename;
                }
                break;
        }
		
		return resName;
    }

    /// <summary>
    /// Called through the cell click relay and by the grid setup. A blank cell clears the previous
    /// selection and resets the panel; a filled cell moves the highlight, switches to scroll mode,
    /// shows the name and description, and then loads the material counts.
    /// </summary>
    private void OnListItemSelected(GameObject obj)
    {
        if (mCharaScrollListProxy != null)
        {
			NvScrollItem item = obj.GetComponent<NvScrollItem>();
			
			// Clears the old selection only when a different, blank cell was clicked.
			if (item.itemData == null && mSelectScrollItem != null && mSelectScrollItem != item)
			{
				mSelectScrollItem.mItemSelect.setVisible(false);
				OnPanelInit();
				mSelectScrollItem = null;
			}
			
			if (item != null && item.itemData != null)
			{
				item.mItemSelect.setVisible(true);
			
	            if (mSelectScrollItem != null && mSelectScrollItem != item)
	            {
	                mSelectScrollItem.mItemSelect.setVisible(false);
	            }
				
	            mSelectScrollItem = item;
				
	            for (int i = 0; i < 3; ++ i)
	            {
					mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
	            }
	            mOnSlotStatus = EOnSlotStatus.eOn_Scroll;
				
	            m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(false);
	            m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(true);
				
	            NvPlayerData.NvScrollAttrData scrollData = item.itemData as NvPlayerData.NvScrollAttrData;
				
	            mCurrentScrollData = scrollData;
	            // Writes the icon name onto the shared scroll data object, where the sell dialog
	            // later reads it.
	            mCurrentScrollData.iconName = setResourceName(scrollData, 0);
				
	            mScrollDisplayGroup[0].mScrollName.text = equipDict[string.Empty + scrollData.scroll_id].name;
	            mScrollDisplayGroup[0].mScrollDesc.text = equipDict[string.Empty + scrollData.scroll_id].description;
	            setScrollDisplay(true);
				
				// Material counts may not be loaded yet, so they are filled in a coroutine that
				// waits for them.
				StartCoroutine("AsyncDisplayMaterialInfo");

			}
			
        }
    }
	
	/// <summary>
	/// Waits for the end of the frame and then checks once per frame until isGetInventory is true.
	/// After that it reads the counts and enables enchant only if every requirement is met.
	/// </summary>
	IEnumerator AsyncDisplayMaterialInfo()
	{
		yield return new WaitForEndOfFrame();

        do
        {
            yield return null;
        } while (isGetInventory == false);

		
		getCurrentMaterialData();
		
		bool enchantFlag = setMaterialRequireDisplay(mCurrentScrollData);
		
		if (enchantFlag)
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(true);
		}
		else
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].setEnable(false);
		}
	}

    /// <summary>
    /// Shows the clicked material slot's name and description and switches to material mode. The
    /// forward button is shown only when the material has a nonzero dungeon id.
    /// </summary>
    private void OnDisplayItemSelected(NvUIMaterialItem item)
    {
        if (mCharaScrollListProxy != null && item != null)
        {
            for (int i = 0; i < 3; ++ i)
            {
                if (i != item.index)
                {
                    mMaterialDisplayGroup[i].mMaterialItem.SelectItem(false);
                }
            }
			
            // Slots past the scroll's material count are unused: with 2 materials, index 2 is
            // locked and its texts are hidden.
            if (item.index > mMaterialTypeNumber - 1)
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

            mMaterialDisplayGroup[item.index].mMaterialName2.text = equipDict[string.Empty + mMaterialDisplayGroup[item.index].mMaterialID].name;
            mMaterialDisplayGroup[item.index].mMaterialDesc.text = equipDict[string.Empty + mMaterialDisplayGroup[item.index].mMaterialID].description;
            mMaterialDisplayGroup[item.index].mMaterialName2.setVisible(true);
            mMaterialDisplayGroup[item.index].mMaterialDesc.setVisible(true);

            mMaterialDisplayGroup[item.index].mMaterialItem.SelectItem(true);

			mOnSlotStatus = EOnSlotStatus.eOn_Material;
            m_btnFunctionGroup[(int)EFunction.eFunc_Sell].setVisible(false);

            // The saved dungeon and material ids are what OnFuncBtnClicked uses when forward is
            // pressed.
            bool dungeonvisible = (mMaterialDisplayGroup[item.index].mMaterialDungeonID == 0) ? false : true;
            m_btnFunctionGroup[(int)EFunction.eFunc_Forward].setVisible(dungeonvisible);

            mCurrentMaterialDungeon = mMaterialDisplayGroup[item.index].mMaterialDungeonID;
            mCurrentMaterialID = mMaterialDisplayGroup[item.index].mMaterialID;
            mSoundController.PlaySe("se_choose", false);
        }
    }
    /// <summary>
    /// Fills the three counts in slot order. Without a valid cache it asks the inventory proxy, and
    /// with a valid cache it reads the static material cache. A missing material counts as 0, and
    /// its slot is cleared unless locked.
    /// </summary>
    private void getCurrentMaterialData()
    {
        mCurrentMaterialAmount.Clear();

        if (isCache == false)
        {
            if (mInventoryProxy != null)
            {
                NvInventoryProxy.NvOverlappableItem temp = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id);
                if (temp != null)
                {
                    mCurrentMaterialAmount.Add(temp.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (mMaterialDisplayGroup[0].mMaterialItem.isLock == false)
                    {
                        mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
                    }
                }
                temp = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id);
                if (temp != null)
                {
                    mCurrentMaterialAmount.Add(temp.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (mMaterialDisplayGroup[1].mMaterialItem.isLock == false)
                    {
                        mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
                    }
                }
                temp = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id);
                if (temp != null)
                {
                    mCurrentMaterialAmount.Add(temp.overlappedCount);
                }
                else
                {
                    mCurrentMaterialAmount.Add(0);
                    if (mMaterialDisplayGroup[2].mMaterialItem.isLock == false)
                    {
                        mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
                    }
                }
            }
        }
        else if (isCache == true && mMaterialInventoryCache != null)
        {
            NvInventoryProxy.NvOverlappableItem temp = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m1_id))
            {
                temp = mMaterialInventoryCache[mCurrentScrollData.m1_id];
                mCurrentMaterialAmount.Add(temp.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (mMaterialDisplayGroup[0].mMaterialItem.isLock == false)
                {
                    mMaterialDisplayGroup[0].mMaterialItem.ClearItem();
                }
            }
            temp = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m2_id))
            {
                temp = mMaterialInventoryCache[mCurrentScrollData.m2_id];
                mCurrentMaterialAmount.Add(temp.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (mMaterialDisplayGroup[1].mMaterialItem.isLock == false)
                {
                    mMaterialDisplayGroup[1].mMaterialItem.ClearItem();
                }
            }
            temp = null;
            if (mMaterialInventoryCache.ContainsKey(mCurrentScrollData.m3_id))
            {
                temp = mMaterialInventoryCache[mCurrentScrollData.m3_id];
                mCurrentMaterialAmount.Add(temp.overlappedCount);
            }
            else
            {
                mCurrentMaterialAmount.Add(0);
                if (mMaterialDisplayGroup[2].mMaterialItem.isLock == false)
                {
                    mMaterialDisplayGroup[2].mMaterialItem.ClearItem();
                }
            }
        }

        // Ids are grouped by integer division by 100000: 100512 gives 1 and reads the equipment
        // collection, 300020 gives 3 and reads the craft collection, and 200100 gives 2 and keeps
        // the inventory count. A missing key sets the count to 0.
        if (mCurrentScrollData.m1_id / 100000 == 1)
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


        if (mCurrentScrollData.m2_id / 100000 == 1)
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


        if (mCurrentScrollData.m3_id / 100000 == 1)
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
    /// Shows the fused item in the result dialog with a quantity of 1. It sets isFuseDlgPopup so
    /// that CloseSubUIWhenMsgOpened can confirm the dialog when a message box opens.
    /// </summary>
    private void getFuseItemData(NvPlayerData.NvFuseAttrData data)
    {
        // Uses the indexers directly, so the item id must have both a resource entry with inner
        // key "0" and a dictionary entry.
        string resName = resource[string.Empty + data.item_id]["0"].res_filename;
        NvItemInfo info = new NvItemInfo();
        info.iconName = resName;
        info.itemName = equipDict[string.Empty + data.item_id].name;
        info.itemId = data.item_id;
        info.itemMaxNum = 1;
        mFuseItemDialog.Play(info);
        isFuseDlgPopup = true;
    }
	
    
    private NvEquipmentAttrItem GetAttrItem(string name, int showvalue)
    {
        NvEquipmentAttrItem item = new NvEquipmentAttrItem();

        item.curname = mLocalMgr.GetValue(name) + mLocalMgr.GetValue("Colon");
		string vaule = mLocalMgr.GetValue("showAttrNull");	
        item.curvalue = (showvalue == 0) ? vaule : showvalue.ToString();

        return item;

    }
	
    /// <summary>
    /// Merges in only keys that are not present yet, so an existing entry is kept and null
    /// arguments are skipped.
    /// </summary>
    private void UpdateEquipDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
    {
        if (dict != null)
        {
            foreach (KeyValuePair<string, DictItem> pair in dict)
            {
                if (!equipDict.ContainsKey(pair.Key))
                {
                    equipDict.Add(pair.Key, pair.Value);
                }
            }
        }
        if (res != null)
        {
            foreach (KeyValuePair<string, Dictionary<string, CommonRes>> pair in res)
            {
                if (!resource.ContainsKey(pair.Key))
                {
                    resource.Add(pair.Key, pair.Value);
                }
            }
        }
    }

    /// <summary>
    /// Shows every requirement and returns whether all are met. Any shortfall is wrapped in red
    /// color markup and makes the result false.
    /// </summary>
    private bool setMaterialRequireDisplay(NvPlayerData.NvScrollAttrData data)
    {
		
		bool enchantAvail = true;
		
		mEquipImg.atlas = itemIconAtlas;
        mEquipImg.spriteName = setResourceName(data, 1);
        mEquipImg.transform.localScale = itemIconScale;
        mEquipImg.setVisible(true);
		
        String tempStr = string.Empty + data.cost;

        // Gold: with 500 money and a cost of 800, the label becomes the red 800 and enchanting is
        // unavailable.
        if (mCurrentPlayer.money < data.cost)
        {
            tempStr = "[ff0000]" + data.cost + "[-]";
			enchantAvail = false;
        }
        mEquipBaseDisplayGroup[0].mGoldNumber.text = string.Empty + tempStr;
		
        int buildingLv = GetBuildingLv();
        String tempStrLv = string.Empty + data.equip_bldg_lv;

        if (buildingLv < data.equip_bldg_lv)
        {
            tempStrLv = "[ff0000]" + data.equip_bldg_lv + "[-]";
			enchantAvail = false;
        }
        mEquipBaseDisplayGroup[0].mBuildingRequipLv.text = string.Empty;
        // The localized line has its %l placeholder replaced by the level text, which may carry
        // the red markup.
        string temp = mLocalMgr.GetValue("SmithBuildBaseLine");
        temp = temp.Replace("%l", tempStrLv);
        mEquipBaseDisplayGroup[0].mBuildingBaseLine.text = temp;


        setEquipBaseDisplay(true);
		
        // The slot count comes from the amounts: an m2 amount of 0 means one material even if m3
        // is set, an m3 amount of 0 means two, and otherwise three. Unused slots are locked.
        mMaterialTypeNumber = 0;
        if (data.m2_amount == 0)
        {
            mMaterialTypeNumber = 1;
            mMaterialDisplayGroup[1].mMaterialItem.LockItem();
            mMaterialDisplayGroup[2].mMaterialItem.LockItem();
        }
        else if (data.m3_amount == 0)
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
            string materialName = string.Empty;
            string materialNumber = string.Empty;
            switch (i)
            {
                case 0:
                    materialName = equipDict[string.Empty + data.m1_id].name;
                    // With 3 owned and 5 needed, the label reads as a red 3 followed by /5 and
                    // enchanting is unavailable; with 5 or more owned it reads plainly, such as
                    // 6/5.
                    if (mCurrentMaterialAmount[i] < data.m1_amount)
                    {
                        materialNumber = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m1_amount;
						enchantAvail = false;
                    }
                    else
                    {
                        materialNumber = string.Empty + mCurrentMaterialAmount[i] + "/" + data.m1_amount;
                    }
                    // Stores each slot's material and dungeon ids for OnDisplayItemSelected and
                    // the forward button.
                    mMaterialDisplayGroup[i].mMaterialID = data.m1_id;
                    mMaterialDisplayGroup[i].mMaterialDungeonID = data.m1_dungeon;
                    break;
                case 1:
                    materialName = equipDict[string.Empty + data.m2_id].name;
                    if (mCurrentMaterialAmount[i] < data.m2_amount)
                    {
                        materialNumber = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m2_amount;
						enchantAvail = false;
                    }
                    else
                    {
                        materialNumber = string.Empty + mCurrentMaterialAmount[i] + "/" + data.m2_amount;
                    }
                    mMaterialDisplayGroup[i].mMaterialID = data.m2_id;
                    mMaterialDisplayGroup[i].mMaterialDungeonID = data.m2_dungeon;
                    break;
                case 2:
                    materialName = equipDict[string.Empty + data.m3_id].name;
                    if (mCurrentMaterialAmount[i] < data.m3_amount)
                    {
                        materialNumber = "[ff0000]" + mCurrentMaterialAmount[i] + "[-]/" + data.m3_amount;
						enchantAvail = false;
                    }
                    else
                    {
                        materialNumber = string.Empty + mCurrentMaterialAmount[i] + "/" + data.m3_amount;
                    }
                    mMaterialDisplayGroup[i].mMaterialID = data.m3_id;
                    mMaterialDisplayGroup[i].mMaterialDungeonID = data.m3_dungeon;
                    break;
            }
			
			int materialQuality = -1;
			
			
            mMaterialDisplayGroup[i].mMaterialItem.SetMaterialItem(setResourceName(data, 2 + i), itemIconScale, materialNumber, materialName, materialQuality);
        }
		
		return enchantAvail;

    }
    /// <summary>
    /// Deducts this fuse's materials from the local counts: 7 owned with 5 used leaves 2. Ids in
    /// groups 1 and 3 change only the local count; other materials also send a negative change to
    /// the inventory proxy.
    /// </summary>
    private void ResetMaterialRequireNumber(NvPlayerData.NvScrollAttrData data)
    {
        for (int i = 0; i < mMaterialTypeNumber; ++i)
        {
            MaterialAtom temp = new MaterialAtom();
            switch (i)
            {
                case 0:
                    mCurrentMaterialAmount[i] = mCurrentMaterialAmount[i] - data.m1_amount;
                    if (mCurrentScrollData.m1_id / 100000 == 1 || mCurrentScrollData.m1_id / 100000 == 3)
                    {
                        break;
                    }
                    else
                    {
                        temp = new MaterialAtom();
                        // Expects the material to exist in the inventory proxy.
                        temp.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemId;
                        temp.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m1_id).itemType;
                        temp.amount = -data.m1_amount;
                        mInventoryProxy.AddOrUpdateOverlappedItem(temp, string.Empty, string.Empty, string.Empty);
                    }
                    break;
                case 1:
                    mCurrentMaterialAmount[i] = mCurrentMaterialAmount[i] - data.m2_amount;
                    if (mCurrentScrollData.m2_id / 100000 == 1 || mCurrentScrollData.m2_id / 100000 == 3)
                    {
                        break;
                    }
                    else
                    {
                        temp = new MaterialAtom();
                        temp.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemId;
                        temp.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m2_id).itemType;
                        temp.amount = -data.m2_amount;
                        mInventoryProxy.AddOrUpdateOverlappedItem(temp, string.Empty, string.Empty, string.Empty);
                    }
                    break;
                case 2:
                    mCurrentMaterialAmount[i] = mCurrentMaterialAmount[i] - data.m3_amount;
                    if (mCurrentScrollData.m3_id / 100000 == 1 || mCurrentScrollData.m3_id / 100000 == 3)
                    {
                        break;
                    }
                    else
                    {
                        temp = new MaterialAtom();
                        temp.material_id = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemId;
                        temp.material_type = mInventoryProxy.FindMaterial(mCurrentScrollData.m3_id).itemType;
                        temp.amount = -data.m3_amount;
                        mInventoryProxy.AddOrUpdateOverlappedItem(temp, string.Empty, string.Empty, string.Empty);
                    }
                    break;
            }
        }
		// Marks the building proxy's construction details as stale after the materials are used.
		NvPlayerBuildingProxy proxy = mCurrentPlayer.GetProxy(0) as NvPlayerBuildingProxy;
		proxy.SetConsDetailDirty();
    }
    /// <summary>
    /// Hides every flying icon, removes its atlas and moves it back onto the matching material
    /// slot; each index must also exist in mMaterialDisplayGroup.
    /// </summary>
    private void ScrollUseAniInit()
    {
		for (int i = 0; i < mMaterialAniImg.Length; ++i)
		{
			mMaterialAniImg[i].setVisible(false);
			mMaterialAniImg[i].atlas = null;
			mMaterialAniImg[i].transform.localPosition = mMaterialDisplayGroup[i].mMaterialItem.transform.localPosition;		
		}
    }
	
    /// <summary>
    /// Blocks input with the baffle, disables the selected cell, copies each used slot's sprite
    /// onto its flying icon and moves each icon to the target image over 0.4 seconds.
    /// </summary>
    private void ScrollUseAniFunction()
    {
		mCommonUIManager.EnableBaffle(true);
		mSelectScrollItem.setEnable(false);
		
		for (int i = 0; i < mMaterialTypeNumber; ++i)
		{
			mMaterialAniImg[i].setVisible(true);
			mMaterialAniImg[i].atlas = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.atlas;
			mMaterialAniImg[i].spriteName = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.spriteName;
			mMaterialAniImg[i].transform.localScale = mMaterialDisplayGroup[i].mMaterialItem.mMaterialImg.transform.localScale;
		}

		TweenPosition[] tween = new TweenPosition[3];
		for (int i = 0; i < mMaterialTypeNumber; ++i)
		{
            tween[i] = TweenPosition.Begin(mMaterialAniImg[i].gameObject, 0.4f, mEquipImg.transform.localPosition);
			tween[i].style = UITweener.Style.Once;
			tween[i].eventReceiver = gameObject;
			// Each tween calls ScrollUseAniFinish by name on this object when it ends.
			tween[i].callWhenFinished = "ScrollUseAniFinish";
		}
        mSoundController.PlaySe("se_forging", false);
    }
	
	/// <summary>
	/// Runs once per finished tween and resets the icons each time. Only the slot 0 tween continues
	/// the chain, so the shake starts once; slot 0 is always used because at least one material is
	/// counted.
	/// </summary>
	private void ScrollUseAniFinish(UITweener tw)
    {
        ScrollUseAniInit();
        if (tw.gameObject == mMaterialAniImg[0].gameObject)
        {
            ScrollUseShakeFunction();
        }
    }
	
    /// <summary>
    /// Shakes the target image for 0.5 seconds with a random strength between 0.02 and 0.05, then
    /// calls ForgeAni by name on this object.
    /// </summary>
    private void ScrollUseShakeFunction()
    {
        float deg = UnityEngine.Random.Range(0f, 360f);
        float mag = UnityEngine.Random.Range(0.02f, 0.05f);
	
        Vector3 amount = new Vector3(mag * Mathf.Cos(deg), mag * Mathf.Sin(deg), 0);
	
        Hashtable table = iTween.Hash("oncompletetarget", gameObject, "oncomplete", "ForgeAni", "amount", amount, "time", 0.5f);
        iTween.ShakePosition(mEquipImg.gameObject, table);
    }
	
    /// <summary>
    /// Loads the scene named ForgeScene through the scene manager, which calls AfterForgeAniLoad
    /// when done.
    /// </summary>
    private void ForgeAni()
    {
		mSceneMgr.AddScene("ForgeScene", AfterForgeAniLoad, false);
    }

    /// <summary>
    /// Removing the handler before adding it keeps it from being attached twice to the same
    /// component.
    /// </summary>
    private void AfterForgeAniLoad(string name)
    {
        AutoDestroyAfterAnim autodestroy = UnityEngine.Object.FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;

        autodestroy.mOnFinsih -= OnForgeAniFinish;
        autodestroy.mOnFinsih += OnForgeAniFinish;
    }

    /// <summary>
    /// Last step of the chain: removes the baffle, unlocks the grid and shows the fused item from
    /// the use proxy.
    /// </summary>
    private void OnForgeAniFinish()
    {
        mCommonUIManager.EnableBaffle(false);
        m_BagList.Lock(false);
        getFuseItemData(mCharaScrollUseProxy.FuseTargetItem);
    }


    /// <summary>
    /// Returns the level of the first instance of the given building type, 0 when the list is null
    /// and -1 when the list is empty. It is compared with the scroll's required level.
    /// </summary>
    private int GetBuildingLv()
    {
        int level = -1;

        List<NvPlayerBuildingProxy.NvBuildingInstance> buildingList = null;
        NvPlayerBuildingProxy buildingProxy = mCurrentPlayer.GetProxy(0) as NvPlayerBuildingProxy;
        buildingProxy.GetAllBuildingInstance(600003, out buildingList);

        if (buildingList == null)
        {
            return 0;
        }

        foreach (NvPlayerBuildingProxy.NvBuildingInstance oneBuilding in buildingList)
        {
            return oneBuilding.level;
        }
        return level;
    }

    //Sell item!
    public GameObject mItemSellDlgPrefab;
    /// <summary>
    /// Quantity chosen in the sell dialog. The buttons keep it between 1 and the dialog's maximum.
    /// </summary>
    private int mItemSellNum = 0;
    NvItemSellDlg mItemSellDlg;

    /// <summary>
    /// Sends the sale with the scroll id, its reg_date and the chosen count, then locks and hides
    /// the dialog. The cell is updated when the reply reaches OnPlayerDataOk.
    /// </summary>
    void OnSellOk(object sender, object context)
    {
        mShopProxy.RequestShopSell(mCurrentScrollData.scroll_id, mCurrentScrollData.reg_date, mItemSellNum);
        Lock();
        mItemSellDlg.setVisible(false);
    }

    void OnSellCancel(object sender, object context)
    {
        mItemSellDlg.setVisible(false);
    }

    /// <summary>
    /// Increases the count up to the maximum; with a maximum of 4, pressing at 4 stays at 4. The
    /// coin label is count times unit price, so 3 at 37 shows 111.
    /// </summary>
    void OnSellPlus(object sender, object context)
    {
        mItemSellNum++;
        if (mItemSellNum >= mItemSellDlg.mItemMaxNum) mItemSellNum = mItemSellDlg.mItemMaxNum;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    /// <summary>
    /// Decreases the count but never below 1, and refreshes both labels.
    /// </summary>
    void OnSellDecrease(object sender, object context)
    {
        mItemSellNum--;
        if (mItemSellNum <= 1) mItemSellNum = 1;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    void OnSellMin(object sender, object context)
    {
        mItemSellNum = 1;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    /// <summary>
    /// Jumps to the dialog's maximum, which is the count shown on the selected cell.
    /// </summary>
    void OnSellMax(object sender, object context)
    {
        mItemSellNum = mItemSellDlg.mItemMaxNum;
        mItemSellDlg.mLblItemNum.text = string.Empty + mItemSellNum;
        mItemSellDlg.mLblCoinNum.text = string.Empty + mItemSellNum * mItemSellDlg.mItemPrice;
    }

    /// <summary>
    /// True while the fuse result dialog is showing; CloseSubUIWhenMsgOpened uses it to confirm the
    /// dialog.
    /// </summary>
    bool isFuseDlgPopup = false;
    public GameObject mFuseItemDialogPrefab;
    NvItemUseMessage mFuseItemDialog;

    /// <summary>
    /// Confirms the result: the selected cell loses one scroll, and at 1 it is cleared and the
    /// panel reset. IsinFush is cleared so another fuse can be requested. It is also called with
    /// null arguments when a message box opens.
    /// </summary>
    void OnScrollUseResultOk(object sender, object context)
    {
        int itemNumber = int.Parse(mSelectScrollItem.mItemNumber.text);
        if (itemNumber > 1)
        {
            mSelectScrollItem.mItemNumber.text = string.Empty + (itemNumber - 1);
        }
        else if (itemNumber == 1)
        {
            mSelectScrollItem.ClearItemSlot();
            OnPanelInit();
        }

        IsinFush = false;
        mFuseItemDialog.setVisible(false);
        isFuseDlgPopup = false;
    }

    /// <summary>
    /// Hides the sell dialog and, if the result dialog is up, confirms it so the scroll count and
    /// IsinFush are updated as if OK had been pressed.
    /// </summary>
    void CloseSubUIWhenMsgOpened()
    {
        if (mItemSellDlg != null)
        {
            mItemSellDlg.setVisible(false);
        }
        if (isFuseDlgPopup)
        {
            OnScrollUseResultOk(null, null);
        }
    }

}
