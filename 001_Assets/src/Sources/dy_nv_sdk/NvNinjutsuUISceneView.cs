/*
 * Runs the ninjutsu (craft) equipment screen. It shows a character head list, three deploying
 * slots for the selected character, and a paged bag of craft slots. Apply(true) waits on a timer
 * until the tab dialog stops animating, then fetches proxies, registers as their listener, and
 * either requests the character list or replays the static cache. A chain of callbacks then builds
 * the avatar, bag pager, strengthen dialog and sell dialog, and wires slot events. Drags and the
 * sell and enchant buttons send proxy requests that lock the view, and OnPlayerDataOk updates the
 * local character copy, refreshes the slots and unlocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Implements IPlayerDataListener so the registered proxies deliver replies to OnPlayerDataOk and
/// OnPlayerDataFailed; deriving from NvTimerListener lets WaitForInit pass this object to
/// NvTimerController.SetTimer.
/// </summary>
public class NvNinjutsuUISceneView : NvTimerListener, IPlayerDataListener
{

	#region signal

	/// <summary>
	/// Raised by OnItemSelected with this view as sender and the chosen item slot as payload.
	/// </summary>
	public event OnElementTriggered eventOnItemSelected;

	#endregion

	#region MemberVar
	private NvCommonUIManager mCommonUIManager = null;
	private GameObject m_listView = null;
	private bool slotFlag;
	
	private NvPlayer mCurrentPlayer = null;
    /// <summary>
    /// Local copy of every character's attributes, indexed by the head item's mCharaID; entries are
    /// replaced by the values returned from RemoveCraftData and AddCraftData after each server
    /// reply.
    /// </summary>
    private List<NvPlayerData.NvCharaAttrData> mCharaAttrList = new List<NvPlayerData.NvCharaAttrData>();
    /// <summary>
    /// Holds only the pets whose position is above zero; WaitSetCharaAttr passes them to the card
    /// portrait.
    /// </summary>
    private List<NvPlayerData.NvPetAttrData> mPetsOnField = new List<NvPlayerData.NvPetAttrData>();
	private NvCharaListDataProxy mCharaListDataProxy = null;
	private CharaGuildInfo mGuildInfo = null;
	/// <summary>
	/// Character slot (1-based) of the deploying slot being emptied by a take-off request; the
	/// TAKE_OFF reply removes the craft from this slot.
	/// </summary>
	private int mCurrentCraftSlot = -1; //装备变化槽
	/// <summary>
	/// Set by OnSell only when the selected slot is a deploying slot, read by the SHOP_SELL reply,
	/// then reset to -1.
	/// </summary>
	private int mSellCraftSlot = -1; //商店卖掉有忍术的槽
	/// <summary>
	/// Character slot a craft leaves in a change-slot move; the reply subtracts 1 to index
	/// mCraftOnField, so slot 2 maps to element 1.
	/// </summary>
	private int mCharaChangeOrgSlot = -1;
	
	/// <summary>
	/// Index into mCharaAttrList of the character shown, taken from the clicked head item's
	/// mCharaID.
	/// </summary>
	private int mCharaIndex = 0;
	private NvCharaCraftPutOnProxy mCharaCraftPutOnProxy = null;
	private NvCharaCraftTakeOffProxy mCharaCraftTakeOffProxy = null;
	/// <summary>
	/// Id and registration date of the shown character, sent with every put-on and take-off
	/// request; WaitSetCharaAttr sets both.
	/// </summary>
	private int mCurrentCharaID = 0;
	private int mCurrentCharaRegDate = 0;
	private NvShopProxy mShopProxy = null;
	
	/// <summary>
	/// Craft id and registration date of the craft last described; 0 means none, and OnSell and
	/// OnEnchant then do nothing.
	/// </summary>
	private int mCurrentCraftID = 0;
	private int mCurrentCraftRegDate = 0;
	
	//强化
	private NvCharaCraftStrengthenProxy mCharaCraftStrengthenProxy = null;
	/// <summary>
	/// True while the pending strengthen request is a preview sent with flag 1, false for a real
	/// strengthen sent with flag 0; the STRENGTHEN reply branches on it.
	/// </summary>
	private bool isGetCraftStrengthenResult = false;
    private NvCharaCraftExchangeProxy mCharaCraftExchangeProxy = null;
	/// <summary>
	/// Icon names saved when an exchange is requested, because the reply's cloned craft data must
	/// have its icon name set again from these.
	/// </summary>
	private string mSourceIconName = "";
	private string mTargetIconName = "";
	
	private NvCharaCraftChangeSlotProxy mCharaCraftChangeSlotProxy = null;
	private string mExchangeIconName = "";
	
	public GameObject mStoreListItemPrefab = null;
	private int mStoreListRowNumber = 2;
	
	
	public NvNinjutsuDescription mNinjutsuDescription;
	
	public BoxCollider m_LockDownCollider;
	/// <summary>
	/// Button roots indexed by EFunction: sell, enchant and sell-only.
	/// </summary>
	public GameObject[] m_btnFunctionGroup = new GameObject[3];
	public UISprite[] m_btnFunctionSpriteGroup = new UISprite[3];
	
	/// <summary>
	/// Slot whose highlight box is on; each new selection or page change turns it off before
	/// another is lit.
	/// </summary>
	private NvCraftSlotBase mLastSelectedDeployingSlot = null;
	private NvCraftSlotBase mLastDroppedSlot = null;
	/// <summary>
	/// Slot whose data the sell, enchant and strengthen handlers act on.
	/// </summary>
	private NvCraftSlotBase mSelectedSlot = null;
	/// <summary>
	/// Holder made at take-off time with the target bag index and a clone of the removed craft; the
	/// TAKE_OFF reply writes that clone into the pager.
	/// </summary>
	private NvCraftSlot mDropSlot = null;
	
	/// <summary>
	/// Element i shows the craft stored under key i+1 ("1" to "3") in the character's craft
	/// dictionary.
	/// </summary>
	public NvCraftDeployingSlot[] mCraftOnField = new NvCraftDeployingSlot[3];
	public UITable newCraftTable = null;
	public NvUITablePager listPage = null;
	/// <summary>
	/// One craft slot per element of the current pager page, refilled in InitStoreBagList.
	/// </summary>
	public NvCraftSlot[] newCraftInBag = new NvCraftSlot[ TABLE_PAGE_MAX];
	/// <summary>
	/// Bag slot that took part in a drop exchange with a deploying slot; the PUT_ON reply writes
	/// the displaced craft, or null, into its pager cell, then clears this.
	/// </summary>
	private NvCraftSlot mLastDragSlot = null;
	/// <summary>
	/// Number of unlocked bag cells, copied from the player's craft_slot; any cell whose total
	/// index is at or past this count shows as LOCKED.
	/// </summary>
	private int currSlotCount = 0;
	/// <summary>
	/// Elements per pager page and size of newCraftInBag.
	/// </summary>
	public static readonly int TABLE_PAGE_MAX = 10;
	
	public NvUIListClipCreateHelper mCharaheadList = null;
	public NvCharaHeadItem m_LastSelectHead = null;
	public string m_CharaHeadPrefabName = string.Empty;
	private GameObject mCharaheadPrefab = null;
	
	/// <summary>
	/// Makes the avatar-loaded subscription and localization lookup in InitAfterCreateAvatar run
	/// only on the first open.
	/// </summary>
	private bool m_inited = false;
	/// <summary>
	/// Set before the first character is shown after a load, and consumed once by
	/// SetCharaSelectOne.
	/// </summary>
	private bool m_selectDefaultOne = false;
	
	/// <summary>
	/// False when the described craft's cost is 0, in which case only the sell-only button is
	/// offered.
	/// </summary>
	private bool mEnchantDisplayFlag = true;
	/// <summary>
	/// craftDict is keyed by craft id as a string; resource is keyed by craft id, then "0" to reach
	/// the icon file name used for put-on replies.
	/// </summary>
	private Dictionary<string, DictItem> craftDict = new Dictionary<string, DictItem>();
	private Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();
	/// <summary>
	/// Icon size passed to the sell and strengthen dialogs.
	/// </summary>
	private Vector3 itemIconScale = new Vector3(64, 64, 0);
	
	public NvNinjutsuUISceneDialog m_TabDlg = null;
	
	/// <summary>
	/// True once the head list has been built for the current data; BuildCharaHeadList then only
	/// resets items. It is set false before each new data load.
	/// </summary>
	private bool isRefreshCharaHeadList = false;
	
	//local
	private NvLocalizationManager mLocalMgr = null;
	
	//SceneManager
	
	private SceneManager mSceneMgr = null;
	
	
	/// <summary>
	/// Values index m_btnFunctionGroup and m_btnFunctionSpriteGroup, and are also stored in
	/// mStrengthenID to tell preview requests from real ones.
	/// </summary>
	private enum EFunction
	{
		eFunc_Sell = 0,
		eFunc_Enchant,
		eFunc_OnlySell,
		_eFunc_Number_,
	};
	
	/// <summary>
	/// The attribute applies to the next declared field, mAvatarShow, so it can be assigned in the
	/// inspector though private.
	/// </summary>
	[SerializeField]
	
	//Avatar
	private NvAvatarShow mAvatarShow = null;
	private NvCardProtrait mCardProtrait = null;
	private NvCardBG mCardBG = null;
	//tutorial
	private NvTutorial mTutorial = null;
	private NvUICheckbox BtnCompound = null;
	
	//Charge
	private ChargeSceneController chargeCtrl = null;
	private NvSoundController mSoundController = null;
	
	/// <summary>
	/// Static across instances; set true after a network load fills
	/// NvEquipCraftUITab.mCraftListDataCache and false after any change, so registerProxy either
	/// replays the cache or requests fresh data.
	/// </summary>
	public static bool isCache = false;

	/// <summary>
	/// True while the view is locked; OnCharaItemSelected ignores head clicks while it is set.
	/// </summary>
	private bool isLoadAvatar = false;
	
	//CursorManager
	NvCursorManager mCursorManager = null;
	
	
	//强化对话框
	private NvNinjutsuStrengthenDialog mNinjutsuStrengthDlg = null;
	public GameObject mNinjutsuStrengthDlgPrefab = null;
	/// <summary>
	/// Holds eFunc_Enchant after a preview request and eFunc_Sell after a real one; only the former
	/// lets OnStrengthenFailedMsgFunction show an error box.
	/// </summary>
	private int mStrengthenID = -1;
	/// <summary>
	/// Set by OnStrengthenOk so the next successful real strengthen reply plays the enchant
	/// animation.
	/// </summary>
	private bool isOnStrengthenEnsure = false;
	/// <summary>
	/// True while the strengthen dialog is showing its result; a failure while it is up shows no
	/// extra message.
	/// </summary>
	private bool isPopUpStrengthenDlg = false;
	
	//出售对话框
	private NvEquipCraftSellDialog mCraftSellDlg = null;
	private NvTimerController m_TimerCtr = null;
	public GameObject mCraftSellDlgPrefab = null;

	//sdk怪物猎人模式恢复
	public NvUILabel mPlayerMpRestoreValue = null;
	/// <summary>
	/// Fraction of a character's MP shown as the restore amount.
	/// </summary>
	private float mMpRestoreCoefficient = 0.16f;
	
	private NvAtlasRecorder m_AtlasRecorder = null;
	private AtlasHoldTable m_AtlasTable = null;
	/// <summary>
	/// Cleared at the start of init and set when bag slot events are wired; WaitSetCharaAttr waits
	/// on it before writing to bag slots.
	/// </summary>
	private bool m_IsBagInit = false;
	private bool m_IsOpen = false;
	#endregion
	
	#region FUNCTION
	
	/// <summary>
	/// The enabled state of the lock-down collider is the lock flag; without a collider the view
	/// never reports locked.
	/// </summary>
	public bool IsLock()
	{
		if(m_LockDownCollider != null)
		{
			return m_LockDownCollider.enabled;
		}
		
		return false;
	}
	
	/// <summary>
	/// Locks or unlocks the tab dialog; drag start locks it and any drop unlocks it, so tabs cannot
	/// switch mid-drag.
	/// </summary>
	public void LockTab(bool islock)
	{
		if(islock)
		{
			m_TabDlg.Lock();
		}
		else
		{
			m_TabDlg.Unlock();
		}
	}
	
	/// <summary>
	/// Enabling the collider blocks input over the view; the head list is locked too and
	/// isLoadAvatar stops head clicks until Unlock.
	/// </summary>
	public void Lock()
	{
		if(m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = true;
		}
		mCharaheadList.Lock (true);
		isLoadAvatar = true;
	}
	
	/// <summary>
	/// Reverses Lock, checking the head list for null because TryToClearView and OnDestroy null it.
	/// </summary>
	public void Unlock()
	{
		if(m_LockDownCollider != null)
		{
			m_LockDownCollider.enabled = false;
		}
		if(mCharaheadList != null)
		{
			mCharaheadList.Lock(false);
		}
		isLoadAvatar = false;
	}
	
	
	/// <summary>
	/// Marks a selection for this frame and forwards the item to eventOnItemSelected subscribers.
	/// </summary>
	private void OnItemSelected(NvUIItemSlot item)
	{
		slotFlag = true;

		if (eventOnItemSelected != null)
			eventOnItemSelected(this, item);
	}
	
	/// <summary>
	/// Clears the one-frame selection flag, fills the player lazily if Awake found none, and while
	/// a common message box is open closes the dialogs and unlocks on every frame.
	/// </summary>
	protected void Update ()
	{
		if(slotFlag == true)
		{
			slotFlag = false;
		}
			
		if(mCurrentPlayer == null)
		{
			mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
		}
		if(mCommonUIManager != null && mCommonUIManager.IsMessageBoxOpen)
		{
			CloseSubUIWhenMsgOpened();
		}
	}
	
	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name='bPause'>
	/// 弹出类的通知框（如公会申请失败）弹出时会触发，当ccbi以UI背景（三角）为碰撞获取时处理
	/// </param>
	private void OnApplicationPause(bool bPause)
	{
		// Going into pause closes the strengthen and sell dialogs and unlocks, the same as when a
		// message box opens.
		if(bPause)
		{
			CloseSubUIWhenMsgOpened();
		}
	}
	
	/// <summary>
	/// Caches the singleton services used throughout; isCache is reset so the first open of a new
	/// instance always requests the character list.
	/// </summary>
	protected void Awake()
	{
		mSceneMgr = Singlton.getInstance ("SceneManager") as SceneManager;
		m_TimerCtr = (Singlton.getInstance("NvTimerController")) as NvTimerController;
		m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
		mCursorManager = NvCursorManager.getInstance();
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		isCache = false;
	}

	/// <summary>
	/// Opening hides the function buttons and defers init until the tab animation ends; closing
	/// unregisters listeners and hides the dialogs but keeps them for reuse, unlike TryToClearView
	/// which destroys them.
	/// </summary>
	public void Apply(bool isopen)
	{
		m_IsOpen = isopen;
		if(isopen == true)
		{
			gameObject.SetActive(true);

			foreach(GameObject go in m_btnFunctionGroup)
			{
				go.SetActive(false);
			}
			WaitForInit();
		}
		else
		{
			unregisterProxy();
			if(mNinjutsuStrengthDlg != null)
			{
				mNinjutsuStrengthDlg.CloseView();
			}
			if(mCraftSellDlg != null)
			{
				mCraftSellDlg.setVisible(false);
			}
			if(mAvatarShow != null)
			{
				mAvatarShow.setVisible(false);
				mAvatarShow.Clear(false);			
			}
			if(mCharaheadList != null)
			{
				mCharaheadList.ClearAllItem(false);
			}
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the description and unlocks, then passes RealToInit and the IsCanInit check to the
	/// timer controller, fetching the controller again if Awake got none.
	/// </summary>
	private void WaitForInit()
	{
		mNinjutsuDescription.CraftDataVisible(false);
		Unlock();
		if(m_TimerCtr == null)
		{
			m_TimerCtr = (Singlton.getInstance("NvTimerController")) as NvTimerController;
		}
		m_TimerCtr.SetTimer(this,RealToInit,null,IsCanInit,null);
	}

	/// <summary>
	/// True once the tab dialog is no longer playing its animation.
	/// </summary>
	private bool IsCanInit(object arg)
	{
		return !m_TabDlg.IsPlayingAnim() ;
	}
	
	/// <summary>
	/// InternalInit fetches proxies and registers, which starts the data request; the avatar is
	/// created only if it does not yet exist, and the rest of the init chain runs from its
	/// callback.
	/// </summary>
	private void RealToInit(object arg)
	{
		InternalInit ();
		if(!mAvatarShow.IsCreatOk() )
		{
			mAvatarShow.setVisible(false);
			mAvatarShow.CreateAvatarShow(InitAfterCreateAvatar);
		}
	}
	/// <summary>
	/// Start of the init chain: clear display, load the head prefab, build the bag pager, then the
	/// strengthen dialog, then the sell dialog, then slot event wiring in InitAfterEquipSellDlg.
	/// </summary>
	private void InitAfterCreateAvatar(Object _obj)
	{
		ClearCraftDisplay();

		// The head prefab must be loaded before BuildCharaHeadList runs, since a null prefab skips
		// item creation.
		mCharaheadPrefab = NvGlobalFunc.ResourceLoad(m_CharaHeadPrefabName, null) as GameObject;
		// Cleared so WaitSetCharaAttr waits until the rebuilt bag slots are wired again.
		m_IsBagInit = false;
		InitStoreBagList(obj=>{
			if(!m_inited)
			{
				m_inited = true;
				mAvatarShow.eventOnAvatarLoaded += OnAvatarLoaded;
				Utility.DebugLog("====>>> mAvatarShow.eventOnAvatarLoaded += OnAvatarLoaded");
				mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				
				isRefreshCharaHeadList = false;
				mCurrentCraftID = 0;
			}
			InitEquipmentStrengthenDialogPrefab(InitAfterInitStrengthenDlg);
		});
	}
	/// <summary>
	/// On first use, preloads the prefab's atlases, instantiates it under the system UI camera,
	/// removes its own UIPanel and hooks its buttons; the ensure button shares the cancel handler.
	/// Later calls only close it. Either way the callback runs once it is ready.
	/// </summary>
	private void InitEquipmentStrengthenDialogPrefab(Utility.InstCallBack callback)
	{
		if(mNinjutsuStrengthDlg == null)
		{
			string[] atlasName = m_AtlasRecorder.GetUINeedAtlas(mNinjutsuStrengthDlgPrefab.name);	
			m_AtlasTable.PreLoadAtlasTex(atlasName,delegate(){
				GameObject go = Utility.Instantiate(mNinjutsuStrengthDlgPrefab) as GameObject;
				go.name = mNinjutsuStrengthDlgPrefab.name;
				if(go.GetComponent<UIPanel>() != null)
				{
					GameObject.Destroy(go.GetComponent<UIPanel>());
				}
				go.transform.parent = mCommonUIManager.SystemUICameraTransform;
				mNinjutsuStrengthDlg = go.GetComponent<NvNinjutsuStrengthenDialog>();
				mNinjutsuStrengthDlg.init(mCommonUIManager);
				mNinjutsuStrengthDlg.mBtnOk.eventOnClick += OnStrengthenOk;
				mNinjutsuStrengthDlg.mBtnCancel.eventOnClick += OnStrengthenCancel;
				mNinjutsuStrengthDlg.mBtnEnsure.eventOnClick += OnStrengthenCancel;
				isOnStrengthenEnsure = false;
				mNinjutsuStrengthDlg.CloseView();
				if(callback != null)
				{
					callback(null);
				}
			});
		}
		else
		{
			mNinjutsuStrengthDlg.CloseView();
			if(callback != null)
			{
				callback(null);
			}
		}
	}
	private void InitAfterInitStrengthenDlg(Object obj)
	{
		InitEquipSellDlg (InitAfterEquipSellDlg);
	}
	/// <summary>
	/// Same pattern as the strengthen dialog: build once after preloading atlases and hook OK and
	/// cancel, otherwise just hide, then continue the chain.
	/// </summary>
	private void InitEquipSellDlg(Utility.InstCallBack callback)
	{
		if(mCraftSellDlg == null)
		{
			string[] atlasName = m_AtlasRecorder.GetUINeedAtlas(mCraftSellDlgPrefab.name);	
			m_AtlasTable.PreLoadAtlasTex(atlasName,delegate(){
				GameObject go = Utility.Instantiate(mCraftSellDlgPrefab) as GameObject;
				go.name = mCraftSellDlgPrefab.name;
				if(go.GetComponent<UIPanel>() != null)
				{
					GameObject.Destroy(go.GetComponent<UIPanel>());
				}
				go.transform.parent = mCommonUIManager.SystemUICameraTransform;
				mCraftSellDlg = go.GetComponent<NvEquipCraftSellDialog>();
				mCraftSellDlg.init(mCommonUIManager);
				mCraftSellDlg.mBtnOk.eventOnClick += OnSellOk;
				mCraftSellDlg.mBtnCanel.eventOnClick += OnSellCancel;
				mCraftSellDlg.setVisible(false);
				if(callback != null)
				{
					callback(null);
				}
			});
		}
		else
		{
			mCraftSellDlg.setVisible(false);
			if(callback != null)
			{
				callback(null);
			}
		}
	}
	
	/// <summary>
	/// Removing each handler before adding it keeps repeated opens from stacking duplicate
	/// subscriptions, since removing a handler that is not attached does nothing.
	/// </summary>
	private void InitAfterEquipSellDlg(Object obj)
	{
		foreach(var item in mCraftOnField)
		{
			item.ShowRank(null);
			item.eventOnBeginDrag -= OnCraftSlotBeginDrag;
			item.eventOnSelected -= OnCraftSlotSelected;
			item.eventOnDrop -= OnCraftOnDrop;
			item.eventOnDropExchange -= OnCraftSlotOnDropExchange;
			
			item.eventOnBeginDrag += OnCraftSlotBeginDrag;
			item.eventOnSelected += OnCraftSlotSelected;
			item.eventOnDrop += OnCraftOnDrop;
			item.eventOnDropExchange += OnCraftSlotOnDropExchange;
		}
		
		foreach(var item in newCraftInBag)
		{
			item.eventOnBeginDrag -= OnCraftSlotBeginDrag;
			item.eventOnSelected -= OnCraftSlotSelected;
			item.eventOnDrop -= OnCraftOnDrop;
			item.eventOnDropExchange -= OnCraftSlotOnDropExchange;
			
			item.eventOnBeginDrag += OnCraftSlotBeginDrag;
			item.eventOnSelected += OnCraftSlotSelected;
			item.eventOnDrop += OnCraftOnDrop;
			item.eventOnDropExchange += OnCraftSlotOnDropExchange;
		}
		// Releases WaitSetCharaAttr, which waits on this flag before writing to bag slots.
		m_IsBagInit = true;
		
		if(mTutorial != null)
		{
			mTutorial.TutorialChkActive("NinjutsuUI");
		}
	}

	/// <summary>
	/// For each of the ten cells the total index is page times pageMax plus the cell index. With
	/// page 1, pageMax 10, cell 3 and currSlotCount 12, the total 13 is at least 12, so that cell
	/// is LOCKED and unavailable. Otherwise a cell is STORED when its slot has data and EMPTY when
	/// not. Selection and the description are cleared afterwards.
	/// </summary>
	private void OnPageChange(object sender, System.EventArgs e)
	{
		NvUIPagerBase pager = sender as NvUIPagerBase;
		int currNum = pager.GetCurrPage();
		List<IPageElement> uiItemList = pager.GetPageItemList();
		for(int i = 0; i < TABLE_PAGE_MAX; i++)
		{
			NvCraftSlot item = newCraftInBag[i];
			if(item != null)
			{
				//更新slot的可用性
				if(currNum * pager.pageMax + i >= currSlotCount)
				{
					item.ForceSlotAvailable = false;
				}
				else
				{
					item.ForceSlotAvailable = true;
				}
			}
			// Looks up the store item by its total index across pages, not by its position on the
			// page.
			NvUIStoreListItemBase uiItem = listPage.FindElement(listPage.PageIndexToTotalIndex(i)) as NvUIStoreListItemBase;
			if(uiItem!=null)
			{
				if(currNum * pager.pageMax + i >= currSlotCount)
				{
					uiItem.status = NvUIStoreListItemBase.ITEM_STATUS.LOCKED;
				}
				else if(item != null && item.mData != null)
				{
					uiItem.status = NvUIStoreListItemBase.ITEM_STATUS.STORED;
				}
				else
				{
					uiItem.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
				}	
			}
		}
		if(mSelectedSlot != null)
		{
			mSelectedSlot.ShowHighLightBox(false);
			mSelectedSlot = null;
		}
		if(mLastSelectedDeployingSlot != null)
		{
			mLastSelectedDeployingSlot.ShowHighLightBox(false);
			mLastSelectedDeployingSlot = null;
		}
		HideCraftDisplay();
	}	
	
	/// <summary>
	/// currSlotCount is refreshed from the player on each open. The pager is created once, and it
	/// is pre-filled and subscribed to page changes only while it has no items, so the handler is
	/// added once. Every element is reset to EMPTY and mapped to newCraftInBag by index. Without a
	/// prefab the callback runs at once.
	/// </summary>
	private void InitStoreBagList(Utility.InstCallBack callback)
	{
		currSlotCount = mCurrentPlayer.craft_slot;
		if(mStoreListItemPrefab != null)
		{
			//Load Res
			string[] atlasName = m_AtlasRecorder.GetUINeedAtlas(mStoreListItemPrefab.name);	
			m_AtlasTable.PreLoadAtlasTex(atlasName,delegate(){
				if (listPage == null)
					listPage = NvUITablePager.GetPager(newCraftTable);

				listPage.gameObject.layer = gameObject.layer;
				listPage.elementPrefab = mStoreListItemPrefab;
				if(listPage.GetPageItemList().Count == 0)
				{
					listPage.PageFreshEvt += OnPageChange;
					listPage.PreInitList(TABLE_PAGE_MAX);
				}
				
				List<IPageElement> uiItemList = listPage.GetPageItemList();
				for(int i = 0; i < uiItemList.Count; i++)
				{
					NvUIStoreListItemBase uiItem = uiItemList[i] as NvUIStoreListItemBase;
					if(uiItem!=null)
					{
						uiItem.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
						
						uiItem.gameObject.layer = gameObject.layer;
						// The layer is copied to every child transform so the whole item shares
						// this view's layer.
						uiItem.GetComponentsInChildren<Transform>().ToList().ForEach(x => x.gameObject.layer = gameObject.layer);

						// The slot and its store item get the same index, which later pager writes
						// convert with PageIndexToTotalIndex.
						newCraftInBag[i] = uiItem.GetComponentInChildren<NvCraftSlot>();
						newCraftInBag[i].SetInit();
						newCraftInBag[i].index = uiItem.index = i;
						newCraftInBag[i].SlotAvailable = true;
					}
					else
					{
						Utility.DebugLogError("item not  NvUIStoreListItemBase !!");
					}
				}
				if(callback != null)
				{
					callback(null);
				}
			});
		}
		else
		{
			if(callback != null)
			{
				callback(null);
			}
		}
	}
	
	//Character
	private void OnCharaItemSelected(GameObject sender)
	{
		// Head clicks during a craft drag are ignored.
		if(mCursorManager.IsDragging)
		{
			return;
		}
		
		// Needs the list proxy and no lock. The clicked head's mask is hidden to mark selection
		// and the previous one is masked again. After the card is filled the view locks until
		// OnAvatarLoaded, while slots, forbid marks, the MP text and highlights are refreshed.
		if(mCharaListDataProxy != null && !isLoadAvatar)
		{
			NvCharaHeadItem item = sender.GetComponent<NvCharaHeadItem>();
			item.mMaskIcon.setVisible(false);
			if(m_LastSelectHead != null && m_LastSelectHead != item)
			{
				m_LastSelectHead.mMaskIcon.setVisible(true);
			}
			m_LastSelectHead = item;
			SetCharaAttr(mCharaAttrList[item.mCharaID], mGuildInfo,delegate(Object realobj) {
				mCharaIndex = item.mCharaID;
				Lock();
				mAvatarShow.CreateAvatar(mCharaAttrList[mCharaIndex].chara_id, 1, mCharaAttrList[mCharaIndex].rank);
				Utility.DebugLog("===>>>OnCharaItemSelected mAvatarShow.CreateAvatar  1 mCharaIndex: " + mCharaIndex);
		        mNinjutsuDescription.CraftDataVisible(false);
		        m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		        m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		        m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
				if(mCharaAttrList == null || mCharaAttrList.Count <= mCharaIndex || mCharaAttrList[mCharaIndex] == null)
				{
					Utility.DebugLogError("===>>>OnCharaItemSelected mCharaAttrList.Length<=mCharaIndex : mCharaAttrList.Count: " + mCharaAttrList.Count + " mCharaIndex: " + mCharaIndex);
				}
				SetCraftOnField(mCharaAttrList[mCharaIndex].craft);
				SetStoreItemForbid(mCharaAttrList[mCharaIndex].school);
				Utility.DebugLog("===>>>OnCharaItemSelected mAvatarShow.CreateAvatar  2");
				SetPlayerMPRestoreValue(mCharaAttrList[mCharaIndex]);
				if(mSelectedSlot != null)
				{
					mSelectedSlot.ShowHighLightBox(false);
				}
				if(mLastSelectedDeployingSlot != null)
				{
					mLastSelectedDeployingSlot.ShowHighLightBox(false);
					mLastSelectedDeployingSlot = null;
				}
				Utility.DebugLog("===>>>OnCharaItemSelected mAvatarShow.CreateAvatar  3");
			});
		}
	}
	
	/// <summary>
	/// Packs every character's attributes as the list data, sets layout options and the head
	/// prefab, and calls the callback when the list reports creation done; both callers pass a
	/// non-null callback.
	/// </summary>
	private NvUIListCreaterItem GetHeadCreaterItem(Utility.InstCallBack callback)
	{
		NvUIListCreaterItem item = new NvUIListCreaterItem();
		
		object[] data = null;
		int number = mCharaAttrList.Count;
		data = new object[number];
		
		for(int i = 0;i < mCharaAttrList.Count;i++)
		{
			data[i] = mCharaAttrList[i];
		}

		item.m_CheckPointOffset = 20f;
		item.m_ProcessInstance = new NvUIListCreaterItem.OnProcessInstanceObj(ProcessHeadItemInstance);
		item.mdata = data;
		item.prefab = mCharaheadPrefab;
		item.direction = ArrangeDirection.vertical;
		item.m_Padding = new Vector2(1,0);
		item.m_MaxLine = 0;
		item.m_MaxGCItem = 2;
		item.m_UIPanel = mCharaheadList.GetComponent<UIPanel>();
		item.m_OnCreateInitOk = delegate()
		{
			callback(null);
		};
		return item;
	}
	
	/// <summary>
	/// Expects its argument as an object array whose second element is the character index. It
	/// parents and scales the head, removes its UIPanel, and adds a UIButtonMessage that calls
	/// OnCharaItemSelected by name, so renaming that method breaks head clicks.
	/// </summary>
	private void ProcessHeadItemInstance(GameObject obj,object arg)
	{
		object[] data = arg as object[];
		int id = (int)data[1];
		NvCharaHeadItem script = obj.GetComponent<NvCharaHeadItem>();
		script.transform.parent = mCharaheadList.m_Grid.transform;
		script.transform.localScale = Utility.GetScreenRatio();
		script.transform.localPosition = new Vector3(script.transform.localPosition.x,
		                                             script.transform.localPosition.y,
		                                             -100);
		UIPanel panel = script.GetComponent<UIPanel>();
		if (panel != null)
		{
			UnityEngine.Object.Destroy(panel);
		}

		UIButtonMessage buttonmsg = script.GetComponent<UIButtonMessage>();
		if(buttonmsg == null)
		{
			buttonmsg = script.gameObject.AddComponent<UIButtonMessage>();
			buttonmsg.target = gameObject;
			buttonmsg.functionName = "OnCharaItemSelected";
		}
		script.mCharaID = id;
		script.mMaskIcon.setVisible(true);
		script.SetStar(mCharaAttrList[id].star,mCharaAttrList[id].star_exp,mCharaAttrList[id].star_exp_max);
		script.SetHeadSprite(mCharaAttrList[id].charaPortrait, Utility.School2SpriteName(mCharaAttrList[id].school));
		// The on-team marker shows for any nonzero position.
		script.SetOnTeamVisible(mCharaAttrList[id].position != 0);
	}
	
	/// <summary>
	/// Polls every 0.1 seconds while the tab dialog animates, then creates the head items if the
	/// prefab loaded.
	/// </summary>
	private IEnumerator WaitForInitHeadList(Utility.InstCallBack callback)
	{
		while(m_TabDlg.m_IsPlayAnim)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if(mCharaheadPrefab != null)
		{
			NvUIListCreaterItem item = GetHeadCreaterItem(callback);
			mCharaheadList.CreateItems(item);
		}
	}
	
	/// <summary>
	/// Items are created only on the first build after isRefreshCharaHeadList is reset; later
	/// calls, or a missing prefab, just run the callback and reset the existing items.
	/// </summary>
	private void BuildCharaHeadList(Utility.InstCallBack callback)
	{
		if(!isRefreshCharaHeadList)
		{
			isRefreshCharaHeadList = true;
			if(mCharaheadPrefab != null)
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
	/// Runs the callback before resetting the items.
	/// </summary>
	private void WaitForEndForBuildCharaHead(Utility.InstCallBack callback)
	{
		if(callback != null)
		{
			callback(null);
		}
		mCharaheadList.ResetAllItem();
	}
	
	public void OnDlgClose()
	{
		TryToClearView();
	}
	
	/// <summary>
	/// Full teardown: locks, unregisters, destroys both dialogs, clears and drops the avatar and
	/// head list, clears the pager and destroys the deploying slot objects; afterwards
	/// mCharaheadList and mCraftOnField are null.
	/// </summary>
	private void TryToClearView()
	{
		Lock();
		unregisterProxy();
		
		if(mNinjutsuStrengthDlg != null)
		{
			Destroy(mNinjutsuStrengthDlg.gameObject);
			mNinjutsuStrengthDlg = null;
		}
		if(mCraftSellDlg != null)
		{
			Destroy(mCraftSellDlg.gameObject);
			mCraftSellDlg = null;
		}
		
		if(m_listView != null)
		{
			m_listView.SetActiveRecursively(false);
			m_listView = null;
		}
		
		if(mAvatarShow != null)
		{
			mAvatarShow.setVisible(false);
			mAvatarShow.Clear(true);			
			mAvatarShow = null;
		}
		
		if(mCharaheadList != null)
		{
			mCharaheadList.ClearAllItem(false);
			mCharaheadList = null;
		}
		
		if(listPage != null)
		{
			listPage.Clear(true);
		}
		
		if(mCraftOnField != null)
		{
			for(int i = 0; i < mCraftOnField.Length; i++)
			{
				if(mCraftOnField[i] != null)
				{
					Destroy(mCraftOnField[i].gameObject);
				}
			}
			mCraftOnField = null;
		}
		
	}
	
	/// <summary>
	/// Unregisters and destroys what this view created, but leaves the deploying slots to normal
	/// object destruction.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		unregisterProxy();	
		
		if(mNinjutsuStrengthDlg != null)
		{
			Destroy(mNinjutsuStrengthDlg.gameObject);
			mNinjutsuStrengthDlg = null;
		}
		if(mCraftSellDlg != null)
		{
			Destroy(mCraftSellDlg.gameObject);
			mCraftSellDlg = null;
		}
		if(m_listView != null)
		{
			m_listView.SetActiveRecursively(false);
			m_listView = null;
		}
		
		if(mAvatarShow != null)
		{
			mAvatarShow.Clear(true);			
			mAvatarShow = null;
		}
		
		if(mCharaheadList != null)
		{
			mCharaheadList.ClearAllItem(false);
			mCharaheadList = null;
		}
	}

	/// <summary>
	/// Fills the sell dialog only; the request is sent from OnSellOk. When the selected slot is
	/// empty, data comes from a clone of the last dropped slot's data, which a drop exchange may
	/// have moved there. The name comes from craftDict, and for a deploying slot its character slot
	/// is saved for the SHOP_SELL reply.
	/// </summary>
	private void OnSell()
	{
		if(NvCursorManager.getInstance().IsDragging)
		{
			return;
		}
		
		if(mCurrentCraftID != 0)
		{
			NvPlayerData.NvCraftAttrData data1 = mSelectedSlot.mData;
			NvPlayerData.NvCraftAttrData data2 = null;
			if(mLastDroppedSlot != null)
			{
				data2 = mLastDroppedSlot.mData;
			}

			if (data1 == null && data2 != null)
				data1 = data2.Clone();

			NvItemInfo sellData = new NvItemInfo();
			sellData.itemId = data1.craft_id;
			sellData.itemName = craftDict[""+data1.craft_id].name;
			sellData.iconName = data1.iconName;
			sellData.iconScale = this.itemIconScale;
			sellData.itemPrice = data1.sell_price;
			sellData.coinName = mLocalMgr.GetValue("GetCoin") + mLocalMgr.GetValue("Colon");
			mCraftSellDlg.Play(sellData);
			
			if(mSelectedSlot is NvCraftDeployingSlot)
			{
				mSellCraftSlot = (mSelectedSlot as NvCraftDeployingSlot).mCharaSlot;
			}
		}
	}
	
	/// <summary>
	/// When the player cannot afford the cost, a message box shows the cost; otherwise a preview
	/// strengthen (flag 1) is sent and the view locks, and the reply opens the strengthen dialog.
	/// </summary>
	private void OnEnchant()
	{
		if(NvCursorManager.getInstance().IsDragging)
		{
			return;
		}
		
		if(mCurrentCraftID != 0)
		{
			NvPlayerData.NvCraftAttrData data1 = mSelectedSlot.mData;
			NvPlayerData.NvCraftAttrData data2 = null;
			if(mLastDroppedSlot != null)
			{
				data2 = mLastDroppedSlot.mData;
			}

			if (data1 == null && data2 != null)
				data1 = data2.Clone();

			if(data1.cost > mCurrentPlayer.money)
			{
				string tip = mLocalMgr.GetValue("MsgError_NotEnoughGoldCraft") + data1.cost;
				mCommonUIManager.showMessageBox(tip,string.Empty,
				                                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			}
			else
			{
				mCharaCraftStrengthenProxy.RequestCharaCraftStrengthen(mCurrentCraftID, mCurrentCraftRegDate, 1, true);
				mStrengthenID = (int)EFunction.eFunc_Enchant;
				isGetCraftStrengthenResult = true;
				Lock();
			}
		}
	}
	
	/// <summary>
	/// Starts WaitSetCharaAttr as a coroutine so callers need not wait for the avatar.
	/// </summary>
	private void SetCharaAttr(NvPlayerData.NvCharaAttrData data,CharaGuildInfo guildInfo,Utility.InstCallBack callback = null)
	{
		StartCoroutine(WaitSetCharaAttr(data,guildInfo,callback));
	}
	/// <summary>
	/// Polls every 0.03 seconds until the avatar exists, fills the card portrait and background,
	/// stores the character's id and registration date, and pushes school, level and MP into the
	/// deploying slots. It then waits for bag init to push school and level into bag slots, and
	/// calls the callback with null.
	/// </summary>
	private IEnumerator WaitSetCharaAttr(NvPlayerData.NvCharaAttrData data,
	                                     CharaGuildInfo guildInfo,
	                                     Utility.InstCallBack callback)
	{
		GameObject realobj = null;
		while(!mAvatarShow.IsCreatOk() )
		{
			yield return new WaitForSeconds(0.03f);
		}
	    if(mCardProtrait == null)
		{
			mCardProtrait = mAvatarShow.AvatarConverScript as NvCardProtrait;
		}
		if(mCardBG == null)
		{
			mCardBG = mAvatarShow.AvatarBGScript as NvCardBG;
		}	
		if(mCardProtrait != null)
		{
			mCardProtrait.SetAttr(mCurrentPlayer, data, mPetsOnField.ToArray(),guildInfo,null);
			mCardProtrait.playerChatBt.SetActive(false);
		}
		if(mCardBG != null)
		{
			mCardBG.SetRank(data.rank);
		}
		if(!mAvatarShow.m_Avatarvis)
		{
			mAvatarShow.setVisible(true);
		}
		mCardProtrait.OnCardBackInit();
		mCurrentCharaID = data.chara_id;
		mCurrentCharaRegDate = data.reg_date;
		foreach(NvCraftDeployingSlot slot in mCraftOnField)
		{
			slot.mCharaSchool = data.school;
			slot.mCharaLv = data.chara_lv;
			slot.mCharaMP = data.mp;
		}
		while(!m_IsBagInit)
		{
			yield return new WaitForSeconds(0.03f);
		}
		foreach(var slot in newCraftInBag)
		{
			slot.mCharaSchool = data.school;
			slot.mCharaLv = data.chara_lv;
		}
		if(callback != null)
		{
			callback(realobj);
		}
	}
	
	#endregion
	
	#region INetworkListener
	
	/// <summary>
	/// Dispatches each proxy reply by command; each branch updates mCharaAttrList, refreshes slots
	/// and buttons, resets isCache and unlocks.
	/// </summary>
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
        switch ((NetworkUtils.ENetworkCmd)msgId)
		{
		// A character list reply starts loading all data into the view and the cache.
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
			LoadListData();
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON:
			// The proxy's craft is cloned and given its icon from resource, keyed by craft id and
			// then "0".
			NvPlayerData.NvCraftAttrData npacd = mCharaCraftPutOnProxy.Craft.Clone();
			
			if(resource.ContainsKey(""+npacd.craft_id))
			{
				string icon_name = resource[""+npacd.craft_id]["0"].res_filename;
				npacd.iconName = icon_name;
			}
			
			SetCharaAttr(mCharaAttrList[mCharaIndex], mGuildInfo,null);
			// If the slot already held a craft it is replaced and the bag count stays the same,
			// since the old craft went back to the bag; otherwise it is added and the bag count
			// drops by one.
			if(mCharaAttrList[mCharaIndex].craft.ContainsKey(""+npacd.chara_slot))
			{
				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],npacd.chara_slot);
				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].AddCraftData(mCharaAttrList[mCharaIndex],npacd);
			}
			else
			{
				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].AddCraftData(mCharaAttrList[mCharaIndex],npacd);
				mCurrentPlayer.craft_in_bag -= 1;
			}
			
			// chara_slot is 1-based, so slot 1 maps to element 0.
			mCraftOnField[npacd.chara_slot - 1].setMpValue(true);
			mNinjutsuDescription.CraftDataVisible(false);
			// After a drop exchange the bag cell gets the displaced craft from the reply message,
			// with its icon looked up, or is emptied when none was displaced.
			if(mLastDragSlot != null)
			{
				MsgCharaCraftPutOn msg = (msgObj as MsgCharaCraftPutOn);
				NvPlayerData.NvCraftAttrData old_craft = null;
				if(msg != null)
				{
					old_craft = msg.old_craft;
				}
				if(old_craft != null)
				{
					if(resource.ContainsKey(""+old_craft.craft_id))
					{
						string icon_name = resource[""+old_craft.craft_id]["0"].res_filename;
						old_craft.iconName = icon_name;
					}
					
					listPage.SetContext(listPage.PageIndexToTotalIndex(mLastDragSlot.index),old_craft);
				}
				else
				{
					listPage.SetContext(listPage.PageIndexToTotalIndex(mLastDragSlot.index),null);
				}
				
				mLastDragSlot = null;
			}
		    m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
			if(mTutorial != null)
			{
				mTutorial.TutorialChkInside("NinjutsuUI");
			}
			mSoundController.PlaySe("se_put");
			isCache = false;
			Unlock();
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_TAKE_OFF:			
			// Removes the craft from the slot saved at request time; the bag count rises by one
			// and the bag cell at mDropSlot's index gets a clone of the removed craft.
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],mCurrentCraftSlot);
			SetCharaAttr(mCharaAttrList[mCharaIndex], mGuildInfo,null);

			mCurrentPlayer.craft_in_bag++;

			listPage.SetContext(listPage.PageIndexToTotalIndex(mDropSlot.index), mDropSlot.mData.Clone());
 
			mNinjutsuDescription.CraftDataVisible(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
			isCache = false;
			Unlock();
			break;
	    case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL:
			// A sold deploying craft is removed from the character's craft list at the saved slot
			// and its MP marker turned off; a sold bag craft lowers the bag count. In both cases
			// the slot's display and data are then cleared.
			if(mSelectedSlot is NvCraftDeployingSlot)
			{
				mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],mSellCraftSlot);
				(mSelectedSlot as NvCraftDeployingSlot).setMpValue(false);
				SetCharaAttr(mCharaAttrList[mCharaIndex], mGuildInfo,null);
				mSellCraftSlot = -1;
			}
			else if(mSelectedSlot is NvCraftSlot)
			{
				(mSelectedSlot as NvCraftSlot).SetForbidVisible(false);
				mCurrentPlayer.craft_in_bag -= 1;
			}

			mNinjutsuDescription.CraftDataVisible(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);

			mSelectedSlot.RemoveDisplay();
			
			mSelectedSlot.ShowHighLightBox(false);
			mSelectedSlot.mData = null;
			isCache = false;
			Unlock();
		    break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN:
			// A successful preview fills the dialog; a successful real strengthen applies the new
			// data; a failure goes to OnStrengthenFailedMsgFunction.
			if(mCharaCraftStrengthenProxy.isSuccess)
			{
				if(isGetCraftStrengthenResult)
				{
					isGetCraftStrengthenResult = false;
		            NvPlayerData.NvCraftAttrData data1 = mSelectedSlot.mData;
		            NvPlayerData.NvCraftAttrData data2 = null;
					if(mLastDroppedSlot != null)
					{
						data2 = mLastDroppedSlot.mData;
					}

					if (data1 == null && data2 != null)
					{
						data1 = data2.Clone();
						mSelectedSlot.mData = data2.Clone();
					}
				
					// The current level comes from the selected slot's data and the new level from
					// the reply's craft data.
					NvPlayerData.NvCraftAttrData data = mCharaCraftStrengthenProxy.CraftData;
					NvNinjutsuStrengthenInfo info = new NvNinjutsuStrengthenInfo();
					info.craftId = data.craft_id;
					info.craftName = craftDict[""+data.craft_id].name;
					info.curLv = data1.craft_lv;
					info.newLv = data.craft_lv;
					info.description = craftDict[""+data.craft_id].description;
					info.coinName = mLocalMgr.GetValue("CostCoin") + mLocalMgr.GetValue("Colon");
					string coinNum = "" + data1.cost;
					// A cost of 0 marks the craft as at maximum level.
					if(data1.cost == 0)
					{
						info.isMax = true;
					}
					else
					{
						info.isMax = false;
					}
					// Any cost rate other than 1 adds a second line with cost times rate truncated
					// to int; cost 1000 with rate 0.8 shows 1000 and then 800.
					info.HasRate = (mCharaCraftStrengthenProxy.CostRate == 1)? false : true;
					if(info.HasRate)
					{
						coinNum = "" + data1.cost + "\n          "+ (int)(data1.cost * mCharaCraftStrengthenProxy.CostRate);
					}
					info.coinNum = coinNum;
					info.iconName = data1.iconName;
					info.iconScale = itemIconScale;
					info.baseLineTitle = mLocalMgr.GetValue("NinjutsuBuild") + mLocalMgr.GetValue("Colon");

					// When the building level is below the craft's required level, the level is
					// shown in red through the markup tags and the OK button is disabled.
					if(GetBuildingLv() < data1.req_bldg_lv)
					{
						info.baseLineLv = "[ff0000]"+data1.req_bldg_lv + "[-]" + mLocalMgr.GetValue("Simplelevel");
						mNinjutsuStrengthDlg.mBtnOk.setEnable(false);
					}
					else
					{
						info.baseLineLv = "" + data1.req_bldg_lv + mLocalMgr.GetValue("Simplelevel");
						mNinjutsuStrengthDlg.mBtnOk.setEnable(true);
					}
					
					mNinjutsuStrengthDlg.Play(info);
					isPopUpStrengthenDlg = true;
			        
					if(mTutorial != null)
					{
						mTutorial.TutorialChkInside("NinjutsuUI_Strengthen");
					}

					Unlock();
				}
				else if(!isGetCraftStrengthenResult)
				{
					// A real strengthen merges the reply into the slot data through
					// SetSlotBaseData. For a deploying slot the character's craft entry is
					// replaced by a clone with the old icon name. The description refreshes, and
					// the animation plays only if OK started it.
					NvPlayerData.NvCraftAttrData strengCraftData = mCharaCraftStrengthenProxy.CraftData;

			        NvPlayerData.NvCraftAttrData data1 = mSelectedSlot.mData;
			        NvPlayerData.NvCraftAttrData data2 = null;
					if(mLastDroppedSlot != null)
					{
						data2 = mLastDroppedSlot.mData;
					}
				
					if (data1 == null && data2 != null)
						data1 = data2.Clone();

					mSelectedSlot.mData = mSelectedSlot.SetSlotBaseData(data1, strengCraftData);

					if(mSelectedSlot is NvCraftDeployingSlot)
					{
						SetCharaAttr(mCharaAttrList[mCharaIndex], mGuildInfo,null);
						mCharaAttrList[mCharaIndex].craft[""+mSelectedSlot.mData.chara_slot] = mSelectedSlot.mData.Clone();
						mCharaAttrList[mCharaIndex].craft[""+mSelectedSlot.mData.chara_slot].iconName = data1.iconName;
					}
				
					ApplyDescription(mSelectedSlot.mData);
					isCache = false;
					Unlock();
					if(isOnStrengthenEnsure)
					{
						isOnStrengthenEnsure = false;
						EnchantAni();//强化动画
					}
				}
			}
			else if(!mCharaCraftStrengthenProxy.isSuccess)
			{
				OnStrengthenFailedMsgFunction();
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE:
			// Clones of both reply crafts get the icon names saved at drop time. Both slots are
			// removed before either is added, so the two crafts swap without one add overwriting
			// the other.
			NvPlayerData.NvCraftAttrData sourceData = mCharaCraftExchangeProxy.SourceCraftData.Clone();
			sourceData.iconName = mSourceIconName;
			NvPlayerData.NvCraftAttrData targetData = mCharaCraftExchangeProxy.TargetCraftData.Clone();
			targetData.iconName = mTargetIconName;
			
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],sourceData.chara_slot);
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],targetData.chara_slot);
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].AddCraftData(mCharaAttrList[mCharaIndex],sourceData);
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].AddCraftData(mCharaAttrList[mCharaIndex],targetData);
			mCraftOnField[sourceData.chara_slot - 1].setMpValue(true);
			mCraftOnField[targetData.chara_slot - 1].setMpValue(true);
			mSoundController.PlaySe("se_put");
			isCache = false;
			Unlock();
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT:
			// The moved craft keeps the icon saved at drop time; the old slot's MP marker turns
			// off and the new slot's turns on.
			NvPlayerData.NvCraftAttrData changedData = mCharaCraftChangeSlotProxy.Craft.Clone();
			changedData.iconName = mExchangeIconName;
			
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].RemoveCraftData(mCharaAttrList[mCharaIndex],mCharaChangeOrgSlot);
			mCharaAttrList[mCharaIndex] = mCharaAttrList[mCharaIndex].AddCraftData(mCharaAttrList[mCharaIndex],changedData);
			
			mCraftOnField[mCharaChangeOrgSlot - 1].setMpValue(false);
			mCraftOnField[changedData.chara_slot - 1].setMpValue(true);
			mNinjutsuDescription.CraftDataVisible(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		    m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);

			mSoundController.PlaySe("se_put");
			isCache = false;
			Unlock();
			break;
		}
	}
	
	/// <summary>
	/// Runs after the enchant animation for a real strengthen. A slot cost of 0 shows the dialog at
	/// maximum level with current and new level equal. An affordable cost sends the next preview
	/// and locks the dialog; otherwise the dialog unlocks and closes.
	/// </summary>
	private void OnStrengthenUpdateInfo()
	{
		if(mSelectedSlot.mData.cost == 0)
		{
			NvPlayerData.NvCraftAttrData data1 = mCharaCraftStrengthenProxy.CraftData;
			NvPlayerData.NvCraftAttrData data2 = mSelectedSlot.mData;
			
			NvNinjutsuStrengthenInfo info = new NvNinjutsuStrengthenInfo();
			info.craftId = data1.craft_id;
			info.craftName = craftDict[""+data1.craft_id].name;
			info.curLv = data1.craft_lv;
			info.newLv = data1.craft_lv;
			info.description = craftDict[""+data1.craft_id].description;
			info.coinName = mLocalMgr.GetValue("CostCoin") + mLocalMgr.GetValue("Colon");
			string coinNum = "" + data1.cost;
			if(data1.cost == 0)
			{
				info.isMax = true;
			}
			else
			{
				info.isMax = false;
			}
			info.coinNum = coinNum;
			info.iconName = data2.iconName;
			info.iconScale = itemIconScale;
			info.baseLineTitle = mLocalMgr.GetValue("NinjutsuBuild") + mLocalMgr.GetValue("Colon");

			if(GetBuildingLv() < data1.req_bldg_lv)
			{
				info.baseLineLv = "[ff0000]"+data1.req_bldg_lv + "[-]" + mLocalMgr.GetValue("Simplelevel");
				mNinjutsuStrengthDlg.mBtnOk.setEnable(false);
			}
			else
			{
				info.baseLineLv = "" + data1.req_bldg_lv + mLocalMgr.GetValue("Simplelevel");
				mNinjutsuStrengthDlg.mBtnOk.setEnable(true);
			}
			info.HasRate = (mCharaCraftStrengthenProxy.CostRate == 1)? false : true;
			if(info.HasRate)
			{
				coinNum = "" + data2.cost + "\n          "+ (int)(data1.cost * mCharaCraftStrengthenProxy.CostRate);
			}
			mNinjutsuStrengthDlg.Play(info);
			isPopUpStrengthenDlg = true;
		}
		else if(mSelectedSlot.mData.cost <= mCurrentPlayer.money)
		{
			mCurrentCraftID = mSelectedSlot.mData.craft_id;
			mCurrentCraftRegDate = mSelectedSlot.mData.reg_date;
			mCharaCraftStrengthenProxy.RequestCharaCraftStrengthen(mCurrentCraftID, mCurrentCraftRegDate, 1, true);
			mStrengthenID = (int)EFunction.eFunc_Enchant;
			isGetCraftStrengthenResult = true;
			Lock();
			mNinjutsuStrengthDlg.LockStatus(true);
		}
		else
		{
			mNinjutsuStrengthDlg.LockStatus(false);
			mNinjutsuStrengthDlg.CloseView();
		}
	}
	/// <summary>
	/// Closes the dialog and unlocks. An error box appears only when the dialog was not showing and
	/// the request was a preview; one error code shows the gold message with the slot's cost, and
	/// any other code shows the server's message.
	/// </summary>
	private void OnStrengthenFailedMsgFunction()
	{
		mNinjutsuStrengthDlg.CloseView();
		Unlock();
		if(!isPopUpStrengthenDlg && mStrengthenID == (int)EFunction.eFunc_Enchant)
		{
			if(mCharaCraftStrengthenProxy.ErrorCode == 720033)
			{
				string tip = mLocalMgr.GetValue("MsgError_NotEnoughGoldCraft") + mSelectedSlot.mData.cost;
				mCommonUIManager.showMessageBox(tip,string.Empty,
				                                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			}
			else
			{
				string tip = mCharaCraftStrengthenProxy.ErrorMsg;
				mCommonUIManager.showMessageBox(tip,string.Empty,
				                                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
			}
		}
		isPopUpStrengthenDlg = false;
	}
	
	private void LoadListData()
	{
		StartCoroutine(WaitForLoadListData());
	}
	
	/// <summary>
	/// Marks the cache valid and replaces it with a new one, then copies the character list,
	/// on-field pets, guild info, dictionaries and resources into both the view and the cache. It
	/// waits for the avatar before building the head list.
	/// </summary>
	IEnumerator WaitForLoadListData()
	{
		isCache = true;
		NvEquipCraftUITab.mCraftListDataCache = new NvCharaListDataCache();
		
		//1. load chara attr
		mCharaAttrList.Clear();
		NvEquipCraftUITab.mCraftListDataCache.mCharaList.Clear();
		
		foreach(NvPlayerData.NvCharaAttrData data in mCharaListDataProxy.CharaList)
		{
			mCharaAttrList.Add(data);
			NvEquipCraftUITab.mCraftListDataCache.mCharaList.Add(data);
		}

		//宠物判断是否上场
		mPetsOnField.Clear();
		
		foreach(NvPlayerData.NvPetAttrData data in mCharaListDataProxy.PetList)
		{
			if(data.position > 0)
			{
				mPetsOnField.Add(data);
			}
		}
		
		mGuildInfo = mCharaListDataProxy.GuildInfo;
		
		
		//2. load chara head res
		UpdateCraftDict_Res(mCharaListDataProxy.CharaDict,mCharaListDataProxy.CharaRes);
		NvEquipCraftUITab.mCraftListDataCache.mCharaDict.Clear();
		
		foreach(KeyValuePair<string,DictItem> kv in mCharaListDataProxy.CharaDict)
		{
			NvEquipCraftUITab.mCraftListDataCache.mCharaDict.Add(kv.Key,kv.Value);
		}
		
		NvEquipCraftUITab.mCraftListDataCache.mCharaRes.Clear();
		foreach(KeyValuePair<string,Dictionary<string,CommonRes>> kv in mCharaListDataProxy.CharaRes)
		{
			NvEquipCraftUITab.mCraftListDataCache.mCharaRes.Add(kv.Key,kv.Value);
		}
		
		while(!mAvatarShow.IsCreatOk())
		{
			yield return new WaitForSeconds(0.03f);
		}

		BuildCharaHeadList(WaitForSetCharaAttr);
	}
	/// <summary>
	/// Shows the first character, fills the bag table, copies clones of the bag crafts and the
	/// craft collection into the cache, unlocks, and selects the first head.
	/// </summary>
	private void WaitForSetCharaAttr(Object instobj)
	{
		m_selectDefaultOne = true;
		SetCharaAttr(mCharaAttrList[0], mGuildInfo,delegate(Object realobj) {
			mCardProtrait.OnCardBackInit();
			//4.set craft in bag
			SetCraftInNewBagTable(mCharaListDataProxy.CraftInBag);
            // The loop is bounded by the cache array's length and indexes the proxy's bag array
            // with the same index.
            for (int i = 0; i < NvEquipCraftUITab.mCraftListDataCache.mCraftInBag.Length; i++)
            {
				NvEquipCraftUITab.mCraftListDataCache.mCraftInBag[i] = null;
                if (mCharaListDataProxy.CraftInBag[i] != null)
                {
                    NvEquipCraftUITab.mCraftListDataCache.mCraftInBag[i] = mCharaListDataProxy.CraftInBag[i].Clone();
                }
            }
            
			///5. craft collection
			NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.Clear();
			foreach(KeyValuePair<string, int> kv in mCharaListDataProxy.CraftCollection)
			{
				NvEquipCraftUITab.mCraftListDataCache.mCraftCollection.Add(kv.Key,kv.Value);
			}
			Unlock();
			
			if(mTutorial != null)
			{
				mTutorial.TutorialChkInside("NinjutsuUI");
			}
			SetCharaSelectOne();
		});
	}

	/// <summary>
	/// Runs once per load; the head list is unlocked first because Lock also locked it, then a
	/// click on item 0 is simulated.
	/// </summary>
	private void SetCharaSelectOne()
	{
		if(m_selectDefaultOne)
		{
			m_selectDefaultOne = false;
			//5.select one chara
			mCharaheadList.Lock(false);
			OnCharaItemSelected(mCharaheadList.m_AllItemDict[0].gameObject);
		}
	}
	
	/// <summary>
	/// Rebuilds the view from the static cache instead of the network, forcing a fresh head list
	/// build.
	/// </summary>
	private void ReadCache2Data()
	{
		isRefreshCharaHeadList = false;
		Lock();
		//1. load chara attr
		mCharaAttrList.Clear();
		foreach(NvPlayerData.NvCharaAttrData data in NvEquipCraftUITab.mCraftListDataCache.mCharaList)
		{
			mCharaAttrList.Add(data);
		}
		
		//2. load chara head res
		UpdateCraftDict_Res(NvEquipCraftUITab.mCraftListDataCache.mCharaDict, NvEquipCraftUITab.mCraftListDataCache.mCharaRes);
		BuildCharaHeadList(WaitForSetCharaAttr2);
	}
	/// <summary>
	/// Same as WaitForSetCharaAttr but fills the bag from the cache and writes nothing back to it.
	/// </summary>
	private void WaitForSetCharaAttr2(Object obj)
	{
		m_selectDefaultOne = true;
		SetCharaAttr(mCharaAttrList[0], mGuildInfo,delegate(Object realobj) {
			mCardProtrait.OnCardBackInit();
			//4.set craft in bag
			SetCraftInNewBagTable(NvEquipCraftUITab.mCraftListDataCache.mCraftInBag);
			Unlock();
			SetCharaSelectOne();
		});
	}
	
	/// <summary>
	/// Any failed request unlocks the view so the player can retry.
	/// </summary>
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		Unlock();
	}
	#endregion
	
	#region UIText
	
	/// <summary>
	/// Records the craft id and registration date used by the sell and strengthen requests; a cost
	/// of 0 switches to the sell-only button.
	/// </summary>
	private void SetCraftDataDisplay(NvPlayerData.NvCraftAttrData data)
	{
		mNinjutsuDescription.SetCraftDataDisplay(data,craftDict);
		mCurrentCraftID = data.craft_id;
		mCurrentCraftRegDate = data.reg_date;
		
		if(data.cost == 0)
		{
			mEnchantDisplayFlag = false;
		}
		else
		{
			mEnchantDisplayFlag = true;
		}
	}
	
	/// <summary>
	/// Empties the description contents, where HideCraftDisplay only hides them; both hide all
	/// three function buttons.
	/// </summary>
	private void ClearCraftDisplay()
	{
		mNinjutsuDescription.ClearCraftDisplay();
		
		m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
	}
	
	private void HideCraftDisplay()
	{
		mNinjutsuDescription.CraftDataVisible(false);
		
		m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
		m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
	}
	
	/// <summary>
	/// With enchanting possible, sell and enchant show and sell-only hides. During a tutorial every
	/// button still shows, but its sprite's check state follows TutorialButtonEnable. The
	/// description uses the level and school of the first deploying slot, which all three slots
	/// share.
	/// </summary>
	private void DisplayCraftData()
	{
		if(mEnchantDisplayFlag)
		{
			if(mTutorial != null)
			{
				if(mTutorial.TutorialButtonEnable("CRAFT_SELL"))
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Sell],true);
				}
				else
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Sell],false);
				}
				if(mTutorial.TutorialButtonEnable("CRAFT_UPGRADE"))
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Enchant],true);
				}
				else
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Enchant],false);
				}
				m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
			}
			else
			{
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(true);
				NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Sell],true);
				m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(true);
				NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_Enchant],true);
				
				m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
			}

		}
		else
		{
			m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
			m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
			if(mTutorial != null)
			{
				if(mTutorial.TutorialButtonEnable("CRAFT_SELL"))
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_OnlySell],true);
				}
				else
				{
					m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(true);
					NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_OnlySell],false);
				}
			}
			else
			{
				m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(true);
				NvGlobalFunc.SetCheckSprite(m_btnFunctionSpriteGroup[(int)EFunction.eFunc_OnlySell],true);
			}
		}
		mNinjutsuDescription.DisplayCraftData(mLocalMgr, mCraftOnField[0].mCharaLv, mCraftOnField[0].mCharaSchool);
	}
	
	#endregion
	
	#region 数据、listener创建与释放
	
	/// <summary>
	/// Proxies are fetched only once each. All but the list proxy also need the list proxy to
	/// exist, and registerProxy runs last, which starts the data load.
	/// </summary>
	private void InternalInit()
	{
		/** 网络 */
		if(mCurrentPlayer != null && mCharaListDataProxy == null)
		{
			mCharaListDataProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaListData) as NvCharaListDataProxy;
		}
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mCharaCraftPutOnProxy == null)
		{
			mCharaCraftPutOnProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaCraftPutOn) as NvCharaCraftPutOnProxy;
		}
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mCharaCraftTakeOffProxy == null)
		{
			mCharaCraftTakeOffProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaCraftTakeOff) as NvCharaCraftTakeOffProxy;
		}
      
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mShopProxy == null)
		{
			mShopProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Shop) as NvShopProxy;
		}
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mCharaCraftStrengthenProxy == null)
		{
			mCharaCraftStrengthenProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaCraftStrengthen) as NvCharaCraftStrengthenProxy;
		}
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mCharaCraftExchangeProxy == null)
		{
			mCharaCraftExchangeProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaCraftExchange) as NvCharaCraftExchangeProxy;
		}
		if(mCurrentPlayer != null && mCharaListDataProxy != null && mCharaCraftChangeSlotProxy == null)
		{
			mCharaCraftChangeSlotProxy = mCurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_CharaCraftChangeSlot) as NvCharaCraftChangeSlotProxy;
		}
		registerProxy();
	}
	
	//异步读取cache数据（暂时为显示人物，对话框等部分UI操作问题，改为异步执行代码
	IEnumerator AsyncReadCache2Data()
	{
		// Waits two end-of-frames before reading the cache.
		int i = 0;
		while(i < 2)
		{
			yield return new WaitForEndOfFrame();
			i++;
		}
		ReadCache2Data();
	}
	
	/// <summary>
	/// Registration also starts the load: without a cache it requests the list by player id and
	/// locks; with one it replays the cache. The coroutine is started by its name as a string, so
	/// renaming it breaks this.
	/// </summary>
	private void registerProxy()
	{
		if(mCharaListDataProxy != null)
		{
			mCharaListDataProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
			if(!isCache)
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
		
		if(mCharaCraftPutOnProxy != null)
		{
			mCharaCraftPutOnProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON, this);
		}
		if(mCharaCraftTakeOffProxy != null)
		{
			mCharaCraftTakeOffProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_TAKE_OFF, this);
		}
		if(mShopProxy != null)
		{
			mShopProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
		}
		if(mCharaCraftStrengthenProxy != null)
		{
			mCharaCraftStrengthenProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN, this);
		}
		if(mCharaCraftExchangeProxy != null)
		{
			mCharaCraftExchangeProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE, this);
		}
		if(mCharaCraftChangeSlotProxy != null)
		{
			mCharaCraftChangeSlotProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT, this);
		}
		
	}
	
	/// <summary>
	/// Removes this view from every proxy it may have registered with; proxies never fetched are
	/// skipped.
	/// </summary>
	private void unregisterProxy()
	{
		if(mCharaListDataProxy != null)
		{
			mCharaListDataProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this);
		}
		if(mCharaCraftPutOnProxy != null)
		{
			mCharaCraftPutOnProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON, this);
		}
		if(mCharaCraftTakeOffProxy != null)
		{
			mCharaCraftTakeOffProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_TAKE_OFF, this);
		}
		if(mShopProxy != null)
		{
			mShopProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_SELL, this);
		}
		if(mCharaCraftStrengthenProxy != null)
		{
			mCharaCraftStrengthenProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN, this);
		}
		if(mCharaCraftExchangeProxy != null)
		{
			mCharaCraftExchangeProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE, this);
		}
		if(mCharaCraftChangeSlotProxy != null)
		{
			mCharaCraftChangeSlotProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT, this);
		}
	}
	
	/// <summary>
	/// All three slots lose their data first, then slot i shows key "i+1" if present. A null
	/// dictionary hides all three.
	/// </summary>
	private void SetCraftOnField(Dictionary<string, NvPlayerData.NvCraftAttrData> CraftDict)
	{
		for(int i = 0; i < mCraftOnField.Length; i++)
		{
			mCraftOnField[i].mData = null;
		}
		
		for(int i = 0; i < mCraftOnField.Length; i++)
		{
			if(CraftDict != null)
			{
				if(CraftDict.ContainsKey(""+(i+1)))
				{
					NvPlayerData.NvCraftAttrData data = CraftDict[""+(i+1)];
					ApplyDeployingCraftOnField(data, mCraftOnField[i]);
				}
				else
				{
					ApplyDeployingCraftOnField(null, mCraftOnField[i]);
				}
			}
			else if(CraftDict == null)
			{
				ApplyDeployingCraftOnField(null, mCraftOnField[i]);
			}
		}
		Utility.DebugLog("===>>>> SetCraftOnField End~~~ ");
	}
	
	/// <summary>
	/// A present craft is shown with its MP marker, an absent one hidden without it. Either way the
	/// slot is unhighlighted, unlocked and given the shown character's level and school.
	/// </summary>
	private void ApplyDeployingCraftOnField(NvPlayerData.NvCraftAttrData data, NvCraftDeployingSlot slot)
	{
		if(data != null)
		{
			slot.Show(data);
			slot.setMpValue(true);
		}
		else
		{
			slot.Hide();
			slot.setMpValue(false);
		}
		
		slot.ShowHighLightBox(false);
		slot.Lock(false);
		Utility.DebugLog("ApplyDeployingCraftOnField===>mCharaIndex: " + mCharaIndex);
		slot.mCharaLv = mCharaAttrList[mCharaIndex].chara_lv;
		slot.mCharaSchool = mCharaAttrList[mCharaIndex].school;
	}
	
	//判断是否是专属忍术，如果是不是专属显示灰色
	private void SetStoreItemForbid(int school)
	{
		// Refreshes the forbidden marker on every bag slot through SetForbidVisible.
		for(int i =0; i < newCraftInBag.Length; i++)
		{
			newCraftInBag[i].SetForbidVisible();
		}
	}
	//怪物猎人mp回复
	//1.人物头顶，2.人物详细信息界面，3.忍术配置界面 ,回复mp值： MP*0.16
	private void SetPlayerMPRestoreValue(NvPlayerData.NvCharaAttrData data)
	{
		// The restore value is MP times 0.16 rounded down: MP 250 gives 40 and MP 101 gives 16.
		int mpRestoreCount = Mathf.FloorToInt(mMpRestoreCoefficient * data.mp);
		mPlayerMpRestoreValue.text = mLocalMgr.GetValue("MpRestoreInfo") + mpRestoreCount.ToString(); ;
	}
	
	/// <summary>
	/// The pager shows the array with null entries as empty cells. The player's bag count becomes
	/// the number of non-null entries, so [a, null, b] gives 2.
	/// </summary>
	private void SetCraftInNewBagTable(NvPlayerData.NvCraftAttrData[] srcList)
	{
		listPage.RefreshList(srcList.ToList<IPageElementContext>());
		foreach(NvCraftSlot slot in newCraftInBag)
		{
			slot.SetForbidVisible();
		}
		List<NvPlayerData.NvCraftAttrData> attrList = srcList.ToList();
		attrList.RemoveAll(item => item == null);
		mCurrentPlayer.craft_in_bag = attrList.Count;
	}

	/// <summary>
	/// A click on a LOCKED bag cell opens the slot purchase flow and stops. Empty slots hide the
	/// description and buttons, and slots with data notify the tutorial. Any previous highlight is
	/// cleared, and a slot with data becomes the selection, highlighted and described.
	/// </summary>
	private void OnCraftSlotSelected(object sender, object context)
	{
		NvCraftSlotBase slot = sender as NvCraftSlotBase;

		Transform t = slot.transform.parent;
		if(t.GetComponent<NvUIStoreListItemBase>()!=null)
		{
			NvUIStoreListItemBase item = t.GetComponent<NvUIStoreListItemBase>();
			
			if(item.status == NvUIStoreListItemBase.ITEM_STATUS.LOCKED)
			{
				CallBuy(0);
				return;
			}
			else if(item.status == NvUIStoreListItemBase.ITEM_STATUS.EMPTY)
			{
				if(slot.mData == null)
				{
					mNinjutsuDescription.CraftDataVisible(false);
					m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
   					m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
					m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
				}
			}
		}
		if(slot.GetComponent<NvCraftSlot>() != null)
		{
			if(slot.mData != null)
			{
				if(mTutorial != null)
				{
					mTutorial.TutorialChkInside("NinjutsuUI_Select");
				}
			}
		}
		if(slot.GetComponent<NvCraftDeployingSlot>() != null)
		{
			if(slot.mData == null)
			{
				mNinjutsuDescription.CraftDataVisible(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Sell].SetActive(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_Enchant].SetActive(false);
				m_btnFunctionGroup[(int)EFunction.eFunc_OnlySell].SetActive(false);
			}
			if(slot.mData != null)
			{
				if(mTutorial != null)
				{
					mTutorial.TutorialChkInside("NinjutsuUI_Select");
				}
			}
		}
		if(mLastSelectedDeployingSlot != null)
		{
			mLastSelectedDeployingSlot.ShowHighLightBox(false);
			mLastSelectedDeployingSlot = null;
		}
		if(slot.HasData && slot.mData != null)
		{
			ApplyDescription(slot.mData);
			mSelectedSlot = slot;
			mLastSelectedDeployingSlot = slot;
			mLastSelectedDeployingSlot.ShowHighLightBox(true);
			mSoundController.PlaySe("se_choose");
		}
	}
	
	/// <summary>
	/// The tab is locked for the whole drag. A slot with data becomes the selection, and a
	/// deploying slot's MP marker is hidden while dragged and restored if the drop is cancelled.
	/// </summary>
	private void OnCraftSlotBeginDrag(object sender, object context)
	{
		LockTab(true);
		if(sender != null)
		{
			NvCraftSlotBase slot = sender as NvCraftSlotBase;
			
			if(mLastSelectedDeployingSlot != null)
			{
				mLastSelectedDeployingSlot.ShowHighLightBox(false);
				mLastSelectedDeployingSlot = null;
			}
			
			if(slot.mData != null)
			{
				ApplyDescription(slot.mData);
				mSelectedSlot = slot;
			}
			if(sender is NvCraftDeployingSlot)
			{
				NvCraftDeployingSlot deploySlot = sender as NvCraftDeployingSlot;
				deploySlot.setMpValue(false);
			}
			
		}
	}
	
	/// <summary>
	/// Context is the other slot of the drop and sender the slot receiving it. Bag onto deploying
	/// puts on; deploying onto deploying exchanges when both hold crafts and otherwise changes
	/// slot; deploying onto an empty bag cell takes off; onto a full bag cell the bag craft is put
	/// on. Bag onto bag only moves the highlight. Sender then becomes the selected and last dropped
	/// slot.
	/// </summary>
	private void OnCraftOnDrop(object sender, object context)
	{
		LockTab(false);
		if(context != null)
		{
			NvPlayerData.NvCraftAttrData item = (context as NvCraftSlotBase).mData;
			if(sender is NvCraftDeployingSlot)
			{
				if(context is NvCraftSlot)
				{
					NvCraftDeployingSlot slot = sender as NvCraftDeployingSlot;
					mCharaCraftPutOnProxy.RequestCharaCraftPutOn(item.craft_id, item.reg_date, mCurrentCharaID, mCurrentCharaRegDate, slot.mCharaSlot);
					Lock();
				}
				else if(context is NvCraftDeployingSlot)
				{
					NvCraftDeployingSlot slotDragBegin = sender as NvCraftDeployingSlot;
					NvCraftDeployingSlot slotDroped = context as NvCraftDeployingSlot;
					
					if(slotDragBegin.mData != null)
					{
						mSourceIconName = slotDragBegin.mData.iconName;
					}
					mTargetIconName = slotDroped.mData.iconName;
					
					if(slotDragBegin.mData != null && slotDroped.mData != null)
					{
						mCharaCraftExchangeProxy.RequestCharaCraftExchange(slotDragBegin.mData.craft_id, slotDragBegin.mData.reg_date, slotDroped.mData.craft_id, slotDroped.mData.reg_date);
						Lock();
					}
					else
					{
						NvCraftDeployingSlot slot = sender as NvCraftDeployingSlot;
						mCharaChangeOrgSlot = (context as NvCraftDeployingSlot).mCharaSlot;
						mExchangeIconName = (context as NvCraftDeployingSlot).mData.iconName;
						mCharaCraftChangeSlotProxy.RequestCharaCraftChangeSlot(item.craft_id, item.reg_date, slot.mCharaSlot);
						Lock();
					}
				}
			}
			else if(sender is NvCraftSlot)
			{
				if(context is NvCraftDeployingSlot)
				{
					NvCraftSlot slot = sender as NvCraftSlot;
					if(slot.mData == null)
					{
						NvPlayerData.NvCraftAttrData newItem = (context as NvCraftSlotBase).mData;
						if(newItem != null)
						{
							mCurrentCraftSlot = (context as NvCraftDeployingSlot).mCharaSlot;
							mCharaCraftTakeOffProxy.RequestCharaCraftTakeOff(newItem.craft_id, newItem.reg_date, mCurrentCharaID, mCurrentCharaRegDate);
							Lock();
							
							// Records the target bag index and the removed craft for the TAKE_OFF
							// reply.
							mDropSlot = new NvCraftSlot();
							mDropSlot.index = (sender as NvCraftSlot).index;
							mDropSlot.mData = (context as NvCraftDeployingSlot).mData.Clone();
						}
					}
					else
					{
						NvPlayerData.NvCraftAttrData newItem = slot.mData;
						int slotNum = (context as NvCraftDeployingSlot).mCharaSlot;
						mCharaCraftPutOnProxy.RequestCharaCraftPutOn(newItem.craft_id, newItem.reg_date, mCurrentCharaID, mCurrentCharaRegDate, slotNum);
						Lock();
					}
				}
				else if(context is NvCraftSlot)
				{
					if(mLastSelectedDeployingSlot != null)
					{
						mLastSelectedDeployingSlot.ShowHighLightBox(false);
					}
					NvPlayerData.NvCraftAttrData data = (context as NvCraftSlotBase).mData;
					if(data != null)
					{
						mLastSelectedDeployingSlot = sender as NvCraftSlotBase;
						mLastSelectedDeployingSlot.ShowHighLightBox(true);
					}
				}
			}
			
			mLastDroppedSlot = sender as NvCraftSlotBase;
			mSelectedSlot = sender as NvCraftSlotBase;
			mSelectedSlot.ShowRank(mSelectedSlot.mData);
		}
		else
		{
			// A null context means the drop was cancelled: the sender's MP marker and rank are
			// shown again.
			mLastDroppedSlot = null;
			if(sender != null)
			{
				if(sender is NvCraftDeployingSlot)
				{
					NvCraftDeployingSlot easterSlot = sender as NvCraftDeployingSlot;
					easterSlot.setMpValue(true);
					easterSlot.ShowRank(easterSlot.mData);
				}
				else if(sender is NvCraftSlot)
				{
					NvCraftSlot abStorySlot = sender as NvCraftSlot;
					abStorySlot.ShowRank(abStorySlot.mData);
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the same requests as a plain drop, then swaps the two slots' contents on screen at
	/// once. A bag slot paired with a deploying slot is remembered for the PUT_ON reply, and a swap
	/// between two filled bag slots refreshes the forbidden markers.
	/// </summary>
	private void OnCraftSlotOnDropExchange(object sender, object context)
	{
		LockTab(false);
		
		NvCraftSlotBase dropedSlot = context as NvCraftSlotBase;
		NvCraftSlotBase draggedSlot = sender as NvCraftSlotBase;
		OnCraftOnDrop(sender, context);
		draggedSlot.Exchange(dropedSlot);
		if(sender is NvCraftSlot && context is NvCraftDeployingSlot)
		{
			mLastDragSlot = sender as NvCraftSlot;
		}
		else if(sender is NvCraftDeployingSlot && context is NvCraftSlot)
		{
			mLastDragSlot = context as NvCraftSlot;
		}
		
		if(sender is NvCraftSlot && context is NvCraftSlot)
		{
			NvCraftSlot slot1 = sender as NvCraftSlot;
			NvCraftSlot slot2 = context as NvCraftSlot;
			if(slot1.mData != null && slot2.mData != null)
			{
				SetStoreItemForbid(mCharaAttrList[mCharaIndex].school);
			}
		}
	}
	
	/// <summary>
	/// A null craft clears the buttons but still leaves the description visible.
	/// </summary>
	private void ApplyDescription(NvPlayerData.NvCraftAttrData data)
	{
		if(data == null)
		{
			ClearCraftDisplay();
		}
		mNinjutsuDescription.CraftDataVisible(true);
		if(data != null)
		{
			SetCraftDataDisplay(data);
			DisplayCraftData();
		}
	}
	
	/// <summary>
	/// Merges into craftDict and resource; an existing key keeps its first value and later values
	/// for it are ignored.
	/// </summary>
	private void UpdateCraftDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
	{
		if (dict != null)
		{
			foreach(KeyValuePair<string, DictItem> kv in dict)
			{
				if (!craftDict.ContainsKey(kv.Key))
				{
					craftDict.Add(kv.Key, kv.Value);
				}
			}
		}
		
		if (res != null)
		{
			foreach(KeyValuePair<string, Dictionary<string, CommonRes>> kv in res)
			{
				if(!resource.ContainsKey(kv.Key))
				{
					resource.Add(kv.Key, kv.Value);
				}
			}
		}
	}
	
	/// <summary>
	/// Polls each frame until the charge controller exists, asks it for the slot extension price,
	/// and opens the purchase flow when the price arrives.
	/// </summary>
	IEnumerator AsyncGetSlotPrice()
	{
		while(chargeCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			chargeCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		chargeCtrl.m_Model.RequestExtendSlot(1, 1, OnGetSlotPrice);
	}
	
	void OnGetSlotPrice()
	{
		CallBuy(0);
	}
	
	/// <summary>
	/// Opens the ninjutsu slot extension dialog with OnSucceedOpened as its success callback; if
	/// the controller is not ready, a coroutine started by name polls for it.
	/// </summary>
	private void CallBuy(int number)
	{
		if(chargeCtrl == null)
		{
			chargeCtrl = NvPlayerManager.getInstance().ChargeController;
			if(chargeCtrl == null)
			{
				StartCoroutine("AsyncBuy");
				return;
			}
		}
		
		chargeCtrl.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJUTSU);
		chargeCtrl.m_ExtendCtrl.m_CustomCB = OnSucceedOpened;
	}
	
	/// <summary>
	/// The cell at total index currSlotCount is the first locked one; with currSlotCount 12,
	/// element 12 becomes EMPTY and available and the count becomes 13, which is written back to
	/// the player. The Unity object check treats a null or destroyed item as false.
	/// </summary>
	private void OnSucceedOpened()
	{
		NvUIStoreListItemBase listItem = listPage.FindElement(currSlotCount) as NvUIStoreListItemBase;
		if(listItem)
		{
			listItem.status = NvUIStoreListItemBase.ITEM_STATUS.EMPTY;
			int pageIndex = listPage.TotalIndex2PageIndex(currSlotCount);
			newCraftInBag[pageIndex].GetComponent<NvCraftSlot>().SlotAvailable = true;
		}
		
		currSlotCount ++;
		mCurrentPlayer.craft_slot = currSlotCount;
	}
	
	/// <summary>
	/// Polls each frame for the charge controller, then opens the extension dialog as CallBuy does.
	/// </summary>
	IEnumerator AsyncBuy()
	{
		while(chargeCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			chargeCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		chargeCtrl.ShowExtend(ExtendSlotController.E_EXTEND_TYPE.TYPE_NINJUTSU);
		chargeCtrl.m_ExtendCtrl.m_CustomCB = OnSucceedOpened;
	}

	/// <summary>
	/// Ends the lock that OnCharaItemSelected set before creating the avatar.
	/// </summary>
	private void OnAvatarLoaded(object sender, object context)
	{
		Utility.DebugLog("====>> NinjustsuUISceneView OnAvatarLoaded ");
		Unlock();
	}
	
	//button ok,恢复imput
	private void OnStrengthenOk(object sender, object context)
	{
		// Sends the real strengthen with flag 0. mStrengthenID is set to the sell value so a
		// failure shows no extra box, and isOnStrengthenEnsure makes the reply play the animation;
		// the dialog stays locked until it ends.
		mCharaCraftStrengthenProxy.RequestCharaCraftStrengthen(mCurrentCraftID, mCurrentCraftRegDate, 0, true);
		mStrengthenID = (int)EFunction.eFunc_Sell;
		isGetCraftStrengthenResult = false;
		isOnStrengthenEnsure = true;
		ApplyDescription(mSelectedSlot.mData);
		mNinjutsuStrengthDlg.LockStatus(true);
	}
	/// <summary>
	/// Used by both the cancel and ensure buttons.
	/// </summary>
	private void OnStrengthenCancel(object sender, object context)
	{
		mNinjutsuStrengthDlg.CloseView();
		isPopUpStrengthenDlg = false;
		Unlock();
	}
	//出售Ok按钮
	private void OnSellOk(object sender, object context)
	{
		// Sells one unit of the described craft; the SHOP_SELL reply clears the slot.
		mShopProxy.RequestShopSell(mCurrentCraftID, mCurrentCraftRegDate, 1);
		Lock();
		mCraftSellDlg.setVisible(false);
	}
	//出售Cancel按钮
	private void OnSellCancel(object sender, object context)
	{
		mCraftSellDlg.setVisible(false);
	}
	/// <summary>
	/// Asks the building proxy for every instance of one fixed building type. It returns 0 when the
	/// list is null, -1 when the list is empty, and otherwise the first instance's level.
	/// </summary>
	private int GetBuildingLv()
	{
		int lv = -1;
		List<NvPlayerBuildingProxy.NvBuildingInstance> buildList = null;
		NvPlayerBuildingProxy buildingProxy =  mCurrentPlayer.GetProxy( (int)NvProxy.EProxyType.ePT_Building ) as NvPlayerBuildingProxy;
		buildingProxy.GetAllBuildingInstance (600008, out buildList);
		if(buildList == null)
		{
			return 0;
		}
		foreach ( NvPlayerBuildingProxy.NvBuildingInstance building in buildList)
		{
			return building.level;
		}
		return lv;
	}
	
	/// <summary>
	/// Closes both dialogs and unlocks, whatever operation was in progress.
	/// </summary>
	private void CloseSubUIWhenMsgOpened()
	{
		if(mNinjutsuStrengthDlg != null)
		{
			mNinjutsuStrengthDlg.CloseView();
		}
		isPopUpStrengthenDlg = false;
		if(mCraftSellDlg != null)
		{
			mCraftSellDlg.setVisible(false);
		}
		Unlock();
	}
	//强化动画
	private void EnchantAni()
	{
		// Loads the enchant scene and blocks input with the baffle and the head list lock until
		// the animation ends.
		mSceneMgr.AddScene("EnchantScene", new SceneLoadItem.delegateCallBack((string name)=>{
			AfterEnchantAniLoad(name);
		}),false);
		mCommonUIManager.EnableBaffle(true);
		mCharaheadList.Lock(true);
	}
	
	/// <summary>
	/// Finds the animation object, removing the finish handler before adding it so it is attached
	/// once.
	/// </summary>
	private void AfterEnchantAniLoad(string name)
	{
		AutoDestroyAfterAnim anim = (AutoDestroyAfterAnim)Object.FindObjectOfType (typeof(AutoDestroyAfterAnim));
		anim.mOnFinsih -= OnEnchantAniFinish;
		anim.mOnFinsih += OnEnchantAniFinish;
	}
	
	/// <summary>
	/// Lifts the input blocks. On success with a real result it continues in
	/// OnStrengthenUpdateInfo, which shows the maximum-level dialog or chains another preview; on
	/// failure it shows the failure handling.
	/// </summary>
	private void OnEnchantAniFinish()
	{
		mCommonUIManager.EnableBaffle(false);
		mCharaheadList.Lock(false);
		mNinjutsuStrengthDlg.LockStatus(false);
		if(mCharaCraftStrengthenProxy.isSuccess)
		{//判断是不是显示对话框（一键强化后才显示
			if(!isGetCraftStrengthenResult)
			{
				OnStrengthenUpdateInfo();
			}
		}
		else if(!mCharaCraftStrengthenProxy.isSuccess)
		{
			OnStrengthenFailedMsgFunction();
		}
		
	}
	#endregion
}
