using UnityEngine;

// The union village's shop level-up area (NvVillageShopLvUpDlg): opened from the village map like the other
// buildings (Open, its own scene added to the village), it asks the shop's level-up board (150003: the shop
// level, the yard's dots the level-up needs and has, the goods of this and of the next level) into mData and
// levels the shop up (150004). The dialog hears the answers through mNetworkCallBackOK / Fail / Error.
public class NvUnionVillageShopLvUpController : NvUnionVillageBaseController
{
	public OnNetworkCallBack mNetworkCallBackOK;
	public OnNetworkCallBack mNetworkCallBackFail;
	public OnNetworkCallBack2 mNetworkCallBackError;

	public VillageShopLvUpData mData = new VillageShopLvUpData();

	protected override string currSceneName
	{
		get { return "Scene_UnionVillageShopLvUp"; }
	}

	protected override string currSceneRootName
	{
		get { return "Village ShopLvUp UI Root"; }
	}

	public override void CloseEndCallback()
	{
		base.CloseEndCallback();

		m_Dlg = null;
		mNetworkCallBackOK = null;
		mNetworkCallBackFail = null;
		mNetworkCallBackError = null;
	}

	public void request_villageshop_lvup_data()
	{
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", player.guild_id.ToString());

		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LVUPDATA, arg, new NetworkUtils.NetworkGenericCallback(OnOK), new NetworkUtils.NetworkGenericErrorCallback(OnFail), true);
	}

	public void request_villageshop_levelup()
	{
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", player.guild_id.ToString());

		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LEVELUP, arg, new NetworkUtils.NetworkGenericCallback(OnOK), new NetworkUtils.NetworkGenericErrorCallback(OnFail), true);
	}

	#region network
	private void OnOK(uint msgId, object obj, object userObj)
	{
		MsgBase msgBase = obj as MsgBase;
		if (obj == null || !msgBase.isSuccess)
		{
			// refused: the dialog shows the server's message
			if (mNetworkCallBackError != null)
				mNetworkCallBackError(msgId, msgBase as MsgError);
			return;
		}

		switch ((NetworkUtils.ENetworkCmd)msgId)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LVUPDATA:
				{
					Process_villageshop_lvup_data(msgBase as MsgVillageShopLvUpData);
					if (mNetworkCallBackOK != null)
						mNetworkCallBackOK(msgId);
				}
				break;

			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_SHOP_LEVELUP:
				{
					if (mNetworkCallBackOK != null)
						mNetworkCallBackOK(msgId);
				}
				break;

			default:
				{
					Utility.DebugLogWarning("NvUnionVillageShopLvUpController recieve Error Msg ID :" + msgId.ToString());
					if (mNetworkCallBackFail != null)
						mNetworkCallBackFail(msgId);
				}
				break;
		}
	}

	private void OnFail(uint msgId, string errMessage, object userObj)
	{
		Utility.DebugLogError("Fail Return :" + errMessage);
		if (mNetworkCallBackFail != null)
			mNetworkCallBackFail(msgId);
	}

	private void Process_villageshop_lvup_data(MsgVillageShopLvUpData data)
	{
		mData.village_shop_lv = data.shop_lv;
		mData.dot_require = data.dot_require;
		mData.yard_dot = data.yard_dot;
		// 0: the level-up is open, 2: the yard lacks dots (the button shows, disabled); 1: the player's
		// contribution is too low (no button)
		mData.can_levelup = data.can_level_up != 1;

		mData.shop_items.Clear();
		if (data.shop_items != null)
		{
			foreach (VillageShopItem dataItem in data.shop_items)
			{
				mData.shop_items.Add(MakeItem(data, dataItem));
			}
		}

		mData.shop_items_next.Clear();
		if (data.next_shop_items != null)
		{
			foreach (VillageShopItem dataItem in data.next_shop_items)
			{
				mData.shop_items_next.Add(MakeItem(data, dataItem));
			}
		}
	}

	private VillageShopLvUpItemData MakeItem(MsgVillageShopLvUpData data, VillageShopItem dataItem)
	{
		VillageShopLvUpItemData item = new VillageShopLvUpItemData();
		item.item_id = dataItem.item_id;
		item.item_type = dataItem.item_type;
		item.init_num = dataItem.init_hold_num;
		item.wealth_cost = dataItem.wealth_cost;
		item.mcoin_cost = dataItem.mcoin_cost;
		item.contribution_require = dataItem.contribution_require;
		item.gold_cost = dataItem.gold_cost;
		item.is_new = dataItem.new_flag == 1;
		item.item_name = data.GetDictName(dataItem.item_id);
		item.item_desc = data.GetDictDesc(dataItem.item_id);
		item.item_icon_name = data.GetResIconName(dataItem.item_id);
		return item;
	}
	#endregion

	#region define
	public delegate void OnNetworkCallBack(uint msgId);
	public delegate void OnNetworkCallBack2(uint msgId, MsgError msg);
	#endregion
}
