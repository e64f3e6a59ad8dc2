using System;
using UnityEngine;

// Watches the device keys and the application's pause/resume. When the game comes back from the background
// (NvGame.gIsGamePaused goes false) it raises eventOnResume, so views can set their layout up again.
// The back key (Escape) quits the game while NvGame.gEnableKeyChecker allows it.
public class NvKeyChecker : MonoBehaviour
{
	public event EventHandler eventOnResume;

	void OnApplicationPause(bool bPause)
	{
		NvGame.gIsGamePaused = bPause;
		if (!bPause && eventOnResume != null)
		{
			eventOnResume(this, EventArgs.Empty);
		}
	}

	void Update()
	{
		if (NvGame.gEnableKeyChecker && !NvGame.gIsGamePaused && Input.GetKeyUp(KeyCode.Escape))
		{
			Utility.QuitGame();
		}
	}
}
