/*
 * On dialog init, finds the object named MapSceneController, takes its controller component and
 * asks it to request world map data, logging an error when no controller is found.
 */
using UnityEngine;

public class NvMapSceneView : NvUIDialogBase
{
    private NvMapSceneController m_Controller;

	protected override void OnDlgInit()
	{
        GameObject obj = GameObject.Find("MapSceneController");
        if (obj != null)
        {
            m_Controller = obj.GetComponent<NvMapSceneController>();
        }

        if (m_Controller == null)
        {
            Utility.DebugLogError("Can't Find controller.");
        }
        m_Controller.requestWorldMapData();
	}
}
