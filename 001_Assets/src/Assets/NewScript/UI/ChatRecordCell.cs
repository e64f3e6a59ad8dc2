// One chat message: who sent it (to whom, for a private message), the text, when (unix time), and whether its
// sender may be answered privately (can_chat_flag 0: no).
public class ChatRecordCell
{
	public int sender_id;
	public string nickname;
	public int receiver_id;
	public string receiver_nickname;
	public string message;
	public double reg_date;
	public int can_chat_flag;

	public void Copy(ChatRecordCell other)
	{
		sender_id = other.sender_id;
		nickname = other.nickname;
		receiver_id = other.receiver_id;
		receiver_nickname = other.receiver_nickname;
		message = other.message;
		reg_date = other.reg_date;
		can_chat_flag = other.can_chat_flag;
	}
}
