/*
 * Runs a purchase panel that sells traps or medicine in a chosen quantity. When a caller sets
 * STAT_INIT, Update sends a one-unit preview request with d=1 and waits. OnGotData then fills in
 * the name, description, icon, unit price and the player's coins from the model's stored response.
 * It sets STAT_IN so the base class plays the entry animation. The plus and minus handlers change
 * TrapNum and recompute TrapPrice. Confirm sends the real request with d=0 and hands the result to
 * m_CustomCB, not to this panel.
 */
using UnityEngine;

public class BuyTrapController : ChargeSceneBaseController
{
    /// <summary>
    /// Chooses which request is sent, RequestBuyTrap or RequestBuyMed, and which model response,
    /// m_BuyTrap or m_ShopBuy, is read afterwards. The scene controller sets it before STAT_INIT.
    /// </summary>
    public E_BUY_TYPE m_BuyType;

    public UILabel m_TrapName;
    public UISprite m_PurchaseTitle;
    public UISprite m_TrapIcon;
    public UILabel m_TrapCost;
    public UILabel m_TrapDesc;
    public UILabel m_TrapNumLbl;

    /// <summary>
    /// Used only for the preview request; confirm takes the id from the server's preview response
    /// instead.
    /// </summary>
    int m_ItemId;

    public int ItemId
    {
        get
        {
            return m_ItemId;
        }
        set
        {
            if (m_ItemId != value)
            {
                m_ItemId = value;
            }
        }
    }

    /// <summary>
    /// Quantity the player has chosen; the decrease handlers keep it at 1 or more. The setter
    /// refreshes the label only when the value actually changes.
    /// </summary>
    int m_TrapNum = 1;

    public int TrapNum
    {
        get
        {
            return m_TrapNum;
        }
        set
        {
            if (m_TrapNum != value)
            {
                m_TrapNum = value;
                m_TrapNumLbl.text = m_TrapNum.ToString();
            }
        }
    }

    int m_CurrentNcoin;
    /// <summary>
    /// Price of one unit, read from the preview response; each quantity handler sets TrapPrice to
    /// this times TrapNum.
    /// </summary>
    int m_TrapUnitPrice;
    int m_TrapPrice;

    public int TrapPrice
    {
        get
        {
            return m_TrapPrice;
        }
        set
        {
            m_TrapPrice = value;

            // Compares against m_CurrentNcoin, so that field must be set first, as OnGotData does.
            // Example: a unit price of 50, TrapNum 3 and 120 coins give 150 > 120, shown as
            // "[ff0000]150[-]/120", the price in red markup followed by the coins held.
            if (m_TrapPrice > m_CurrentNcoin)
            {
                m_TrapCost.text = "[ff0000]" + m_TrapPrice.ToString() + "[-]/" + m_CurrentNcoin.ToString();
            }
            else
            {
                m_TrapCost.text = m_TrapPrice.ToString() + "/" + m_CurrentNcoin.ToString();
            }
        }
    }

    /// <summary>
    /// Receives the result of the real purchase made on confirm; the preview request reports to
    /// OnGotData instead.
    /// </summary>
    public ChargeSceneModel.ReqTrapFinishCb m_CustomCB;

    protected override void Update()
    {
        // The base Update runs first. In STAT_INIT it moves to STAT_WAITING_INIT while CanInput is
        // false, and sets STAT_INIT back once input is allowed, so the switch below sends the
        // request only when input is possible.
        base.Update();

        switch (m_Status)
        {
            case E_BASIC_STAT.STAT_INIT:
                {
                    // START REQUEST INFORMATION
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(true);

                    if (m_BuyType == E_BUY_TYPE.TRAP)
                    {
                        // Amount 1 with d=1 asks only for item data and price; the model updates
                        // player data from a trap response only when d is 0.
                        m_SceneController.m_Model.RequestBuyTrap(ItemId, 1, 1, OnGotData);
                        m_PurchaseTitle.spriteName = "purchaseTrap";
                    }
                    else if (m_BuyType == E_BUY_TYPE.MED)
                    {
                        m_SceneController.m_Model.RequestBuyMed(ItemId, 1, 1, OnGotData);
                        m_PurchaseTitle.spriteName = "goumai";
                    }

                    // STAT_WAITING has no case in either Update, so the panel stays idle until
                    // OnGotData sets STAT_IN or STAT_END.
                    m_Status = E_BASIC_STAT.STAT_WAITING;
                    break;
                }
        }
    }

    void PlusTrap()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

        NvPlayer p = NvPlayerManager.getInstance().CurrentPlayer;
        NvInventoryProxy ip = p.GetProxy(2) as NvInventoryProxy;

        TrapNum++;
        // Recomputed from the unit price instead of added to: unit 50 going from 1 to 2 units
        // gives 100.
        TrapPrice = m_TrapUnitPrice * TrapNum;
    }

    void PlusTenTrap()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

        NvPlayer p = NvPlayerManager.getInstance().CurrentPlayer;
        NvInventoryProxy ip = p.GetProxy(2) as NvInventoryProxy;

        TrapNum += 10;
        TrapPrice = m_TrapUnitPrice * TrapNum;
    }

    void DecreseTrap()
    {
        // Allows the step only if at least one unit remains; with TrapNum 1 the unable sound plays
        // and nothing changes.
        if (TrapNum - 1 >= 1)
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
            TrapNum--;
            TrapPrice = m_TrapUnitPrice * TrapNum;
        }
        else
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_unable", false);
        }
    }

    void DecreseTenTrap()
    {
        // Example: TrapNum 8 gives 8 - 10 = -2, below 1, so the step is refused; TrapNum 11 drops
        // to 1.
        if (TrapNum - 10 >= 1)
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
            TrapNum -= 10;
            TrapPrice = m_TrapUnitPrice * TrapNum;
        }
        else
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_unable", false);
        }
    }

    /// <summary>
    /// Callback for the preview request. The model sets m_ErrorCode before calling it, so the
    /// checks below see this request's result. Any other error code leaves the panel unfilled and
    /// not shown, and the model shows its own message box for such codes.
    /// </summary>
    void OnGotData(bool isSuccess, NvInventoryProxy.NvOverlappableItem item)
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept", false);

        if (m_SceneController.m_Model.m_ErrorCode == MSG_ERR_CODE.E_ERR_INSUFFICIENT_NCOIN)
        {
            Utility.DebugLog("==========>Error !!! m_SceneController.m_Model.m_ErrorCode", null, false);
            // Ends the panel without showing it and opens the not-enough-coins panel instead.
            SetStatus(E_BASIC_STAT.STAT_END);
            m_SceneController.InsuffientNCoin();
        }
        else if (m_SceneController.m_Model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL)
        {
            if (m_BuyType == E_BUY_TYPE.TRAP)
            {
                TrapNum = 1;
                m_TrapName.text = m_SceneController.m_Model.m_BuyTrap.GetDictName(m_SceneController.m_Model.m_BuyTrap.trap.trap_id);
                m_TrapDesc.text = m_SceneController.m_Model.m_BuyTrap.GetDictDesc(m_SceneController.m_Model.m_BuyTrap.trap.trap_id);
                // Coins are read before TrapPrice is set, because the setter compares against
                // them.
                m_CurrentNcoin = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer.mCoin;
                m_TrapUnitPrice = m_SceneController.m_Model.m_BuyTrap.trap.mcoin;
                TrapPrice = m_TrapUnitPrice;

                m_TrapIcon.spriteName = m_SceneController.m_Model.m_BuyTrap.GetCommRes(m_SceneController.m_Model.m_BuyTrap.trap.trap_id.ToString(), "0").res_filename;

                // In STAT_IN the base Update turns off the loading indicator and baffle and plays
                // the entry animation.
                SetStatus(E_BASIC_STAT.STAT_IN);
            }
            else if (m_BuyType == E_BUY_TYPE.MED)
            {
                // Same steps as the trap branch, reading the shop purchase response and its
                // material id.
                TrapNum = 1;
                m_TrapName.text = m_SceneController.m_Model.m_ShopBuy.GetDictName(m_SceneController.m_Model.m_ShopBuy.purchased_item.material_id);
                m_TrapDesc.text = m_SceneController.m_Model.m_ShopBuy.GetDictDesc(m_SceneController.m_Model.m_ShopBuy.purchased_item.material_id);
                m_CurrentNcoin = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer.mCoin;
                m_TrapUnitPrice = m_SceneController.m_Model.m_ShopBuy.purchased_item.mcoin;
                TrapPrice = m_TrapUnitPrice;

                m_TrapIcon.spriteName = m_SceneController.m_Model.m_ShopBuy.GetCommRes(m_SceneController.m_Model.m_ShopBuy.purchased_item.material_id.ToString(), "0").res_filename;

                SetStatus(E_BASIC_STAT.STAT_IN);
            }
        }

        // A failed request closes the collider that the scene controller opened, whatever the
        // error code.
        if (!isSuccess)
        {
            m_SceneController.CloseCollider();
        }
    }

    /// <summary>
    /// Sends the actual purchase for TrapNum units with d=0, using the item id from the preview
    /// response.
    /// </summary>
    void OnPressConfirmBuyTrap()
    {
        NvPlayer p = NvPlayerManager.getInstance().CurrentPlayer;
        NvInventoryProxy ip = p.GetProxy(2) as NvInventoryProxy;
        NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

        // Checked locally against the coins read in OnGotData, before any request is sent.
        if (TrapPrice > m_CurrentNcoin)
        {
            SetStatus(E_BASIC_STAT.STAT_END);
            m_SceneController.InsuffientNCoin();
            return;
        }

        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

        m_SceneController.CloseCollider();

        if (m_BuyType == E_BUY_TYPE.TRAP)
        {
            m_SceneController.m_Model.RequestBuyTrap(m_SceneController.m_Model.m_BuyTrap.trap.trap_id, TrapNum, 0, m_CustomCB);
        }
        else if (m_BuyType == E_BUY_TYPE.MED)
        {
            m_SceneController.m_Model.RequestBuyMed(m_SceneController.m_Model.m_ShopBuy.purchased_item.material_id, TrapNum, 0, m_CustomCB);
        }

        // The exit animation runs while the request is pending; when it ends, the base class hides
        // the panel at STAT_END.
        SetStatus(E_BASIC_STAT.STAT_OUT);
    }

    /// <summary>
    /// Closes without any request; the exit animation leads to STAT_END just as on confirm.
    /// </summary>
    void OnPressCancelBuyTrap()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

        m_SceneController.CloseCollider();

        SetStatus(E_BASIC_STAT.STAT_OUT);
    }

    public enum E_BUY_TYPE
    {
        TRAP,
        MED
    }
}
