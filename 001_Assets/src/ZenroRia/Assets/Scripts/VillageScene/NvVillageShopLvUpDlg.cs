/*
 * Runs the village shop level-up dialog as a state machine that Update advances once per frame.
 * When the open animation ends, the dialog requests the shop data with input locked. The
 * controller's network callbacks then unlock input and either fill the UI and enter Opened, or
 * play the level-up scene and fetch the data again. Errors are stored and then shown in a message
 * box from Update. There are twelve item slots, six per side: the left side pages through
 * shop_items and the right side pages through shop_items_next, each on its own page counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Village ProShop LvUp implement
public class NvVillageShopLvUpDlg
                        : NvVillageBaseDlg
{
	/// <summary>
	/// update_ui shows m_nvNumber2 for two-digit levels and m_nvNumber1 for one-digit levels, and
	/// keeps the other one hidden.
	/// </summary>
	public NvNumber m_nvNumber1		= null;
	public NvNumber m_nvNumber2		= null;
	public NvUIButton m_btnLevelUp		= null;
	public UILabel m_lblLevelNow		= null;
	public UILabel m_lblLevelNext		= null;
	public UILabel m_lblDotOwn		= null;
	public UILabel m_lblDotRequire		= null;
	public UILabel m_lblPageL		= null;
	public UILabel m_lblPageR		= null;
	public UIButton m_btnPageDownL		= null;
	public UIButton m_btnPageDownR		= null;
	public UIButton m_btnPageUpL		= null;
	public UIButton m_btnPageUpR		= null;
	/// <summary>
	/// These are the parent anchors for the item slots: indexes 0 to 5 are the left side and 6 to
	/// 11 the right. CreateListItem parents slot id under mTrans[id], so all twelve entries must be
	/// assigned.
	/// </summary>
	public Transform[] mTrans = new Transform [ITEM_DISP_ONESIDE_MAX * 2];
	/// <summary>
	/// Sets both the slot count per side and the page size. mTrans is sized from this value when
	/// the dialog instance is constructed.
	/// </summary>
	public static int ITEM_DISP_ONESIDE_MAX = 6;
	public UnityEngine.Object m_ShopItemObj		= null;
	/// <summary>
	/// Holds slot objects in creation order. update_ui_page indexes this list by position, so it
	/// depends on default_ui having created slots 0 to 11 in order.
	/// </summary>
	private List<GameObject> m_ListItemList = new List<GameObject>();

	private NvUnionVillageShopLvUpController m_VillageShopLvUpCtr	= null;
	private NvLocalizationManager mLocalMgr				= null;
	private ChargeSceneController mChargeSceneCtrl			= null;
	private NvPlayerManager mPlayerMgr					= null;
	private NvPlayer mPlayer						= null;
	private NvVillageMainDlg mMainDlg;

	/// <summary>
	/// Update acts only on the Will* states and moves each one to a matching Wait* state, so each
	/// request or message box fires once per transition.
	/// </summary>
	private NvVillageShopLvUpState mState;
	/// <summary>
	/// mPageL and mPageR are zero-based page indexes. mPageMaxL and mPageMaxR are page counts set
	/// by init_page_para.
	/// </summary>
	private int mPageL;
	private int mPageMaxL;
	private int mPageR;
	private int mPageMaxR;
	/// <summary>
	/// Filled by OnNetworkError. Index 0 holds the title and index 1 the message.
	/// </summary>
	private int mNetErrCode;
	private uint mNetErrMsgId;
	private string[] mNetErrString = new string [2];
	// enum
	public enum NvVillageShopLvUpState
	{
		Null				= 0,
		WillGetData,
		WaitData,
		Opened,
		WillLevelUp,
		WaitLevelUp,
		WillHandleError,
		WaitHandleError,
		WaitPlayUpgradeEffect,
	}
/************************** Base *************************/

	protected override void Awake()
	{
		base.Awake();
		// The controller's OK, fail and error callbacks drive every state change after a request.
		// The controller is also stored as m_VillageCtr, with this dialog as its m_Dlg.
		m_VillageShopLvUpCtr = Singlton.getInstance("NvUnionVillageShopLvUpController") as NvUnionVillageShopLvUpController;
		m_VillageShopLvUpCtr.mNetworkCallBackOK	+= OnNetworkOk;
		m_VillageShopLvUpCtr.mNetworkCallBackFail	+= OnNetworkFail;
		m_VillageShopLvUpCtr.mNetworkCallBackError	+= OnNetworkError;
		m_VillageCtr							= m_VillageShopLvUpCtr;
		m_VillageCtr.m_Dlg						= this;
		mState = NvVillageShopLvUpState.Null;

		mLocalMgr		= Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		mPlayerMgr		= NvPlayerManager.getInstance();
		mPlayer			= mPlayerMgr.CurrentPlayer;
		mMainDlg		= (Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController).m_Dlg as NvVillageMainDlg;

		m_btnLevelUp.eventOnClick += new OnElementTriggered(OnLevelUp);

		// OpenBegin blanks the UI and OpenEnd starts the data fetch. When the main dialog exists,
		// closing refreshes its village data.
		SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenBegin, OpenBegin);
		SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenEnd, OpenEnd);
		if(mMainDlg != null)
		{
			SetCallBack(NvVillageBaseDlg.AnimEvtType.CloseBegin, mMainDlg.UpdateVillageData);
		}
	}
	
	public override void OnDlgClose()
	{
		base.OnDlgClose();
	}
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (mState)
		{
		case NvVillageShopLvUpState.WillGetData:
			// Shows the loading indicator and input baffle until a network callback calls
			// _lock(false).
			_lock(true);
			m_VillageShopLvUpCtr.request_villageshop_lvup_data();
			mState = NvVillageShopLvUpState.WaitData;
			break;
		case NvVillageShopLvUpState.WaitData:
			break;
		case NvVillageShopLvUpState.WillLevelUp:
			_lock(true);
			m_VillageShopLvUpCtr.request_villageshop_levelup();
			mState = NvVillageShopLvUpState.WaitLevelUp;
			break;
		case NvVillageShopLvUpState.WaitLevelUp:
			break;
		case NvVillageShopLvUpState.WillHandleError:
			// The state moves before the box is shown, so the box appears only once.
			// OnNetworkErrorOK later returns the state to Opened.
			mState = NvVillageShopLvUpState.WaitHandleError;
			NvCommonUIManager common = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
			// The message text goes in first and the title second, matching how OnNetworkError
			// fills the array.
			common.showMessageBox(mNetErrString[1], mNetErrString[0], 
									NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
									OnNetworkErrorOK, true, true, null, null, true);
			break;
		case NvVillageShopLvUpState.WaitHandleError:
			break;
		case NvVillageShopLvUpState.WaitPlayUpgradeEffect:
			break;
		}
	}

	void _lock(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}

	private void OpenBegin()
	{
		default_ui();
	}
	
	private void OpenEnd()
	{
		mState = NvVillageShopLvUpState.WillGetData;
	}
	
	private void CloseBegin()
	{
	}
	
	private void CloseEnd()
	{

	}

	/// <summary>
	/// Computes page counts by ceiling division. For example, 13 items gives 13/6 = 2 with
	/// remainder 1, so 3 pages. With 0 items the count is 0, and update_ui_page then hides that
	/// side's paging.
	/// </summary>
	void init_page_para()
	{
		mPageL = 0;
		mPageR = 0;
		mPageMaxL = m_VillageShopLvUpCtr.mData.shop_items.Count /
											ITEM_DISP_ONESIDE_MAX;
		if(m_VillageShopLvUpCtr.mData.shop_items.Count % ITEM_DISP_ONESIDE_MAX != 0)
			mPageMaxL++;
		mPageMaxR = m_VillageShopLvUpCtr.mData.shop_items_next.Count /
											ITEM_DISP_ONESIDE_MAX;
		if(m_VillageShopLvUpCtr.mData.shop_items_next.Count % ITEM_DISP_ONESIDE_MAX != 0)
			mPageMaxR++;
	}

	/// <summary>
	/// On first open this also creates all twelve slot objects. On later opens CreateListItem finds
	/// the existing ones by name. Every slot is hidden through SetInfo with null data.
	/// </summary>
	void default_ui()
	{
		m_lblLevelNow.text	= string.Empty;
		m_lblLevelNext.text	= string.Empty;
		m_lblDotOwn.text	= string.Empty;
		m_lblDotRequire.text	= string.Empty;

		m_nvNumber1.gameObject.SetActive(false);
		m_nvNumber2.gameObject.SetActive(false);

		m_btnLevelUp.setVisible(false);
		m_btnLevelUp.setEnable(false);

		m_lblPageL.text			= string.Empty;
		m_lblPageR.text			= string.Empty;

		m_btnPageUpL.gameObject.SetActive(false);
		m_btnPageUpR.gameObject.SetActive(false);
		m_btnPageDownL.gameObject.SetActive(false);
		m_btnPageDownR.gameObject.SetActive(false);

		for(int j = 0; j < ITEM_DISP_ONESIDE_MAX * 2; j++)
		{
			GameObject item = CreateListItem(j);
			NvVillageShopLvUpItem Item = item.GetComponent<NvVillageShopLvUpItem>();
			if(Item != null)
			{
				Item.SetInfo(j, null, false);
			}
		}
	}

	void update_ui()
	{
		// left side
		m_lblDotOwn.text		= m_VillageShopLvUpCtr.mData.yard_dot.ToString();
		m_lblDotRequire.text		= mLocalMgr.GetValue("VillageShopLvUpDotRequire").Replace(
			"XXX",
			m_VillageShopLvUpCtr.mData.dot_require.ToString()
			);

		// Only the last two digits are shown. For example, 112 becomes 12 and uses the two-digit
		// widget, and 7 uses the one-digit widget. The "next" label shows lv + 1.
		int lv = m_VillageShopLvUpCtr.mData.village_shop_lv % 100;
		if(lv >= 10)
		{
			m_nvNumber2.gameObject.SetActive(true);
			m_nvNumber1.gameObject.SetActive(false);
			m_nvNumber2.setNumber(lv);
		}
		else
		{
			m_nvNumber2.gameObject.SetActive(false);
			m_nvNumber1.gameObject.SetActive(true);
			m_nvNumber1.setNumber(lv);
		}

		// right side
		m_lblLevelNow.text		= mLocalMgr.GetValue("VillageShopLvUpLevel").Replace("XXX", lv.ToString());
		m_lblLevelNext.text		= mLocalMgr.GetValue("VillageShopLvUpLevel").Replace(
			                                                "XXX", 
			                                                (lv + 1).ToString());
		// The button is shown when the server allows a level-up, but it is clickable only when
		// yard_dot >= dot_require.
		m_btnLevelUp.setVisible(m_VillageShopLvUpCtr.mData.can_levelup);
		m_btnLevelUp.setEnable(m_VillageShopLvUpCtr.mData.yard_dot >= m_VillageShopLvUpCtr.mData.dot_require);
		
		// 3 sets both bits, so both sides are refilled from page 0.
		update_ui_page(3);
	}

	/// <summary>
	/// function is a bitmask: bit 1 refills the left slots and bit 2 the right slots. Page labels
	/// and buttons for both sides are refreshed on every call.
	/// </summary>
	void update_ui_page(int function)
	{
		if(mPageMaxL <= 1)
		{
			m_lblPageL.text			= string.Empty;
			m_btnPageUpL.gameObject.SetActive(false);
			m_btnPageDownL.gameObject.SetActive(false);
		}
		else
		{
			// Shows a one-based page, for example "2/3" when mPageL is 1 and mPageMaxL is 3.
			m_lblPageL.text			= (mPageL + 1).ToString() + "/" + mPageMaxL.ToString();
			m_btnPageUpL.gameObject.SetActive(true);
			m_btnPageDownL.gameObject.SetActive(true);
		}
		if(mPageMaxR <= 1)
		{
			m_lblPageR.text			= string.Empty;
			m_btnPageUpR.gameObject.SetActive(false);
			m_btnPageDownR.gameObject.SetActive(false);
		}
		else
		{
			m_lblPageR.text			= (mPageR + 1).ToString() + "/" + mPageMaxR.ToString();
			m_btnPageUpR.gameObject.SetActive(true);
			m_btnPageDownR.gameObject.SetActive(true);
		}
		
		if((function & 1) != 0)
		{
			for(int i = 0; i < ITEM_DISP_ONESIDE_MAX; i++)
			{
				GameObject item = m_ListItemList[i];
				if(item != null)
				{
					NvVillageShopLvUpItem Item = item.GetComponent<NvVillageShopLvUpItem>();
					if(Item != null)
					{
						// The item index is page times page size plus the slot. For example, page
						// 2, slot 3 gives 15. Indexes past the list hide the slot.
						int id = ITEM_DISP_ONESIDE_MAX * mPageL + i;
						if(id < m_VillageShopLvUpCtr.mData.shop_items.Count)
						{
							VillageShopLvUpItemData data = m_VillageShopLvUpCtr.mData.shop_items[id];
							
							Item.SetInfo(i, data, false);
						}
						else
						{
							Item.SetInfo(i, null, false);
						}
					}
				}
			}
		}
		
		if((function & 2) != 0)
		{
			for(int i = 0; i < ITEM_DISP_ONESIDE_MAX; i++)
			{
				GameObject item = m_ListItemList[i + ITEM_DISP_ONESIDE_MAX];
				if(item != null)
				{
					NvVillageShopLvUpItem Item = item.GetComponent<NvVillageShopLvUpItem>();
					if(Item != null)
					{
						int id = ITEM_DISP_ONESIDE_MAX * mPageR + i;
						if(id < m_VillageShopLvUpCtr.mData.shop_items_next.Count)
						{
							VillageShopLvUpItemData data = m_VillageShopLvUpCtr.mData.shop_items_next[id];
							
							// Right-side slots pass the item's is_new flag and request the green
							// count.
							Item.SetInfo(i + ITEM_DISP_ONESIDE_MAX, data, data.is_new, true);
						}
						else
						{
							Item.SetInfo(i + ITEM_DISP_ONESIDE_MAX, null, false);
						}
					}
				}
			}
		}
	}

	void OnLevelUp(System.Object sender, System.Object context)
	{
		// The click is ignored unless data is loaded and no request or error box is pending.
		if(mState == NvVillageShopLvUpState.Opened)
			mState = NvVillageShopLvUpState.WillLevelUp;
	}

	public void OnPageUpL()
	{
		Utility.DebugLog("OnPageUpL");
		// Stops at the last page. The page-down handlers likewise stop at page 0.
		if(mPageL >= mPageMaxL - 1)
			return;
		mPageL++;
		update_ui_page(1);
	}
	public void OnPageDownL()
	{
		Utility.DebugLog("OnPageDownL");
		if(mPageL <= 0)
			return;
		mPageL--;
		update_ui_page(1);
	}
	public void OnPageUpR()
	{
		Utility.DebugLog("OnPageUpR");
		if(mPageR >= mPageMaxR - 1)
			return;
		mPageR++;
		update_ui_page(2);
	}
	public void OnPageDownR()
	{
		Utility.DebugLog("OnPageDownR");
		if(mPageR <= 0)
			return;
		mPageR--;
		update_ui_page(2);
	}

	/// <summary>
	/// Slot names are zero-padded, for example id 7 gives "village_shoplvup_item_007". An existing
	/// slot with that name is returned. Otherwise the prefab is instantiated under mTrans[id], its
	/// transform is reset, any UIPanel is removed, and the slot is appended. Returns null if the
	/// prefab is missing or does not instantiate as a GameObject.
	/// </summary>
	GameObject CreateListItem(int id)
	{
		if(m_ShopItemObj == null)
		{
			Utility.DebugLogError("NvVillageShopLvUpDlg: CreateItemObj Error!");
			return null;
		}
		string name	= "village_shoplvup_item_" + string.Format("{0:D3}", id);

		foreach(GameObject item in m_ListItemList)
		{
			if(item.name == name)
				return item;
		}
		GameObject obj = Utility.Instantiate(m_ShopItemObj) as GameObject;
		if(obj == null)
		{
			Utility.DebugLogError("NvVillageShopLvUpDlg: CreateBuildItemObj Error!");
			return null;
		}
		obj.transform.parent	= mTrans[id].transform;
		obj.transform.rotation	= Quaternion.identity;
		obj.transform.localScale	= Vector3.one;
		obj.name				= name;
		obj.transform.localPosition	= Vector3.zero;
		if(obj.GetComponent<UIPanel>() != null)
		{
			Destroy(obj.GetComponent<UIPanel>());
		}

		m_ListItemList.Add(obj);
		return obj;
	}

	/// <summary>
	/// Looks up a slot using the same naming rule as CreateListItem, and returns null when it is
	/// absent.
	/// </summary>
	GameObject GetListItem(int id)
	{
		string name	= "village_shoplvup_item_" + string.Format("{0:D3}", id);
		foreach(GameObject item in m_ListItemList)
		{
			if(item.name == name)
				return item;
		}
		return null;
	}

	void ClearAllListItem()
	{
		foreach(GameObject item in m_ListItemList)
		{
		}
	}

	void _levelupAni()
	{
		SceneManager scMgr = Singlton.getInstance("SceneManager") as SceneManager;
		// Loads LevelupScene through SceneManager. _afterLevelupAniLoad runs when the load
		// completes.
		scMgr.AddScene("LevelupScene", _afterLevelupAniLoad, false);
	}

	void _afterLevelupAniLoad(string name)
	{
		if(name == "LevelupScene")
		{
			GameObject go = GameObject.Find("LvNode/levelup/line");
			LevelUpLine line = go.GetComponent<LevelUpLine>();
			// Removing the handler before adding it keeps exactly one subscription if the scene
			// loads more than once.
			line.mCallBack -= _OnLevelupAniFinish;
			line.mCallBack += _OnLevelupAniFinish;
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_win");
		}
	}
	void _OnLevelupAniFinish()
	{
		// After the animation, the data is fetched again so the new level and items are shown.
		mState = NvVillageShopLvUpState.WillGetData;
	}

	void OnNetworkOk(uint msgId)
	{
		_lock(false);
		// msgId identifies which request completed. A data reply fills the UI, and a level-up
		// reply starts the animation.
		NetworkUtils.ENetworkCmd NC = (NetworkUtils.ENetworkCmd)msgId;
		switch (NC)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LVUPDATA:
			init_page_para();
			update_ui();
			mState = NvVillageShopLvUpState.Opened;
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LEVELUP:
			_levelupAni();
			mState = NvVillageShopLvUpState.WaitPlayUpgradeEffect;
			break;
		}
	}

	void OnNetworkError(uint msgId, MsgError msg)
	{
		mNetErrString[0]	= msg.err.message.title;
		mNetErrString[1]	= msg.err.message.message;
		mNetErrCode			= msg.err.code;
		mNetErrMsgId		= msgId;
		_lock(false);
		// Any error first returns to Opened. Only the two shop commands go on to show the message
		// box.
		mState				= NvVillageShopLvUpState.Opened;
		NetworkUtils.ENetworkCmd NC = (NetworkUtils.ENetworkCmd)msgId;
		switch (NC)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LVUPDATA:
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LEVELUP:
			mState = NvVillageShopLvUpState.WillHandleError;
			break;
		}
	}
	
	void OnNetworkFail(uint msgId)
	{
		// A failure unlocks input and returns to Opened without showing a message.
		_lock(false);
		NetworkUtils.ENetworkCmd NC = (NetworkUtils.ENetworkCmd)msgId;
		switch (NC)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LVUPDATA:
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LEVELUP:
			mState = NvVillageShopLvUpState.Opened;
			break;
		}
	}

	void OnNetworkErrorOK(int result, object userContext)
	{
		// Dismissing the error box restores Opened unless a case below overrides it.
		mState			= NvVillageShopLvUpState.Opened;
		switch (mNetErrCode)
		{
		// These two error codes close the dialog.
		case 720173:
		case 720174:
			OnDlgClose();
			break;
		default :
			// For other codes, a failed message with this id triggers a fresh data fetch.
			if(mNetErrMsgId == 150004u)
				mState			= NvVillageShopLvUpState.WillGetData;
			break;
		}
	}
}
