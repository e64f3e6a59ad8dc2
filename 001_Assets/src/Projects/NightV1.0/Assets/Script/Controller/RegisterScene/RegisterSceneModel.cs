/*
 * Registers a new player and then logs them in, as two chained server requests. RequestRegUser
 * stores the caller's callback under the registration command id and posts the nickname, gender,
 * school, an optional affcode and a platform code. On a successful reply, OnOk stores the returned
 * player and posts the login request. On login success, the world and session ids are copied to
 * globals, the tutorial is reset and NextStep is handed to the tutorial manager, which leads to
 * the stored callback. If either request fails, the controller's RegFailed is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegisterSceneModel : MonoBehaviour 
{
    private const uint CMD_REG_USER = 100011;
    private const uint CMD_PLAYER_LOGIN = 11005;

    public delegate void RequestFinished();
    /// <summary>
    /// Holds at most one callback per command id, so a second request for the same command replaces
    /// the earlier callback.
    /// </summary>
    private Dictionary<uint, RequestFinished> m_CallBacks = new Dictionary<uint, RequestFinished>();

    /// <summary>
    /// Id of the last reply handled by OnOk, which callCb uses as its lookup key; it is unset until
    /// OnOk has run.
    /// </summary>
    private uint RegID;

    public RegisterSceneController m_Controller;

    public MsgRegUser m_RegUser;

    public NvSoundController m_SndCtrl;

    void Start()
    {
        m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;

    }

    public void RequestRegUser(string nick, int gender, int school, RequestFinished cb)
    {
        // A null cb leaves any callback stored earlier for this command in place.
        if (cb!=null)
        {
            if (m_CallBacks.ContainsKey(CMD_REG_USER))
            {
                m_CallBacks[CMD_REG_USER] = cb;
            }
            else
            {
                m_CallBacks.Add(CMD_REG_USER,cb);
            }
            
        }

        NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
        arg.addField("school", school.ToString());
        arg.addField("gender", gender.ToString());
        arg.addField("nickname", nick);

        string affCode = Utility.GetAffcode();
        Utility.DebugLog(">>>>>>>> AFFCODE is " + affCode);
        // The affcode field is only sent when a non-empty code is returned.
        if (affCode != string.Empty)
        {
            arg.addField("affcode", affCode);
        }

        // Platform code: "1" on Android, "2" on iPhone, and "0" on anything else, including the
        // editor.
        string deviceID = "0";
        if (Application.platform == RuntimePlatform.Android)
        {
            deviceID = "1";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            deviceID = "2";
        }
        arg.addField("device_id", deviceID);

        NvNetworkHandler.getInstance().postCommand(CMD_REG_USER
            , arg, OnOk, OnError, false);
    }

    void Update()
    {

    }

    void OnOk(uint msgId, object obj, object userObj)
    {
        if (obj is MsgError) { OnError(msgId, obj, userObj); return; }	// a refused reply comes here too
		m_SndCtrl.PlaySe("se_enter", false);
        switch (msgId)
        {
            case CMD_REG_USER:
                    m_RegUser = obj as MsgRegUser;
                    NvPlayerManager.getInstance().current_player_id = m_RegUser.owner.player_id.ToString();
                    NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(m_RegUser.owner);
					OnCallPlayerLogin();
                break;
        }
        // Set for any reply id that reaches this point; for a registration reply it is 100011, so
        // callCb later finds the callback stored by RequestRegUser.
        RegID = msgId;
    }

    public void callCb()
    {
        RequestFinished func;
        // If no callback was stored under RegID, only a debug line is written.
        if (m_CallBacks.TryGetValue(RegID, out func))
        {
            func();
        }
        else
        {
            Utility.DebugLog("No such func!! + name : " + RegID);
        }
    }

    void OnError(uint msgId, object obj, object userObj)
    {
        switch (msgId)
        {
            case CMD_REG_USER:
                m_Controller.RegFailed();
                break;
        }

    }
	
	
	private void OnCallPlayerLogin()
    {
        // Starts from the handler's stored argument for the login command and overwrites only
        // these fields.
        NetworkUtils.NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument(
            CMD_PLAYER_LOGIN);

        arg.modifyField("world_id", NvPlayerManager.getInstance().current_world_id);
        arg.modifyField("player_id", NvPlayerManager.getInstance().current_player_id);
		
		string deviceID = "0";
		if (Application.platform == RuntimePlatform.Android)
		{
			deviceID = "1";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			deviceID = "2";
		}
		arg.modifyField("device_id", deviceID);
        NvNetworkHandler.getInstance().postCommandSafe(
            CMD_PLAYER_LOGIN,
            arg, OnPlayerLoginOk, OnPlayerLoginError, false);

        Utility.DebugLogWarning(">>>>>>   STEP 5: PLAYER LOGIN <<<<<<");
    }

    void OnPlayerLoginOk(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("=====> OnPlayerLoginOk");
        MsgWorldPlayerLogin msg = obj as MsgWorldPlayerLogin;
        if (msg == null) { OnPlayerLoginError(msgId, obj, userObj); return; }
        // A reply that parses but is not successful ends the flow here, without calling RegFailed
        // or any callback.
        if (msg.isSuccess)
        {
            NvGame.gWorldId = NvPlayerManager.getInstance().current_world_id;
            NvGame.gPlayerSessionId = msg.player_session_id;
            
            NvTutorialManager.TUTORIAL_FLAG = true;
            CreateTutorial(NextStep);
        }
    }

    private void NextStep()
    {
        callCb();
    }

    void OnPlayerLoginError(uint msgId, object obj, object userObj)
    {
        Utility.DebugLog("=====> OnPlayerLoginError");
        m_Controller.RegFailed();
    }

    private void CreateTutorial(NvTutorialManager.Loadcallback cb = null)
    {
        NvTutorialManager mgr = Singlton.getInstance("NvTutorialManager") as NvTutorialManager;
        mgr.ResetTutorial();
        // Both branches set the same level; on any other platform mPlayerLevel keeps whatever
        // ResetTutorial left.
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            mgr.mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;  
        } 
		else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            mgr.mPlayerLevel =  NvPlayerManager.getInstance().CurrentPlayer.level;  
        }
        // The manager keeps cb; when NextStep is passed, this is the path by which the
        // registration callback is eventually run.
        mgr.SetCallback(cb);
    }
}
