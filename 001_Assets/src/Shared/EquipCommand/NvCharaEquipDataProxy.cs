/*
 * Fetches the items a character has equipped and caches them with the reply's dictionary and
 * resource tables. RequestCharaEquipData posts the character id and registration date. On a
 * successful reply, OnOk first rebuilds the four-slot mEquipOnField array, placing each item by
 * its equip_type. It then replaces mEquipDict and mEquipRes with the message's contents, and
 * finally notifies listeners. Each success discards the previous cache, so the properties describe
 * only the last successful reply.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkUtils;

/// <summary>
/// 外装入手専用 プロキシ
/// </summary>
public class NvCharaEquipDataProxy : NvProxy
{
	/// <summary>装備</summary>
    protected NvPlayerData.NvEquipAttrData[] mEquipOnField = new NvPlayerData.NvEquipAttrData[4];

    /// <summary>辞書</summary>
    protected Dictionary<string, DictItem> mEquipDict = new Dictionary<string, DictItem>();

    /// <summary>辞書</summary>
    protected Dictionary<string, Dictionary<string, CommonRes>> mEquipRes = new Dictionary<string, Dictionary<string, CommonRes>>();

    /// <summary>
	/// コンストラクタ
	/// </summary>
	public NvCharaEquipDataProxy() : base() {}

	// ========================================================================
	// 取得
	// ========================================================================
	/// <summary>装備</summary>
	public NvPlayerData.NvEquipAttrData[] EquipOnField { get { return mEquipOnField; } }

    /// <summary>辞書</summary>
    public Dictionary<string, DictItem> EquipDict { get { return mEquipDict; } }

    /// <summary>辞書</summary>
    public Dictionary<string, Dictionary<string, CommonRes>> EquipRes { get { return mEquipRes; } }

    /// <summary>
	/// 外装データを要求
	/// </summary>
	public void RequestCharaEquipData(int charaId, int regDate)
	{
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument( (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIPED_LIST );
        arg.modifyField( "chara_id", charaId.ToString() );
        arg.modifyField( "reg_date", regDate.ToString() );

		NvNetworkHandler.getInstance().postCommand(
            (uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIPED_LIST,
            arg,
            OnOk,
            OnFailed,
			false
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
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_EQUIPED_LIST:
				{
					UpdateDeploying(obj as MsgCharaEquipedList);
					// Runs after UpdateDeploying on the same message, and clears and refills both
					// tables.
					UpdateDict_Res(obj as MsgCharaEquipedList);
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
	private void UpdateDeploying(MsgCharaEquipedList msg)
	{
        // Clears every slot first, so a slot with no item in the reply reads null instead of
        // keeping an item from an earlier reply.
        for (int i=0; i<mEquipOnField.Length; i++)
        {
            mEquipOnField[i] = null;
        }
		
		foreach (NvPlayerData.NvEquipAttrData item in msg.equip_list)
		{
            NvPlayerData.NvEquipAttrData equip = new NvPlayerData.NvEquipAttrData();

            equip = item.Clone();

            // Takes resource "0" for the equip id as the icon. Without one, iconName stays as
            // cloned.
            CommonRes iconRes = msg.GetCommRes(item.equip_id.ToString(),"0");
            if (iconRes != null)
            {
                equip.iconName = iconRes.res_filename;
            }

            // equip_type is counted from 1, so type 1 goes to index 0 and type 4 to index 3. A
            // type outside 1 to 4 throws IndexOutOfRangeException, and when two items share a type
            // only the later one is kept.
            mEquipOnField[equip.equip_type - 1] = equip;
		}
	}
	
    /// <summary>
    /// 辞書,リソースを更新
    /// </summary>
    private void UpdateDict_Res(MsgCharaEquipedList msg)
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
            // The inner resource dictionaries are added as references, so the cache shares them
            // with the message.
            mEquipRes.Add(res.Key, res.Value);
        }
    }
}
