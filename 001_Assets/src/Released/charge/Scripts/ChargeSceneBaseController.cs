/*
 * Gives the charge-scene panels a shared state machine driven from Update and LateUpdate. Callers
 * pick a state with SetStatus. STAT_IN shows the root and plays "common_in", and LateUpdate moves
 * to STAT_NORMAL when the clip ends. STAT_OUT plays "common_out", then STAT_END hides the root,
 * raises m_EventOnEndCB and returns to STAT_NULL over two frames through STAT_CLEAR_EVT. STAT_INIT
 * is left to subclasses, which act after base.Update once the scene controller's CanInput is true.
 */
using UnityEngine;

public class ChargeSceneBaseController : MonoBehaviour
{
    public enum E_BASIC_STAT
    {
        STAT_NULL,
        STAT_IN,
        STAT_IN_ING,
        STAT_NORMAL,
        STAT_OUT,
        STAT_OUT_ING,
        STAT_END,
        STAT_CLEAR_EVT,

        STAT_INIT,
        STAT_WAITING,
        STAT_WAITING_INIT,
    }

    public GameObject m_GORoot;
    public Animation m_Ani;
    public ChargeSceneController m_SceneController;

    protected E_BASIC_STAT m_Status;

    public delegate void OnEndCallBack();
    public event OnEndCallBack m_EventOnEndCB;

    // Use this for initialization
    protected virtual void Start()
    {
        // Panels start hidden; in the code shown, the root is made active again only in STAT_IN.
        m_GORoot.SetActiveRecursively(false);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        switch (m_Status)
        {
            case E_BASIC_STAT.STAT_NULL:
                {
                    break;
                }

            case E_BASIC_STAT.STAT_IN:
                {
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(false);

                    m_GORoot.SetActiveRecursively(true);
                    m_Ani.Play("common_in");
                    m_Status = E_BASIC_STAT.STAT_IN_ING;
                    break;
                }

            case E_BASIC_STAT.STAT_NORMAL:
                {
                    break;
                }

            case E_BASIC_STAT.STAT_OUT:
                {
                    m_Ani.Play("common_out");
                    m_Status = E_BASIC_STAT.STAT_OUT_ING;
                    break;
                }

            case E_BASIC_STAT.STAT_END:
                {
                    m_GORoot.SetActiveRecursively(false);
                    // The end event fires once per close, because the state moves on to
                    // STAT_CLEAR_EVT in the same frame.
                    if (m_EventOnEndCB != null)
                    {
                        m_EventOnEndCB();
                    }

                    m_Status = E_BASIC_STAT.STAT_CLEAR_EVT;

                    break;
                }

            case E_BASIC_STAT.STAT_CLEAR_EVT:
                {
                    m_Status = E_BASIC_STAT.STAT_NULL;

                    break;
                }

            case E_BASIC_STAT.STAT_INIT:
                {
                    // With input allowed, this case does nothing and leaves STAT_INIT to the
                    // subclass switch that runs after base.Update. Otherwise the panel parks in
                    // STAT_WAITING_INIT with the loading indicator and baffle on.
                    if (!m_SceneController.CanInput)
                    {
                        SetStatus(E_BASIC_STAT.STAT_WAITING_INIT);

                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(true);
                    }
                    break;
                }
            case E_BASIC_STAT.STAT_WAITING_INIT:
                {
                    // Polled each frame. Once CanInput turns true, STAT_INIT is set, and a
                    // subclass switch running after base.Update sees it in the same call.
                    if (m_SceneController.CanInput)
                    {
                        Utility.DebugLog("XXXXXX=====> IN", null, false);
                        SetStatus(E_BASIC_STAT.STAT_INIT);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Runs after Update, so a clip started this frame is already playing when checked; the state
    /// advances only once the clip stops.
    /// </summary>
    void LateUpdate()
    {
        switch (m_Status)
        {
            case E_BASIC_STAT.STAT_IN_ING:
                {
                    if (!m_Ani.IsPlaying("common_in"))
                    {
                        m_Status = E_BASIC_STAT.STAT_NORMAL;
                    }
                    break;
                }
            case E_BASIC_STAT.STAT_OUT_ING:
                {
                    if (!m_Ani.IsPlaying("common_out"))
                    {
                        m_Status = E_BASIC_STAT.STAT_END;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Entry point the scene controller uses to open panels; writing the current state again
    /// changes nothing.
    /// </summary>
    public void SetStatus(E_BASIC_STAT st)
    {
        if (m_Status != st)
        {
            m_Status = st;
        }
    }

    // The server refused a purchase: not enough coins, one of the warnings this panel shows, or an error it explains.
    protected void OnRefused(params MSG_ERR_CODE[] warnings)
    {
        ChargeSceneModel model = m_SceneController.m_Model;
        NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        uiMgr.ShowLoadingIndicator(false, false);
        uiMgr.EnableBaffle(false);

        // A panel that is already leaving keeps its exit animation, which reaches STAT_END on its
        // own.
        if (m_Status != E_BASIC_STAT.STAT_OUT && m_Status != E_BASIC_STAT.STAT_OUT_ING)
        {
            SetStatus(E_BASIC_STAT.STAT_END);
        }

        if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_INSUFFICIENT_NCOIN)
        {
            m_SceneController.InsuffientNCoin();
        }
        else if (System.Array.IndexOf(warnings, model.m_ErrorCode) >= 0)
        {
            m_SceneController.ShowWarning(model.m_ErrorCode);
        }
        else
        {
            m_SceneController.CloseCollider();
            // Each level is checked because a refusal may carry no message; without one, no
            // message box appears.
            if (model.m_LastError != null && model.m_LastError.err != null && model.m_LastError.err.message != null)
            {
                uiMgr.showMessageBox(model.m_LastError.err.message.message, model.m_LastError.err.message.title,
                    NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
            }
        }
    }
}
