/*
 * Runs the boot screen that gates entry to the game on platform login, a server version check and
 * remote-notification setup. Start initialises the asset bundle loader, hides the sprite,
 * registers SDK login listeners (the editor counts as logged in) and fetches the server game
 * version. ChooseServer compares that version with the client's and may switch the release URL to
 * sandbox or start ProductionCheck, whose callbacks decide mCanStart. Update stays idle until
 * mCanStart, then fades in, waits for login, requests notification state, and moves to the
 * download or title scene. SDK callbacks only set flags that Update polls each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PlatformRegister : NvTimerListener
{
    /// <summary>
    /// Fade-in length in seconds, and also the final alpha, because mfTime is written straight into
    /// the colour alpha.
    /// </summary>
    private const float mfFadeTime = 1f;
    public UILabel mText;
    public UISprite mSprite;
    /// <summary>
    /// Seconds elapsed in the fade, used directly as alpha from 0 to 1.
    /// </summary>
    private float mfTime = 0f;
    /// <summary>
    /// Set by LoginComplete, or at once in the editor; E_WAIT and E_UNNOTIFICATION poll it.
    /// </summary>
    private bool mbLogin = false;
    /// <summary>
    /// Each notification flag turns true when its SDK callback reports, whether it reports success
    /// or an error; E_WAITNOTIFICATION needs both flags.
    /// </summary>
    private bool mbNotificationGet = false;
    private bool mbNotificationSet = false;
    /// <summary>
    /// Gate for Update. Start sets it unless a production check is still pending; otherwise only
    /// OnCheckOK can set it.
    /// </summary>
    private bool mCanStart = false;    

    private enum E_STATE {
        E_INIT,
        E_FADEIN,
        E_WAIT,
        E_WAITNOTIFICATION,
        E_UNNOTIFICATION,
        E_FADEOUT,
        E_FINISH,
    }

    private enum E_PRE_STATE {
        E_INIT,
        E_PROD_CHK,
        E_UNNEED_CHK,
        E_CHK_OVER,
        _NUM,
    }
    /// <summary>
    /// Screen flow state that Update advances; E_FINISH matches no case, so nothing runs after a
    /// scene change is issued.
    /// </summary>
    private PlatformRegister.E_STATE mState = PlatformRegister.E_STATE.E_INIT;
    /// <summary>
    /// Progress of the version check; Start reads it to decide whether to wait for OnCheckOK.
    /// </summary>
    private PlatformRegister.E_PRE_STATE mPreState = PlatformRegister.E_PRE_STATE.E_INIT;

    private NvLocalizationManager m_LocalMgr;
    private NvCommonUIManager m_CommonUIMgr;

    public string mUserID = string.Empty;

    /// <summary>
    /// Stores the platform user ID on the player manager and raises mbLogin so Update can leave
    /// E_WAIT.
    /// </summary>
    public void LoginComplete(string userID)
    {
        mUserID = userID;
        NvPlayerManager.getInstance().PlatformUserID = mUserID;
        Utility.DebugLog("#########LoginComplete: " + userID);
        mbLogin = true;
    }

    /// <summary>
    /// This method, LoginCancel and LoginError only log and leave mbLogin false, so the flow stays
    /// in E_WAIT.
    /// </summary>
    public void LoginRequired()
    {
        Utility.DebugLog("#########LoginRequired");
    }

    public void LoginCancel()
    {
        Utility.DebugLog("#########LoginCancel");
    }

    public void LoginError(IxdalorError error){
        Utility.DebugLog("#########LoginError: " + error.description);
    }
    /// <summary>
    /// Caches the managers before Start and Update run; IsCanChangeScene and OnCheckOK rely on
    /// them.
    /// </summary>
    void Awake() {
        m_LocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        m_CommonUIMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
    }
    /// <summary>
    /// Runs as a coroutine so it can yield on the version download; mCanStart stays false until it
    /// resumes, which keeps Update idle.
    /// </summary>
    System.Collections.IEnumerator Start() {
        AssetBundleLoader assetBundleLoader = (AssetBundleLoader)Singlton.getInstance("AssetBundleLoader");
        assetBundleLoader.Init();
        // Alpha 0 hides the sprite until the E_FADEIN state raises it.
        mSprite.color = new Color(mSprite.color.r,mSprite.color.g,mSprite.color.b,0);
        // The editor has no platform SDK, so it skips login and counts as logged in.
        if(Application.isEditor) {
            mbLogin = true;
        }else {

            Utility.DebugLog("##############Start addLoginListener");
            IxdalorPlatform.addLoginListener(LoginComplete, LoginRequired, LoginCancel, LoginError);
            IxdalorPlatform.addDashBoardListener(DashBoardCompOnDismiss);
        }

        // Fetches the server's game version; the yield resumes Start only once the request
        // finishes.
        WWW www = new WWW(NvConst.kUrlAssets + "/static/game_version");
        yield return www;

        // On a failed request ChooseServer is skipped, mPreState stays E_INIT and the flow starts
        // on the current release URL.
        if (www.error == null)
        {
            ChooseServer(www.text);
        }
        // False only while a production check started by ChooseServer is still unanswered; then
        // only OnCheckOK can open the gate, and OnCheckError leaves it closed.
        mCanStart = mPreState != PlatformRegister.E_PRE_STATE.E_PROD_CHK;
    }

    /// <summary>
    /// Posts the client version and SDK name to the server, using the same version literal as
    /// curVersion in ChooseServer; the reply goes to OnCheckOK or OnCheckError.
    /// </summary>
    void ProductionCheck()
    {
        NetworkUtils.NetworkArgument args = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PROD_CHK);
        args.modifyField("client_version", "1.0.7.0.2");
        args.modifyField("sdk_name", NvConst.kSDKName);
        NvNetworkHandler.getInstance().postCommandSafe((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PROD_CHK, args, OnCheckOK, OnCheckError);

        Utility.DebugLogWarning(">>>>>>   STEP 1: ProductionCheck <<<<<<");
        // Set after posting, so Start sees a pending check when it computes mCanStart.
        mPreState = PlatformRegister.E_PRE_STATE.E_PROD_CHK;
    }

    /// <summary>
    /// A failed reply, or a goto_test_prod value other than 0 or 1, sets only mPreState and leaves
    /// mCanStart unchanged.
    /// </summary>
    void OnCheckOK(uint msgId, object obj, object userObj)
    {
        MsgWorldProdChk stMsg = (MsgWorldProdChk)obj;
        if (stMsg.isSuccess)
        {
            // A value of 1 sends the session to the sandbox URL. A value of 0 keeps the release
            // URL, and a download_url then means the client must update.
            if (stMsg.goto_test_prod == 1)
            {
                Utility.DebugLog("=======> DO goto_test_prod ");
                NvConst.kUrlRelease = NvConst.kUrlSandbox;
                mCanStart = true;
            }
            else if (stMsg.goto_test_prod == 0)
            {
                // Builds an error carrying the download URL and a localised message, then forces a
                // return to the title; mCanStart is not set, so this screen never proceeds.
                if (stMsg.download_url != null)
                {
                    Utility.DebugLog("=======> version too low ");
                    MsgError err = new MsgError();
                    err.err = new ErrorMsgBase();
                    err.err.message = new ErrorMsgBody();
                    err.err.download_url = stMsg.download_url;
                    err.err.code = 720087;

                    // "版本升级"
                    string message = m_LocalMgr.GetValue("VersionError");
                    err.err.message.title = string.Empty;
                    err.err.message.message = message;
                    NvGame.getInstance().ForceBackToTitle(message, 720087, err);
                }
                else
                {
                    Utility.DebugLog("=======> version is same ");
                    mCanStart = true;
                }
            }
        }
        // Marks the check done on every reply, whatever the outcome.
        mPreState = PlatformRegister.E_PRE_STATE.E_CHK_OVER;
    }

    /// <summary>
    /// Ends the check without setting mCanStart.
    /// </summary>
    void OnCheckError(uint msgId, object obj, object userObj)
    {
        Utility.DebugLogError("=======> ProductionCheck Error!!!!!!!!!");
        mPreState = PlatformRegister.E_PRE_STATE.E_CHK_OVER;
    }

    //===========Notification=============
    public void RemoteNotificationsGetEnabled()
    {
        // In the editor the query counts as answered at once; on a device the flag is cleared and
        // the SDK callback sets it.
        if (Application.isEditor)
        {
            mbNotificationGet = true;
        }
        else
        {
            IxdalorSocialRemoteNotification.getRemoteNotificationsEnabled(GetRemoteNotificationEnableOnSuccess, GetRemoteNotificationEnableOnError);
            mbNotificationGet = false;
        }
    }

    /// <summary>
    /// Requests that notifications be enabled; either callback marks the request answered, and the
    /// outcome sets Utility.CanSendNotification.
    /// </summary>
    public void RemoteNotificationsSetEnabled()
    {
        if (Application.isEditor)
        {
            mbNotificationSet = true;
        }
        else
        {
            IxdalorSocialRemoteNotification.setRemoteNotificationsEnabled(true, SetRemoteNotificationEnableOnSuccess, SetRemoteNotificationEnableOnError);
            mbNotificationSet = false;
        }
    }

    /// <summary>
    /// Turns notifications off through the same callbacks as the enable request.
    /// </summary>
    public void RemoteNotificationsSetDisable()
    {
        if (Application.isEditor)
        {
            mbNotificationSet = true;
        }
        else
        {
            IxdalorSocialRemoteNotification.setRemoteNotificationsEnabled(false, SetRemoteNotificationEnableOnSuccess, SetRemoteNotificationEnableOnError);
            mbNotificationSet = false;
        }
    }

    //===========Dashboard=============
    public void DashBoardCompOnDismiss()
    {
        // Refreshes the balance button when the SDK dashboard closes.
        Utility.DebugLog(" SDK============DashBoardCompOnDismiss :: ");

        IxdalorBalanceButton.update();
    }

    //============RemoteNotification=============
    public void GetRemoteNotificationEnableOnSuccess(Boolean bFlag)
    {
        // bFlag is ignored; Update only needs to know that the query was answered.
        Utility.DebugLog("######## GetRemoteNotificationEnableSuccess");
        mbNotificationGet = true;
    }

    public void GetRemoteNotificationEnableOnError(IxdalorError error)
    {
        Utility.DebugLog("######### GetRemoteNotificationEnableError: " + error.description);
        // An error still counts as answered, so the flow is not blocked.
        mbNotificationGet = true;
    }


    public void SetRemoteNotificationEnableOnSuccess()
    {
        Utility.DebugLog("######## SetRemoteNotificationEnableSuccess");
        // Success also lets the game send notifications.
        mbNotificationSet = true;
        Utility.CanSendNotification = true;
    }

    public void SetRemoteNotificationEnableOnError(IxdalorError error)
    {
        Utility.DebugLog("######### SetRemoteNotificationEnableSuccess: " + error.description);
        // An error also unblocks the flow but turns notification sending off.
        mbNotificationSet = true;
        Utility.CanSendNotification = false;
    }


    /// <summary>
    /// Drives the screen one step per frame; every wait is a poll, so a state that cannot advance
    /// yet simply retries on the next frame.
    /// </summary>
    void Update()
    {
        if(mCanStart == false)
        {
            return;
        }
        switch (mState)
        {
            // Takes one frame before the fade starts.
            case E_STATE.E_INIT:
                {
                    mState = E_STATE.E_FADEIN;
                }
                break;
            case E_STATE.E_FADEIN:
                {
                    // Alpha follows elapsed time. With 0.02 s frames, frame 1 draws 0 and frame 26
                    // draws about 0.5; once mfTime reaches 1 it is clamped to 1 and the state
                    // moves to E_WAIT.
                    if (mfTime < mfFadeTime)
                    {
                        mSprite.color = new Color(mSprite.color.r, mSprite.color.g, mSprite.color.b, mfTime);
                        mText.color = new Color(mText.color.r, mText.color.g, mText.color.b, mfTime);
                    }
                    else
                    {
                        mfTime = mfFadeTime;
                        mSprite.color = new Color(mSprite.color.r, mSprite.color.g, mSprite.color.b, mfTime);
                        mText.color = new Color(mText.color.r, mText.color.g, mText.color.b, mfTime);
                        mState = E_STATE.E_WAIT;
                    }
                    // Added after drawing, so the first frame draws alpha 0.
                    mfTime += Time.deltaTime;
                }
                break;
            case E_STATE.E_WAIT:
                {
                    // Both notification requests go out in the same frame once login is known.
                    if (mbLogin)
                    {
                        RemoteNotificationsGetEnabled();
                        RemoteNotificationsSetEnabled();
                        mState = E_STATE.E_WAITNOTIFICATION;
                    }
                }

                break;
            case E_STATE.E_WAITNOTIFICATION:
                {
                    // Both callbacks must have answered and the loader must have started;
                    // otherwise the break leaves the switch and the check repeats next frame.
                    if (mbNotificationGet && mbNotificationSet)
                    {
                        AssetBundleLoader assetBundleLoader = (AssetBundleLoader)Singlton.getInstance("AssetBundleLoader");
                        if(assetBundleLoader.bStart == false)
                        {
                            break;
                        }
                        // If preloading is needed the flow goes to the download scene; otherwise
                        // it goes straight to the title scene.
                        if (assetBundleLoader.IsNeedPreload())
                        {
                            SceneManager sceneManager = (SceneManager)Singlton.getInstance("SceneManager");
                            // Waits while another scene is loading or the common UI is not
                            // initialised; E_FINISH then stops further scene changes.
                            if (!sceneManager.IsLoading() && IsCanChangeScene())
                            {
                                Utility.CloseSdkKeyBackFinish();
                                sceneManager.ChangeScene("Scene - Download", null, true);
                                mState = E_STATE.E_FINISH;
                            }
                        }
                        else
                        {
                            SceneManager sceneManager = (SceneManager)Singlton.getInstance("SceneManager");
                            if (!sceneManager.IsLoading() && IsCanChangeScene())
                            {
                                Utility.CloseSdkKeyBackFinish();
                                sceneManager.ChangeScene("TitleScene", null, true);
                                mState = E_STATE.E_FINISH;
                            }
                        }
                    }
                }
                break;
            // Routes the same way as E_WAITNOTIFICATION but does not wait for the notification
            // flags; its download branch does not check IsLoading.
            case E_STATE.E_UNNOTIFICATION:
                {
                    if (mbLogin)
                    {
                        AssetBundleLoader assetBundleLoader = (AssetBundleLoader)Singlton.getInstance("AssetBundleLoader");
                        if(assetBundleLoader.bStart == false)
                        {
                            break;
                        }
                        if (assetBundleLoader.IsNeedPreload() && IsCanChangeScene())
                        {
                            SceneManager sceneManager = (SceneManager)Singlton.getInstance("SceneManager");
                            Utility.CloseSdkKeyBackFinish();
                            sceneManager.ChangeScene("Scene - Download", null, true);
                            mState = E_STATE.E_FINISH;
                        }
                        else
                        {
                            SceneManager sceneManager = (SceneManager)Singlton.getInstance("SceneManager");
                            if (!sceneManager.IsLoading() && IsCanChangeScene())
                            {
                                Utility.CloseSdkKeyBackFinish();
                                sceneManager.ChangeScene("TitleScene", null, true);
                                mState = E_STATE.E_FINISH;
                            }
                        }
                    }
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Scene changes wait until the common UI manager reports that it is initialised.
    /// </summary>
    private bool IsCanChangeScene()
    {
        return m_CommonUIMgr.IsInit();
    }
    /// <summary>
    /// Compares the first three dot-separated parts of the server version with the client's, in
    /// order; the first part that differs decides the result, and any later parts are ignored.
    /// </summary>
    private void ChooseServer(string version)
    {
        string curVersion = "1.0.7.0.2";
        if (version != null)
        {
            string[] versionDetail = version.Split('.');
            string[] curVersionDetail = curVersion.Split('.');
            // With too few parts it logs and returns, leaving the release URL and mPreState
            // unchanged.
            if (versionDetail.Length < 3 || curVersionDetail.Length < 3)
            {
                Debug.LogError("====>>>Check it! 1 ===>>>ChooseServer version: " + version + " curversion: " + curVersion);
                return;
            }
            for (int versionIndex = 0; versionIndex < 3; ++versionIndex)
            {
                int versionIntDetail;
                int curVersionIntDetail;
                // A non-numeric part aborts in the same way.
                if (!int.TryParse(versionDetail[versionIndex], out versionIntDetail) || !int.TryParse(curVersionDetail[versionIndex], out curVersionIntDetail))
                {
                    Debug.LogError("====>>>Check it! 2 ===>>>ChooseServer version: " + version + " curversion: " + curVersion);
                    return;
                }
                // If the server is ahead, for example 1.0.8 against 1.0.7, ProductionCheck runs,
                // and mCanStart stays false until a reply arrives.
                if (versionIntDetail > curVersionIntDetail)
                {
                    ProductionCheck();
                    break;
                }
                if (versionIntDetail < curVersionIntDetail)
                {
                    NvConst.kUrlRelease = NvConst.kUrlSandbox;
                    break;
                }
            }
        }
    }
}
