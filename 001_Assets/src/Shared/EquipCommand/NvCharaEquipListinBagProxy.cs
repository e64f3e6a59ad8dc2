/*
 * Fetches the equipment held in the bag and caches it with the reply's dictionary and resource
 * tables. RequestCharaEquipListinBag posts the command with no arguments. On success, OnOk refills
 * the 30-entry mEquipinBag array in reply order, then replaces mEquipDict and mEquipRes. Listeners
 * are notified afterwards, and for unsuccessful replies as well.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkUtils;

/// <summary>
/// 外装入手専用 プロキシ
/// </summary>
public class NvCharaEquipListinBagProxy : NvProxy
{
	/// <summary>バック</summary>
    protected NvPlayerData.NvEquipAttrData[] mEquipinBag = new NvPlayerData.NvEquipAttrData[30];

    /// <summary>辞書</summary>
    protected Dictionary<string, DictItem> mEquipDict = new Dictionary<string, DictItem>();

    /// <summary>辞書</summary>
    protected Dictionary<string, Dictionary<string, CommonRes>> mEquipRes = new Dictionary<string, Dictionary<string, CommonRes>>();

		
    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaEquipListinBagProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>装備</summary>
	public NvPlayerData.NvEquipAttrData[] EquipinBag { get { return mEquipinBag; } }

    /// <summary>辞書1</summary>
    public Dictionary<string, DictItem> EquipDict { get { return mEquipDict; } }

    /// <summary>辞書2</summary>
    public Dictionary<string, Dictionary<string, CommonRes>> EquipRes { get { return mEquipRes; } }

    /// <summary>
	/// 外装データを要求
	/// </summary>
	public void RequestCharaEquipListinBag()
	{
		// No NetworkArgument is built for this command. The postCommand overload used here takes
		// only the command and the two callbacks.
		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_LIST_INBAG,
            OnOk,
            OnFailed
        );
	}
	
    /// <summary>
	/// 外装データが成功
	/// </summary>
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg_result = (MsgBase)obj;

		if (msg_result.isSuccess)
		{
			NetworkUtils.ENetworkCmd cmd = (NetworkUtils.ENetworkCmd)msgId;

			switch (cmd)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIP_LIST_INBAG:
				{
					UpdateBag(obj as MsgCharaEquipListinBag);
                    UpdateDict_Res(obj as MsgCharaEquipListinBag);
					break;
				}
			}
		}
		
		NotifySuccess(msgId, obj, userObj);
	}

	/// <summary>
	/// 外装データが失敗
	/// </summary>
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}
	
	/// <summary>
	/// 外装データを更新
	/// </summary>
	private void UpdateBag(MsgCharaEquipListinBag msg)
	{
        // Every entry is cleared first, so a smaller bag leaves null entries at the end. For
        // example, 5 items fill indices 0 to 4 and indices 5 to 29 stay null.
        for (int i = 0; i < mEquipinBag.Length; i++)
        {
            mEquipinBag[i] = null;
        }

        for(int i = 0; i < msg.equip_list.Count; i++ )
        {
            NvPlayerData.NvEquipAttrData equip = new NvPlayerData.NvEquipAttrData();

            equip = msg.equip_list[i].Clone();

            // Resource "0" for the equip id supplies the icon. If it is missing, the clone keeps
            // its own iconName.
            CommonRes iconRes = msg.GetCommRes(msg.equip_list[i].equip_id.ToString(),"0");
            if (iconRes != null)
            {
                equip.iconName = iconRes.res_filename;
            }

            // Items keep the order of equip_list. More than 30 items would index past the array
            // and throw IndexOutOfRangeException.
            mEquipinBag[i] = equip;
        }
        
	}
	
    /// <summary>
    /// 辞書,リソースを更新
    /// </summary>
    private void UpdateDict_Res(MsgCharaEquipListinBag msg)
    {
        // Cleared before refilling, because Add throws on a key that is already present.
        mEquipDict.Clear();
        foreach (KeyValuePair<string, DictItem> dict in msg.dict)
        {
            mEquipDict.Add(dict.Key, dict.Value);
        }

        mEquipRes.Clear();
        foreach (KeyValuePair<string, Dictionary<string, CommonRes>> res in msg.resource)
        {
            // The inner resource dictionaries are stored as references shared with the message.
            mEquipRes.Add(res.Key, res.Value);
        }
    }

}
