/*
 * Fetches guild village technology data from the server and caches it for the UI. The three
 * request methods post commands whose replies all come back to OnOk or OnError, which branch on
 * the message id. A successful reply is copied into one of three cached data objects before the
 * registered callback runs, so a callback can read fresh data. A reply whose success flag is not 1
 * goes to OnError, which logs it and fires the matching failure callback. CloseEndCallback drops
 * the dialog and all callbacks.
 */
using UnityEngine;

public class NvUnionVillageTechnologyController : NvUnionVillageBaseController
{
	/// <summary>
	/// Rebuilt from scratch on each main-data reply; it holds the full technology list and the
	/// guild level.
	/// </summary>
	public TechnologyListData m_MainData = new TechnologyListData();
	/// <summary>
	/// Filled by a donate-data reply and later patched in place by each donate reply, so it
	/// reflects the latest donation without a refetch.
	/// </summary>
	public TechnologydDonateData m_DonateData = new TechnologydDonateData();
	public TechnologyDonateBackData m_DonateBackData = new TechnologyDonateBackData();

	/// <summary>
	/// Listeners are set from outside and cleared in CloseEndCallback. Donate-data and donate
	/// replies both use the donate callbacks, so a listener must check msgId to tell them apart.
	/// </summary>
	public OnNetworkCallBack m_MainDataNetworkCallBackOK = null;
	public OnNetworkCallBack m_MainDataNetworkCallBackFail = null;
	public OnNetworkCallBack m_DonateDataNetworkCallBackOK = null;
	public OnNetworkCallBack m_DonateDataNetworkCallBackFail = null;

	public delegate void OnNetworkCallBack(uint msgId);
	
	protected override string currSceneName
	{
		get{ return "Scene_UnionTechnology";}
	}
	
	protected override string currSceneRootName
	{
		get{ return "ViliageTechnology";}
	}
	
	public void RequestTechnologyMainData(int guild_id)
	{
		NetworkUtils.NetworkArgument networkArgument = new NetworkUtils.NetworkArgument();
		networkArgument.addField("guild_id",guild_id.ToString());
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_MAINDATA, networkArgument,
		                                           OnOk,OnError,false);
	}
	
	public void RequestTechnologyDonateData(int guild_id,int science_id)
	{
		NetworkUtils.NetworkArgument networkArgument = new NetworkUtils.NetworkArgument();
		networkArgument.addField("guild_id",guild_id.ToString());
		networkArgument.addField("science_id",science_id.ToString());
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATEDATA, networkArgument,
		                                           OnOk,OnError,false);
	}
	
	public void RequestDonate(int guild_id,int science_id,string material_id,string amount)
	{
		NetworkUtils.NetworkArgument networkArgument = new NetworkUtils.NetworkArgument();
		networkArgument.addField("guild_id",guild_id.ToString());
		networkArgument.addField("science_id",science_id.ToString());
		// Material id and amount are sent exactly as the caller passes them; nothing here checks
		// them.
		networkArgument.addField("material_id",material_id);
		networkArgument.addField("amount",amount);		
		
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATE, networkArgument,
		                                           OnOk,OnError,false);
	}
	
	// 正常回调函数
	public void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		// Any success value other than 1 takes the failure path, so one listener handles both
		// server-reported and transport failures.
		if (msg.success == 1)
		{	
			// Data is processed before the callback fires, so listeners always see the updated
			// cache.
			switch((NetworkUtils.ENetworkCmd)msgId)
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_MAINDATA:
				ProcessVillageTechnologyListData(msg as MsgTechnologyListData);
				if(m_MainDataNetworkCallBackOK != null)
				{
					m_MainDataNetworkCallBackOK(msgId);
				}
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATEDATA:
				ProcessVillageDonateData(msg as MsgTechnologyDonateData);
				if(m_DonateDataNetworkCallBackOK != null)
				{
					m_DonateDataNetworkCallBackOK(msgId);
				}
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATE:
				ProcessVillageDonateBack(msg as MsgTechnologyDonateBack);
				if(m_DonateDataNetworkCallBackOK != null)
				{
					m_DonateDataNetworkCallBackOK(msgId);
				}
				break;
			// Ids outside the three technology commands are logged, and no callback fires.
			default:
				Utility.DebugLogWarning("NvUnionVillageTechnologyController recieve Error Msg ID :" + msgId);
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
		// Unknown ids fall through with no callback, only the log line above.
		switch((NetworkUtils.ENetworkCmd)msgId)
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_MAINDATA:
			if(m_MainDataNetworkCallBackFail != null)
			{
				m_MainDataNetworkCallBackFail(msgId);
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATEDATA:
			if(m_DonateDataNetworkCallBackFail != null)
			{
				m_DonateDataNetworkCallBackFail(msgId);
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATE:
			if(m_DonateDataNetworkCallBackFail != null)
			{
				m_DonateDataNetworkCallBackFail(msgId);
			}
			break;
		}
	}
	
	void ProcessVillageTechnologyListData(MsgTechnologyListData msg)
	{
		m_MainData.sm_lv = msg.sm_lv;
		// Clearing first means a reply with an empty science_list leaves an empty list rather than
		// stale entries.
		m_MainData.science_list.Clear();
		foreach (MsgTechnologyItem msgItem in msg.science_list) 
		{
			TechnologyItemData item = new TechnologyItemData();
			// Name and description come from the reply's own dictionary, keyed by science id.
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
			// Any positive flag counts as max level, for example 2 gives true while 0 or a
			// negative value gives false.
			if( msgItem.is_max_lv > 0)
			{
				item.is_max_lv = true;
			}
			else
			{
				item.is_max_lv = false;
			}
			m_MainData.science_list.Add(item);
		}
	}
	
	void ProcessVillageDonateData(MsgTechnologyDonateData msg)
	{
		// The existing science_info object is updated field by field rather than replaced, so code
		// holding a reference to it sees the change.
		m_DonateData.science_info.item_name = msg.GetDictName(msg.science_info.science_id);
		m_DonateData.science_info.item_disc = msg.GetDictDesc(msg.science_info.science_id);
		m_DonateData.science_info.science_lv = msg.science_info.science_lv;
		m_DonateData.science_info.require_sm_lv = msg.science_info.require_sm_lv;
		m_DonateData.science_info.max_exp = msg.science_info.max_exp;
		m_DonateData.science_info.science_exp = msg.science_info.science_exp;
		m_DonateData.science_info.min_exp = msg.science_info.min_exp;
		m_DonateData.science_info.science_id = msg.science_info.science_id;
		m_DonateData.science_info.science_type = msg.science_info.science_type;
		
		m_DonateData.material_list.Clear();
		foreach (MsgMaterialListItem msgItem in msg.material_list) 
		{
			MaterialListItemData item = new MaterialListItemData();
			
			item.material_id = msgItem.material_id;
			item.amount = msgItem.amount;
			item.material_name = msg.GetDictName(msgItem.material_id);
			item.material_disc = msg.GetDictDesc(msgItem.material_id);
			// The icon is set only when a common resource exists for this material id; otherwise
			// material_icon keeps the value a fresh item starts with.
			CommonRes res = msg.GetCommRes(msgItem.material_id.ToString(),"0");
			if(res != null)
			{
				item.material_icon = res.res_filename;
			}
			
			m_DonateData.material_list.Add(item);
		}
		// Unlike the main-data reply, next_lv_need is read from the message root here, not from
		// the item.
		m_DonateData.sm_lv = msg.sm_lv;
		m_DonateData.next_lv_need = msg.next_lv_need;
		if( msg.is_max_lv > 0)
		{
			m_DonateData.is_max_lv = true;
		}
		else
		{
			m_DonateData.is_max_lv = false;
		}
	}
	
	void ProcessVillageDonateBack(MsgTechnologyDonateBack msg)
	{
		// Only level, experience bounds, next-level need, guild level and the max flag are copied;
		// name, description and type stay as the last donate-data reply left them.
		m_DonateBackData.science_info.science_lv = msg.science_info.science_lv;
		m_DonateBackData.science_info.science_exp = msg.science_info.science_exp;
		m_DonateBackData.science_info.min_exp = msg.science_info.min_exp;
		m_DonateBackData.science_info.max_exp = msg.science_info.max_exp;
		m_DonateBackData.next_lv_need = msg.next_lv_need;
		m_DonateBackData.sm_lv = msg.sm_lv;
		if( msg.is_max_lv > 0)
		{
			m_DonateBackData.is_max_lv = true;
		}
		else
		{
			m_DonateBackData.is_max_lv = false;
		}

		// The same values are mirrored into m_DonateData so the donate view shows the
		// post-donation state before any new donate-data request.
		m_DonateData.science_info.science_lv = msg.science_info.science_lv;
		m_DonateData.science_info.science_exp = msg.science_info.science_exp;
		m_DonateData.science_info.min_exp = msg.science_info.min_exp;
		m_DonateData.science_info.max_exp = msg.science_info.max_exp;
		m_DonateData.next_lv_need = msg.next_lv_need;
		m_DonateData.sm_lv = msg.sm_lv;
		if( msg.is_max_lv > 0)
		{
			m_DonateData.is_max_lv = true;
		}
		else
		{
			m_DonateData.is_max_lv = false;
		}
	}	
	
	public override void CloseEndCallback()
	{
		// The base cleanup runs first. After that the dialog and every callback are nulled, so a
		// reopened scene must register its listeners again, and late replies fire no callback.
		base.CloseEndCallback();
		
		m_Dlg = null;
		
		m_MainDataNetworkCallBackOK = null;
		m_MainDataNetworkCallBackFail = null;
		m_DonateDataNetworkCallBackOK = null;
		m_DonateDataNetworkCallBackFail = null;
	}
}
