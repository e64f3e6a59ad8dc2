/*
 * Asks the server to sell a craft and passes the reply on to listeners without keeping any data.
 * RequestCharaCraftSell posts the craft id, registration date and a type value. OnOk and OnFailed
 * only forward the result.
 */
using NetworkUtils;

/// <summary>
/// 武器売却専用 プロキシ
/// </summary>
public class NvCharaCraftSellProxy : NvProxy
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaCraftSellProxy() : base() {}

    /// <summary>
	/// 武器売却を要求
	/// </summary>
	public void RequestCharaCraftSell(int craftID, int craftRegDate, int type)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_SELL );
		arg.modifyField( "craft_id", craftID.ToString() );
        // This command takes the registration date under reg_date, not under the craft_reg_date
        // key that the change-slot, exchange, put-on and take-off commands use.
        arg.modifyField( "reg_date", craftRegDate.ToString() );
		arg.modifyField( "type", type.ToString() );
		
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_SELL,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 武器売却が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				// Nothing is stored for a sale. Listeners read what they need from the message
				// passed to NotifySuccess.
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_SELL:
				{
					break;
				}
			}
		}
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 武器売却が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
}
