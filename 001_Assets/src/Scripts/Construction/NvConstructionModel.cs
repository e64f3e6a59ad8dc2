/*
 * Builds and sends the construction and quest requests to the server. Each request fetches the
 * argument template for its message id, fills the building or quest fields in as strings and sends
 * it through the base model. The methods that return a value read a data slot straight after
 * sending and give null when that slot has no entry or holds another type. Errors from accepting
 * or finishing a quest with particular codes cause the quest list to be requested again.
 */
using NetworkUtils;

public class NvConstructionModel : ModelBase
{
	public MsgGetBldgList requestBuildinglist(uint playerid)
	{
		// Sent without arguments; the result is whatever the slot holds once requestNetworkMessage
		// returns.
		requestNetworkMessage(10002u, null);
		MsgGetBldgList _rst = null;
		if (m_dataSlots.ContainsKey("Data_MsgGetBldgList_eNC_MSG_GET_BLDG_LIST"))
		{
			_rst = m_dataSlots["Data_MsgGetBldgList_eNC_MSG_GET_BLDG_LIST"] as MsgGetBldgList;
		}
		return _rst;
	}

	public void requestConstructionDetail(int buildingId, int location)
	{
		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		
		NetworkArgument args = nh.queryNetworkArgument(10005u);
		args.modifyField("bldg_id", buildingId.ToString());
		args.modifyField("location", location.ToString());
		// Returns nothing; any reply is handled by code outside this method.
		this.requestNetworkMessage(10005u, args);
	}

	public MsgBldgConstruct requestConstruct(int buildingId, int location)
	{
		Utility.DebugLog("======> construction: building id = " + buildingId + ", location = " + location);
		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		
		NetworkArgument args = nh.queryNetworkArgument(10001u);
		args.modifyField("bldg_id", buildingId.ToString());
		args.modifyField("location", location.ToString());
		// The slot read below uses a key of its own, separate from the keys used by upgrade and
		// sell, although all three return MsgBldgConstruct.
		this.requestNetworkMessage(10001u, args);
		MsgBldgConstruct _rst = null;
		if (m_dataSlots.ContainsKey("Data_MsgBldgConstruct_eNC_MSG_BLDG_CONSTRUCT"))
		{
			_rst = m_dataSlots["Data_MsgBldgConstruct_eNC_MSG_BLDG_CONSTRUCT"] as MsgBldgConstruct;
		}
		return _rst;
	}

	public MsgBldgConstruct requestConstructionUpgrade(int buildingId, int location)
	{
		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		
		NetworkArgument args = nh.queryNetworkArgument(10003u);
		args.modifyField("bldg_id", buildingId.ToString());
		args.modifyField("location", location.ToString());
		this.requestNetworkMessage(10003u, args);
		MsgBldgConstruct _rst = null;
		if (m_dataSlots.ContainsKey("Data_MsgBldgConstruct_eNC_MSG_BLDG_UPGRADE"))
		{
			_rst = m_dataSlots["Data_MsgBldgConstruct_eNC_MSG_BLDG_UPGRADE"] as MsgBldgConstruct;
		}
		return _rst;
	}

	public MsgBldgConstruct requestConstructionSell(int buildingId, int location)
	{
		NvNetworkHandler nh = NvNetworkHandler.getInstance();
		NetworkArgument args = nh.queryNetworkArgument(10004u);
		args.modifyField("bldg_id", buildingId.ToString());
		args.modifyField("location", location.ToString());
		this.requestNetworkMessage(10004u, args);
		MsgBldgConstruct _rst = null;
		if (m_dataSlots.ContainsKey("Data_MsgBldgConstruct_eNC_MSG_BLDG_SELL"))
		{
			_rst = m_dataSlots["Data_MsgBldgConstruct_eNC_MSG_BLDG_SELL"] as MsgBldgConstruct;
		}
		return _rst;
	}

    public void requestCurAcceptAndAvailQuest()
    {
        Utility.DebugLog("@@@@@@@======> requestCurAcceptAndAvailQuest");
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        NetworkArgument args = nh.queryNetworkArgument(30006u);
        // No fields are set, so the template is sent as it was fetched.
        this.requestNetworkMessage(30006u, args);
    }

    public void requestGiveUpQuest(int questid)
    {
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        NetworkArgument args = nh.queryNetworkArgument(30003u);
        args.modifyField("quest_id", questid.ToString());
        this.requestNetworkMessage(30003u, args);
    }

    public void requestAcceptQuest(int questid)
    {
        Utility.DebugLog("requestAcceptQuest questid: " + questid);
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        NetworkArgument args = nh.queryNetworkArgument(30002u);
        args.modifyField("quest_id", questid.ToString());
        this.requestNetworkMessage(30002u, args);
    }

    public void requestFinishQuest(int questid, MsgQuestItemBase questItem)
    {
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        NetworkArgument args = nh.queryNetworkArgument(30004u);
        args.modifyField("quest_id", questid.ToString());
        NvPlayerDataXChange xchange = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
        // The quest item is stored on the player's data exchange proxy before the request goes
        // out, so it is already there when a reply comes back.
        xchange.LastFinisedQuest = questItem;
        this.requestNetworkMessage(30004u, args);
    }

    public void requestNewDailyQuest(int questid)
    {
        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        NetworkArgument args = nh.queryNetworkArgument(30007u);
        Utility.DebugLog("$$$$$  model requestNewDailyQuest   questid : " + questid);
        args.modifyField("quest_id", questid.ToString());
        // "d" is always sent as "0".
        args.modifyField("d", "0");
        this.requestNetworkMessage(30007u, args);
    }

    /// <summary>
    /// Handles only message ids 30004 (sent by requestFinishQuest) with code 720011 and 30002 (sent
    /// by requestAcceptQuest) with code 720068, asking for the current quest list again; every
    /// other error is ignored here.
    /// </summary>
    protected override void OnMessageErrorImpl(uint msgId, object errMsg, object userObj)
    {
        MsgError m = errMsg as MsgError;
        if(msgId == 30004u)
        {
            if(m.err.code == 720011)
            {
                requestCurAcceptAndAvailQuest();
            }
        }
        else if( msgId == 30002u)
        {
            if(m.err.code == 720068)
            {
                requestCurAcceptAndAvailQuest();
            }
        }
    }


}
