/*
 * Asks the server to move a craft into another slot and keeps the craft it sends back.
 * RequestCharaCraftChangeSlot posts the craft id, registration date and slot. The network handler
 * then calls OnOk or OnFailed, and OnOk clones the returned craft into mCraft before notifying
 * listeners.
 */
using NetworkUtils;

/// <summary>
/// 武器スロット変更専用 プロキシ
/// </summary>
public class NvCharaCraftChangeSlotProxy : NvProxy
{
	/// <summary>
	/// Null until a successful reply arrives, and each later success replaces it with a fresh
	/// clone. A failed reply leaves the previous value untouched.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData mCraft = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaCraftChangeSlotProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>武器</summary>
	public NvPlayerData.NvCraftAttrData Craft { get { return mCraft; } }
	
    /// <summary>
	/// 武器のスロット変更を要求
	/// </summary>
	public void RequestCharaCraftChangeSlot(int craftID, int craftRegDate, int slot)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT );
		arg.modifyField( "craft_id", craftID.ToString() );
        arg.modifyField( "craft_reg_date", craftRegDate.ToString() );
        arg.modifyField( "slot", slot.ToString() );
		
		// The reply is handled in OnOk or OnFailed, which this call registers for this command.
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 武器スロット変更が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_CHANGE_SLOT:
				{
					UpdateCraftData(obj as MsgCharaCraftChangeSlot);
					break;
				}
			}
		}
		
		// Called whether or not isSuccess was set, so listeners hear of every reply. Because it
		// follows UpdateCraftData, Craft already holds the new craft inside their callbacks.
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 武器スロット変更が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 武器情報をアップデート
	/// </summary>
	private void UpdateCraftData(MsgCharaCraftChangeSlot msg)
	{
		mCraft = msg.craft.Clone();
	}
}
