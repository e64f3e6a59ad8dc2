/*
 * Asks the server to strengthen a craft and keeps the resulting craft, the cost rate and any
 * error. The request saves its type, because UpdateCraftData reads it when the reply arrives. On
 * success, OnOk clones the craft, sets its icon name and, for type 0, refreshes the current
 * player's base data. On failure it copies the code and text out of the MsgError. Listeners are
 * notified in both cases, so they should check isSuccess or ErrorCode.
 */
using NetworkUtils;

/// <summary>
/// 武器強化専用 プロキシ
/// </summary>
public class NvCharaCraftStrengthenProxy : NvProxy
{
	/// <summary>
	/// Written from each reply's isSuccess; it is false before any reply arrives.
	/// </summary>
	public bool isSuccess;
    private double _rate = 0f;
	/// <summary>
	/// Starts as an empty object rather than null, so CraftData is not null before the first reply.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData mCraftData = new NvPlayerData.NvCraftAttrData();
	
    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaCraftStrengthenProxy() : base() {}
	
	/// <summary>武器</summary>
	public NvPlayerData.NvCraftAttrData CraftData 
	{
		get {	return mCraftData; }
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

    private int _type = -1;

    /// <summary>
	/// 武器強化を要求
	/// </summary>
	public void RequestCharaCraftStrengthen(int craftID, int craftRegDate, int type, bool suppressSystemError = false)
	{
		// Saved so that UpdateCraftData can decide, once the reply arrives, whether to refresh the
		// player.
		_type = type;
		
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN );
		arg.modifyField( "craft_id", craftID.ToString() );
        arg.modifyField( "reg_date", craftRegDate.ToString() );
		arg.modifyField( "type", type.ToString() );
        // The d field is sent with the same value as type.
        arg.modifyField( "d", type.ToString());

		// suppressSystemError is passed straight through, where the other craft commands pass
		// false.
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN,
            arg,
            OnOk,
            OnFailed,
			suppressSystemError
        );
	}
	
	/// <summary>
	/// 武器強化が成功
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
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_STRENGTHEN:
				{
					UpdateCraftData(obj as MsgCharaCraftStrengthen);
					break;
				}
			}
		}
        else
        {
            // An unsuccessful reply is cast to MsgError. ErrorCode and ErrorMsg are written only
            // here and are not reset on success, so values from an earlier failure stay until the
            // next failure.
            MsgError errorMessage = (MsgError)obj;
            ErrorCode = errorMessage.err.code;
            ErrorMsg = errorMessage.err.message.message;
        }
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	/// <summary>
	/// 武器強化が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 武器強化情報をアップデート
	/// </summary>
	private void UpdateCraftData(MsgCharaCraftStrengthen msg)
	{
        _rate = msg.rate;
		mCraftData = msg.craft.Clone(); 

        // Looks up resource "0" for the craft id. When none is found, the cloned craft keeps the
        // iconName it came with.
        CommonRes iconRes = msg.GetCommRes(msg.craft.craft_id.ToString(),"0");
        if (iconRes != null)
        {
            mCraftData.iconName = iconRes.res_filename;
        }
		
		// type 0 の場合はプレイヤーのステータスを更新
		if (_type == 0)
		{
			NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(msg.craft.owner);
		}
	}
}
