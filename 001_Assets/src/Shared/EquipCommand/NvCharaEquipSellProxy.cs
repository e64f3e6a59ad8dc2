/*
 * Asks the server to sell an equipment item and passes the reply on to listeners without keeping
 * any data. RequestCharaEquipSell posts the item id, registration date and a type value. OnOk and
 * OnFailed only forward the result.
 */
using NetworkUtils;

/// <summary>
/// 装備売却専用 プロキシ
/// </summary>
public class NvCharaEquipSellProxy : NvProxy
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaEquipSellProxy() : base() {}

    /// <summary>
	/// 装備売却を要求
	/// </summary>
	public void RequestCharaEquipSell(int equipID, int equipRegDate, int type)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_SELL );
        arg.modifyField("equip_id", equipID.ToString());
        // The date goes under reg_date, not equip_reg_date as in the put-on and take-off commands.
        arg.modifyField("reg_date", equipRegDate.ToString());
		arg.modifyField( "type", type.ToString() );
		
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_SELL,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 装備売却が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				// Nothing is stored for a sale. Listeners read the message handed to
				// NotifySuccess.
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_SELL:
				{
					break;
				}
			}
		}
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 装備売却が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
}
