using UnityEngine;

// Finds the dialog manager of a UI scene (Singlton "NvGameUISceneManager"): the UI scenes ("Scene_UI_MainMenu" …)
// hold a root object ("MainMenuUIRoot" …) with the NvUIDialogManager that creates and opens their dialogs.
public class NvGameUISceneManager : MonoBehaviour
{
	// The dialog manager on the UI root of that name, null while no loaded scene has that root.
	public NvUIDialogManager findUIDialogManager(string rootName)
	{
		if (string.IsNullOrEmpty(rootName))
		{
			return null;
		}
		GameObject root = GameObject.Find(rootName);
		if (root == null)
		{
			return null;
		}
		return root.GetComponent<NvUIDialogManager>();
	}
}
