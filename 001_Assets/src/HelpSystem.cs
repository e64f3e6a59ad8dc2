/*
 * Opens the help UI by adding its scene through the shared scene manager, and does nothing if no
 * scene manager is found.
 */
using UnityEngine;

public class HelpSystem: MonoBehaviour
{
    public bool isHunter;

    public void Open()
    {
        SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
        if( null == sceneManager )
        {
            return ;
        }

        sceneManager.AddScene("Scene - HelpUI");
    }


}
