using System.Collections.Generic;
using UnityEngine;

// The union village's technology hall level-up area (NvVillageTechnologyLvUpDlg): opened from the village map like
// the other buildings (Open, its own scene added to the village), it asks the hall's level-up board (150008: the
// hall level, the village points it has and the level-up costs, the sciences of this and of the next level) into
// m_Data and levels the hall up (150009). The dialog hears the answers through m_NetworkCallBackOK / Fail.
public class NvUnionVillageTechnologyLvUpController : NvUnionVillageBaseController
{
	public TechnologyLvUpData m_Data = new TechnologyLvUpData();

	public OnNetworkCallBack m_NetworkCallBackOK = null;
	public OnNetworkCallBack m_NetworkCallBackFail = null;

	public delegate void OnNetworkCallBack(uint msgId);

	protected override string currSceneName
	{
		get { return "Scene_UnionTechnologyLvUp"; }
	}

	protected override string currSceneRootName
	{
		get { return "ViliageTechnologyLvUp"; }
	}

	public void RequestTechnologyLvUpData(int guild_id)
	{
		NetworkUtils.NetworkArgument networkArgument = new NetworkUtils.NetworkArgument();
		networkArgument.addField("guild_id", guild_id.ToString());
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LVUPDATA, networkArgument,
		                                           OnOk, OnError, false);
	}

	public void RequestTechnologyLvUp(int guild_id)
	{
		NetworkUtils.NetworkArgument networkArgument = new NetworkUtils.NetworkArgument();
		networkArgument.addField("guild_id", guild_id.ToString());
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LEVELUP, networkArgument,
		                                           OnOk, OnError, false);
	}

	public void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if (msg != null && msg.success == 1)
		{
			switch ((NetworkUtils.ENetworkCmd)msgId)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LVUPDATA:
					ProcessTechnologyLvUpData(msg as MsgTechnologyLvUpData);
					if (m_NetworkCallBackOK != null)
					{
						m_NetworkCallBackOK(msgId);
					}
					break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_LEVELUP:
					if (m_NetworkCallBackOK != null)
					{
						m_NetworkCallBackOK(msgId);
					}
					break;
				default:
					Utility.DebugLogWarning("NvUnionVillageTechnologyLvUpController recieve Error Msg ID :" + msgId);
					break;
			}
		}
		else
		{
			OnError(msgId, obj, userObj);
		}
	}

	public void OnError(uint msgId, object obj, object userObj)
	{
		Utility.DebugLogError(msgId + " Failed:");
		if (m_NetworkCallBackFail != null)
		{
			m_NetworkCallBackFail(msgId);
		}
	}

	void ProcessTechnologyLvUpData(MsgTechnologyLvUpData msg)
	{
		m_Data.can_upgrade = msg.can_upgrade > 0;
		m_Data.village_point = msg.village_point;
		m_Data.next_lv_cost = msg.next_lv_cost;
		m_Data.sm_lv = msg.sm_lv;

		// the sciences by hall level: this level's and the next level's
		m_Data.this_lv.Clear();
		m_Data.next_lv.Clear();
		if (msg.sm_lvup_info != null)
		{
			FillLevel(msg, msg.sm_lv, m_Data.this_lv);
			FillLevel(msg, msg.sm_lv + 1, m_Data.next_lv);
		}
	}

	void FillLevel(MsgTechnologyLvUpData msg, int level, List<TechnologyItemData> list)
	{
		List<MsgTechnologyItem> items;
		if (!msg.sm_lvup_info.TryGetValue(level.ToString(), out items) || items == null)
		{
			return;
		}
		foreach (MsgTechnologyItem msgItem in items)
		{
			TechnologyItemData item = new TechnologyItemData();
			item.item_name = msg.GetDictName(msgItem.science_id);
			item.item_disc = msg.GetDictDesc(msgItem.science_id);

			item.buff = msgItem.buff;
			item.next_buff = msgItem.next_buff;
			item.science_lv = msgItem.science_lv;
			item.require_sm_lv = msgItem.require_sm_lv;
			item.next_lv_need = msgItem.next_lv_need;

			item.min_exp = msgItem.min_exp;
			item.max_exp = msgItem.max_exp;
			item.science_exp = msgItem.science_exp;

			item.science_id = msgItem.science_id;
			item.science_type = msgItem.science_type;
			item.is_max_lv = msgItem.is_max_lv > 0;
			list.Add(item);
		}
	}

	public override void CloseEndCallback()
	{
		base.CloseEndCallback();

		m_Dlg = null;

		m_NetworkCallBackOK = null;
		m_NetworkCallBackFail = null;
	}
}
