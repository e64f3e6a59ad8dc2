/*
 * Finds or creates the "ConstructionUI" dialog through the dialog manager of "MainMenuUIRoot" and
 * caches it in m_MainPanel.
 */
using UnityEngine;

public class NvUIConstructionSceneView
{
    private NvUIConstructionDialog m_MainPanel;
    public NvUIConstructionSceneManager m_Controller;
    public NvConstructionModel m_Model;
    public NvUIDialogManager m_DialogMgr;

    public NvUIConstructionSceneView(NvUIConstructionSceneManager mgr)
    {
        m_Controller = mgr;
		NvGameUISceneManager gameSceneMgr = Singlton.getInstance ("NvGameUISceneManager") as NvGameUISceneManager;
		m_DialogMgr = gameSceneMgr.findUIDialogManager("MainMenuUIRoot");
    }

    public NvUIConstructionDialog ConstructionDialog
    {
        set { m_MainPanel = value; }
        get { return m_MainPanel; }
    }
	
	public void CreateConstructionDialog (NvUIDialogManager.CreateDialogCallBack callback)
	{
		if (m_MainPanel == null) 
        {
            // An existing dialog is reused, but the callback then is not invoked. It runs only
            // when a new dialog is created, and not at all when a panel is already cached.
            m_MainPanel = m_DialogMgr.FindDialog( "ConstructionUI" ) as NvUIConstructionDialog;
            if ( m_MainPanel == null )
            {
			    m_DialogMgr.CreateDialog("ConstructionUI", (NvUIDialogBase dlg) =>
			    {
				    m_MainPanel = dlg as NvUIConstructionDialog;
				    if(callback != null)
				    {
					    callback(dlg);
				    }
			    });	                
            }
		}
	}
}
