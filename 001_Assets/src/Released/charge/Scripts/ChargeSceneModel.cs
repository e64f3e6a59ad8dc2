/*
 * Sends the charge-scene server commands (energy recovery, harvest cooldown, slot extension, trap
 * purchase and medicine purchase) and holds their latest results for the panels to read. Each
 * Request method stores its callback in a shared field, builds a NetworkArgument and posts the
 * command with OnOk and OnError as handlers. OnOk picks a branch by message id, stores the typed
 * response or the error code and MsgError, then runs the stored callback, so panels read
 * m_ErrorCode and the response fields inside that callback. Because callback fields are shared, a
 * new request of the same kind replaces the pending one's callback.
 */
using System;
using UnityEngine;
using com.ixdalor.io;

public class ChargeSceneModel : MonoBehaviour
{
    public delegate void ReqFinishCb();
    public delegate void ReqTrapFinishCb(bool isSuccess, NvInventoryProxy.NvOverlappableItem item);

    /// <summary>
    /// Shared by the energy, harvest and extend requests; OnOk runs whichever callback was stored
    /// last.
    /// </summary>
    public ReqFinishCb m_CallBack;
    /// <summary>
    /// Shared by the trap and medicine requests; on success it receives the bought item built from
    /// the response, otherwise false and null.
    /// </summary>
    public ReqTrapFinishCb m_TrapCallBack;

    public MsgRecoverEnergy m_RecoverInfo;
    public MsgHarvestCoolDown m_HarvestCD;
    public MsgExtendSlot m_ExtendSlot;
    public MsgBuyTrap m_BuyTrap;
    public MsgShopBuy m_ShopBuy;

    /// <summary>
    /// E_ERR_NULL after a successful response, otherwise the server's error code; nothing resets it
    /// when a new request starts.
    /// </summary>
    public MSG_ERR_CODE m_ErrorCode;
    public MsgError m_LastError;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RequestRecoverEnergy(int type, int d, ReqFinishCb cb)
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);

        // Both branches store cb as given, so passing null clears any earlier callback.
        if (cb != null)
        {
            m_CallBack = cb;
        }
        else
        {
            m_CallBack = null;
        }

        NetworkUtils.NetworkArgument a = new NetworkUtils.NetworkArgument();
        a.addField("type", type.ToString());
        a.addField("d", d.ToString());

        NvNetworkHandler.getInstance().postCommand(100012, a, new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), true);
    }

    public void RequestHarvestCD(int d, int id, int loc, ReqFinishCb cb)
    {
        if (cb != null)
        {
            m_CallBack = cb;
        }
        else
        {
            m_CallBack = null;
        }

        NetworkUtils.NetworkArgument a = new NetworkUtils.NetworkArgument();
        a.addField("d", d.ToString());
        a.addField("bldg_id", id.ToString());
        a.addField("location", loc.ToString());

        NvNetworkHandler.getInstance().postCommand(10012, a, new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), true);
    }

    public void RequestExtendSlot(int type, int d, ReqFinishCb cb)
    {
        m_CallBack = cb;

        NetworkUtils.NetworkArgument a = new NetworkUtils.NetworkArgument();
        a.addField("type", type.ToString());
        a.addField("d", d.ToString());

        NvNetworkHandler.getInstance().postCommand(60009, a, new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), true);
    }

    public void RequestBuyTrap(int trap_id, int amount, int d, ReqTrapFinishCb cb)
    {
        m_TrapCallBack = cb;

        NetworkUtils.NetworkArgument a = new NetworkUtils.NetworkArgument();
        a.addField("trap_id", trap_id.ToString());
        a.addField("amount", amount.ToString());
        a.addField("d", d.ToString());
        // The argument itself rides in userObj so OnOk can read back this request's d field.
        a.userObj = new object[] { trap_id, amount, a };

        NvNetworkHandler.getInstance().postCommand(90004, a, new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), true);
    }

    public void RequestBuyMed(int med_id, int amount, int d, ReqTrapFinishCb cb)
    {
        m_TrapCallBack = cb;

        NetworkUtils.NetworkArgument a = new NetworkUtils.NetworkArgument();
        a.addField("shop_id", "600020");
        a.addField("item_id", med_id.ToString());
        a.addField("amount", amount.ToString());                       // Amount Of MED
        a.addField("d", d.ToString());                                 // 1 for RequestOnly
        a.addField("type", "1");                                       // 1 for Med
        // The medicine branch of OnOk does not read userObj.
        a.userObj = new object[] { med_id, amount };
        
        NvNetworkHandler.getInstance().postCommand(70001, a, new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), true);
    }

    /// <summary>
    /// Called by the network handler with the command id, the parsed response and the request's
    /// userObj. A success of 1 means the response is the command's own type, and 0 means it is a
    /// MsgError. Any other value changes no field, though the energy, harvest and extend branches
    /// still run their callback.
    /// </summary>
    public void OnOk(uint msgId, object obj, object userObj)
    {
        if (msgId == 100012)
        {
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

            // Hides the indicator before checking the result, so it also goes away on errors.
            MsgBase Root = obj as MsgBase;
            if (Root.success == 1)
            {
                m_ErrorCode = MSG_ERR_CODE.E_ERR_NULL;

                m_RecoverInfo = obj as MsgRecoverEnergy;
                m_LastError = null;
            }
            else if (Root.success == 0)
            {
                MsgError err = obj as MsgError;
                m_ErrorCode = (MSG_ERR_CODE)err.err.code;

                m_LastError = err;
            }

            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }
        else if (msgId == 10012)
        {
            MsgBase Root = obj as MsgBase;
            if (Root.success == 1)
            {
                m_ErrorCode = MSG_ERR_CODE.E_ERR_NULL;

                m_HarvestCD = obj as MsgHarvestCoolDown;
                m_LastError = null;
            }
            else if (Root.success == 0)
            {
                MsgError err = obj as MsgError;
                m_ErrorCode = (MSG_ERR_CODE)err.err.code;

                m_LastError = err;
            }

            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }
        else if (msgId == 60009)
        {
            MsgBase Root = obj as MsgBase;

            if (Root.success == 1)
            {
                m_ErrorCode = MSG_ERR_CODE.E_ERR_NULL;

                m_ExtendSlot = obj as MsgExtendSlot;
                m_LastError = null;
            }
            else if (Root.success == 0)
            {
                MsgError err = obj as MsgError;
                m_ErrorCode = (MSG_ERR_CODE)err.err.code;

                m_LastError = err;
            }

            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }
        else if (msgId == 90004)
        {
            MsgBase Root = obj as MsgBase;

            if (Root.success == 1)
            {
                m_ErrorCode = MSG_ERR_CODE.E_ERR_NULL;

                m_BuyTrap = obj as MsgBuyTrap;
                m_LastError = null;

                object[] args = userObj as object[];

                // Player data is replaced from the response's owner only when d is "0", the real
                // purchase; a preview with d=1 leaves the player untouched.
                if ((args[2] as NetworkUtils.NetworkArgument).HasKey("d")
                    && (args[2] as NetworkUtils.NetworkArgument).GetValue("d").Equals("0"))
                {
                    NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(m_BuyTrap.trap.owner);
                }

                if (m_TrapCallBack != null)
                {
                    // Example: a response with stack_max 99 and amount 5 gives an item with
                    // maxOverlapCount 99 and overlappedCount 5; the icon stays unset when no
                    // resource is found.
                    NvInventoryProxy.NvOverlappableItem newItem = new NvInventoryProxy.NvOverlappableItem();
                    newItem.itemId = m_BuyTrap.trap.trap_id;
                    newItem.itemName = m_BuyTrap.GetDictName(newItem.itemId);
                    newItem.itemDesc = m_BuyTrap.GetDictDesc(newItem.itemId);
                    newItem.maxOverlapCount = m_BuyTrap.trap.stack_max;
                    newItem.overlappedCount = m_BuyTrap.trap.amount;

                    CommonRes res = m_BuyTrap.GetCommRes(newItem.itemId.ToString(), "0");
                    if (res != null)
                    {
                        newItem.itemIcon = res.res_filename;
                    }

                    m_TrapCallBack(true, newItem);
                }
            }
            else if (Root.success == 0)
            {
                Utility.DebugLog("==========>Error !!! buy trap error" + m_ErrorCode, null, false);
                MsgError err = obj as MsgError;
                m_ErrorCode = (MSG_ERR_CODE)err.err.code;

                m_LastError = err;

                // Runs after m_ErrorCode is set, so the callback can tell insufficient coins from
                // other errors.
                if (m_TrapCallBack != null)
                {
                    m_TrapCallBack(false, null);
                }

                if (err != null)
                {
                    // Insufficient coins get no message box here; the purchase panel opens the
                    // not-enough-coins panel for that code instead.
                    if (m_ErrorCode != MSG_ERR_CODE.E_ERR_INSUFFICIENT_NCOIN)
                    {
                        NvCommonUIManager cm = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;

                        cm.showMessageBox(err.err.message.message, err.err.message.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
                    }
                }
            }
        }
        else if (msgId == 70001)
        {
            MsgBase Root = obj as MsgBase;

            if (Root.success == 1)
            {
                m_ErrorCode = MSG_ERR_CODE.E_ERR_NULL;

                m_ShopBuy = obj as MsgShopBuy;
                m_LastError = null;

                // Builds the item the same way as the trap branch, from purchased_item.
                if (m_TrapCallBack != null)
                {
                    NvInventoryProxy.NvOverlappableItem newItem = new NvInventoryProxy.NvOverlappableItem();
                    newItem.itemId = m_ShopBuy.purchased_item.material_id;
                    newItem.itemName = m_ShopBuy.GetDictName(newItem.itemId);
                    newItem.itemDesc = m_ShopBuy.GetDictDesc(newItem.itemId);
                    newItem.maxOverlapCount = m_ShopBuy.purchased_item.stack_max;
                    newItem.overlappedCount = m_ShopBuy.purchased_item.amount;

                    CommonRes res = m_ShopBuy.GetCommRes(newItem.itemId.ToString(), "0");
                    if (res != null)
                    {
                        newItem.itemIcon = res.res_filename;
                    }

                    m_TrapCallBack(true, newItem);
                }
            }
            else if (Root.success == 0)
            {
                Utility.DebugLog("==========>Error !!! buy trap error" + m_ErrorCode, null, false);
                MsgError err = obj as MsgError;
                m_ErrorCode = (MSG_ERR_CODE)err.err.code;

                m_LastError = err;

                if (m_TrapCallBack != null)
                {
                    m_TrapCallBack(false, null);
                }

                // Unlike the trap branch, any error code gets a message box here, including
                // insufficient coins.
                if (err != null)
                {
                    NvCommonUIManager cm = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;

                    cm.showMessageBox(err.err.message.message, err.err.message.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
                }
            }
        }
    }

    /// <summary>
    /// Empty, so a failed post runs no callback and leaves m_ErrorCode as it was.
    /// </summary>
    public void OnError(uint msgId, object obj, object userObj)
    {
    }
}
