/*
 * Startup scene driver: Start creates a subset of the shared managers, fills m_Scenes with five
 * scene names, and spawns the "Startup/title" prefab at (0, 100, 0), kept across scene loads.
 * Update quits the app while Escape is held. loadScene and quitApp take (sender, args) pairs;
 * loadScene only logs, and quitApp quits.
 */
using UnityEngine;
using System.Collections.Generic;
using IxdalorUnity;

public class NvStartup : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        Singlton.getInstance("ShowFPS");
        Singlton.getInstance("NvNetworkHandler");
        Singlton.getInstance("NvNetworkSchedular");
        Singlton.getInstance("NvCommonUIManager");
        Singlton.getInstance("NvKeyChecker");
        Singlton.getInstance("NvGameUIManager");
        
        m_Scenes.Add("avatar");
        m_Scenes.Add("fight");
        m_Scenes.Add("Scene - ConstructionSite");
        m_Scenes.Add("Startup");
        m_Scenes.Add("Quit");

        UnityEngine.Object nvTitle = Utility.Instantiate(Resources.Load("Startup/title"), new Vector3(0, 100, 0), Quaternion.identity);
        DontDestroyOnLoad(nvTitle);
	}

    /// <summary>
    /// Filled in Start; any entries assigned in the inspector stay ahead of the five added names.
    /// </summary>
    public List<string> m_Scenes = new List<string>();
	// Update is called once per frame
	void Update ()
    {
        //press escp to quit
        if (Input.GetKey (KeyCode.Escape)) 
        {
            Utility.QuitGame();
            return;
        }

    }
    
    void loadScene(object sender, object args)
    {
    	Utility.DebugLog("Next Scene is ");
    }
    
    void quitApp(object sender, object args)
    {
    	Utility.QuitGame();
    }
}
