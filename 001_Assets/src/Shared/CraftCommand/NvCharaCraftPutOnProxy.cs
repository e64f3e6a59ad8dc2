/*
 * Asks the server to put a craft onto a character's slot and keeps the updated craft.
 * RequestCharaCraftPutOn identifies the craft and the character each by an id plus a registration
 * date, and adds the slot. When the reply reports success, OnOk clones the returned craft into
 * mCraft and then notifies listeners.
 */
using NetworkUtils;

/// <summary>
/// 武器装着専用 プロキシ
/// </summary>
public class NvCharaCraftPutOnProxy : NvProxy
{
	/// <summary>
	/// Null until a successful put-on reply. A failed reply leaves the previous value in place.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData mCraft = null;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaCraftPutOnProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>武器</summary>
	public NvPlayerData.NvCraftAttrData Craft { get { return mCraft; } }
	
    /// <summary>
	/// 武器装着を要求
	/// </summary>
	public void RequestCharaCraftPutOn(int craftID, int craftRegDate, int charaID, int charaRegDate, int slot)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON );
		arg.modifyField( "craft_id", craftID.ToString() );
        arg.modifyField( "craft_reg_date", craftRegDate.ToString() );
        // The character is identified by the same pair of id and registration date that is used
        // for the craft.
        arg.modifyField( "chara_id", charaID.ToString() );
		arg.modifyField( "chara_reg_date", charaRegDate.ToString() );
		arg.modifyField( "slot", slot.ToString() );
		
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 武器装着が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_PUT_ON:
				{
					UpdateCraftData(obj as MsgCharaCraftPutOn);
					break;
				}
			}
		}
		
		// Listeners are notified after the update, and also for unsuccessful replies, so they must
		// check the message's isSuccess before reading Craft.
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 武器装着が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 武器装着情報をアップデート
	/// </summary>
	private void UpdateCraftData(MsgCharaCraftPutOn msg)
	{
		mCraft = msg.craft.Clone();
	}
}
