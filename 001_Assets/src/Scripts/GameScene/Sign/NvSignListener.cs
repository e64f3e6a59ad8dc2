/*
 * Drives the sign-in dialog through a per-frame state machine: Open and Close only queue a
 * request, and Update carries it out on later frames. When no dialog is held, the sign scene is
 * loaded additively, and the load callback finds the dialog, caches the camera components on its
 * parent and requests opening. Closing waits for the dialog to report closed, then raises
 * m_OnClose. OnClose drops the dialog reference and resets to Null, so the next Open loads the
 * scene again.
 */
using System;
using UnityEngine;
public class NvSignListener : MonoBehaviour
{
    public EventHandler m_OnClose;
    //=====================================================================================
    public enum SignListenerState
    {
        Null,		// 空状态.
        WillLoad,	// 未载入控件, 载入后跳转到WillOpen.
        Loading,	// 正在载入.
        WillOpen,	// 载入情况下, 触发Open.
        Opening,	// 正在Open.
        WillClose,	// Open状态下, 触发Colse.
        Closing,	// 正在关闭中.
        Idle,
    }
    //=====================================================================================
    private NvSignDlg m_SignDlg;
    private Camera mCamera;
    private UICamera mUIcamera;
    /// <summary>
    /// Starts at Null, the enum default. Loading and Idle have no case in Update: only
    /// OnSignSceneLoaded moves the state out of Loading, and only Open or Close move it out of
    /// Idle.
    /// </summary>
    private SignListenerState mState;
    private NvCommonUIManager m_CommonMgr;
    //======================================================================================
    void Start()
    {
        m_CommonMgr = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager);
    }
    void Update()
    {
        switch (mState)
        {
            case SignListenerState.Null:
                break;
            case SignListenerState.WillLoad:
                // A dialog kept from an earlier load is reused; otherwise the scene is requested
                // and the state waits in Loading for the callback.
                if (m_SignDlg == null)
                {
                    // 载入场景.
                    (Singlton.getInstance("SceneManager") as SceneManager).AddScene("Scene_Sign", new SceneLoadItem.delegateCallBack(OnSignSceneLoaded), true);
                    mState = SignListenerState.Loading;
                }
                else
                {
                    mState = SignListenerState.WillOpen;
                }
                break;
            case SignListenerState.WillOpen:
                if (m_SignDlg != null)
                {
                    if (mCamera != null)
                        mCamera.enabled = true;
                    if (mUIcamera != null)
                        mUIcamera.enabled = true;
                    m_SignDlg.Open();
                    mState = SignListenerState.Opening;
                }
                else
                {
                    mState = SignListenerState.WillLoad;
                }
                break;
            case SignListenerState.Opening:
                if (m_SignDlg.isOpened())
                {
                    mState = SignListenerState.Idle;
                }
                break;
            case SignListenerState.WillClose:
                if (m_SignDlg != null)
                {
                    // Close2's result picks the path: true means a close is under way and is
                    // polled in Closing, while false goes straight to Idle without raising
                    // m_OnClose.
                    if (m_SignDlg.Close2())
                    {
                        mState = SignListenerState.Closing;
                    }
                    else
                    {
                        mState = SignListenerState.Idle;
                    }
                }
                break;
            case SignListenerState.Closing:
                if (m_SignDlg.isClosed())
                {
                    // m_OnClose fires only after isClosed reports true.
                    if (m_OnClose != null)
                    {
                        m_OnClose(this, EventArgs.Empty);
                    }

                    mState = SignListenerState.Idle;
                }
                break;
        }
    }
    public void OnClose()
    {
        mState = SignListenerState.Null;
        m_SignDlg = null;
    }

    public void Open()
    {
        // Requests are ignored while loading, opening or closing, so repeated calls during a
        // transition do not queue a second one.
        if (mState == SignListenerState.Idle || mState == SignListenerState.Null)
        {
            mState = SignListenerState.WillOpen;
        }
    }
    public void Close()
    {
        if (mState == SignListenerState.Idle || mState == SignListenerState.Null)
        {
            mState = SignListenerState.WillClose;
        }
    }

    void OnSignSceneLoaded(string sceneName)
    {
        // Load callbacks for other scene names are ignored, and if no NvSignDlg is found the state
        // stays in Loading.
        if (sceneName == "Scene_Sign")
        {
            m_SignDlg = FindObjectOfType(typeof(NvSignDlg)) as NvSignDlg;
            if (m_SignDlg != null)
            {
                mCamera = m_SignDlg.transform.parent.gameObject.GetComponent<Camera>() as Camera;
                mUIcamera = m_SignDlg.transform.parent.gameObject.GetComponent<UICamera>() as UICamera;

                mState = SignListenerState.WillOpen;
            }
        }
    }
}
