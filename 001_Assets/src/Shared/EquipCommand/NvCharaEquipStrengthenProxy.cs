/*
 * Asks the server to strengthen an equipment item and keeps the resulting item, the character
 * data, the cost rate and any error. The request saves its type for use when the reply arrives. On
 * success, OnOk clones the item, sets its icon and, for type 0, refreshes the current player; it
 * then stores the character with its dictionary name. On failure it copies the code and text from
 * the MsgError. Listeners are notified either way, so they should check isSuccess or ErrorCode.
 */
using NetworkUtils;

/// <summary>
/// 装備強化専用 プロキシ
/// </summary>
public class NvCharaEquipStrengthenProxy : NvProxy
{
	/// <summary>
	/// Written from each reply's isSuccess; it is false before any reply arrives.
	/// </summary>
	public bool isSuccess;
    private double _rate = 0f;
	/// <summary>
	/// Both data fields start as empty objects, so EquipData and CharaData are not null before the
	/// first reply.
	/// </summary>
	protected NvPlayerData.NvEquipAttrData mEquipData = new NvPlayerData.NvEquipAttrData();
	protected NvPlayerData.NvCharaAttrData mCharaData = new NvPlayerData.NvCharaAttrData();

    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaEquipStrengthenProxy() : base() {}
	
	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>装備品情報</summary>
	public NvPlayerData.NvEquipAttrData EquipData 
	{
		get {	return mEquipData; }
	}
	
    /// <summary>キャラ情報</summary>
    public NvPlayerData.NvCharaAttrData CharaData 
	{
        get { return mCharaData; }
	}
	
    /// <summary>コスト補正</summary>
    public double CostRate
    { 
        get { return _rate ; }
    }

	/// <summary>エラーコード</summary>
    public int ErrorCode = -1;

    /// <summary>エラーメッセージ</summary>
    public string ErrorMsg = string.Empty;

    /// <summary>
    /// Set by each request and read by UpdateEquipData when the reply arrives.
    /// </summary>
    private int _type = -1;

    /// <summary>
	/// 装備強化を要求
	/// </summary>
	public void RequestCharaEquipStrengthen(int equipID, int equipRegDate, int type, bool suppressSystemError = false)
	{
		_type = type;

        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_STRENGTHEN );
        arg.modifyField( "equip_id", equipID.ToString());
        arg.modifyField( "reg_date", equipRegDate.ToString() );
		arg.modifyField( "type", type.ToString() );
        // The d field carries the same value as type.
        arg.modifyField( "d", type.ToString());

		// suppressSystemError is forwarded as postCommand's last argument, where the other
		// equipment commands pass false.
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_STRENGTHEN,
            arg,
            OnOk,
            OnFailed,
			suppressSystemError
        );
	}
	
	/// <summary>
	/// 装備強化が成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;
        isSuccess = msg_result.isSuccess;
		
		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;
			
			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_STRENGTHEN:
				{
					UpdateEquipData(obj as MsgCharaEquipStrengthen);
                    // Runs after UpdateEquipData on the same message.
                    UpdataCharaData(obj as MsgCharaEquipStrengthen);
					break;
				}
			}
		}
        else
        {
            // An unsuccessful reply is cast to MsgError. ErrorCode and ErrorMsg are only written
            // here, so a later success does not reset them.
            MsgError errorMessage = (MsgError)obj;
            ErrorCode = errorMessage.err.code;
            ErrorMsg = errorMessage.err.message.message;
        }
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 装備強化が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 装備情報をアップデート
	/// </summary>
	private void UpdateEquipData(MsgCharaEquipStrengthen msg)
	{
        _rate = msg.rate;
		mEquipData = msg.equip.Clone(); 

        // Resource "0" for the equip id supplies the icon. When it is missing, the clone keeps its
        // iconName.
        CommonRes iconRes = msg.GetCommRes(msg.equip.equip_id.ToString(),"0");
        if (iconRes != null)
        {
            mEquipData.iconName = iconRes.res_filename;
        }
		
		// type 0 の場合はプレイヤーのステータスを更新
		if (_type == 0)
		{
			NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(msg.equip.owner);
		}
	}
    
    /// <summary>
    /// キャラステ必要な情報のみアップデート
    /// </summary>
    private void UpdataCharaData(MsgCharaEquipStrengthen msg)
    {
        // No Clone call is made here, unlike for the equipment. The name is then filled from the
        // message's dictionary using chara_id.
        mCharaData = msg.chara;

        mCharaData.charaName = msg.GetDictName(msg.chara.chara_id);
    }

}
