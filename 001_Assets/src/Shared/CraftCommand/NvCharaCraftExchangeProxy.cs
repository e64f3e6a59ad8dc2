/*
 * Asks the server to exchange one craft with another and keeps both crafts it returns.
 * RequestCharaCraftExchange sends the source craft's id and registration date, plus the target's
 * under keys with a t_ prefix. On a successful reply, OnOk clones msg.craft into mSourceCraftData
 * and msg.t_craft into mTargetCraftData, then notifies listeners. OnFailed only forwards the
 * error.
 */
using NetworkUtils;

/// <summary>
/// 武器交換専用 プロキシ
/// </summary>
public class NvCharaCraftExchangeProxy : NvProxy
{
	/// <summary>
	/// Both fields stay null until the first successful exchange reply. UpdateCraftData then
	/// replaces them together, so they describe the same exchange.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData mSourceCraftData = null;
	protected NvPlayerData.NvCraftAttrData mTargetCraftData = null;

    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaCraftExchangeProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>装備</summary>
	public NvPlayerData.NvCraftAttrData SourceCraftData { get { return mSourceCraftData; } }

    /// <summary>装備</summary>
    public NvPlayerData.NvCraftAttrData TargetCraftData { get { return mTargetCraftData; } }
	
    /// <summary>
	/// 武器交換を要求
	/// </summary>
	public void RequestCharaCraftExchange(int craftID, int craftRegDate, int target_craftID, int target_craftRegDate)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE );
		arg.modifyField( "craft_id", craftID.ToString() );
        arg.modifyField( "craft_reg_date", craftRegDate.ToString() );
		// The target craft gets its own t_ keys, so its id and date don't overwrite the source
		// craft's craft_id and craft_reg_date fields.
		arg.modifyField( "t_craft_id", target_craftID.ToString() );
		arg.modifyField( "t_craft_reg_date", target_craftRegDate.ToString() );
		
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 武器交換が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_EXCHANGE:
				{
					UpdateCraftData(obj as MsgCharaCraftExchange);
					break;
				}
			}
		}
		
		// Also runs when isSuccess is false. In that case listeners are still called, but both
		// properties keep their values from the last successful exchange.
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 武器交換が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 武器交換情報をアップデート
	/// </summary>
	private void UpdateCraftData(MsgCharaCraftExchange msg)
	{
		mSourceCraftData = msg.craft.Clone();
        mTargetCraftData = msg.t_craft.Clone();
	}
}
