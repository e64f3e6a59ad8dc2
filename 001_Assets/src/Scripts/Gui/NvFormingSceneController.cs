/*
 * Builds a separate UI root with its own dialog manager for the forming screen and opens the
 * "FormingTab" dialog behind a loading indicator. When the dialog has been created, its effector
 * is cleared unless "Scene_Forming" has been added, then the indicator is hidden and the dialog
 * opened. The root is destroyed with this object.
 */
using UnityEngine;
public class NvFormingSceneController : MonoBehaviour {
    [HideInInspector]
    public NvUIDialogManager m_DialogMgr = null;
    public NvUIDialogManager.DialogContext[] mContextTable;
    public NvUIDialogBase m_Dialog = null;
    private GameObject m_UIRoot = null ;
    private NvCommonUIManager m_CommonUIManager = null ;
    private SceneManager m_SceneMgr = null ;
	void Awake () 
	{
        m_CommonUIManager = Singlton.getInstance( "NvCommonUIManager" ) as NvCommonUIManager;
        m_SceneMgr = Singlton.getInstance( "SceneManager" ) as SceneManager;
        m_UIRoot = new GameObject("FormingUIRoot");
        m_DialogMgr = m_UIRoot.AddComponent<NvUIDialogManager>();
        // The table must be handed over before CreateDialog runs, because the dialog is built from
        // it.
        m_DialogMgr.mContextTable = mContextTable;
        OpenFormingTab();
	}

    private void OpenFormingTab()
    {
        m_CommonUIManager.ShowLoadingIndicator( true , true );
        m_DialogMgr.CreateDialog("FormingTab", delegate(NvUIDialogBase dlg)
        {
            m_Dialog  = dlg;
            if( !m_SceneMgr.IsSceneIsAdd( "Scene_Forming" ) )
            {
                Utility.DebugLogWarning( "===+>>>Scene_Forming  " );
                // Without the forming scene the dialog opens with no effector.
                dlg.dialogEffector = null ;
            }
            m_CommonUIManager.ShowLoadingIndicator( false , false );
            m_DialogMgr.OpenDialog("FormingTab");
            return;
        });
    }
	void Update () 
	{

	}


    /// <summary>
    /// The root was created with new GameObject rather than as a child, so it has to be destroyed
    /// explicitly here.
    /// </summary>
    void OnDestroy()
    {
        if (m_UIRoot != null)
        {
            Destroy(m_UIRoot);
        }
    }

}
