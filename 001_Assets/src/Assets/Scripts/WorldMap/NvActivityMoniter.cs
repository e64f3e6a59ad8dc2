/*
 * Opens the activity dialog, loading its scene only once at a time. OpenActsDlg starts the scene
 * load and sets a loading flag. OnNoticeDlgSceneLoaded clears the flag, then finds the ActivityDlg
 * and opens it. While a dialog is held, further calls do nothing until ResetDlg drops it.
 */
using System;
using UnityEngine;

public class NvActivityMoniter
{
    private bool m_isLoadingNoticeDlg;
    private ActivityDlg m_actsDlg;

    public NvActivityMoniter()
    {
    }

    private void OnNoticeDlgSceneLoaded(string sceneName)
    {
        if ("Scene - ActivityDlg" != sceneName)
        {
            return;
        }
        this.m_isLoadingNoticeDlg = false;
        this.m_actsDlg = UnityEngine.Object.FindObjectOfType(typeof(ActivityDlg)) as ActivityDlg;
        if (null == this.m_actsDlg)
        {
            return;
        }
        this.m_actsDlg.Open();
    }

    public void OpenActsDlg()
    {
        if(null != m_actsDlg)
        {
            return;
        }

        SceneManager scene = Singlton.getInstance(typeof(SceneManager).ToString()) as SceneManager;
        if (null == scene)
        {
            return;
        }

        if (this.m_isLoadingNoticeDlg)
        {
            return;
        }

        scene.AddScene("Scene - ActivityDlg", new SceneLoadItem.delegateCallBack(OnNoticeDlgSceneLoaded),true);
        this.m_isLoadingNoticeDlg = true;        
    }

    public void ResetDlg()
    {
        m_actsDlg = null;
    }
}
