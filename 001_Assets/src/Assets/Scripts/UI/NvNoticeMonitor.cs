/*
 * Once the main menu view is shown, runs a fixed popup sequence (system notices, then a sign-in
 * dialog, then a reward dialog) one dialog at a time, keeping the main UI locked while it runs.
 * Update drives two states: m_DlgStatus picks the current dialog, and m_ProStatus tracks its
 * progress from ready through opening and idle to closing. Each dialog's close callback sets
 * E_CLOSING; the next Update moves m_DlgStatus on and returns to E_READY. After the reward step,
 * E_CLOSED is reached, which no case handles, so the sequence stops and the UI is unlocked.
 * PlayerPrefs holds the last login day and a reward marker, where -1 lets the reward dialog
 * appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NvNoticeMonitor : MonoBehaviour
{
    private NvMailBox mMailBox;
    /// <summary>
    /// Set by OnNoticeDlgSceneLoaded once the dialog scene exists, and cleared by the dialog's
    /// close callback.
    /// </summary>
    private NoticeDlg mNoticeDlg;
    private bool isLoadingNoticeDlg; 

    private bool isRewardGetPoped;

    private enum E_POP_DLG
    {
        DLG_NONE = 0,
        DLG_NOTICE,
        DLG_SIGN,
        DLG_REWARD,

        _NUM
    }

    private E_POP_DLG m_DlgStatus;

    private enum E_PRO_STATUS
    {
        E_READY = 0,
        E_OPENING,
        E_OPENED,
        E_IDOL,
        E_CLOSING,
        E_CLOSED,

        _NUM
    }

    private E_PRO_STATUS m_ProStatus;

    private NvRewardGetListener m_RewardGetListener;
    private NvSignListener m_SignListener;

    private bool m_IsNeedOpenDlgs = false;
    /// <summary>
    /// Guards OnNoticeDlgPopUp, which runs every frame while opening, so the NoticeDlgOpen
    /// coroutine starts only once.
    /// </summary>
    private bool m_Opening = false;

    // Use this for initialization
    void Awake()
    {
        mMailBox = NvPlayerManager.getInstance().CurrentPlayer.MailBox;
        m_DlgStatus = E_POP_DLG.DLG_NOTICE;
        m_ProStatus = E_PRO_STATUS.E_READY; 
    }

    void OnNoticeDlgSceneLoaded(string sceneName)
    {
        if (sceneName == "Scene - NoticeDlg")
        {
            mNoticeDlg = FindObjectOfType(typeof(NoticeDlg)) as NoticeDlg;
        }
    }

    System.Collections.IEnumerator NoticeDlgOpen()
    {
        // Runs one frame after the start; setting E_IDOL at the end stops Update from calling
        // OnNoticeDlgPopUp again while the dialog waits for its close callback.
        yield return new WaitForEndOfFrame();
        NvMailBox.Notice[] notices = mMailBox.FetchAllNotices(0);
        mNoticeDlg.Open(notices);
        mNoticeDlg.mOnClose = delegate(object sender, EventArgs e)
            {
                m_ProStatus = E_PRO_STATUS.E_CLOSING;
                mNoticeDlg = null;
            };
        m_Opening = false;
        m_ProStatus = E_PRO_STATUS.E_IDOL;
    }

    private bool IsMainUIShow()
    {
        NvMainMenuSceneUIView mainUI = GetMainUI();
        if (mainUI && (mainUI.isOpened == true))
        {
            return true;
        }
        return false;
  
    }

    private NvMainMenuSceneUIView GetMainUI()
    {
        NvConstructionController mpNvMain = this.gameObject.GetComponent<NvConstructionController>();
        return mpNvMain.m_ConstructionView.GetMainUIView();
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing advances until the main menu view reports it is open, so the sequence waits for
        // it.
        if (!IsMainUIShow())
        {
            return;
        }

        switch (m_ProStatus)
        {
            case E_PRO_STATUS.E_READY:
                {
                    switch (m_DlgStatus)
                    {
                        case E_POP_DLG.DLG_NOTICE:
                            // With no system notices, the step stays E_READY and polls each frame
                            // until the mailbox reports notices gotten, then skips straight to the
                            // sign step.
                            if (mMailBox.SystemNoticeCount > 0)
                            {
                                InitLoginDate();
                                m_ProStatus = E_PRO_STATUS.E_OPENING;
                            }
                            else
                            {
                                if (mMailBox != null)
                                {
                                    if (mMailBox.NoticeStatus == NvMailBox.ENoticeStatus.eNT_Gotten)
                                    {
                                        m_DlgStatus = E_POP_DLG.DLG_SIGN;
                                        break;
                                    }
                                }
                            }
                            break;
                       
                        case E_POP_DLG.DLG_SIGN:
                        case E_POP_DLG.DLG_REWARD:
                            {
                                InitLoginDate();
                                m_ProStatus = E_PRO_STATUS.E_OPENING;
                            }
                            break;
                    }
                        
            }
            break;
            case E_PRO_STATUS.E_OPENING:
            {
                // Stays true from the first opening until the reward step closes, and makes the
                // end of Update lock the main UI every frame.
                m_IsNeedOpenDlgs = true;
                switch (m_DlgStatus)
                {
                    case E_POP_DLG.DLG_NOTICE:
                        OnNoticeDlgPopUp();
                        break;

                    case E_POP_DLG.DLG_SIGN:
                        OnSignDlgPopUp();
                        break;

                    case E_POP_DLG.DLG_REWARD:
                        OnRewardDlgPopUp();
                        break;
                }
            }
            break;
            case E_PRO_STATUS.E_CLOSING:
            {
                switch (m_DlgStatus)
                {
                    case E_POP_DLG.DLG_NOTICE:
                        m_DlgStatus = E_POP_DLG.DLG_SIGN;
                        m_ProStatus = E_PRO_STATUS.E_READY; 
                        break;

                    case E_POP_DLG.DLG_SIGN:
                        m_DlgStatus = E_POP_DLG.DLG_REWARD;
                        m_ProStatus = E_PRO_STATUS.E_READY; 
                        break;

                    case E_POP_DLG.DLG_REWARD:
                        // The sequence ends here; with E_CLOSED no branch runs again, so nothing
                        // further opens.
                        m_ProStatus = E_PRO_STATUS.E_CLOSED;
                        m_IsNeedOpenDlgs = false;
                        LockMainUI(false);
                        break;
                }
            }
            break;
        }

        if (m_IsNeedOpenDlgs)
        {
            NvMainMenuSceneUIView mainUI = GetMainUI();
            if (mainUI != null)
            {
                mainUI.Lock();
            }
        }
    }

    private void LockMainUI(bool islock)
    {
        NvConstructionController mpNvMain = this.gameObject.GetComponent<NvConstructionController>();
        NvMainMenuSceneUIView mainUI = mpNvMain.m_ConstructionView.GetMainUIView();
        if (mainUI != null)
        {
            if (islock)
            {
                mainUI.Lock();
            }
            else
            {
                mainUI.Unlock();
            }
        }
    }

    private void InitLoginDate()
    {
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        // Only the day of the month is kept. For example, stored 14 and a login on day 15 resets
        // the reward marker to -1 and stores 15, while another login on day 15 leaves both keys
        // alone.
        int day = Utility.ConvertFromUnixTimestamp(player.login_date).Day;
        if (PlayerPrefs.HasKey("NV_LAST_LOGIN_DATE"))
        {
            if (PlayerPrefs.GetInt("NV_LAST_LOGIN_DATE") != day)
            {
                PlayerPrefs.SetInt("NV_REWARD_NUM", -1);
                PlayerPrefs.SetInt("NV_LAST_LOGIN_DATE", day);
                PlayerPrefs.Save();
            }
        }
        else
        {
            PlayerPrefs.SetInt("NV_REWARD_NUM", -1);
            PlayerPrefs.SetInt("NV_LAST_LOGIN_DATE", day);
            PlayerPrefs.Save();
        }
    }

    private void OnNoticeDlgPopUp()
    {
        // First frame: mNoticeDlg is null, so the scene load below starts. A later frame, after
        // the load callback has set mNoticeDlg, reaches this branch and starts the coroutine.
        if (mNoticeDlg != null && mNoticeDlg.IsOpened == false && m_Opening == false)
        {
            m_Opening = true;
            StartCoroutine("NoticeDlgOpen"); 
            return;
        }

        // isLoadingNoticeDlg keeps the scene from being added again while the load callback has
        // not yet run.
        if (mNoticeDlg == null && isLoadingNoticeDlg == false)
        {
            isLoadingNoticeDlg = true;
            (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene - NoticeDlg", new SceneLoadItem.delegateCallBack(OnNoticeDlgSceneLoaded), true);
        }
    }

    private void OnSignDlgPopUp()
    {
        // The sign dialog opens only on a first login and clears that flag. Otherwise the step
        // goes straight to E_CLOSING.
        if (mMailBox.IsFirstLogin)
        {
            mMailBox.IsFirstLogin = false;
            m_SignListener = (Singlton.getInstance("NvSignListener") as NvSignListener);
            m_SignListener.Open();
            m_SignListener.m_OnClose = delegate(object sender, System.EventArgs e)
                {
                    // Clearing this lets the reward step that follows set up its dialog.
                    isRewardGetPoped = false;
                    m_ProStatus = E_PRO_STATUS.E_CLOSING;
                };
            m_ProStatus = E_PRO_STATUS.E_IDOL; 
        }
        else
        {
            isRewardGetPoped = false;
            m_ProStatus = E_PRO_STATUS.E_CLOSING;
        }
    }

    private void OnRewardDlgPopUp()
    {
        bool isRewardGet = false;

        // The reward counts as due when the marker is -1 (as set by InitLoginDate on a new day) or
        // when the key is missing.
        if (PlayerPrefs.HasKey("NV_REWARD_NUM"))
        {
            if (PlayerPrefs.GetInt("NV_REWARD_NUM") == -1)
            {
                isRewardGet = true;
            }
        }
        else
        {
            isRewardGet = true;
        }

        DateTime firstDate = Utility.ConvertFromUnixTimestamp(NvPlayerManager.getInstance().CurrentPlayer.reg_date);
        DateTime t = System.DateTime.Now.ToLocalTime();
        // No reward on the registration day itself. A player registered today skips to E_CLOSING;
        // one registered yesterday with a due reward gets the dialog.
        if (firstDate.Year != t.Year || firstDate.Month != t.Month || firstDate.Day != t.Day)
        {
            if (isRewardGet && isRewardGetPoped == false)
            {
                isRewardGetPoped = true;

                m_RewardGetListener = (Singlton.getInstance("NvRewardGetListener") as NvRewardGetListener);
                // The listener is reset, and E_IDOL is set only when m_OnOpen fires. If that has
                // not happened before the next Update, the repeat call finds isRewardGetPoped set
                // and falls through to E_CLOSING.
                m_RewardGetListener.Reset();
                m_RewardGetListener.m_OnOpen = delegate(object sender, System.EventArgs e)
                {
                    m_ProStatus = E_PRO_STATUS.E_IDOL;
                };

                m_RewardGetListener.m_OnClose = delegate(object sender, System.EventArgs e)
                {
                    m_ProStatus = E_PRO_STATUS.E_CLOSING;
                };
                return;
            }
        }

        m_ProStatus = E_PRO_STATUS.E_CLOSING; 
    }
}
