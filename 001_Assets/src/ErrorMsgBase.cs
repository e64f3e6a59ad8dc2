// The "err" part of a refused reply (MsgError): error code, the message to show, the server's debug text and,
// for a client too old to play (720087), where to download the new one.
public class ErrorMsgBase
{
	/// <summary>
	/// The code picks the case. 720087 is the one that carries download_url.
	/// </summary>
	public int code;
	public ErrorMsgBody message;
	public string debug;
	public string download_url;
}
