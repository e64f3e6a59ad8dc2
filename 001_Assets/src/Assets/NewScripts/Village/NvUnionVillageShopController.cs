/*
 * Requests the guild's village shop data and purchases from the server, and keeps the parsed
 * result for the shop dialog. Both requests post the current player's guild id, and replies go
 * through OnOK or OnFail. A successful main-data reply rebuilds mData before the OK callback
 * fires, while a buy reply only fires the callback. Buy indexes into the loaded item list, so main
 * data must arrive first.
 */
using UnityEngine;

/// <summary>
/// Flat per-item view built by Process_villageshop_main_data; name, description and icon are looked
/// up by item id from the reply.
/// </summary>
public class VillageShopItemData
{
    public int item_id;
    public int item_type;
    public int remain_num;
    public int wealth_cost;
    public int mcoin_cost;
    public int contribution_require;
    public int gold_cost;
    public int shop_level_require;
    public string item_name;
    public string item_desc;
    public string item_icon_name;
}
public class NvUnionVillageShopController : NvUnionVillageBaseController {	
    
	/// <summary>
	/// Set by the caller and cleared in CloseEndCallback; each is invoked only when non-null.
	/// </summary>
	public OnNetworkCallBack mNetworkCallBackOK;
	public OnNetworkCallBack mNetworkCallBackFail;
    /// <summary>
    /// Receives the message id and the reply cast to MsgError, which is null when the reply is not
    /// one.
    /// </summary>
    public OnNetworkCallBack2 mNetworkCallBackError;

    public VillageShopMainData mData = new VillageShopMainData();    

    protected override string currSceneName
    {
        get { return "Scene_UnionVillageShop"; }
    }

    protected override string currSceneRootName
    {
        get { return "Village Shop UI Root"; }
    }

	/// <summary>
	/// Base cleanup runs first, then the dialog reference and all three callbacks are dropped so
	/// later replies call nothing.
	/// </summary>
	public override void CloseEndCallback ()
	{
		base.CloseEndCallback();

		
		m_Dlg = null;
		mNetworkCallBackOK = null;
		mNetworkCallBackFail = null;
        mNetworkCallBackError = null;
	}

	public void request_villageshop_main_data()
	{
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", player.guild_id.ToString());
		
		NvNetworkHandler nh = NvNetworkHandler.getInstance();
        nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_MAINDATA, arg, new NetworkUtils.NetworkGenericCallback(OnOK), new NetworkUtils.NetworkGenericErrorCallback(OnFail),true);		
	}

    public void request_villageshop_buy(int item_index ,int item_num)
    {
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("guild_id", player.guild_id.ToString());
        // item_index is a position in mData.item_list, not an item id; index 2 sends the id of the
        // third loaded item. An index outside the list throws.
        arg.addField("item_id", mData.item_list[item_index].item_id.ToString());
        arg.addField("buy_num", item_num.ToString());

        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_BUY, arg, new NetworkUtils.NetworkGenericCallback(OnOK), new NetworkUtils.NetworkGenericErrorCallback(OnFail),true);
    }
	
	#region network
	private void OnOK(uint msgId, object obj, object userObj)
	{
        MsgBase msgBase = obj as MsgBase;
        // A null reply or one without isSuccess goes only to the error callback, and the command
        // switch below is skipped.
        if (obj == null || !msgBase.isSuccess)
        {
            if (mNetworkCallBackError != null)
                mNetworkCallBackError(msgId, msgBase as MsgError);
            return;
        }

		NetworkUtils.ENetworkCmd cmdID = (NetworkUtils.ENetworkCmd)msgId;
		switch(cmdID)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_MAINDATA:
				{
                Process_villageshop_main_data(msgBase as MsgVillageShopMainData);

				if ( mNetworkCallBackOK != null )
					mNetworkCallBackOK(msgId);
				
				}break;

            // A successful purchase leaves mData unchanged; updated counts need a new main-data
            // request.
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_BUY:
                {
                    if ( mNetworkCallBackOK != null )
					    mNetworkCallBackOK(msgId);
                }break;
			
			// Any other message id is logged as a warning and reported through the fail callback.
			default:
			{	Utility.DebugLogWarning("NvUnionVillageShopController recieve Error Msg ID :"+msgId.ToString());
				if ( mNetworkCallBackFail != null )
				mNetworkCallBackFail(msgId);
				
			}break;
				
		}
	}

    /// <summary>
    /// Request-level failure: logs the message text and passes only the id on.
    /// </summary>
    private void OnFail(uint msgId, string errMessage, object userObj)
	{
        Utility.DebugLogError("Fail Return :" + errMessage);
		if ( mNetworkCallBackFail != null )
			mNetworkCallBackFail(msgId);
	}

    private void Process_villageshop_main_data(MsgVillageShopMainData data)
    {
        mData.village_shop_lv = data.shop_lv;
        mData.player_contribution = data.contribution;
        mData.player_wealth = data.owner.wealth_dot;
        mData.refresh_time = data.left_time;
        mData.buy_limit = data.buy_limit;
        mData.current_buy = data.current_buy;

        // Cleared first so a repeated reply replaces the list instead of appending to it; items
        // keep the reply's order.
        mData.item_list.Clear();
        foreach (VillageShopItem dataItem in data.item_list)
        {
            VillageShopItemData item = new VillageShopItemData();
            item.item_id = dataItem.item_id;
            item.item_type = dataItem.item_type;
            item.remain_num = dataItem.remain_num;
            item.wealth_cost = dataItem.wealth_cost;
            item.mcoin_cost = dataItem.mcoin_cost;
            item.contribution_require = dataItem.contribution_require;
            item.gold_cost = dataItem.gold_cost;
            item.shop_level_require = dataItem.shop_level_require;
            item.item_name = data.GetDictName(dataItem.item_id);
            item.item_desc = data.GetDictDesc(dataItem.item_id);
            item.item_icon_name = data.GetResIconName(dataItem.item_id);

            mData.item_list.Add(item);            
        }
        
    }

	#endregion

	#region define
	public delegate void OnNetworkCallBack(uint msgId);
    public delegate void OnNetworkCallBack2(uint msgId, MsgError msg);
#endregion
}
