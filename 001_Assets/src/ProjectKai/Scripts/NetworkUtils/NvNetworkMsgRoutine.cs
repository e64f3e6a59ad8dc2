/*
 * Sends one signed form POST per postMessage call and routes the JSON reply to callbacks and game
 * systems. postMessage starts the _postMsg coroutine, and while it runs, Update adds frame time to
 * ProcessingTime. _postMsg builds the form, rewrites the URL and signs it, waits for the reply,
 * then branches on transport errors and the reply's "success" field. On success it updates player
 * data, notices and event scores before calling m_cb. It then sets isDone and lastError and clears
 * m_arg, so each post needs its arguments set again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using NetworkUtils;


public class NvNetworkMsgRoutine : MonoBehaviour
{
    #region behaviour in monobehaviour

    public	NetworkGenericCallback	m_cb;
	public	NetworkGenericErrorCallback	m_cbErr;
	public string			m_url;
	public string			m_runtimeClass;
    public uint             m_msgId;
	public	NetworkArgument	m_arg;
	public	object			m_userObj;
	public	bool			m_suppressSystemError;

	/// <summary>
	/// The setter does nothing when the new value equals the current one; Update changes the
	/// backing field directly.
	/// </summary>
	public float ProcessingTime
	{
		get
		{
			return m_processingTime;
		}
		set
		{
			if (m_processingTime == value)
			{
				return;
			}
			m_processingTime = value;
		}
	}
	public bool isDone
	{
		get { 
			return m_done; 
		}
	}

	public string lastError
	{
		get
		{
			return m_lastError;
		}
	}

	private bool	m_done = false;
	private string	m_lastError = null;
	private	bool	m_isTimeout;
	private bool	m_processing = false;
	private float	m_processingTime;
	public	bool	m_isCompressed = false;
	
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Applies the reply's "owner" object as the current player's base data. When m_arg has a "d"
    /// key, the data is applied only if its value is "0"; without the key it is always applied.
    /// Parse exceptions are logged and not rethrown.
    /// </summary>
    private void ProcessOwner(NvLitJson.JsonData jsonData) 
    {
        if (jsonData == null)
        {
            Utility.DebugLogWarning("NvNetworkMsgRoutine::ProcessOwner -> the jsonData is empty!");
            return;
        }
		try
		{
			if (jsonData["owner"] != null)
	        {
				Utility.DebugLog("!!!$$$$$$$$$$$$$$$$$$$$$$$$$$$!!! PROCESS OWNER BEGIN");
				UserBaseData data = UserBaseData.Parse(jsonData["owner"]);
				Utility.DebugLog("!!!$$$$$$$$$$$$$$$$$$$$$$$$$$$!!! PROCESS OWNER END");
	            if (data != null)
	            {
	                NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
					if(m_arg != null && m_arg.HasKey("d"))
					{
						if(m_arg.GetValue("d").Equals("0"))
						{
							if (player != null)
            				{
                				player.SetBaseData(data);
            				}	
						}
						
					}
					else
					{
						if (player != null)
	                	{
	                   		player.SetBaseData(data);
	                	}
					}
	            }
	        }
		}
		catch (System.Exception e)
        {
            
            Utility.DebugLog("LitJson Exception: Source = " + e.Source + ", Message = " + e.Message);
        }	
    }
	
	/// <summary>
	/// Pushes any info messages to the common UI, then shows a finish message for each completed
	/// quest, turning each numeric string key into a name through GetDictName.
	/// </summary>
	private void ProcessNotice(MsgBase msg) 
    {
		if (msg.msg != null && msg.msg.Count > 0)
        {
			NvCommonUIManager mgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            mgr.pushInfoMessage(msg);
        }
		
		//Check notify quest complete
		if (msg.quest_comp != null)
		{
            foreach (KeyValuePair<string, int> pair in msg.quest_comp)
            {
                string questName = msg.GetDictName(int.Parse(pair.Key));
                NvPlayerManager.getInstance().ShowQuestFinishMessage(questName);
            }
		}
    }

    /// <summary>
    /// Uses only the first entry of event_diff because of the break, so when several events
    /// changed, one score-up is shown.
    /// </summary>
    private void ProcessEventScore(MsgBase msg)
    {
        if (msg.event_diff != null && msg.event_diff.Count != 0)
        {
            string name = string.Empty;
            int score = 0;
            foreach (KeyValuePair<string, EventScore> pair in msg.event_diff)
            {
                name = msg.GetDictName(int.Parse(pair.Key));
                score = pair.Value.diff_score;
                break;
            }
            NvPlayerManager.getInstance().ShowEventScoreUp(name, score);
        }
    }

	/// <summary>
	/// Builds and sends the request, then handles the reply. The completion fields are set only
	/// after every handler below has run.
	/// </summary>
	private IEnumerator _postMsg()
    {
        WWW urlVisitor = null;
		WWWForm form = null;

		// Both branches leave form non-null because form.headers is read next. An empty or missing
		// argument set is replaced by one "dummy" field, which is also put in m_arg so the signed
		// content matches the body.
		if (this.m_arg != null)
        {
			if (!m_arg.isEmpty)
			{
				form = this.m_arg.toWWWForm();
			}
			else
			{
				this.m_arg = new NetworkArgument();    
            	this.m_arg.addField("dummy", "dummy");       
            	form = new WWWForm();
            	form.AddField("dummy", "dummy");
			}
        }
		else
		{
			this.m_arg = new NetworkArgument();    
            this.m_arg.addField("dummy", "dummy");          
            form = new WWWForm();
            form.AddField("dummy", "dummy");
		}

		Hashtable headers = form.headers;
        byte[] rawData = form.data;
		// Session, world and player session ids go out as cookies only once a session token
		// exists.
		if (NvGame.gSessionToken != string.Empty)
		{
			headers["COOKIE"] = "session_id=" + NvGame.gSessionToken + "; world_id=" + NvGame.gWorldId + "; player_session_id=" + NvGame.gPlayerSessionId;
		}

        // Everything from "_slg_" onward is kept and joined to a base URL. modeDevelop is fixed to
        // eDM_Release here, so "host/x/_slg_login" becomes kUrlRelease + "/_slg_login".
        int idArray = m_url.IndexOf("_slg_");
        if (idArray >= 0)
        {         
            EDevelopMode modeDevelop = EDevelopMode.eDM_Release;
            if (modeDevelop == EDevelopMode.eDM_Develop)
            {
                this.m_url = NvConst.kUrlDevelop + "/" + this.m_url.Substring(idArray);
            }
            else if (modeDevelop == EDevelopMode.eDM_Sandbox)
            {
                this.m_url = NvConst.kUrlSandbox + "/" + this.m_url.Substring(idArray);
            }
            else if (modeDevelop == EDevelopMode.eDM_Release)
            {
                this.m_url = NvConst.kUrlRelease + "/" + this.m_url.Substring(idArray);
            }
        }

        // Header
        string content = string.Empty;
        if (m_arg != null)
            content = m_arg.convertToStringWithoutNewLine();
		Utility.DebugLog("Converted URL: " + this.m_url);
        System.DateTime dNow = System.DateTime.Now;
		Utility.DebugLog(">>>> dNow is " + dNow);
        double now = Utility.ConvertToUnixTimestamp(dNow);
		Utility.DebugLog(">>>> now is " + now);
        string[] md5url = this.m_url.Split('/');
        Utility.DebugLog(">>>> md5url is " + md5url[md5url.Length - 1]);
        // The signed string joins timestamp, session token, "/" plus the last URL segment, the
        // argument content and a salt with colons; for ".../_slg_login" the path part is
        // "/_slg_login".
        string md5Orig = now.ToString() + ":" + NvGame.gSessionToken + ":/" + md5url[md5url.Length - 1] + ":" + content + ":YOUR_REQUEST_SALT";
        // The header value is the same timestamp, a colon, then the MD5 of the signed string.
        headers["AXSDDFA"] = now.ToString() + ":" + Utility.Md5Sum(md5Orig);
		Utility.DebugLog("AXSDDFA is !!! " + headers["AXSDDFA"]);
	
		urlVisitor = new WWW(this.m_url, rawData, headers);
		
		yield return urlVisitor;
		
		Utility.DebugLog(string.Format("NvNetworkMsgRoutine: Callback for command '{0}'", m_url));
		if (m_arg != null)
		{
			Utility.DebugLog("NvNetworkMsgRoutine: Argument list" + System.Environment.NewLine + m_arg.convertToString());	
		}
		
		// On a transport error the error callback runs first. Then, except for the three admin
		// commands, the game returns to the title screen with a localized connection-failed text.
		if (urlVisitor.error != null)
		{
            Utility.DebugLog(" Error Req ID is " + ((ENetworkCmd)m_msgId).ToString());
			if (m_cbErr != null)
            {
				m_cbErr(m_msgId, urlVisitor.error, m_userObj);
            }

            if (m_msgId != (uint)ENetworkCmd.eAdminLoginID && m_msgId != (uint)ENetworkCmd.eAdminInitializeID && m_msgId != (uint)ENetworkCmd.eAdminDataLinkID)
            {			
                string desc = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ConnectionFailed");
                NvGame.getInstance().ForceBackToTitle(desc);
            }
		}
		else
		{
            string finalStr = urlVisitor.text;
            // Compressed replies are unzipped from the raw bytes, and the decoded text replaces
            // urlVisitor.text.
            if (m_isCompressed)
            {
                finalStr = Utility.UnzipString(urlVisitor.bytes);
            }
			Utility.DebugLog("NvNetworkMsgRoutine: Json String = " + finalStr);

			// parsing
            Utility.DebugLog("Begin JsonMapper.ToObject");
			NvLitJson.JsonData jsonData = null;
            int isSuccess = -1;
			try
			{
				jsonData = NvLitJson.JsonMapper.ToObject(finalStr);
	            Utility.DebugLog("End JsonMapper.ToObject");

				// A reply without "success" counts as 0, so it takes the error-object path below.
				if (jsonData["success"] == null)
	            {
	                isSuccess = 0;
					Utility.DebugLog("Can not find [success]");
	            }
				else
				{
					isSuccess = int.Parse(jsonData["success"].ToString());
	                Utility.DebugLog("End Parse(jsonData[success].ToString()");
				}
			}
			catch (System.Exception e)
			{
				// -1 matches neither branch below, so after a parse failure m_cb is never called;
				// only m_cbErr is, followed by the same return to the title as a transport error.
				isSuccess = -1;
				Utility.DebugLog("LitJson Exception: Source = " + e.Source + ", Message = " + e.Message);
				if (m_cbErr != null)
	            {
					m_cbErr(m_msgId, e.Message, m_userObj);
	            }

	            if (m_msgId != (uint)ENetworkCmd.eAdminLoginID && m_msgId != (uint)ENetworkCmd.eAdminInitializeID && m_msgId != (uint)ENetworkCmd.eAdminDataLinkID)
	            {
	                string desc = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ConnectionFailed");
	                NvGame.getInstance().ForceBackToTitle(desc);
	            }
			}

            // The reply is mapped a second time into the type named by m_runtimeClass. Owner,
            // notice and event handlers run before m_cb, so listeners see the updated player
            // state.
            if (isSuccess == 1)
            {
				// successful

                System.Type runtimeClassType = System.Type.GetType(m_runtimeClass);

                // C# Adapter
                object runtimeClass = NetworkUtils.JsonMapperExtend.ToObject(runtimeClassType, finalStr);

				this.ProcessOwner(jsonData);
				MsgBase msg = runtimeClass as MsgBase;
				this.ProcessNotice(msg);

                this.ProcessEventScore(msg);

				if (m_cb != null)
                {
					m_cb(m_msgId, runtimeClass, m_userObj);
                }
            }
            else if (isSuccess == 0)
            {
                // something wrong
                MsgError err = NvLitJson.JsonMapper.ToObject<MsgError>(finalStr);

				Utility.DebugLog("error code = " + err.err.code);
				
				// A player-not-found code sends the game back to the title with the error; no
				// callback runs for it.
				if(err.err.code == (uint)MSG_ERR_CODE.E_ERR_THE_PLAYER_IS_NOT_FOUND)
				{
					NvGame.getInstance().ForceBackToTitle("", err.err.code, err);
				}				
				else
				{
					// m_suppressSystemError hides only the failure popup; m_cb still receives the
					// MsgError object in place of the typed reply.
					if (this.m_suppressSystemError != true)
					{
	                    NvCommonUIManager uiManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
						uiManager.pushFailedMessage(err, false);
					}
					
					if (m_cb != null)
	                {
						m_cb(m_msgId, err, m_userObj);
	                }
				}				
			}			
		}

		// lastError stays null after a transport success, even if the reply reported success 0 or
		// failed to parse.
		m_lastError = urlVisitor.error;
		
		m_done = true;
		m_processing = false;	
		
		//clear arg
		this.m_arg = null;
	}
	
	/// <summary>
	/// Calls made while a request is in flight are ignored, so one component sends one request at a
	/// time. Each accepted call clears the timeout flag and the processing time.
	/// </summary>
	public void postMessage()
	{
		if (m_processing == false)
		{
			this.m_isTimeout = false;
			this.m_done = false;
			this.m_processing = true;
			this.ProcessingTime = 0.0f;
			
			StartCoroutine("_postMsg");
		}
	}
	
	/// <summary>
	/// Frame time accumulates only while a request is processing and writes the field directly,
	/// skipping the ProcessingTime setter.
	/// </summary>
	private void Update()
	{
		if (m_processing == true)
		{
			m_processingTime += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// The m_isTimeout flag shows the timeout box at most once per post, and not for the admin
	/// login, initialize and data-link commands. m_processing, isDone and the coroutine are left as
	/// they are.
	/// </summary>
	public void TimeOutStop()
	{
		if (m_processing == true && this.m_isTimeout == false)
		{
			this.m_isTimeout = true;
            if (this.m_msgId != (uint)ENetworkCmd.eAdminLoginID &&
               this.m_msgId != (uint)ENetworkCmd.eAdminInitializeID  && this.m_msgId != (uint)ENetworkCmd.eAdminDataLinkID)
            {
				//Time Out message
				string desc = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("ConnectionTimeOut");
				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(desc, string.Empty,
                                                                                                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true);
			}
		}
	}


    #endregion

}
