/*
 * Keeps one persistent game object alive across scenes that applies app-wide settings, creates the
 * shared managers and loads the localization prefab. It also decides how an error code is handled:
 * return to the title scene, ask the player to reconnect, or only show the error. Awake keeps the
 * first instance and destroys any later copy. Start registers the object with SceneManager, so
 * OnPreSceneSwitch and OnSceneSwitch run around every scene change. Static fields hold
 * session-wide state shared with other code; gEnableKeyChecker is turned off while an error dialog
 * is waiting and back on once the reconnect dialog is answered.
 */
using UnityEngine;


public class NvGame : MonoBehaviour, SceneSwitchListener
{
    public static string gSessionToken = string.Empty;
    public static bool gIsGamePaused = false;
    public static bool gEnableKeyChecker = true;

    public static string gWorldId = string.Empty;
    public static string gPlayerSessionId = string.Empty;

    /// <summary>
    /// Set by the first Awake; getInstance returns null until then.
    /// </summary>
    private static NvGame sInstance = null;

    #region singlton
    public static NvGame getInstance()
    {
        return sInstance;
    }
	#endregion

    private void Awake()
    {
        if (sInstance == null)
        {
           Application.targetFrameRate = 30;
            
            sInstance = this;
            // The object survives scene loads, which is why later scenes can bring in a duplicate
            // that the else branch removes.
            DontDestroyOnLoad(this.gameObject); //will be destoryed by NvGame self

            Screen.sleepTimeout = SleepTimeout.NeverSleep;


            // Each manager is created or fetched by name, in this order.
            Singlton.getInstance("ShowFPS");
            Singlton.getInstance("NvNetworkHandler");
            Singlton.getInstance("NvNetworkSchedular");
            Singlton.getInstance("NvCommonUIManager");
            Singlton.getInstance("NvKeyChecker");
            Singlton.getInstance("NvGameUIManager");
            Singlton.getInstance("NvLocalizationManager");
            Singlton.getInstance("NvSoundController");
            Singlton.getInstance("NvSceneChangeColor");
            Singlton.getInstance("NvAppearanceController");
            Singlton.getInstance("NvMotionController");
            Singlton.getInstance("FadeManage");
            Singlton.getInstance("NvAtlasRecorder");

        }
        else
        {
            // The return skips the localization load, so the prefab is created only once, under
            // the surviving instance.
            DestroyImmediate(this.gameObject);
            return;
        }
        //load localization file
        GameObject localFile = Instantiate(Resources.Load("TXT/LocalizationFile/Localization")) as GameObject;
        Localization loc = localFile.GetComponent(typeof(Localization)) as Localization;
        loc.currentLanguage = "cn";
        localFile.transform.parent = this.gameObject.transform;
    }

	private void Start() 
    {
        Utility.DebugLog(" @@@@@@@=====> requestLogin ");
        (Singlton.getInstance("SceneManager") as SceneManager).registerCallbackListener(this);
	}

	/// <summary>
	/// Example with the default erCode 0: neither special branch matches. Outside TitleScene the
	/// code waits for loading to end, shows msg and returns to the title. On TitleScene it shows
	/// the reconnect OK/Cancel box instead.
	/// </summary>
	public void ForceBackToTitle(string msg, int erCode = 0, MsgError err = null)
    {
        NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;

        Utility.DebugLog("============>Error code = " + erCode);

        bool bNeedReturnToTitleMsg = false; //还是否需要返回title场景消息
        bool bNeedReconnetMsg = true;
        // Authentication failure: the error is shown if one was passed, key checking is disabled
        // and the method returns without any scene change.
        if (erCode == 720087)
        {
            // 1. failed when authenticating.
            if (null != err)
            uiMgr.pushFailedMessage(err,true);
            NvGame.gEnableKeyChecker = false;
            return;
        }
        else if (erCode == 720043)
        {
            //显示错误内容（升级客户端）
            if (Application.isEditor)
            {
                // In the editor on TitleScene the message is shown without a callback, and the
                // method returns.
                if (Application.loadedLevelName == "TitleScene")
                {
                    uiMgr.showMessageBox(err.err.message.message,
                        string.Empty,
                        NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
                    return;
                }
                else
                {
                    uiMgr.showMessageBox(err.err.message.message,
                        string.Empty,
                        NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                        OnBackToTitleModal);
                }
                bNeedReturnToTitleMsg = true;
                bNeedReconnetMsg = false;
            }

            uiMgr.showMessageBox(err.err.message.message,
                string.Empty,
                NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
                OnBackToTitleModal);
            bNeedReturnToTitleMsg = true;
            bNeedReconnetMsg = false;                   
        }
        
        //返回到title场景
        if (!bNeedReturnToTitleMsg && Application.loadedLevelName != "TitleScene")
        {
            // The coroutine is started by name with msg as its argument.
            StartCoroutine("WaitForLvlLoadEnd", msg);
        }
        else if (bNeedReconnetMsg)
        {
            NvLocalizationManager nvlm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            uiMgr.showMessageBox(nvlm.GetValue("CreateSessionIxdalorError"),
                string.Empty,
                NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel,
                Reconnet);
            NvGame.gEnableKeyChecker = false;
        }
	}

    //返回到title场景并显示提示消息
    private System.Collections.IEnumerator WaitForLvlLoadEnd(string msg)
    {
        // Polls every 0.1 seconds until SceneManager reports no scene is loading, then shows the
        // message.
        while ((Singlton.getInstance("SceneManager") as SceneManager).IsLoading())
        {
            yield return new WaitForSeconds(0.1f); 
        }

        NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        uiMgr.showMessageBox(msg,
            string.Empty,
            NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
            OnBackToTitleModal);
    }

    /// <summary>
    /// Any button result sends the player to TitleScene.
    /// </summary>
    private void OnBackToTitleModal(int result, object userContext)
    {
        (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("TitleScene", null, true);
    }

    /// <summary>
    /// Result 2 quits the app; 1 and any other value retry through the title view's
    /// ReconnetGameServer. In every case key checking is re-enabled afterwards.
    /// </summary>
    private void Reconnet(int result, object userContext)
    {
        if (result == 1)
        {
            NvTitleSceneUIView ctrl = FindObjectOfType(typeof(NvTitleSceneUIView)) as NvTitleSceneUIView;
            if (ctrl == null)
            {
                Utility.DebugLog("Can not find title ctrl");
            }
            else
            {
                ctrl.ReconnetGameServer();
            }
        }
        else if (result == 2)
        {
            //ixdalor 点击退出按钮
            Utility.QuitGame();
        }
        else
        {
            NvTitleSceneUIView ctrl = FindObjectOfType(typeof(NvTitleSceneUIView)) as NvTitleSceneUIView;
            if (ctrl == null)
            {
                Utility.DebugLog("Can not find title ctrl");
            }
            else
            {
                ctrl.ReconnetGameServer();
            }
        }
        NvGame.gEnableKeyChecker = true;
    }

    public void QuitGame(int result, object userContext)
    {
        Utility.DebugLog("===============> app quit");
        Utility.QuitGame();
    }

    public void OnSceneSwitch(string levelName) 
    {
        // Entering the title scene removes the current player from NvPlayerManager.
        if (levelName == "TitleScene")
        {
            NvPlayerManager.getInstance().RemovePlayer(NvPlayerManager.getInstance().CurrentPlayer);
        }
    }

    /// <summary>
    /// Runs before a scene switch: both UI managers are reset and every NvAvatarShow found in the
    /// scene is hidden in two ways.
    /// </summary>
    public void OnPreSceneSwitch(string levelName)
    {
        NvGameUIManager gmu = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;
        NvCommonUIManager cmu = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
         
        gmu.Reset();
        cmu.Reset();

        NvAvatarShow[] avatars = FindObjectsOfType(typeof(NvAvatarShow)) as NvAvatarShow[];
        if(avatars != null && avatars.Length > 0)
        {
            for(int i = 0 ; i<avatars.Length ; i++)
            {
                if(avatars[i]!= null) 
                {
                    avatars[i].SetAvatarVisible(false);  
                    avatars[i].setVisible(false);
                }
            }
        }
    }
}
