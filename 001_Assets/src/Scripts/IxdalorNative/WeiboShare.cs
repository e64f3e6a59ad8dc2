/*
 * Posts text to Sina or Tencent Weibo through an Android Java singleton and reacts to results that
 * arrive via EventManager.Instance.OnShare. Two flags steer the flow. The share methods set both
 * true, so one send error triggers a single authorization and a finished authorization resends the
 * stored text. The authorize-only methods set both false, so a finished authorization is just
 * reported. Three caller-supplied delegates are invoked at auth start, auth end and send end, and
 * ShareCallBack also shows localized message boxes. Init must run before use, and Destroy
 * unsubscribes.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class WeiboShare {
	
	[DllImport ("__Internal")]
	private static extern void IOS_OauthSina();
	
	[DllImport ("__Internal")]
	private static extern void IOS_UnOauthSina();
	
	[DllImport ("__Internal")]
	private static extern void IOS_SendSinaWeiBo(string str);
	
	[DllImport ("__Internal")]
	private static extern void IOS_OauthTencent();
	
	[DllImport ("__Internal")]
	private static extern void IOS_UnOauthTencent();
	
	[DllImport ("__Internal")]
	private static extern void IOS_SendTencentWeiBo(string str);
		
	public delegate void OnWeiboCallBack( WeiboShareKind kind );
	/// <summary>
	/// Kept so AUTH_FINISH can resend the same text after an authorization that a failed send
	/// triggered.
	/// </summary>
	private string m_weibo_content;
	/// <summary>
	/// True makes AUTH_FINISH send m_weibo_content; false makes it only call mOnCallAuthOver.
	/// </summary>
	private bool m_send_when_auth_complete;
	/// <summary>
	/// Allows one reauthorization per share; ShareCallBack clears it after the first use.
	/// </summary>
	private bool m_auth_when_send_error;
	
	/// <summary>
	/// Assigned only by the share methods; the authorize-only methods leave them as the last share
	/// call set them.
	/// </summary>
	public OnWeiboCallBack mOnCallAuthStat = null;
	public OnWeiboCallBack mOnCallAuthOver = null;
	public OnWeiboCallBack mOnCallSendOver = null;
	
	public void Init()
	{
		EventManager.Instance.OnShare += ShareCallBack;
	    m_send_when_auth_complete = true;
		m_auth_when_send_error = true;
	}
	
	public void Destroy()
	{
		EventManager.Instance.OnShare -= ShareCallBack;
	}

	public void WeiboOauthSina()
	{
		Utility.DebugLog("WeiboOauthSina");
		m_send_when_auth_complete = false;
		m_auth_when_send_error = false;
		_oauth(WeiboShareKind.Sina);
	}
	
	public void WeiboOauthTencent()
	{
		Utility.DebugLog("WeiboOauthTencent");
		m_send_when_auth_complete = false;
		m_auth_when_send_error = false;
		_oauth(WeiboShareKind.Tencent);
	}
	
	public void WeiboShareSina(string str,OnWeiboCallBack[] cb)
	{
		Utility.DebugLog("WeiboShareSina");
		WeiboShareKind kind = WeiboShareKind.Sina;
		m_send_when_auth_complete = true;
		m_auth_when_send_error = true;
		m_weibo_content = str;
		
		// cb needs at least three entries, or this throws IndexOutOfRangeException; null entries
		// are tolerated because every delegate is null-checked before it is called.
		mOnCallAuthStat = cb[0];
		mOnCallAuthOver = cb[1];
		mOnCallSendOver = cb[2];

		_send_weibo(kind,m_weibo_content);
	}
	
	public void WeiboShareTencent(string str,OnWeiboCallBack[] cb)
	{
		Utility.DebugLog("WeiboShareTencent");
		WeiboShareKind kind = WeiboShareKind.Tencent;
		m_send_when_auth_complete = true;
		m_auth_when_send_error = true;
		m_weibo_content = str;
		
		mOnCallAuthStat = cb[0];
		mOnCallAuthOver = cb[1];
		mOnCallSendOver = cb[2];

		_send_weibo(kind,m_weibo_content);
	}
	
	private void _oauth(WeiboShareKind kind)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// The Java instance is read from the static field m_pInstance of Utility.m_JavaClass
			// on each call.
			AndroidJavaObject JavaInst = Utility.m_JavaClass.GetStatic<AndroidJavaObject>("m_pInstance");	
			if( kind == WeiboShareKind.Sina )
			{
				JavaInst.Call("OauthSina",string.Empty);
			}
			else if( kind == WeiboShareKind.Tencent )
			{
				JavaInst.Call("OauthTencent",string.Empty);
			}
		}
	}
	
	private void _send_weibo(WeiboShareKind kind,string str)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject JavaInst = Utility.m_JavaClass.GetStatic<AndroidJavaObject>("m_pInstance");	
			if( kind == WeiboShareKind.Sina )
			{
				JavaInst.Call("SendSinaWeiBo",str);
				return;
			}
			else if( kind == WeiboShareKind.Tencent )
			{
				JavaInst.Call("SendTencentWeiBo",str);
				return;
			}
		}
		
		// Reached off Android, or for a kind that is neither Sina nor Tencent: nothing is sent and
		// send-over fires at once. For example, WeiboShareSina in the editor immediately
		// re-enables the caller's buttons.
		if(mOnCallSendOver!=null)
		{
			mOnCallSendOver(kind);
		}
	}
	
	private void ShareCallBack(object sender, WeiboShareKind kind,WeiboShareCBKind cb)
	{
		Utility.DebugLog("Share");
		
		string str = string.Empty;
		// lmgr is used without a null check in every branch that builds a message for Sina or
		// Tencent.
		NvLocalizationManager lmgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		
		switch( cb )
		{
		case WeiboShareCBKind.AUTH_ERROR:
		case WeiboShareCBKind.SEND_ATUH_ERROR_1:
		case WeiboShareCBKind.SEND_AUTH_ERROR_2:
			Utility.DebugLog("AuthError: " + cb);
			if( kind == WeiboShareKind.Sina )
			{
				str = lmgr.GetValue("WeiboFailSina");
			}
			else if( kind == WeiboShareKind.Tencent )
			{
				str = lmgr.GetValue("WeiboFailTencent");
			}
			else
			{
				str = "AuthError";
			}
			
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
				str,
				string.Empty,
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
				null,
				true,
				true,
				null,
				null,
				false
			);
			
			if(mOnCallAuthOver!=null)
			{
				mOnCallAuthOver(kind);
			}
			break;
		case WeiboShareCBKind.SEND_START_1:
		case WeiboShareCBKind.SEND_START_2:
		case WeiboShareCBKind.SEND_ERROR:
			// Worked case after a share: the first SEND_ERROR, with the flag true, starts _oauth
			// and fires auth start, then clears the flag. A second SEND_ERROR then shows the
			// failure box and fires send over. SEND_START_2 always takes the failure branch.
			if( m_auth_when_send_error && cb != WeiboShareCBKind.SEND_START_2 )
			{
				_oauth(kind);
				if(mOnCallAuthStat!=null)
				{
					mOnCallAuthStat(kind);
				}
				m_auth_when_send_error = false;
			}
			else
			{
				if( kind == WeiboShareKind.Sina )
				{
					str = lmgr.GetValue("WeiboFailSendSina");
				}
				else if( kind == WeiboShareKind.Tencent )
				{
					str = lmgr.GetValue("WeiboFailSendTencent");
				}
				else
				{
					str = "SendError";
				}
				
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
					str,
					string.Empty,
					NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
					null,
					true,
					true,
					null,
					null,
					false
				);
				
				if(mOnCallSendOver!=null)
				{
					mOnCallSendOver(kind);
				}
			}
			break;
		case WeiboShareCBKind.AUTH_FINISH:
			if( m_send_when_auth_complete )
			{
				// The force flags are cleared only for the kind just authorized, and only when a
				// send follows.
				if( Utility.AuthSinaForce && kind == WeiboShareKind.Sina )
				{
					Utility.AuthSinaForce = false;
				}
					
				if( Utility.AuthTencentForce && kind == WeiboShareKind.Tencent )
				{
					Utility.AuthTencentForce = false;
				}
				// After a send-error reauthorization, m_auth_when_send_error is already false, so
				// a further send error ends in the failure box instead of another authorization.
				_send_weibo(kind,m_weibo_content);
			}
			else
			{
				if(mOnCallAuthOver!=null)
				{
					mOnCallAuthOver(kind);
				}
			}
			break;
		case WeiboShareCBKind.SEND_FINISH:
			Utility.DebugLog("ShareSuccess");
			if( kind == WeiboShareKind.Sina )
			{
				str = lmgr.GetValue("WeiboSuccessSina");
			}
			else if( kind == WeiboShareKind.Tencent )
			{
				str = lmgr.GetValue("WeiboSuccessTencent");
			}
			else
			{
				str = "ShareSuccess";
			}
			
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(
				str,
				string.Empty,
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, 
				null,
				true,
				true,
				null,
				null,
				false
			);
			
			if(mOnCallSendOver!=null)
			{
				mOnCallSendOver(kind);
			}
			break;
		}
	}
}
