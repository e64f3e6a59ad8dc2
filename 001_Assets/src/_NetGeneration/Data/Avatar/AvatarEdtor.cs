/*
 * Brings up the client's core singletons in a fixed order on Awake and raises a public flag once
 * they are all ready. The coroutine first requests the network handler and scheduler, then checks
 * the effect, sound, character, appearance and motion controllers in turn. It waits 0.1 s between
 * checks until each controller exists and reports IsInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarEdtor : MonoBehaviour 
{
	/// <summary>
	/// Stays false until the coroutine has passed every readiness wait, so other code can poll it
	/// before touching those controllers.
	/// </summary>
	public bool m_IsInit = false;
	// Use this for initialization
	void Start () 
	{
	
	}
	void Awake()
	{
		StartCoroutine(BeginToStartWorld());
	}
	
	IEnumerator BeginToStartWorld()
	{
				NvNetworkHandler.getInstance();
		NvNetworkSchedular.getInstance();

		NvEfxController efxcontroller = Singlton.getInstance("NvEfxController") as NvEfxController;
		while(efxcontroller == null || !efxcontroller.IsInit()) 
		{
		    yield return new WaitForSeconds(0.1f);
		}
		NvSoundController music = Singlton.getInstance("NvSoundController") as NvSoundController;
		while (music == null || !music.IsInit())
		{
			yield return new WaitForSeconds(0.1f);
		}

		//services
			Utility.DebugLog("1");
	
		NvCharacterController characontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
		while(characontroller == null || !characontroller.IsInit())
		{
		    yield return new WaitForSeconds(0.1f);
		}
		
		NvAppearanceController app = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
		while(app == null || !app.IsInit())
		{
		    yield return new WaitForSeconds(0.1f);
		}
		
		NvMotionController motion = Singlton.getInstance("NvMotionController") as NvMotionController;
		while(motion == null || !motion.IsInit())
		{
		    yield return new WaitForSeconds(0.1f);
		}


		Utility.DebugLog("Application.loadedLevelName:  "+Application.loadedLevelName);
			Utility.DebugLog("3");
		
		m_IsInit = true;
	}
	// Update is called once per frame
	void Update () 
	{
		
	}
}
