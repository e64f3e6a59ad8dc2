/*
 * Runs the village shop dialog: it fetches the shop list, shows the chosen item's requirements,
 * runs a quantity panel and sends purchase requests. A per-frame state machine in Update performs
 * each queued step, while button handlers, animation callbacks and the controller's network
 * callbacks only change mState. Controller data in mData is read after a successful main-data
 * reply, and item rows are pooled by name under the grid. The refresh countdown and the
 * post-purchase reload both go back through WillGetData, so each change to the list passes through
 * the same request path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shop dialog on top of the village base dialog; it registers itself as the shop controller's
/// dialog in Awake so the controller can reach it.
/// </summary>
public class NvVillageShopDlg : NvVillageBaseDlg
{
    /// <summary>
    /// m_nvNumber1 and m_nvNumber2 show the shop level; update_ui keeps only one active, picking by
    /// whether the level has one or two digits.
    /// </summary>
    public NvNumber m_nvNumber1;
    public NvNumber m_nvNumber2;
    
    public NvUIButton m_btnBuy;
    public UISprite m_imgItemIcon;
    public UILabel m_lblRefresh;
    public UILabel m_lblWealthOwn;
    public UILabel m_lblContribute;
    public UILabel m_lblShopLevel;
    public UILabel m_lblWealthPrice;
    public UILabel m_lblNeedContribute;
    public UILabel m_lblItemNum;
    public UILabel m_lblItemName;
    public UILabel m_lblItemType;
    public UILabel m_lblItemDesc;
    public UILabel m_PurchaseTime;

    /// <summary>
    /// Fields prefixed m_B_ belong to the quantity (buy) panel that mAnimC animates in and out.
    /// </summary>
    public NvUIButton m_B_btnPlus;
    public NvUIButton m_B_btnDecrease;
    public NvUIButton m_B_btnMin;
    public NvUIButton m_B_btnMax;  
    public NvUILabel m_B_LblItemNum;
    public UILabel m_B_lblItemName;
    public UILabel m_B_lblWealthAmount;
    public UILabel m_B_lblWealthOwn;
    public UILabel m_B_lblItemDesc;
    public UISprite m_B_imgItemIcon;
    public UISprite m_Price_item_image;

    /// <summary>
    /// Prefab cloned for each shop row by CreateListItem.
    /// </summary>
    public UnityEngine.Object m_ShopItemObj;
    public Transform mItemGrid;
    public Animation mAnimC;
    private NvUnionVillageShopController m_VillageShopCtr;
    private NvLocalizationManager mLocalMgr;
    private ChargeSceneController mChargeSceneCtrl; 
    private NvPlayerManager mPlayerMgr;
    private NvPlayer mPlayer;
    private NvVillageMainDlg mMainDlg;
    /// <summary>
    /// Pooled row objects, reused by name; rows past the current item count are hidden, not
    /// destroyed.
    /// </summary>
    private List<GameObject> m_ListItemList = new List<GameObject>();

    // state
    public enum NvVillageShopState : int
    {
        /// <summary>
        /// Update advances several states with mState++, so each Will state must stay directly
        /// before its matching wait or animating state (WillGetData before WaitData, WillOpenBuy
        /// before BuyOpening, WillCloseBuy before BuyClosing, WillBuy before WaitBuy,
        /// WillHandleError before WaitHandleError).
        /// </summary>
        Null = 0,
        WillGetData,
        WaitData,
        Opened,
        WillOpenBuy,
        BuyOpening,
        WillCloseBuy,
        BuyClosing,
        WillBuy,
        WaitBuy,
        Buyed,
        WillHandleError,
        WaitHandleError,
        BuyMain,
        RefreshTimeOver,
    }
    private NvVillageShopState mState;
    /// <summary>
    /// Quantity chosen in the buy panel, kept between 1 and mBuyItemMax by the panel buttons.
    /// </summary>
    private int mBuyItemNum;
    private int mBuyItemMax;
    private int mBuyItemPrice;
    /// <summary>
    /// Index into both m_ListItemList and mData.item_list; -1 means no item is selected.
    /// </summary>
    private int mChooseIndex = -1;
    /// <summary>
    /// Seconds left until the shop refreshes, counted down each frame by update_refresh_cd.
    /// </summary>
    private float mRefreshCD = 0f;
    private int mNetErrCode;
    private uint mNetErrMsgId;
    /// <summary>
    /// Slot 0 holds the error title and slot 1 the message, in the order showMessageBox takes them
    /// in reverse.
    /// </summary>
    private string[] mNetErrString = new string[2];
    /// <summary>
    /// Set after a successful purchase so that closing the buy panel triggers a fresh main-data
    /// request.
    /// </summary>
    private bool mGetDataWhenBuyClosed;

    protected override void Awake()
    {
        base.Awake();
        // Network callbacks are subscribed here and drive most state changes; they fire after the
        // _lock(true) calls in Update.
        m_VillageShopCtr = Singlton.getInstance("NvUnionVillageShopController") as NvUnionVillageShopController;     
        m_VillageShopCtr.mNetworkCallBackOK += OnNetworkOk;
        m_VillageShopCtr.mNetworkCallBackFail += OnNetworkFail;
        m_VillageShopCtr.mNetworkCallBackError += OnNetworkError;   
        m_VillageCtr = m_VillageShopCtr;
        m_VillageCtr.m_Dlg = this;
        mState = NvVillageShopState.Null;
        mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        mPlayerMgr = NvPlayerManager.getInstance();
        mPlayer = mPlayerMgr.CurrentPlayer;
        mMainDlg = (Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController).m_Dlg as NvVillageMainDlg; 

        // Grid cell sizes are scaled by the screen ratio once; CreateListItem scales each row by
        // the same ratio so rows and spacing match.
        Vector3 ratio = Utility.GetScreenRatio();
        UIGrid grid = mItemGrid.GetComponent<UIGrid>();
        grid.cellWidth *= ratio.x;
        grid.cellHeight *= ratio.y;
        
        // btn
        m_btnBuy.eventOnClick += OnBuy;

        // b_btn
        m_B_btnPlus.eventOnClick += OnBuyPlus;
        m_B_btnDecrease.eventOnClick += OnBuyDecrease;
        m_B_btnMin.eventOnClick += OnBuyMin;
        m_B_btnMax.eventOnClick += OnBuyMax;
        
        // anim callback
        this.SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenBegin, OpenBegin);
        this.SetCallBack(NvVillageBaseDlg.AnimEvtType.OpenEnd, OpenEnd);

        // UpdateVillageData is hooked to CloseBegin only when the main village dialog exists, so
        // closing this shop lets the main dialog refresh its village data.
        if (mMainDlg != null)
        {
            this.SetCallBack(NvVillageBaseDlg.AnimEvtType.CloseBegin, mMainDlg.UpdateVillageData);
        }
    }

    public override void OnDlgClose()
    {
        base.OnDlgClose();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Each frame performs at most one queued step, then updates the refresh countdown whatever the
    /// state.
    /// </summary>
    void Update()
    {
        switch (mState)
        {
            // Blocks input, asks for the shop list, and moves to WaitData until OnNetworkOk,
            // OnNetworkFail or OnNetworkError changes the state.
            case NvVillageShopState.WillGetData:

                _lock(true);
                m_VillageShopCtr.request_villageshop_main_data();
                mState++;
                break;
            case NvVillageShopState.WaitData:               
                break;
            case NvVillageShopState.WillOpenBuy:
            case NvVillageShopState.WillCloseBuy:
                // Without an animation component the state never advances, so the buy panel can't
                // open or close.
                if (mAnimC != null)
                {
                    string anim = mState == NvVillageShopState.WillOpenBuy ? "common_in" : "common_out";
                    // The panel is activated and filled before "common_in" plays, so its labels
                    // are correct from the first frame of the animation.
                    if (mState == NvVillageShopState.WillOpenBuy)
                    {
                        mAnimC.gameObject.SetActive(true);
                        init_data_buypanel();
                        update_ui_buypanel();
                    }
                    mAnimC.Play(anim);
                    mState++;
                }
                break;
            case NvVillageShopState.BuyOpening:
            case NvVillageShopState.BuyClosing:
                if (mAnimC != null)
                {
                    string anim = mState == NvVillageShopState.BuyOpening ? "common_in" : "common_out";
                    // Waits until the animation stops; the closing branch hides the panel and
                    // either reloads the list after a purchase or returns to Opened.
                    if (!mAnimC.IsPlaying(anim))
                    {
                        if (mState == NvVillageShopState.BuyOpening)
                        {
                            mState = NvVillageShopState.BuyMain;
                        }
                        else
                        {
                            mAnimC.gameObject.SetActive(false);
                            if (mGetDataWhenBuyClosed)
                            {
                                mState = NvVillageShopState.WillGetData;
                                mGetDataWhenBuyClosed = false;
                            }
                            else
                            {
                                mState = NvVillageShopState.Opened;
                            }
                        }
                    }
                }
                break;
            case NvVillageShopState.WillBuy:

                _lock(true);              
                m_VillageShopCtr.request_villageshop_buy(mChooseIndex, mBuyItemNum);
                mState++;
                break;
            case NvVillageShopState.WaitBuy:
                break;
            // Placeholders MMM and NNN in the localized text are replaced by the item name and the
            // quantity; the state drops back to WaitBuy at once so the message box opens only
            // once, and OnBuySuccessOK continues the flow.
            case NvVillageShopState.Buyed:

                string messageBoxString = mLocalMgr.GetValue("VillageShopBuySuccess");
                string temp1 = messageBoxString.Replace("MMM", m_VillageShopCtr.mData.item_list[mChooseIndex].item_name);
                string result = temp1.Replace("NNN", mBuyItemNum.ToString());
                mState = NvVillageShopState.WaitBuy;
                NvCommonUIManager ui_mgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                ui_mgr.showMessageBox(result, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnBuySuccessOK);

                break;
            // Moves to WaitHandleError before showing the box, so the error is shown once;
            // OnNetworkErrorOK then decides the next state.
            case NvVillageShopState.WillHandleError:
                mState++;
                NvCommonUIManager temp = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                temp.showMessageBox(mNetErrString[1], mNetErrString[0], NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnNetworkErrorOK);
                break;
            case NvVillageShopState.WaitHandleError:
                break;
            // Idle state entered when the countdown expires; WaitForGetData moves it on to
            // WillGetData.
            case NvVillageShopState.RefreshTimeOver:

                break;
        }
        update_refresh_cd();
    }

    /// <summary>
    /// Shows or hides the loading indicator and the baffle together; each request sets them on and
    /// each network callback turns them off.
    /// </summary>
    private void _lock(bool flag)
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
    }
    
    /// <summary>
    /// Clears the selection and blanks the labels while the open animation plays, before any data
    /// has arrived.
    /// </summary>
    private void OpenBegin()
    {
        mChooseIndex = -1;
        default_ui();
    }
    
    /// <summary>
    /// The first data request starts only after the open animation ends.
    /// </summary>
    private void OpenEnd()
    {
        mState = NvVillageShopState.WillGetData;
    }

    private void CloseBegin()
    {
    }

    private void CloseEnd()
    {
    }

    /// <summary>
    /// Row click callback passed to each row through SetInfo; index is the row's position in
    /// item_list.
    /// </summary>
    public void OnItemClick(int index)
    {
        Utility.DebugLog("OnItemClick: " + index.ToString());
        mChooseIndex = index;
        update_ui_choose();     
    }
    
    private void set_default_choose()
    {
        if (m_ListItemList.Count > 0)
        {
            mChooseIndex = 0;
            update_ui_choose();
        }        
    }

    /// <summary>
    /// Picks the first positive cost among wealth, gold and mcoin, takes the amount the player owns
    /// in that same currency, and caps the quantity by stock and affordability. For example, owning
    /// 250 with price 60 gives 250 / 60 = 4, and remaining stock 3 gives max 3, with the starting
    /// quantity 1. A price of 0 caps by stock only; a max of 0 starts the quantity at 0.
    /// </summary>
    private void init_data_buypanel()
    {
        mBuyItemNum = 0;
        mBuyItemMax = 0;
        mBuyItemPrice = 0;
    
        VillageShopItemData data = m_VillageShopCtr.mData.item_list[mChooseIndex];
        if (data != null)
        {
            NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
            mBuyItemPrice = data.wealth_cost > 0 ? data.wealth_cost : data.gold_cost > 0 ? data.gold_cost : data.mcoin_cost;
            int own_amount = data.wealth_cost > 0 ? m_VillageShopCtr.mData.player_wealth : data.gold_cost > 0 ? player.money : player.mCoin;
            if (mBuyItemPrice > 0)
            {
                int limit_num = own_amount / mBuyItemPrice;
                mBuyItemMax = Mathf.Min(data.remain_num, limit_num);
            }
            else
            {
                mBuyItemMax = data.remain_num;
            }
            mBuyItemNum = mBuyItemMax > 0 ? 1 : 0;
        }
    }

    private void default_ui()
    {
        m_nvNumber1.gameObject.SetActive(false);
        m_nvNumber2.gameObject.SetActive(false);
        m_btnBuy.setEnable(false);
        string refreshBoxString = mLocalMgr.GetValue("VillageShopRefresh");
        // Removing the XXX placeholder shows the refresh label with no time until a countdown is
        // known.
        m_lblRefresh.text = refreshBoxString.Replace("XXX", string.Empty);
        m_lblWealthOwn.text = string.Empty;
        m_lblContribute.text = string.Empty;


        update_ui_choose();
    }

    private void update_ui_choose()
    {
        // Any index outside either list blanks the detail panel, which covers both -1 and a list
        // that shrank after a reload.
        if (mChooseIndex < 0 || mChooseIndex >= m_ListItemList.Count || mChooseIndex >= m_VillageShopCtr.mData.item_list.Count)
        {
            m_imgItemIcon.gameObject.SetActive(false);
            m_lblShopLevel.text = string.Empty;
            m_lblWealthPrice.text = string.Empty;
            m_lblNeedContribute.text = string.Empty;
            m_lblItemNum.text = string.Empty;
            m_lblItemName.text = string.Empty;
            m_lblItemType.text = string.Empty;
            m_lblItemDesc.text = string.Empty;
        }
        else
        {
            for (int i = 0; i < m_ListItemList.Count; ++i)
            {
                GameObject temp = m_ListItemList[i];
                NvVillageShopItem comp = temp.GetComponent<NvVillageShopItem>();
                if (comp != null)
                {
                    // Only the row at mChooseIndex is marked as chosen.
                    comp.SetChoose(i == mChooseIndex);
                }
                VillageShopItemData data = m_VillageShopCtr.mData.item_list[mChooseIndex];
                if (data != null)
                {
                    m_imgItemIcon.gameObject.SetActive(true);
                    m_imgItemIcon.spriteName = data.item_icon_name;
                    // Each requirement that isn't met is drawn in red by Tool_GetValidNumString,
                    // and the buy button is enabled only when all four hold. valid_wealth checks
                    // all three currencies at once, not only the one used as the price.
                    bool valid_level = m_VillageShopCtr.mData.village_shop_lv >= data.shop_level_require;
                    NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
                    bool valid_wealth = m_VillageShopCtr.mData.player_wealth >= data.wealth_cost && player.money >= data.gold_cost && player.mCoin >= data.mcoin_cost;
                    bool valid_contribute = m_VillageShopCtr.mData.player_contribution >= data.contribution_require;
                    bool valid_num = data.remain_num > 0;
                    int temp_price = 0;
                    // The price shown is the first positive cost in the order wealth, gold, mcoin,
                    // which matches the order init_data_buypanel uses; the icon sprite is switched
                    // to match.
                    if (data.wealth_cost > 0)
                    {
                        temp_price = data.wealth_cost;
                        m_Price_item_image.spriteName = "danjia";
                    }
                    else if (data.gold_cost > 0)
                    {
                        temp_price = data.gold_cost;
                        m_Price_item_image.spriteName = "jinbi";
                    }
                    else if (data.mcoin_cost > 0)
                    {
                        temp_price = data.mcoin_cost;
                        m_Price_item_image.spriteName = "renyaun";
                    }
                    m_lblWealthPrice.text = Tool_GetValidNumString(temp_price, valid_wealth);
                    m_lblNeedContribute.text = Tool_GetValidNumString(data.contribution_require, valid_contribute);
                    m_lblShopLevel.text = Tool_GetValidNumString(data.shop_level_require, valid_level);
                    m_lblItemNum.text = Tool_GetValidNumString(data.remain_num, valid_num);
                    m_lblItemName.text = data.item_name;
                    m_lblItemType.text = string.Empty;
                    m_lblItemDesc.text = data.item_desc;
                    m_btnBuy.setEnable(valid_level && valid_wealth && valid_contribute && valid_num);
					
					// The remaining purchase count across the shop (buy_limit minus current_buy)
					// disables buying at zero or below, even when the item itself is affordable.
					int buyableItemNum = m_VillageShopCtr.mData.buy_limit - m_VillageShopCtr.mData.current_buy;
					if (buyableItemNum <= 0)
					{
						m_btnBuy.setEnable(false);
					}
                }
            }
        }
    }

    /// <summary>
    /// Fills the dialog from a newly received mData: owned amounts, remaining purchase count, level
    /// digits and the item rows.
    /// </summary>
    void update_ui()
    {
        m_lblWealthOwn.text = m_VillageShopCtr.mData.player_wealth.ToString();
        m_lblContribute.text = m_VillageShopCtr.mData.player_contribution.ToString();

        int buyableItemNum = m_VillageShopCtr.mData.buy_limit - m_VillageShopCtr.mData.current_buy;
        m_PurchaseTime.text = mLocalMgr.GetValue("UnionShopTime") + buyableItemNum.ToString();
        if (buyableItemNum <= 0)
        {
            m_btnBuy.setEnable(false);
        }

        // Only the last two digits of the level are shown; for example, level 123 gives 23, which
        // is at least 10, so the two-digit widget shows it.
        int temp = m_VillageShopCtr.mData.village_shop_lv % 100;
        if (temp >= 10)
        {
            m_nvNumber2.gameObject.SetActive(true);
            m_nvNumber1.gameObject.SetActive(false);
            m_nvNumber2.setNumber(temp);
        }
        else
        {
            m_nvNumber2.gameObject.SetActive(false);
            m_nvNumber1.gameObject.SetActive(true);
            m_nvNumber1.setNumber(temp);
        }

        int index = 0;
        // Rows are fetched or created by index, so a reload reuses the same objects; rows past the
        // new count are hidden below and the grid is then repositioned.
        foreach (VillageShopItemData data in m_VillageShopCtr.mData.item_list)
        {
            GameObject temp1 = CreateListItem(index);
            temp1.SetActive(true);
            NvVillageShopItem comp = temp1.GetComponent<NvVillageShopItem>();
            if (comp != null)
            {
                comp.SetInfo(m_VillageShopCtr.mData.village_shop_lv, index, data, OnItemClick);
            }
            index++;
        }
        for (int i = index; i < m_ListItemList.Count; ++i)
        {
            GameObject stale = GetListItem(i);
            if (stale != null)
            {
                stale.SetActive(false);
            }
        }
        SortGrid();
    }
    
    /// <summary>
    /// Formats the remaining seconds as hh:mm:ss. For example, 3725.4 truncates to 3725, giving 1
    /// hour, 62 % 60 = 2 minutes and 5 seconds, so "01:02:05".
    /// </summary>
    void update_refresh_cd()
    {
        if (mRefreshCD > 0.0f)
        {
            string refreshBoxString = mLocalMgr.GetValue("VillageShopRefresh");
            mRefreshCD -= Time.deltaTime;
            if (mRefreshCD < 0.0f)
            {
                mRefreshCD = 0.0f;
            }
            int hour = ((int)mRefreshCD) / 3600;
            int min = ((int)mRefreshCD) / 60 % 60;
            int sec = ((int)mRefreshCD) % 60;
            string result = string.Format("{0:00}", hour) + ":" + string.Format("{0:00}", min) + ":" + string.Format("{0:00}", sec);
            m_lblRefresh.text = refreshBoxString.Replace("XXX", result);
        }
        else
        {
            // The reload starts only from Opened; switching to RefreshTimeOver keeps the coroutine
            // from starting again on later frames while the countdown stays at zero.
            if (mState == NvVillageShopState.Opened)
            {
                StartCoroutine("WaitForGetData");
                mState = NvVillageShopState.RefreshTimeOver;
            }
        }
    }

    /// <summary>
    /// Fills the buy panel from the selected item, with the total cost equal to quantity times the
    /// unit price chosen in init_data_buypanel.
    /// </summary>
    private void update_ui_buypanel()
    {
        VillageShopItemData data = m_VillageShopCtr.mData.item_list[mChooseIndex];
        if (data != null)
        {
            m_B_LblItemNum.text = mBuyItemNum.ToString();
            m_B_lblItemName.text = data.item_name;
            m_B_lblWealthAmount.text = Tool_GetValidNumString(mBuyItemNum * mBuyItemPrice, true);
            m_B_lblWealthOwn.text = m_VillageShopCtr.mData.player_wealth.ToString();
            m_B_lblItemDesc.text = string.Empty;
            m_B_imgItemIcon.gameObject.SetActive(true);
            m_B_imgItemIcon.spriteName = data.item_icon_name;
        }
        else
        {
            m_B_LblItemNum.text = string.Empty;
            m_B_lblItemName.text = string.Empty;
            m_B_lblWealthAmount.text = string.Empty;
            m_B_lblWealthOwn.text = string.Empty;
            m_B_lblItemDesc.text = string.Empty;
            m_B_imgItemIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The post-decrement test passes for counter values 10 down to 0, so it waits 11 end-of-frame
    /// yields before asking for data again.
    /// </summary>
    IEnumerator WaitForGetData()
    {
        int counter = 10;
        while (counter-- >= 0)
        {
            yield return new WaitForEndOfFrame();
        }
        mState = NvVillageShopState.WillGetData;
    }

    /// <summary>
    /// Opens the buy panel only from the idle Opened state, which ignores clicks while requests or
    /// animations are running.
    /// </summary>
    private void OnBuy(object sender, object context)
    {
        if (mState == NvVillageShopState.Opened)
        {
            mState = NvVillageShopState.WillOpenBuy;
        }
    }
    
    /// <summary>
    /// OnBuyOK and OnBuyCancel are public and act only in BuyMain, the state reached once the
    /// panel's open animation finishes.
    /// </summary>
    public void OnBuyOK()
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mState = NvVillageShopState.WillBuy;
        }
    }
    
    public void OnBuyCancel()
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mState = NvVillageShopState.WillCloseBuy;
        }
    }
    
    /// <summary>
    /// Raises the quantity by one, capped at mBuyItemMax, and updates the count and total labels
    /// directly instead of rebuilding the panel.
    /// </summary>
    private void OnBuyPlus(object sender, object context)
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mBuyItemNum++;
            if (mBuyItemNum > mBuyItemMax)
            {
                mBuyItemNum = mBuyItemMax;
            }
            m_B_LblItemNum.text = mBuyItemNum.ToString();
            m_B_lblWealthAmount.text = Tool_GetValidNumString(mBuyItemNum * mBuyItemPrice, true);
        }
    }

    /// <summary>
    /// Lowers the quantity by one with a floor of 1.
    /// </summary>
    private void OnBuyDecrease(object sender, object context)
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mBuyItemNum--;
            if (mBuyItemNum < 1)
            {
                mBuyItemNum = 1;
            }
            m_B_LblItemNum.text = mBuyItemNum.ToString();
            m_B_lblWealthAmount.text = Tool_GetValidNumString(mBuyItemNum * mBuyItemPrice, true);
        }
    }
    
    private void OnBuyMin(object sender, object context)
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mBuyItemNum = 1;
            m_B_LblItemNum.text = mBuyItemNum.ToString();
            m_B_lblWealthAmount.text = Tool_GetValidNumString(mBuyItemNum * mBuyItemPrice, true);
        }
    }
    
    private void OnBuyMax(object sender, object context)
    {
        if (mState == NvVillageShopState.BuyMain)
        {
            mBuyItemNum = mBuyItemMax;
            m_B_LblItemNum.text = mBuyItemNum.ToString();
            m_B_lblWealthAmount.text = Tool_GetValidNumString(mBuyItemNum * mBuyItemPrice, true);
        }
    }

    /// <summary>
    /// Returns the number wrapped in NGUI color markup so it renders red when valid is false.
    /// </summary>
    private string Tool_GetValidNumString(int number, bool valid)
    {
        return valid ? number.ToString() : "[ff0000]" + number.ToString() + "[-]";
    }
    
    /// <summary>
    /// Row names use a three-digit index (index 7 becomes village_shop_item_007), which is how
    /// existing rows are found and reused. Returns null when the prefab is missing or the clone is
    /// not a GameObject.
    /// </summary>
    private GameObject CreateListItem(int id)
    {
        if (m_ShopItemObj == null)
        {
            Utility.DebugLogError("NvVillageShopDlg: CreateItemObj Error!");
            return null;
        }
        
        string temp = "village_shop_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_ListItemList)
        {
            if (obj.name == temp)
            {
                return obj;
            }
        }
        
        GameObject newObj = Utility.Instantiate(m_ShopItemObj) as GameObject;
        if (newObj == null)
        {
            Utility.DebugLogError("NvUnionBuildnDlg: CreateBuildItemObj Error!");
            return null;
        }
        
        newObj.transform.parent = mItemGrid.transform;
        newObj.transform.rotation = Quaternion.identity;
        newObj.transform.localScale = Utility.GetScreenRatio();
        newObj.name = temp;
        newObj.transform.localPosition = Vector3.zero;
        //Destroy UIPanel
        if (newObj.GetComponent<UIPanel>() != null)
        {
            Destroy(newObj.GetComponent<UIPanel>());
        }
        m_ListItemList.Add(newObj);
        return newObj;
    }

    /// <summary>
    /// Looks up an existing row by the same naming rule as CreateListItem, without creating one.
    /// </summary>
    private GameObject GetListItem(int id)
    {
        string temp = "village_shop_item_" + string.Format("{0:D3}", id);
        foreach (GameObject obj in m_ListItemList)
        {
            if (obj.name == temp)
            {
                return obj;
            }
        }
        return null;
    }

    private void ClearAllListItem()
    {
        foreach (GameObject obj in m_ListItemList)
        {
        }
    }

    private void SortGrid()
    {
        UIGrid comp = mItemGrid.GetComponent<UIGrid>();
        comp.Reposition();
    }

    /// <summary>
    /// On a main-data reply the countdown restarts from the server's refresh_time, the rows are
    /// rebuilt, the first item is selected, and the dialog becomes Opened. A buy reply moves to
    /// Buyed for the success message.
    /// </summary>
    private void OnNetworkOk(uint msgId)
    {
        _lock(false);
        switch ((NetworkUtils.ENetworkCmd)(int)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_MAINDATA:
                mRefreshCD = m_VillageShopCtr.mData.refresh_time;
                update_ui();
                set_default_choose();
                mState = NvVillageShopState.Opened;
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_BUY:
                mState = NvVillageShopState.Buyed;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The error text, code and message id are stored for the message box and OnNetworkErrorOK. The
    /// state is reset to Opened first, so errors for other commands still leave the dialog usable.
    /// </summary>
    private void OnNetworkError(uint msgId, MsgError msg)
    {
        mNetErrString[0] = msg.err.message.title;
        mNetErrString[1] = msg.err.message.message;
        mNetErrCode = msg.err.code;
        mNetErrMsgId = msgId; 
        _lock(false);
        mState = NvVillageShopState.Opened;
        switch ((NetworkUtils.ENetworkCmd)(int)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_MAINDATA:            
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_BUY:
                mState = NvVillageShopState.WillHandleError;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A failed main-data request leaves the dialog in Opened with its current contents, while a
    /// failed purchase returns to BuyMain so the panel stays open and the player can try again.
    /// </summary>
    private void OnNetworkFail(uint msgId)
    {
        _lock(false);
        switch ((NetworkUtils.ENetworkCmd)(int)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_MAINDATA:
                mState = NvVillageShopState.Opened;
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_BUY:
                mState = NvVillageShopState.BuyMain;
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Closes the buy panel; the flag makes the BuyClosing step request fresh data once the close
    /// animation ends.
    /// </summary>
    private void OnBuySuccessOK(int result, object userContext)
    {
        mState = NvVillageShopState.WillCloseBuy;
        mGetDataWhenBuyClosed = true;
    }

    private void OnNetworkErrorOK(int result, object userContext)
    {
        mState = NvVillageShopState.Opened;
        // These two error codes close the whole dialog instead of returning to the shop.
        switch (mNetErrCode)
        {
            case 720173:
            case 720174:
                base.OnDlgClose();
                return;
            default:
                break;
        }

        // When the failed message id is 150002, the buy panel is closed and the list is reloaded,
        // in the same way as after a successful purchase.
        if (mNetErrMsgId == 150002u)
        {
            mState = NvVillageShopState.WillCloseBuy;
            mGetDataWhenBuyClosed = true;
        }

    }
}
