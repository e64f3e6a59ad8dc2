// Title and text of an error message of the game server (MsgError.err.message).
public class ErrorMsgBody
{
	/// <summary>
	/// The title heads the error shown. message holds its text.
	/// </summary>
	public string title;
	public string message;
}
