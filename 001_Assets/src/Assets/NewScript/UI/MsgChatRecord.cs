using System.Collections.Generic;

// Reply of the chat messages (getChatList): the messages of a channel and when to ask again (seconds).
public class MsgChatRecord : MsgBase
{
	// message_type: 1 world, 2 private, 3 union
	public class ChatList
	{
		public int message_type;
		public List<ChatRecordCell> chat_list = new List<ChatRecordCell>();
	}

	public ChatList chat;
	public float next_request_time;
}
