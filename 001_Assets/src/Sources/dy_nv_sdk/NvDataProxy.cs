using NetworkUtils;

// The update kinds NvNinjutsuUISceneView listens for on its proxies: each is the server command whose reply
// the proxy hands on (the listener's OnPlayerDataOk switches on the same ENetworkCmd ids).
public static class NvDataProxy
{
	public enum EUpdateType
	{
		eUpdate_CharaList = (int)ENetworkCmd.eNC_MSG_CHARA_LIST,
		eUpdate_CharaCraftPutOn = (int)ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON,
		eUpdate_CharaCraftTakeOff = (int)ENetworkCmd.eNC_MSG_CHARA_CRAFT_TAKE_OFF,
		eUpdate_CharaCraftStrengthen = (int)ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN,
		eUpdate_CharaCraftExchange = (int)ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE,
		eUpdate_CharaCraftChangeSlot = (int)ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT,
		eUpdate_Sell = (int)ENetworkCmd.eNC_MSG_SHOP_SELL,
	}
}
