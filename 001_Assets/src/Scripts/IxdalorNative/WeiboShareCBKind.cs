// What the native weibo side reports about a share (EventManager.OnShare): authorization failed or done, the
// send refused for want of authorization (two native paths), a send started (two native paths), failed or done.
public enum WeiboShareCBKind
{
	AUTH_ERROR = 0,
	AUTH_FINISH = 1,
	SEND_ATUH_ERROR_1 = 2,
	SEND_AUTH_ERROR_2 = 3,
	SEND_START_1 = 4,
	SEND_START_2 = 5,
	SEND_ERROR = 6,
	SEND_FINISH = 7,
}
