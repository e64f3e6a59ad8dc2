// Network command ids the chat window posts (the values of NetworkUtils.ENetworkCmd).
public enum NVNetCommandInfo
{
	GET_PLAYER_ID = 14008,			// eNC_MSG_SEARCH_BY_ID
	SEND_CHAT = 130001,				// eNC_MSG_CHAT_COMMIT
	GET_CHAT_RECORD = 130002,		// eNC_MSG_CHAT_GET_MSG
}
