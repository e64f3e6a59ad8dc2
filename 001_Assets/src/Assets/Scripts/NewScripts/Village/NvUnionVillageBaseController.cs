/*
 * Shared base for the union village scene controllers. Close switches back to AllowAddSceneName in
 * scene-change mode or closes the dialog otherwise. CloseEndCallback destroys the scene root and
 * fires the close callback once.
 */
using UnityEngine;

public class NvUnionVillageBaseController : UISceneChangeControler {

    public NvVillageBaseDlg m_Dlg;
    private SceneManager m_SceneMgr;
   
	public override void Open (bool bChangeScene = false , Object listener = null, OnCloseAreaCallBack callbakc = null) 
    {
        base.Open(bChangeScene, listener, callbakc);
    }

    public override void Close()
    {
        if (bChangeSceneMode)
            ((SceneManager)Singlton.getInstance("SceneManager")).ChangeScene(AllowAddSceneName, null, false);
        else
            m_Dlg.Close();
    }

    public virtual void CloseEndCallback()
    {
        Destroy(currSceneRoot);
        currSceneRoot = null;

        // Fires only when both listener and callback are set, then clears both so a second call
        // does nothing.
        if (m_Listener != null && m_CloseAreaCallBack != null)
        {
            m_CloseAreaCallBack();

            m_Listener = null;
            m_CloseAreaCallBack = null;
        }
    }
}
