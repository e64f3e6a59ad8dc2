// Error codes of the world server that NvNetworkMsgRoutine handles before any request's own callback.
public enum EWorldError
{
	SESSION_ID_NOT_FOUND = 720043,		// the session is gone: NvGame.ForceBackToTitle shows the server's message and returns to the title
}
