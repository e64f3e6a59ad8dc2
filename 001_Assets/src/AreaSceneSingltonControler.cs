/*
 * Binds the shared scene open/close logic to the area UI scene and its root, and switches to the
 * construction site unless Open found it already loaded.
 */
using UnityEngine;


public class AreaSceneSingltonControler : UISceneChangeControler
{
	protected override string currSceneName
	{
		get { return "Scene_UI_Area"; }
	}
	
	protected override string currSceneRootName
	{
		get { return "AreaRoot"; }
	}
	
	public bool GoConstruction()
	{
		if( bIsConstructionScene == true)
            return false;

		(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite", null, true);
		return true;
	}
}
