/*
 * Two proxies fetch crafts: one gets those deployed on a character (three slots) and the other
 * those in the bag (thirty slots). Each also fetches dictionary and resource tables. On a
 * successful reply, each proxy rebuilds its slot array from cloned craft entries, sets icon names
 * from resource key "0", and replaces its dictionaries. Listeners are notified either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvCharaCraftDataProxy : NvProxy
{
	/// <summary>
	/// Indexed by chara_slot - 1: slot 1 is index 0.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData[] mCraftOnField = new NvPlayerData.NvCraftAttrData[3];
	
	protected Dictionary<string, DictItem> mCraftDict = new Dictionary<string, DictItem>();
	protected Dictionary<string, Dictionary<string, CommonRes>> mCraftRes = new Dictionary<string, Dictionary<string, CommonRes>>();

	public NvPlayerData.NvCraftAttrData[] CraftOnField
	{
		get { return mCraftOnField;}
	}
	
	public Dictionary<string, DictItem> CraftDict
	{
		get { return mCraftDict;}
	}

	public Dictionary<string, Dictionary<string, CommonRes>> CraftRes
	{
		get { return mCraftRes;}
	}

	public void RequestCharaCraftData(int charaId, int regDate)
	{
		NetworkUtils.NetworkArgument netArg;
		// The argument for this command is fetched first, and its fields are set before the
		// command is posted.
		netArg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFTED_LIST);
		netArg.modifyField("chara_id", charaId.ToString());
		netArg.modifyField("reg_date", regDate.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFTED_LIST,
		                                          netArg,
		                                          new NetworkUtils.NetworkGenericCallback(OnOk),
		                                          new NetworkUtils.NetworkGenericErrorCallback(OnFailed), false);	
	}
	
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if(msg.isSuccess)
		{	
			switch ((NetworkUtils.ENetworkCmd)msgId)
			{			
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFTED_LIST:
				UpdateDeploying(obj as MsgCharaCraftedList);
				UpdateDict_Res(obj as MsgCharaCraftedList);
				break;
			}
		}
		NotifySuccess(msgId, obj, userObj);
	}
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	/// <summary>
	/// Clears every slot first, so slots missing from the reply end up null. chara_slot must be 1
	/// to 3; for example, slot 3 lands at index 2.
	/// </summary>
	private void UpdateDeploying(MsgCharaCraftedList msg)
	{
		for (int i=0; i<mCraftOnField.Length; i++)
		{
			mCraftOnField[i] = null;
		}

		foreach(NvPlayerData.NvCraftAttrData attr in msg.craft_list)
		{
			NvPlayerData.NvCraftAttrData craftData = new NvPlayerData.NvCraftAttrData();
			craftData = attr.Clone();
			
			CommonRes icon = msg.GetCommRes(attr.craft_id.ToString(), "0");
			if( icon != null )
			{
				craftData.iconName = icon.res_filename;
			}
			
			mCraftOnField[craftData.chara_slot-1] = craftData;

		}
	}

	/// <summary>
	/// Refills the existing dictionaries, so references handed out by CraftDict and CraftRes stay
	/// valid. The inner resource dictionaries are shared with the message, not copied.
	/// </summary>
	private void UpdateDict_Res(MsgCharaCraftedList msg)
	{
		mCraftDict.Clear();
		foreach (KeyValuePair<string, DictItem> pair in msg.dict)
		{
			mCraftDict.Add(pair.Key, pair.Value);
		}
		
		mCraftRes.Clear();
		foreach(KeyValuePair<string, Dictionary<string, CommonRes>> pair in msg.resource)
		{
			mCraftRes.Add(pair.Key, pair.Value);
		}
	}
}

public class NvCharaCraftListinBagProxy : NvProxy
{
	/// <summary>
	/// Filled in list order, so the bag holds at most 30 crafts.
	/// </summary>
	protected NvPlayerData.NvCraftAttrData[] mCraftInBag = new NvPlayerData.NvCraftAttrData[30];

	protected Dictionary<string, DictItem> mCraftDict = new Dictionary<string, DictItem>();
	protected Dictionary<string, Dictionary<string, CommonRes>> mCraftRes = new Dictionary<string, Dictionary<string, CommonRes>>();

	public NvPlayerData.NvCraftAttrData[] CraftInBag
	{
		get { return mCraftInBag;}
	}
	
	public Dictionary<string, DictItem> CraftDict
	{
		get { return mCraftDict;}
	}
	
	public Dictionary<string, Dictionary<string, CommonRes>> CraftRes
	{
		get { return mCraftRes;}
	}

	public void RequestCharaCraftListinBag()
	{
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_LIST_INBAG,
		                                           new NetworkUtils.NetworkGenericCallback(OnOk),
		                                           new NetworkUtils.NetworkGenericErrorCallback(OnFailed));	
	}
	
	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if(msg.isSuccess)
		{	
			switch ((NetworkUtils.ENetworkCmd)msgId)
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CRAFT_LIST_INBAG:
				UpdateBag(obj as MsgCharaCraftListinBag);
				UpdateDict_Res(obj as MsgCharaCraftListinBag);
				break;
			}
		}
		
		NotifySuccess(msgId, obj, userObj);
	}
	
	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	/// <summary>
	/// Clears all slots, then fills indices 0 to Count - 1 in list order; craft_list must hold no
	/// more than 30 entries.
	/// </summary>
	private void UpdateBag(MsgCharaCraftListinBag msg)
	{
		for (int i=0; i<mCraftInBag.Length; i++)
		{
			mCraftInBag[i] = null;
		}

		for (int i=0; i<msg.craft_list.Count; i++)
		{		
			NvPlayerData.NvCraftAttrData craftData = new NvPlayerData.NvCraftAttrData();
			craftData = msg.craft_list[i].Clone();
			
			CommonRes icon = msg.GetCommRes(msg.craft_list[i].craft_id.ToString(), "0");
			if( icon != null )
			{
				craftData.iconName = icon.res_filename;	
			}
		
			mCraftInBag[i] = craftData;
		}
	}
	
	/// <summary>
	/// Same refill as the deployed-craft proxy: the dictionary objects are kept and their contents
	/// replaced.
	/// </summary>
	private void UpdateDict_Res(MsgCharaCraftListinBag msg)
	{
		mCraftDict.Clear();
		foreach (KeyValuePair<string, DictItem> pair in msg.dict)
		{
			mCraftDict.Add(pair.Key, pair.Value);
		}
		
		mCraftRes.Clear();
		foreach(KeyValuePair<string, Dictionary<string, CommonRes>> pair in msg.resource)
		{
			mCraftRes.Add(pair.Key, pair.Value);
		}
	}
}
