/*
 * Keeps a persistent AtlasHolder object with its AtlasHoldTable, and a name-to-GameObject holder
 * list that is emptied before battle scenes. It registers with SceneManager for scene-switch
 * callbacks in Awake and unregisters in OnDestroy. Init creates the holder object once,
 * instantiates four named singletons, destroys the current holds and queues the table's non-empty
 * atlas names in m_WaitForLoad.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvConstructionAtlasHolder : MonoBehaviour , SceneSwitchListener{
	
	public GameObject m_HolderObj;
	private AtlasHoldTable m_HolderTable;
	public Dictionary<string, GameObject> m_HolderList = new Dictionary<string, GameObject>();
    
	private SceneManager m_SceneMgr;
    private List<string> m_WaitForLoad = new List<string>();
	private int tickcount = 5;
	void Awake () 
    {
        m_SceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        // This registration is matched by the unregister call in OnDestroy.
        m_SceneMgr.registerCallbackListener(this);
	}

    public void Init()
    {
        if (m_HolderObj == null)
        {
            GameObject mPrefab = Resources.Load("Construction Prefabs/buildings/AtlasHolder", typeof(GameObject)) as GameObject;
            m_HolderObj = Object.Instantiate(mPrefab) as GameObject;
            // m_HolderTable is set only when the object is created here. If m_HolderObj was
            // already assigned, the table stays null and no names are queued.
            m_HolderTable = m_HolderObj.GetComponent<AtlasHoldTable>();
            // Lets the holder survive scene loads, so later Init calls reuse it.
            Object.DontDestroyOnLoad(m_HolderObj);
        }

        Singlton.getInstance("NvAppearanceController");
        Singlton.getInstance("NvCharacterController");
        Singlton.getInstance("NvMotionController");
        Singlton.getInstance("NvLocalizationManager");

        DestroyHolds();

        if (m_HolderTable != null)
        {
            for (int i = 0; i < m_HolderTable.m_AtlasList.Length; i++)
            {
                if (m_HolderTable.m_AtlasList[i] != null && m_HolderTable.m_AtlasList[i] != string.Empty)
                {
                    // m_WaitForLoad is never cleared, so calling Init again appends the names a
                    // second time.
                    m_WaitForLoad.Add(m_HolderTable.m_AtlasList[i]);
                }
            }
        }
    }
	void Update () {
	}
    public GameObject GetPerfab(string name)
    {
        GameObject tempObj = null;
        // Returns null for a name that is not held.
        m_HolderList.TryGetValue(name, out tempObj);
        return tempObj;
    }

    public void OnPreSceneSwitch(string levelName)
    {
        // Case-sensitive match: any level whose name contains "Battle" destroys the holds before
        // the switch.
        if (levelName.Contains("Battle"))
        {
            DestroyHolds();
        }

    }
    public void OnSceneSwitch(string levelName)
    {

    }
    void DestroyHolds()
    {
        foreach (KeyValuePair<string, GameObject> temp in m_HolderList)
        {
            if (temp.Value != null)
            {
                Destroy(temp.Value);
            }
        }
        // The list is cleared after destroying its objects, so stale entries are not destroyed
        // again.
        m_HolderList.Clear();
    }

    public void OnDestroy()
    {
        if (m_SceneMgr != null)
        {
            m_SceneMgr.unregisterCallbackListener(this);
        }
    }
}
