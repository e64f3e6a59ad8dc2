/*
 * Binds the shared scene open/close logic to the forming scene and its root object.
 */
using UnityEngine;

public class FormingSceneSingltonControler : UISceneChangeControler
{
	protected override string currSceneName
	{
		get {
            return "Scene_Forming";
		}
	}
	
	protected override string currSceneRootName
	{
		get { return "FormingSceneControllerObj"; }
	}

	/// <summary>
	/// Before the base destroys the root, closes the forming controller's dialog if it is an
	/// NvUIForm, so the dialog's own close logic runs.
	/// </summary>
	protected override void CloseEndCallback (){
		if(currSceneRoot != null)
		{
			NvFormingSceneController fsController = currSceneRoot.GetComponent<NvFormingSceneController>();
			if(fsController != null && fsController.m_Dialog is NvUIForm)
			{
				((NvUIForm)fsController.m_Dialog).closeDialog();
			}
		}
		base.CloseEndCallback ();
	}
}
