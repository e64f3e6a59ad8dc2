// Reply of sending a chat message (commitChat): the message as the server recorded it.
public class MsgChatSendInfo : MsgBase
{
	public ChatRecordCell chat;
}
