/*
 * Fetches a guild's village building levels and icons from the server and stores them for the
 * village main view. RequestVillageBuildingData posts the guild id. OnOk checks the reply's
 * success flag, fills m_BuildingData for the building-info command, then fires the OK callback.
 * Failures and unknown commands go to the fail callback. CloseEndCallback clears the callbacks and
 * sets a flag on the scene manager.
 */
using UnityEngine;

/// <summary>
/// Guild level and the four buildings start at level 0 with empty icons until a reply is processed.
/// </summary>
public class UnionBuildingData
{
    public int guild_lv = 0;
    public BuildingItemData shop = new BuildingItemData();
    public BuildingItemData hunteryard = new BuildingItemData();
    public BuildingItemData statue = new BuildingItemData();
    public BuildingItemData science_museum = new BuildingItemData();
}

public class BuildingItemData
{
    public int lv = 0;
    public string icon = System.String.Empty;
}

public class NvUnionVillageMainController : NvUnionVillageBaseController {

    public OnNetworkCallBack m_NetworkCallBackOK;
    public OnNetworkCallBack m_NetworkCallBackFail;
    public UnionBuildingData m_BuildingData = new UnionBuildingData();

    protected override string currSceneName
    {
        get { return "Scene_UnionVillage"; }
    }

    protected override string currSceneRootName 
    {
        get { return "VillageMain"; }
    }

    public void RequestVillageBuildingData(int guild_id)
    {
        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("guild_id", guild_id.ToString());

        NvNetworkHandler nh = NvNetworkHandler.getInstance();
        nh.postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_BUILDINGINFO, arg, new NetworkUtils.NetworkGenericCallback(OnOk),
            new NetworkUtils.NetworkGenericErrorCallback(OnError));
    }

    public void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase msgBase = obj as MsgBase;
        // Only success equal to 1 counts; any other value passes the same arguments to OnError.
        if(msgBase.success == 1)
        {
            NetworkUtils.ENetworkCmd cmdID = (NetworkUtils.ENetworkCmd)msgId;
            switch (cmdID)
            {
                case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_BUILDINGINFO:
                    {
                        ProcessVillageBuildingData(msgBase as MsgUnionBuildingData);
                        if (m_NetworkCallBackOK != null)
                            m_NetworkCallBackOK(msgId);
                        break;
                    }

                // An unexpected command id on a successful reply is reported as a failure.
                default:
                    {
                        Utility.DebugLogWarning("NvUnionVillageMainController recieve Error Msg ID :" + msgId.ToString());
                        if (m_NetworkCallBackFail != null)
                            m_NetworkCallBackFail(msgId);
                        break;
                    }
            }
        }
        else
        {
            OnError(msgId, obj, userObj);
        }
    }
    /// <summary>
    /// Also called from OnOk for unsuccessful replies; it logs the id and reports it to the fail
    /// callback.
    /// </summary>
    public void OnError(uint msgId, object obj, object userObj)
    {
        Utility.DebugLogError(msgId + " Failed:");

        if (m_NetworkCallBackFail != null)
            m_NetworkCallBackFail(msgId);
    }

    /// <summary>
    /// Each of the four buildings takes its level from guild_info and its icon from the reply's
    /// common resource entry. The entry is looked up by the building's resource id as a string,
    /// with "0" as the second argument. When no entry is found, a fixed default icon name is used.
    /// </summary>
    private void ProcessVillageBuildingData(MsgUnionBuildingData msg)
    {
        CommonRes comm_res = null;

        m_BuildingData.guild_lv = msg.guild_info.guild_lv;

        m_BuildingData.shop.lv = msg.guild_info.shop_lv;
        comm_res = msg.GetCommRes(msg.resource_info.shop.ToString(),"0");
        if (comm_res != null)
            m_BuildingData.shop.icon = comm_res.res_filename;
        else
            m_BuildingData.shop.icon = "cangbaoge_1";

        m_BuildingData.hunteryard.lv = msg.guild_info.hy_lv;
        comm_res = msg.GetCommRes(msg.resource_info.hunteryard.ToString(), "0");
        if (comm_res != null)
            m_BuildingData.hunteryard.icon = comm_res.res_filename;
        else
            m_BuildingData.hunteryard.icon = "liechang_1";

        m_BuildingData.science_museum.lv = msg.guild_info.sm_lv;
        comm_res = msg.GetCommRes(msg.resource_info.science_museum.ToString(), "0");
        if (comm_res != null)
            m_BuildingData.science_museum.icon = comm_res.res_filename;
        else
            m_BuildingData.science_museum.icon = "renlianfang_1";

        m_BuildingData.statue.lv = msg.guild_info.statue_lv;
        comm_res = msg.GetCommRes(msg.resource_info.statue.ToString(), "0");
        if (comm_res != null)
            m_BuildingData.statue.icon = comm_res.res_filename;
        else
            m_BuildingData.statue.icon = "diaoxiang_1";

    }

	public override void CloseEndCallback ()
	{
		base.CloseEndCallback();

		m_Dlg = null;
        m_NetworkCallBackOK = null;
        m_NetworkCallBackFail = null;

        SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
        // Runs after base cleanup and after the callbacks are cleared, setting IsPauseToMain on
        // the SceneManager singleton.
        sm.IsPauseToMain = true;
	}

	#region define
	public delegate void OnNetworkCallBack(uint msgId);
    #endregion
}
