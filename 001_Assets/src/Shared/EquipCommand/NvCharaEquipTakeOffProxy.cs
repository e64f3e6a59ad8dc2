/*
 * Asks the server to take an equipment item off a character and keeps the item it returns.
 * RequestCharaEquipTakeOff names the item and the character each by an id plus a registration
 * date. On a successful reply, OnOk stores the returned item in mEquip before notifying listeners;
 * OnFailed only forwards the error.
 */
using NetworkUtils;

/// <summary>
/// 装備解除専用 プロキシ
/// </summary>
public class NvCharaEquipTakeOffProxy : NvProxy
{
	/// <summary>
	/// Null until a successful take-off reply. Failed replies leave the previous value.
	/// </summary>
	protected NvPlayerData.NvEquipAttrData mEquip = null;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaEquipTakeOffProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>装備</summary>
	public NvPlayerData.NvEquipAttrData Equip { get { return mEquip; } }
	
    /// <summary>
	/// 装備解除を要求
	/// </summary>
	public void RequestCharaEquipTakeOff(int equipID, int equipRegDate, int charaID, int charaRegDate)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_TAKE_OFF );
		arg.modifyField( "equip_id", equipID.ToString() );
        arg.modifyField( "equip_reg_date", equipRegDate.ToString() );
        arg.modifyField( "chara_id", charaID.ToString() );
		// Only the item and the character are sent; no slot is part of this command.
		arg.modifyField( "chara_reg_date", charaRegDate.ToString() );
		
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_TAKE_OFF,
            arg,
            OnOk,
            OnFailed,
			false
        );
	}
	
	/// <summary>
	/// 装備解除が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_TAKE_OFF:
				{
					UpdateTakeOffEquip(obj as MsgCharaEquipTakeOff);
					break;
				}
			}
		}
		
		// Reached for successful and unsuccessful replies alike, after any update.
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 装備解除が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 装備解除情報をアップデート
	/// </summary>
	private void UpdateTakeOffEquip(MsgCharaEquipTakeOff msg)
	{
		// Stored as msg.equip directly, with no Clone call, unlike in the put-on proxy.
		mEquip = msg.equip;
	}
}
