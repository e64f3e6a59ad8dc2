/*
 * Sets up the fight scene's managers in a fixed order. Awake turns off the progress-bar fade-out,
 * and OnDestroy turns it back on. Start runs a coroutine that waits on a chain of singleton
 * managers, checking every 0.1 seconds until each one reports IsInit. If the next level's name
 * contains "fight" or "battle", it also waits for the skill, text-sprite and position controllers
 * and for a player id, then creates the fight controller. IsInit returns true only after the whole
 * coroutine has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NvFightSceneController : MonoBehaviour
{
    /// <summary>
    /// Set only on the last line of BeginToStartWorld. It stays false if any awaited manager never
    /// becomes ready.
    /// </summary>
    bool m_IsInit = false;
    /// <summary>
    /// This class assigns these three only in the fight/battle branch of BeginToStartWorld. On
    /// other levels it leaves them as they were.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public NvSkillController skill;
    [System.ComponentModel.DefaultValue(null)]
    public NvFightController fight;
    [System.ComponentModel.DefaultValue(null)]
    public NvFightPostionController fightpos;

    /// <summary>
    /// Cached in Awake so OnDestroy can undo the fade-out change. The coroutine looks SceneManager
    /// up again instead of using this field.
    /// </summary>
    SceneManager scenemgr;

	
	void Awake()
	{     
	    Utility.DebugLog("===>>> NvFightSceneController Awake");         
		// The return values of these two getInstance calls are not used.
		NvNetworkHandler.getInstance();
	    NvNetworkSchedular.getInstance();
	    
	    scenemgr = Singlton.getInstance("SceneManager") as SceneManager;
	    // Used here without a null check, unlike in OnDestroy.
	    scenemgr.SetShouldFadeOutPgBar(false);
	}

    void Start()
    {
		StartCoroutine(BeginToStartWorld());
    }
	
	byte[] m_TmpTest = new byte[1024];
	byte[] m_TmpTest1 = new byte[1024];
	byte[] m_TmpTest2 = new byte[1024];
	byte[] m_TmpTest3 = new byte[1024];
	byte[] m_TmpTest4 = new byte[1024];
	byte[] m_TmpTest5 = new byte[1024];
	
    
    void OnDestroy()
    {
      	// The check covers the case where Awake never stored a SceneManager.
      	if (scenemgr != null)
      	{
           	    scenemgr.SetShouldFadeOutPgBar(true);
       	}
    }
	
    #region init
    System.Collections.IEnumerator BeginToStartWorld()
    {
        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld");       
        AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
        loader.FakeInit();
        
        this.SetSceneCameraColor();
        
        NvGame game = NvGame.getInstance();
        // If no NvGame exists, one is created, and the coroutine waits until a child named
        // "Localization(Clone)" appears under it. If an NvGame already exists, this wait is
        // skipped.
        if (null == game)
        {
            GameObject gameobj = new GameObject("NvGame");
            game = gameobj.AddComponent<NvGame>();
            while (gameobj.transform.FindChild("Localization(Clone)") == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld 1");
        
        // This wait looks the singleton up again on every pass and checks only that it exists, not
        // that it is initialised.
        while (Singlton.getInstance("NvPlayerManager") == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld2");

        NvPlayerManager playermgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;


        // Sends the login only if it has not been sent yet, so a second pass through this scene
        // does not log in twice.
        if (!playermgr.IsAlreadySendLogin)
        {
		    playermgr.Login(155009061.ToString(), null, null, false);
        }

 

        NvLocalizationManager localmgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // Each wait polls every 0.1 seconds, so a manager that needs 1 second adds about ten
        // checks before the next stage starts.
        while (localmgr == null || !localmgr.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }

        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld3");


        NvEfxController efxcontroller = Singlton.getInstance("NvEfxController") as NvEfxController;

        while (efxcontroller == null || !efxcontroller.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }


        NvSoundController music = Singlton.getInstance("NvSoundController") as NvSoundController;
        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld4");

        while (music == null || !music.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }
        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld5");

        AudioListener audiolis = FindObjectOfType(typeof(AudioListener)) as AudioListener;
        // Adds a listener to the main camera only when the scene has none, so the scene never ends
        // up with two. Camera.main must exist at this point.
        if (audiolis == null)
        {
            Camera.main.gameObject.AddComponent<AudioListener>();
        }

        NvScenarioController scenariocontroller = Singlton.getInstance("NvScenarioController") as NvScenarioController;
        
        NvCharacterController characontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        
        while (characontroller == null || !characontroller.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }
        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld6");

        NvAppearanceController app = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
        while (app == null || !app.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }
        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld7");

        NvMotionController motion = Singlton.getInstance("NvMotionController") as NvMotionController;
        while (motion == null || !motion.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }

        Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld8");


        //hack : now we determine battle scene by level name;
        Utility.DebugLog("Application.loadedLevelName:  " +Application.loadedLevelName);       
        // The branch depends on SceneManager.msNextLevel in lower case. For example, "FightArena"
        // becomes "fightarena" and matches "fight". A level such as "Town" skips the branch, so
        // initialisation ends after the motion controller.
        string levelname = (Singlton.getInstance("SceneManager") as SceneManager).msNextLevel.ToLower();
        if (levelname.Contains("fight") || levelname.Contains("battle"))
        {
            GameObject obj = new GameObject("NvSkillControllerObj");
            skill = Singlton.getInstance("NvSkillController") as NvSkillController;

            while (skill == null || !skill.IsInit())
            {
                yield return new WaitForSeconds(0.1f);
            }

            Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld9");


            NvSkillTextSprteController Controller = Singlton.getInstance("NvSkillTextSprteController") as NvSkillTextSprteController;

            while (Controller == null || !Controller.IsInit())
            {
                yield return new WaitForSeconds(0.1f);
            }

            Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld10");
            obj = new GameObject("NvFightPostionControllerObj");
            // Unlike the other controllers, this one is added as a component on a new object
            // rather than fetched as a singleton. The coroutine still waits for its IsInit.
            fightpos = obj.AddComponent<NvFightPostionController>();


            while (fightpos == null || !fightpos.IsInit())
            {
                yield return new WaitForSeconds(0.1f);
            }

            Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld11");

            // The fight controller is created only once the player manager has a non-empty current
            // player id.
            while (playermgr.current_player_id == String.Empty)
            {
                yield return new WaitForSeconds(0.1f);
            }


            obj = new GameObject("NvFightControllerObj");

            Utility.DebugLog("===>>> NvFightSceneController BeginToStartWorld12");
            // Created last, after skills, text sprites, positions and the player id are all ready.
            fight = obj.AddComponent<NvFightController>();
        }

        m_IsInit = true;
    }

	/// <summary>
	/// Changes only cameras whose name is exactly "SceneCamera", giving them black with a small
	/// fixed alpha. All other cameras keep their background colour.
	/// </summary>
	private void SetSceneCameraColor()
	{
	    Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
	    for ( int i = 0; i < cams.Length; ++i )
	    {
	        if ( cams[i].name == "SceneCamera" )
	        {
	            cams[i].backgroundColor = new Color( 0.0f, 0.0f, 0.0f, 0.0196078438f );
	        }
	    }
	}
	
	void PreLoadMem()
	{
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest[i] = 0;
	    }
	
	    m_TmpTest = null;
	    
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest1[i] = 0;
	    }
	
	    m_TmpTest1 = null;
	    
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest2[i] = 0;
	    }
	
	    m_TmpTest2 = null;
	
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest3[i] = 0;
	    }
	
	    m_TmpTest3 = null;
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest4[i] = 0;
	    }
	
	    m_TmpTest4 = null;
	    
	    for(int i =0; i < 1024; ++i)
	    {
	        m_TmpTest5[i] = 0;
	    }
	
	    m_TmpTest5 = null;
	}

 

    #endregion

    void Update()
    {
    }
    /// <summary>
    /// Returns true only after BeginToStartWorld has run to the end, on both the fight branch and
    /// the non-fight branch.
    /// </summary>
    public bool IsInit()
    {
        return m_IsInit;
    }

    private void clickOK()
    {
        Utility.DebugLog("==================>\tclick OK");
    }
    private void clickCancel()
    {
        Utility.DebugLog("==================>\tclick Cancel");
    }
}
