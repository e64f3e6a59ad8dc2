/*
 * Sends shop buy, sell, in-shop buy and item list commands, and caches what the replies carry.
 * OnOk dispatches on the command id. An item list reply refreshes the item list, shop message,
 * server time and the dictionary and resource tables. An in-shop purchase reply records the gotten
 * item's name and icon. Listeners are notified afterwards in every reply case, and failures are
 * forwarded.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkUtils;

public class NvShopProxy : NvProxy
{
	// ShopItemInfo.pay_type: 1 mcoin, 2 gold (money), 3 maturity (NvShopDlgNew uses the same numbers)
	public enum PAY_TYPE { COIN = 1, NCOIN = 2, EVENT_POINT = 3 }
	
	/// <summary>
	/// Replaced on each successful in-shop purchase. Only itemName and iconName are filled, from
	/// the reply's dictionary and resources for purchased_id.
	/// </summary>
	public NvItemInfo mItemGotten;
	
	private List<ShopItemInfo> commonItemList = new List<ShopItemInfo>();
	private Dictionary<string,DictItem> mDict= new Dictionary<string, DictItem>();
	private Dictionary<string,Dictionary<string,CommonRes>> mRes= new Dictionary<string, Dictionary<string,CommonRes>>();
	/// <summary>
	/// Holds -1 until the first successful item list reply, then that reply's current_time.
	/// </summary>
	private int mCurrentTime = -1;
	private string m_ShopMsg = string.Empty;
	public string ShopMsg
	{
		get
		{
			return m_ShopMsg;
		}
	}
	
	/// <summary>
	/// These properties return the live collections, which each item list reply clears and refills.
	/// </summary>
	public List<ShopItemInfo> m_CommonItemList
	{
		get
		{
			return commonItemList;
		}
	}
	
	public Dictionary<string,DictItem> m_Dict
	{
		get
		{
			return mDict;
		}
	}
	
	public Dictionary<string,Dictionary<string,CommonRes>> m_Res
	{
		get
		{
			return mRes;
		}
	}
	public int CurrentTime
	{
		get
		{
			return mCurrentTime;
		}
	}
	
	public void RequestShopBuy (int shopID, int itemID, int amount)
	{
		// queryNetworkArgument supplies the argument for this command. Each value is sent as a
		// string, so a shopID of 5 becomes "5".
		NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument
		(
				(uint)ENetworkCmd.eNC_MSG_SHOP_BUY
		);
		arg.modifyField("shop_id",shopID+"");
		arg.modifyField("item_id",itemID+"");
		arg.modifyField("amount",amount+"");
		
		NvNetworkHandler.getInstance().postCommand
		(
			(uint)ENetworkCmd.eNC_MSG_SHOP_BUY,
			arg,
			new NetworkGenericCallback(OnOk),
			new NetworkGenericErrorCallback(OnFailed),
			false
		);
	}
	
	public void RequestShopSell (int itemID,int regDate, int amount)
	{
		NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument
		(
				(uint)ENetworkCmd.eNC_MSG_SHOP_SELL
		);
		arg.modifyField("item_id",itemID+"");
		arg.modifyField("reg_date",regDate+"");
		arg.modifyField("amount",amount+"");
		NvNetworkHandler.getInstance().postCommand
		(
			(uint)ENetworkCmd.eNC_MSG_SHOP_SELL,
			arg,
			new NetworkGenericCallback(OnOk),
			new NetworkGenericErrorCallback(OnFailed),
			false
		);
	}
	
	
	//in shop buy
	public void RequestInShopBuy (int goodID, int amount,int eventID)
	{
		NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument
		(
				(uint)ENetworkCmd.eNC_MSG_IN_SHOP_BUY
		);
		arg.modifyField("good_id",goodID+"");
		arg.modifyField("amount",amount+"");
		arg.modifyField("event_id",eventID+"");
		
		NvNetworkHandler.getInstance().postCommand
		(
			(uint)ENetworkCmd.eNC_MSG_IN_SHOP_BUY,
			arg,
			new NetworkGenericCallback(OnOk),
			new NetworkGenericErrorCallback(OnFailed),
			false
		);
	}
	
	
	public void RequestShopItemList (int shoptype)
	{
		// The list request builds its own argument with addOrSetField instead of querying one.
		NetworkArgument arg = new NetworkArgument();
		arg.addOrSetField("type", shoptype+"");
		
		NvNetworkHandler.getInstance().postCommand
		(
			(uint)ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST,
			arg,
			new NetworkGenericCallback(OnOk),
			new NetworkGenericErrorCallback(OnFailed),
			false
		);
	}
	
    private void OnOk(uint msgId, object obj, object userObj)
    {
    	MsgBase msg = obj as MsgBase;
    	if (msg.isSuccess)
    	{    		
    		// Buy and sell replies change no local state here, but listeners still receive them
    		// through NotifySuccess.
    		switch ((ENetworkCmd)(int)msgId)
    		{
			case ENetworkCmd.eNC_MSG_SHOP_BUY:
    			break;
    		
    		case ENetworkCmd.eNC_MSG_SHOP_SELL:
    			break;
    		
    		case ENetworkCmd.eNC_MSG_SHOP_ITEM_LIST:
    			UpdateShopItemList (obj as MsgShopItemList);
    			// Both updates read the same reply: first the item list and message, then the
    			// dictionary and resource tables.
    			UpdateDict_Res(obj as MsgShopItemList);
    			break;
				
    		case ENetworkCmd.eNC_MSG_IN_SHOP_BUY:
    			UpdateItem(obj as MsgShopSellResult);
    			break;
    		}
    	}
    	NotifySuccess(msgId, obj, userObj);
    }
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);	
	}
	
	private void UpdateShopItemList (MsgShopItemList msg)
	{
		if (msg != null)
		{
			m_ShopMsg = msg.shop_message;
			commonItemList.Clear ();
		    foreach (ShopItemInfo i in msg.common_item_list)
		    {
				ShopItemInfo item = i.Clone ();
				commonItemList.Add (item);
		    }
		    mCurrentTime = msg.current_time;
		}

	}
	
    /// <summary>
    /// Both tables are cleared and refilled, and the inner resource dictionaries are the reply's
    /// own objects, not copies.
    /// </summary>
    private void UpdateDict_Res(MsgShopItemList msg)
    {
	    mDict.Clear ();
		
		foreach (KeyValuePair<string, DictItem> entry in msg.dict)
		{
		    mDict.Add(entry.Key,entry.Value);
		}  

	    mRes.Clear ();
		
		foreach (KeyValuePair<string, Dictionary<string, CommonRes >> entry in msg.resource)
		{
		    mRes.Add(entry.Key,entry.Value);
		}  
    }
    
    private void UpdateItem(MsgShopSellResult msg)
    {
    	mItemGotten = new NvItemInfo();
    	
    	mItemGotten.itemName  = msg.GetDictName(msg.purchased_id);
		mItemGotten.iconName = msg.GetResIconName(msg.purchased_id);
		
    }
}
