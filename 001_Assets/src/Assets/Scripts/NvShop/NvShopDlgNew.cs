/*
 * Runs the shop dialog from opening to destruction. Open caches singletons, builds the item-use
 * message box, gets the shop proxy and registers for two player-data message ids. It then requests
 * the first category's list, locks input and plays the opening animation. A list response waits
 * for that animation, then fills the category tabs (once) and the item grid. A buy button opens a
 * confirm popup. Confirming either reports a shortfall or sends a purchase and locks. The purchase
 * response deducts the stored total from the player and shows the gotten item. Closing plays the
 * exit animation, then destroys the whole root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商店对话框
/// </summary>
public class NvShopDlgNew : NvTimerListener, IPlayerDataListener
{
    /// <summary>
    /// Builds the horizontal row of category tabs. InitShopItemFrame fills it only while its
    /// m_AllItemDict is empty, so later list responses leave the tabs alone.
    /// </summary>
    [SerializeField]
    public NvUIListClipCreateHelper		m_TypeListCreateHelper;

    /// <summary>
    /// Builds the two-per-line vertical grid of sell items from the proxy's m_CommonItemList on
    /// every list response.
    /// </summary>
    [SerializeField]
    public NvUIListClipCreateHelper		m_ItemListCreateHelper;

	public UILabel						m_McoinLab;

	public UILabel						m_GlodLab;

	public UILabel						m_LabShopShowText;

    public Animation            		m_UIAni;

	public BoxCollider                  mBlock;

	public GameObject						m_TypeItemPerfab;

	public GameObject						m_SellItemPerfab;

	public string m_AniIn = string.Empty;

	public string m_AniOut = string.Empty;

	public string mItemUseMsgUrl;

	public GameObject                  		mItemUseMsgPrefab;

	/// <summary>
	/// 使用道具消息框
	/// </summary>
	private NvItemUseMessage					mItemUseMsg;

	/// <summary>
	/// Quantity of the pending purchase, set in OnSubBuyConfirm and written to itemMaxNum when the
	/// buy response arrives; -1 until the first confirm.
	/// </summary>
	private int 								mItemNum = -1;

	/// <summary>
	/// Count times unit price of the pending purchase, e.g. 3 items at 50 gives 150. The buy
	/// response subtracts it from the balance chosen by pay_type.
	/// </summary>
	private int 								mTotalPrice = -1;

	private int 								m_WaitForCount = 3;

	public Transform                       		m_TrSubPop;

	/// <summary>
	/// Clone of the item being bought. The buy response applies deductions only while this is
	/// non-null and clears it afterwards, so one purchase is charged once.
	/// </summary>
	private ShopItemInfo						mSelectItemData;

	private NvPlayer							mCurrentPlayer;
	private NvShopProxy							m_ShopProxy;
	private NvLocalizationManager				m_LocalizeMgr;
	private NvShopDlgListener					m_ShopDlgListener;
	private ChargeSceneController				mChargeSceneCtrl;
	private NvCommonUIManager                 	mCommonUIManager;
	/// <summary>
	/// Tab currently highlighted. It stays null until the tab list is first built, and
	/// OnClickedType un-highlights it before switching.
	/// </summary>
	private NvShopTypeItem						m_SelectedType;
	private enum E_PRO{
		E_NONE = 0,
		E_READY,
		E_NETTING,
		E_REQUESTED,
		E_OPENING,
		E_OPENED,
		E_CLOSING,
		E_CLOSED,
		E_OVER,
		E_IDOL,
		_NUM = 10,
	}
	
	/// <summary>
	/// hotsell starts at 1, so Max is 6 and the real categories are 1 through 5. The same number
	/// ends each tab's sprite name, and OnClickedType parses it back from there.
	/// </summary>
	public enum ShopSellType{
		hotsell = 1,
		equipment,
		scroll,
		skill,
		freshman,
		Max
	}

	/// <summary>
	/// 打开
	/// </summary>
	public void Open()
	{
		// These references must be set before InternalInit, which needs mCurrentPlayer to reach
		// the shop proxy.
		mCurrentPlayer      = NvPlayerManager.getInstance().CurrentPlayer;
        m_LocalizeMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		m_ShopDlgListener	= Singlton.getInstance("NvShopDlgListener") as NvShopDlgListener;
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		mChargeSceneCtrl	= NvPlayerManager.getInstance().ChargeController;
			
		InitItemUseMsg ();
		// The balance event is static, so removing before adding keeps a second Open from
		// subscribing the handler twice; OnClose removes it again.
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null) {
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
			IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		// Sends the first list request and locks input; the response may arrive before the opening
		// animation ends, which OnShopItemBuild allows for.
		InternalInit();
		StartCoroutine(WaitForAnimOpen());
	}

	/// <summary>
	/// 关闭
	/// </summary>
	public void Close()
	{
		// Destruction happens only after the exit animation, inside WaitForAnimClose.
		StartCoroutine(WaitForAnimClose());
	}
	
	private IEnumerator WaitForAnimClose()
	{
		// The buy popup is hidden first so it does not stay on screen during the exit animation.
		m_TrSubPop.gameObject.SetActiveRecursively(false);
		m_UIAni.Play(m_AniOut);
		
		while (m_UIAni.isPlaying)
		{
			yield return 1;
		}
		// Reached only once the exit animation stops playing.
		TryToDestroy ();
	}

	private IEnumerator WaitForAnimOpen()
	{
		// 这儿等一帧，否则有刷新受影响。
		yield return 1;
        // The animated object is activated before Play, and any open buy popup is hidden.
        m_UIAni.gameObject.SetActive(true);
		m_TrSubPop.gameObject.SetActiveRecursively(false);
		m_UIAni.Play(m_AniIn);
		while (m_UIAni.isPlaying)
		{
			yield return 1;
		}
		NvGlobalFunc.TryToGC ();
	}

    /// <summary>
    /// Only refreshes the cached player after the balance controller reports OK; the message text
    /// is not used.
    /// </summary>
    void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK (string message)
	{
		//IxdalorBalanceController 返回，更新当前
		mCurrentPlayer      = NvPlayerManager.getInstance().CurrentPlayer;
    }
	/// <summary>
	/// 初始化道具消息框
	/// </summary>
	private void InitFramePerfab()
	{
		// Measures how long the prefab load takes and writes the elapsed seconds to the error log,
		// even when no load was needed.
		float before = Time.realtimeSinceStartup;
		// Loads from mItemUseMsgUrl only when no prefab was assigned in the inspector, so repeated
		// calls do not reload it.
		if (mItemUseMsgPrefab == null) {			
			mItemUseMsgPrefab = NvGlobalFunc.ResourceLoad( mItemUseMsgUrl, null ) as GameObject;
		}
		float after = Time.realtimeSinceStartup - before;
		Debug.LogError ("InitFramePerfab++>>>pass: " + after);
	}

	/// <summary>
	/// 初始化道具使用消息框
	/// </summary>
	private void InitItemUseMsg()
	{
		if(mItemUseMsgPrefab == null)
		{
			InitFramePerfab();
		}

		// The message box instance is parented under the system UI camera, not this dialog, so
		// destroying the dialog root does not remove it; OnDestroy does that.
		GameObject obj = Utility.Instantiate(mItemUseMsgPrefab) as GameObject;
		obj.name = mItemUseMsgPrefab.name;
		if(obj.GetComponent<UIPanel>() != null)
		{
			Destroy( obj.GetComponent<UIPanel>() );
		}
		NvGlobalFunc.SetLayer( obj, "UILayer" );
		obj.transform.parent = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).SystemUICameraTransform;
		mItemUseMsg = obj.GetComponent<NvItemUseMessage>();
		mItemUseMsg.init(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
		// The OK button only hides the box through OnItemUseOk; the box is reused for every
		// purchase.
		mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;
		mItemUseMsg.setVisible(false);
		
		obj = null;
	}

	private void Lock( bool flag )
	{
		// With no blocker assigned, the loading indicator and baffle are skipped as well, not only
		// the collider.
		if( mBlock == null )
			return;

		mBlock.gameObject.SetActive( flag );
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator( flag, false );
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle( flag );
	}

	/// <summary>
	/// 每帧更新
	/// </summary>
	private void Update()
	{
	
	}



	/// <summary>
	/// 点击退出
	/// </summary>
	private void OnClose()
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		// Tears down in order: empty both lists, release the lock, detach the balance handler,
		// start the exit animation, and re-enable the camera that InitShopItemFrame disabled.
		ClearFrames ();
		Lock( false );
		if(mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null) {
			IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
		}
		Close ();
		NvGlobalFunc.SetEnableCamera( true );
	}


	/// <summary>
	/// 清除列表项
	/// </summary>
	private void ClearFrames()
	{
		m_TypeListCreateHelper.ClearAllItem(false);
		m_ItemListCreateHelper.ClearAllItem(false);


	}

	private void TryToDestroy()
	{
		m_ShopDlgListener.OnCloseDlg ();
		// Destroying the root removes the whole dialog hierarchy, which triggers OnDestroy and
		// unregisters the proxy listeners.
		Destroy( this.gameObject.transform.root.gameObject );
		NvGlobalFunc.TryToGC ();
	}

	/// <summary>
	/// 内部初始化
	/// </summary>
	private void InternalInit()
	{

		// The null check on m_ShopProxy keeps registration and the first request to once per
		// instance. Argument 1 asks for the hotsell category, since ShopSellType.hotsell is 1.
		if( mCurrentPlayer != null && m_ShopProxy == null )
		{
			m_ShopProxy = mCurrentPlayer.GetProxy(23) as NvShopProxy;
			registerProxy(1);
		}
		InitFramePerfab ();
	}


	/// <summary>
	/// 注册代理
	/// </summary>
	private void registerProxy(int type)
	{
		if( m_ShopProxy != null )
		{		
			// Listeners are registered before the request is sent, so the response always finds
			// this dialog listening.
			m_ShopProxy.RegisterPlayerDataListener( 70010u, this );
			m_ShopProxy.RegisterPlayerDataListener( 70011u, this );
			m_ShopProxy.RequestShopItemList(type);
			Lock( true );
		}
	}

	/// <summary>
	/// 注销代理
	/// </summary>
	private void unregisterProxy()
	{
		if( m_ShopProxy != null )
		{
			m_ShopProxy.UnregisterPlayerDataListener( 70010u, this );
			m_ShopProxy.UnregisterPlayerDataListener( 70011u, this );
		}
	}

	/// <summary>
	/// 对话框被销毁时调用
	/// </summary>
	private void OnDestroy()
	{
		// Unregisters so the proxy stops calling back into a destroyed object, then removes the
		// separately parented message box.
		unregisterProxy();
		if( mItemUseMsg != null )
		{
			Destroy( mItemUseMsg.gameObject );
			mItemUseMsg = null;
		}
	}

	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		switch((NetworkUtils.ENetworkCmd)msgId)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST:
			// The grid is built in a coroutine so it waits out the opening animation.
			StartCoroutine( OnShopItemBuild() );
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_IN_SHOP_BUY:
			// The confirm popup closes whether or not the purchase succeeded.
			m_TrSubPop.gameObject.SetActiveRecursively(false);
			MsgBase msg = msgObj as MsgBase;
			if( msg.isSuccess && mSelectItemData != null )
				{
				// pay_type 1 deducts mCoin, 2 deducts money and 3 deducts maturity; any other
				// value charges nothing but still shows the item.
				switch(mSelectItemData.pay_type)
				{
					case 1:
						mCurrentPlayer.mCoin = mCurrentPlayer.mCoin - mTotalPrice;
						break;
					case 2:
						mCurrentPlayer.money = mCurrentPlayer.money - mTotalPrice;
						break;
					case 3:
						mCurrentPlayer.maturity = mCurrentPlayer.maturity - mTotalPrice;
						break;
				}
				// Refreshes only the mCoin and money labels; a maturity change has no label here.
				ShowOwner();
				m_ShopProxy.mItemGotten.itemMaxNum = mItemNum;
				mItemUseMsg.Play(m_ShopProxy.mItemGotten);
				mSelectItemData = null;
			}
			break;
		}
		// Every response, including ids not handled above, releases the lock taken by a request.
		Lock( false );
	}

	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		Lock( false );
	}

	private IEnumerator OnShopItemBuild()
	{
		// If the opening animation has already finished, the frame is built on the same frame the
		// coroutine starts.
		while(m_UIAni.IsPlaying(m_AniIn))
		{
			yield return 1;
		}
		InitShopItemFrame( m_ShopProxy );
	}

	/// <summary>
	/// 根据代理数据生成道具
	/// </summary>
    /// <param name="proxy"></param>
    private NvUIListCreaterItem GetItemCreater(NvShopProxy proxy)
    {
        NvUIListCreaterItem createrItem = new NvUIListCreaterItem();
        // The grid is built from an array snapshot of the proxy list taken at this moment.
        createrItem.mdata = proxy.m_CommonItemList.ToArray();
        createrItem.prefab = m_SellItemPerfab;
        createrItem.m_UIPanel = m_ItemListCreateHelper.gameObject.GetComponent<UIPanel>();
        createrItem.direction = ArrangeDirection.vertical;
        createrItem.m_Padding = m_ItemListCreateHelper.gameObject.GetComponentInChildren<UITable>().padding;
        createrItem.m_MaxLine = 2;
        createrItem.m_ProcessInstance = delegate(GameObject obj, object arg)
        {
            object[] param = arg as object[];
            ShopItemInfo clonedata = (param[0] as ShopItemInfo);
            obj.name = m_SellItemPerfab.name;
            obj.transform.parent = m_ItemListCreateHelper.gameObject.GetComponentInChildren<UITable>().transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            Vector3 ratio = Utility.GetScreenRatio();
            obj.transform.localScale = new Vector3(m_TypeItemPerfab.transform.localScale.x * ratio.x,
                                                   m_TypeItemPerfab.transform.localScale.y * ratio.y,
                                                   m_TypeItemPerfab.transform.localScale.z * ratio.z);
            if (obj.GetComponent<UIPanel>() != null)
            {
                Destroy(obj.GetComponent<UIPanel>());
            }
            Debug.Log(" NvShopItemFrame :  " + NvGlobalFunc.GetAllName(obj));
            NvShopItemFrame frame = obj.GetComponent<NvShopItemFrame>();
            frame.SetData(clonedata.Clone(), m_LocalizeMgr, proxy.m_Dict, proxy.m_Res, proxy.CurrentTime);

            // Each instance's buy button routes to OnItemBuy, which finds its NvShopItemFrame
            // through the button's parent.
            frame.m_BtnBuy.eventOnClick += OnItemBuy;
        };
        return createrItem;
    }

    private List<object> GetSellTypeData()
    {
        List<object> dataList = new List<object>();
        NvShopDlgNew.ShopSellType type = NvShopDlgNew.ShopSellType.hotsell;
        // Yields the boxed ints 1, 2, 3, 4, 5, one tab per category.
        for (int i = (int)type; i < (int)NvShopDlgNew.ShopSellType.Max; ++i)
        {
            dataList.Add(i);
        }
        return dataList;
    }

    private NvUIListCreaterItem GetTypeCreater()
    {
        UITable table = m_TypeListCreateHelper.GetComponentInChildren<UITable>();
        NvUIListCreaterItem createrItem = new NvUIListCreaterItem();
        createrItem.mdata = GetSellTypeData().ToArray();
        createrItem.prefab = m_TypeItemPerfab;
        createrItem.m_UIPanel = m_TypeListCreateHelper.GetComponent<UIPanel>();
        createrItem.direction = ArrangeDirection.horizontal;
        createrItem.m_Padding = table.padding;
        createrItem.m_MaxLine = 0;
        createrItem.m_ProcessInstance = delegate(GameObject obj, object arg)
        {
            object[] param = arg as object[];
            int type = (int)param[0];
            obj.name = m_TypeItemPerfab.name;
            obj.transform.parent = table.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Utility.GetScreenRatio();
            if (obj.GetComponent<UIPanel>() != null)
            {
                Destroy(obj.GetComponent<UIPanel>());
            }
            NvShopTypeItem shopTypeItem = obj.GetComponent<NvShopTypeItem>();
            bool clicked = false;
            // Before any selection exists, the hotsell tab is highlighted. Afterwards the tab
            // matching the stored selection's type is highlighted, so rebuilt tabs keep their
            // state.
            if (m_SelectedType == null)
            {
                clicked = (type == (int)NvShopDlgNew.ShopSellType.hotsell ? true : false);
            }
            else
            {
                clicked = (type == m_SelectedType.m_Type ? true : false);
            }
            shopTypeItem.Apply(this, type, clicked);
            // The first instance processed while nothing is selected becomes m_SelectedType,
            // whatever its type.
            if (m_SelectedType == null)
            {
                m_SelectedType = shopTypeItem;
                Debug.LogError("===>>>SET m_SelectedType: " + shopTypeItem.GetItemType().ToString());
            }
        };
        return createrItem;
    }

    /// <summary>
    /// 初始化商店道具框
    /// </summary>
    private void InitShopItemFrame(NvShopProxy proxy)
    {
        ShowOwner();
        m_LabShopShowText.text = NvGlobalFunc.TextColorBlack + proxy.ShopMsg;

        // Tabs are built only once; later list responses from tab clicks rebuild the item grid
        // only.
        if (m_TypeListCreateHelper.m_AllItemDict.Count <= 0)
        {
            NvUIListCreaterItem typescreater = GetTypeCreater();
            m_TypeListCreateHelper.CreateItems(typescreater);
        }

        NvUIListCreaterItem itemscreater = GetItemCreater(proxy);
        m_ItemListCreateHelper.CreateItems(itemscreater);
        // The camera stays disabled while the shop is shown; OnClose turns it back on.
        NvGlobalFunc.SetEnableCamera(false);
    }

    private void ShowOwner()
    {
        // Reads the player from the manager each time, not from mCurrentPlayer.
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        m_McoinLab.text = NvGlobalFunc.TextColorWhite + player.mCoin;
        m_GlodLab.text = NvGlobalFunc.TextColorWhite + player.money;
    }


    /// <summary>
    /// 点击道具类型
    /// </summary>
    private void OnClickedType(UnityEngine.Object sender)
    {
        GameObject shootype = sender as GameObject;
        // The click arrives from the sprite, so the NvShopTypeItem is looked up on its parent.
        shootype = shootype.transform.parent.gameObject;
        NvShopTypeItem shotTypeItem = shootype.GetComponent<NvShopTypeItem>();
        char[] delimiterChars = { '_' };
        // Apply names the sprite ShopType_ plus the type, e.g. ShopType_3. Taking the text after
        // the last underscore gives 3. A parse failure leaves 0 and the click is ignored.
        string typeStr = NvGlobalFunc.GetLastString(shotTypeItem.m_Sprite.spriteName, delimiterChars);
        int type = 0;
        Int32.TryParse(typeStr, out type);
        if (type > 0)
        {
            if (m_SelectedType != null)
            {
                m_SelectedType.SetClicked(false);
            }
            shotTypeItem.SetClicked(true);
            m_SelectedType = shotTypeItem;
            // Unlike registerProxy, this request does not lock input; the response goes through
            // OnPlayerDataOk.
            m_ShopProxy.RequestShopItemList(type);
        }
    }

	private void CallBuy()
	{
		// The charge controller is fetched lazily. If the manager still has none, AsyncBuy polls
		// every frame until it appears and then opens the insufficient-coin flow.
		if (mChargeSceneCtrl == null) {
						mChargeSceneCtrl = NvPlayerManager.getInstance ().ChargeController;
						if (mChargeSceneCtrl == null) {
								StartCoroutine ("AsyncBuy");
								return;
						}
				}
		mChargeSceneCtrl.InsuffientNCoin ();
	}
	
	private IEnumerator AsyncBuy ()
	{

		while (mChargeSceneCtrl == null) {
						yield return null;
						mChargeSceneCtrl = NvPlayerManager.getInstance ().ChargeController;
				}
		mChargeSceneCtrl.InsuffientNCoin ();
		 
	}
	private void OnItemUseOk(object sender, object context)
	{
		mItemUseMsg.setVisible(false);
	}

	private void OnItemBuy(object sender, object context)
	{
		// The popup is shown before the sender check, so a null sender opens it without filling
		// it.
		m_TrSubPop.gameObject.SetActiveRecursively (true);
		if (sender != null)
		{
			NvShopItemFrame frame = (sender as NvUIButton).gameObject.transform.parent.GetComponent<NvShopItemFrame>();
			NvShopSubDlg subdlg = m_TrSubPop.transform.FindChild("BuyPanel").GetComponent<NvShopSubDlg>();
			// Handlers are removed before being added, so opening the popup repeatedly keeps one
			// subscription each.
			subdlg.m_BtnConfirm.eventOnClick -= OnSubBuyConfirm;
			subdlg.m_BtnCancel.eventOnClick -= OnSubBuyCancel;
			subdlg.m_BtnConfirm.eventOnClick += OnSubBuyConfirm;
			subdlg.m_BtnCancel.eventOnClick += OnSubBuyCancel;

			subdlg.SetDisplay(frame.mData, m_LocalizeMgr, m_ShopProxy.m_Dict, m_ShopProxy.m_Res, mCurrentPlayer);
		}
	}

	private void OnSubBuyConfirm(object sender, object context)
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		if (sender != null)
		{
			NvShopSubDlg subdlg = m_TrSubPop.transform.FindChild("BuyPanel").GetComponent<NvShopSubDlg>();
			// Total cost is count times unit price, e.g. 4 at 30 gives 120. When mHoldMoney is
			// below it, nothing is sent: pay_type 1 opens the charge flow, 2 and 3 show a message,
			// and any other type does nothing.
			int money = subdlg.mGoodNum * subdlg.mPrice;
			if(subdlg.mHoldMoney < money)
			{
				switch(subdlg.mData.pay_type)
				{
				case 1:
					CallBuy();
					break;
				case 2:
					mCommonUIManager.showMessageBox( m_LocalizeMgr.GetValue("MoneyNoEnough"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false );
					break;
				case 3:
					mCommonUIManager.showMessageBox( m_LocalizeMgr.GetValue("MaturityNoEnough"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false );
					break;
				}
			}
			else
			{
				// Selection, total and count are stored right after the request, for the buy
				// response to use; input stays locked until that response or a failure arrives.
				m_ShopProxy.RequestInShopBuy(subdlg.mData.good_id, subdlg.mGoodNum, subdlg.mData.event_id);
				mSelectItemData = subdlg.mData.Clone();
				mTotalPrice = money;
				mItemNum = subdlg.mGoodNum;
				Lock( true );
			}
		}
	}

	private void OnSubBuyCancel(object sender, object context)
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		m_TrSubPop.gameObject.SetActiveRecursively(false);
	}


    /// <summary>
    /// Enables or disables the UIAnchor on the given transform according to the boolean in args,
    /// and always returns false.
    /// </summary>
    private bool EnableAnchors(Transform tr, object args)
    {
        // UIAnchor
        UIAnchor anchor = tr.GetComponent<UIAnchor>();
        if (anchor != null)
        {
            anchor.enabled = (bool)args;
        }
        return false;
    }
    /// <summary>
    /// Returns true when an NvUIBase handled the visibility. Otherwise it toggles the collider and
    /// the GameObject's active state itself and returns false.
    /// </summary>
    private bool setVisibleCallback(Transform tr, object args)
    {
        bool isvisible = (bool)args;
        NvUIBase uiobj = tr.GetComponent<NvUIBase>();
        if (uiobj != null)
        {
            uiobj.setVisible(isvisible);
            return true;
        }
        else
        {
            if (tr.collider != null)
            {
                tr.collider.enabled = isvisible;
            }
            tr.gameObject.SetActive(isvisible);
        }
        return false;
    }
}
