using UnityEngine;

// The union village's statue area (NvVillageStatueDlg, in NvVillageStatueCtr.cs): opened from the village map like
// the other buildings (Open, its own scene added to the village). It asks the statue's board (152001: the statue's
// level and experience, the three kinds of visit with their costs and gains, the rewards at half and at full
// experience) for the dialog's OnUpdateInfo, and visits (worships) the statue (152002, the VisitType's number),
// after which the dialog's OnVisitEnd asks the board again. The coins and gold a visit costs come back with the
// reply's owner (the network layer applies it to the player).
public class NvUnionVillageStatueController : NvUnionVillageBaseController
{
	protected override string currSceneName
	{
		get { return "Scene_UnionStatue"; }
	}

	protected override string currSceneRootName
	{
		get { return "VillageStatue"; }
	}

	public void SendRequestStatue(int guild_id)
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", guild_id.ToString());

		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_STATUESVISIT, arg,
			new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), false);
	}

	public void SendRequestVisit(int guild_id, NvVillageStatueDlg.VisitType type)
	{
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		arg.addField("guild_id", guild_id.ToString());
		arg.addField("type", ((int)type).ToString());

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
		NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_STATUESVISIT_VISIT, arg,
			new NetworkUtils.NetworkGenericCallback(OnOk), new NetworkUtils.NetworkGenericErrorCallback(OnError), false);
	}

	public void OnOk(uint msgId, object obj, object userObj)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

		MsgBase msg = obj as MsgBase;
		NvVillageStatueDlg dlg = m_Dlg as NvVillageStatueDlg;
		if (msg == null || msg.success != 1 || dlg == null)
		{
			// a refused request: the network layer has shown the server's message
			return;
		}

		switch ((NetworkUtils.ENetworkCmd)msgId)
		{
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_STATUESVISIT:
				dlg.OnUpdateInfo(msg as MsgUnionStatue);
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_STATUESVISIT_VISIT:
				dlg.OnVisitEnd(msg as MsgUnionStatueVisitAction);
				break;
			default:
				Utility.DebugLogWarning("NvUnionVillageStatueController recieve Error Msg ID :" + msgId);
				break;
		}
	}

	public void OnError(uint msgId, object obj, object userObj)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
		Utility.DebugLogError(msgId + " Failed:");
	}

	public override void CloseEndCallback()
	{
		base.CloseEndCallback();

		m_Dlg = null;
	}
}
