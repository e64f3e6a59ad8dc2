/*
 * Asks the server whether a dungeon is available and records the reply on the player.
 * RequestDungeonAvail posts the command with OnOk and OnFailed as callbacks, and OnOk stores
 * dungeon_avail only for a successful reply to that command.
 */
using NetworkUtils;

public class NvDungeonAvailProxy : NvProxy
{
	public NvDungeonAvailProxy()
	{
	}

    public void RequestDungeonAvail(int dungeon_id)
    {
        NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_DUNGEON_AVAIL);
        // The id is sent as its decimal string.
        arg.modifyField("dungeon_id", dungeon_id.ToString());
        NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_DUNGEON_AVAIL, arg,
            new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));
    }

    private void OnOk(uint msgId, object obj, object userObj)
    {
        MsgBase msg = obj as MsgBase;

        if (msg.isSuccess)
        {
            switch ((ENetworkCmd)msgId)
            {
                case ENetworkCmd.eNC_MSG_DUNGEON_AVAIL:
                    MsgDungeonAvail msgDungeonAvail = obj as MsgDungeonAvail;
                    mPlayer.dungeon_avail = msgDungeonAvail.dungeon_avail;
                    break;
                default:
                    break;
            }
        }

        // This runs even when isSuccess is false, so listeners must check the message themselves.
        NotifySuccess(msgId, obj, userObj);
    }

    private void OnFailed(uint msgId, string errMessage, object userObj)
    {
        NotifyFailed(msgId, errMessage, userObj);
    }
}
