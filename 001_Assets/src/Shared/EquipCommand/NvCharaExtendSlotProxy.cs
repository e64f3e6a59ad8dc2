/*
 * Asks the server to enlarge a slot count and records the coin total it returns.
 * RequestCharaExtendSlot sends type, and sends sign under the field d. On a successful reply, OnOk
 * refreshes mPlayer's base data from msg.owner and stores msg.mcoin before notifying listeners.
 */
using NetworkUtils;

/// <summary>
/// スロット拡大専用 プロキシ
/// </summary>
public class NvCharaExtendSlotProxy : NvProxy
{
    /// <summary>
    /// Zero until a successful reply, after which it holds the latest msg.mcoin.
    /// </summary>
    private int _mCoin = 0;

    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaExtendSlotProxy() : base() {}
	
    /// <summary>所持金</summary>
    public int mCoin
    {
        get { return _mCoin; }
    }

    /// <summary>
    /// スロット拡大（装備）を要求
    /// </summary>
    public void RequestCharaExtendSlot(int type, int sign) 
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EXTEND_SLOT);
        arg.modifyField("type", type.ToString());
        // The sign argument travels under the short key d.
        arg.modifyField("d", sign.ToString());

        NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EXTEND_SLOT,
            arg,
            OnOk,
            OnFailed,
            false);
            
    }

    /// <summary>
    /// スロット拡大（装備）が成功
    /// </summary>
    private void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase msg_result = (MsgBase)obj;

        if (msg_result.isSuccess)
        {
            NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

            switch (cmd)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EXTEND_SLOT:
                {
                    MsgExtendSlot msg = obj as MsgExtendSlot;
                    // The player's base data is refreshed before listeners are notified, so they
                    // see the updated owner.
                    mPlayer.SetBaseData(msg.owner);
                    _mCoin = msg.mcoin;
                    break;
                }
            }
        }

        // Called for unsuccessful replies too; in that case mCoin keeps its previous value.
        NotifySuccess(msgId, obj, userObj);
    }

    /// <summary>
	/// スロット拡大（装備）が失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}  
}
