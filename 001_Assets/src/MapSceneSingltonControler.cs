/*
 * Binds the shared scene open/close logic to the world map scene and its root object.
 */
using UnityEngine;


public class MapSceneSingltonControler : UISceneChangeControler
{

    protected override string currSceneName
	{
        get { return"Scene_NGUI_Map"; }
	}
	
	protected override string currSceneRootName
	{
        get { return "WorldMapRoot"; }
	}

}
