using UnityEngine;
using NetworkUtils;

// Opens the game server session (11003 _slg_createSession -> MsgSession): the title scene and the balance
// controller add it to their object, call CreateSession() and wait for mOnSuccess / mOnError. On success mSession
// holds the session id (also kept as NvGame.gSessionToken) and the world servers; on a refused reply the server's
// error is kept in mErrorMsg / m_LastErrorCode.
public class NvCreateSession : MonoBehaviour
{
	public enum E_STATE
	{
		E_IDLE,
		E_WAITING,
		E_SUCCESS,
		E_ERROR,
	}

	public E_STATE meState = E_STATE.E_IDLE;
	public MsgSession mSession = null;
	public MsgError mErrorMsg = null;
	public int m_LastErrorCode = 0;

	public System.Action mOnSuccess;
	public System.Action mOnError;

	public void CreateSession()
	{
		if (meState == E_STATE.E_WAITING)
		{
			return;
		}

		meState = E_STATE.E_WAITING;
		mErrorMsg = null;
		m_LastErrorCode = 0;

		NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_SESSION);
		NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_SESSION, arg,
			new NetworkGenericCallback(OnOk), new NetworkGenericErrorCallback(OnFailed), true);
	}

	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if (msg != null && msg.isSuccess && obj is MsgSession)
		{
			mSession = obj as MsgSession;
			NvGame.gSessionToken = mSession.session_id;
			meState = E_STATE.E_SUCCESS;

			if (mOnSuccess != null)
			{
				mOnSuccess();
			}
		}
		else
		{
			mErrorMsg = obj as MsgError;
			if (mErrorMsg != null && mErrorMsg.err != null)
			{
				m_LastErrorCode = mErrorMsg.err.code;
			}
			SetError();
		}
	}

	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		Utility.DebugLog("NvCreateSession: " + errMessage);
		SetError();
	}

	private void SetError()
	{
		meState = E_STATE.E_ERROR;

		if (mOnError != null)
		{
			mOnError();
		}
	}
}
