/*
 * Draws a column of buttons, one per typeofobj value, that toggle the matching assigned objects,
 * plus one button that toggles the cloned clear-buffer camera.
 */
using UnityEngine;

public class TestForui : MonoBehaviour {

    public enum typeofobj
    {
        MainMenuSceneView = 0,
        Button_Panel = 1,
        Protrait_Panel = 2,
        Text_Panel = 3,
        ToolBar_Panel = 4,
        Top_Panel = 5,
        MainCamera = 6,

        max = 7,
    }


    private GameObject obj;
	
	/// <summary>
	/// Sized by max, so index i pairs with the enum value i whose name labels its button.
	/// </summary>
	public GameObject[] m_Objs = new GameObject[(int)typeofobj.max];
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	 void OnGUI()
  {
    float fButtonWidth = 150.0f;
    float fButtonHeight = 40.0f;
    float fBeginY = 70.0f;
    float fBeginX = Screen.width - fButtonWidth - 100;
    for (int i = 0; i < m_Objs.Length; i++)
    {
      if (GUI.Button(new Rect(fBeginX, fBeginY + i * 50, fButtonWidth, fButtonHeight), ((typeofobj)(i)).ToString() ))
      {
		m_Objs[i].SetActive( !(m_Objs[i].activeInHierarchy && m_Objs[i].activeSelf) );
      }
    }
	
    if (GUI.Button(new Rect(150, 150, fButtonWidth, fButtonHeight), "ClearCamera"))
    {
		// The camera is looked up once and cached, because GameObject.Find does not return
		// inactive objects and could not find it again after it is switched off.
		if( obj == null )
		{
			GameObject objCamera = GameObject.Find("ClearUpBufferCamera(Clone)");
			obj = objCamera;
			
		}
		obj.SetActive( !(obj.activeInHierarchy && obj.activeSelf)  );
    }
	
	

  }
  
  
}
