/*
 * Queues resource names for one character view and registers the queue with a loader manager,
 * which is fetched from the singleton in Awake. Resources arrive in one of two ways: through
 * time-sliced Resources.Load calls in Load, or pushed by the manager through LoadRes. Both paths
 * cache results in resmap and drop the name from the pending set. AddResource must run before Load
 * does anything, since the loop needs m_Player to be set.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvCharacterLoader : MonoBehaviour
{
    public NvCharacterLoaderManager m_LoaderMgr;    //资源下载器：管理类

    private NvCharacterView m_Player = null;
    /// <summary>
    /// Key and value are the same name, so this works as a set of names still pending.
    /// </summary>
    private Dictionary<string, string> m_ResourcesNeedLoad = new Dictionary<string, string>();
    private HashSet<string> m_AmimationNeedLoad = new HashSet<string>();
    private Dictionary<string, Object> resmap = new Dictionary<string, Object>();                                           //资源缓存，用来提前加载资源

    public Dictionary<string, string> m_WaitToLoadResList    //返回未加载完成的资源列表
    {
        get
        {
            // A new dictionary is returned, so editing it leaves the pending set untouched.
            Dictionary<string, string> mLoadList = new Dictionary<string, string>();
            foreach (string key in m_ResourcesNeedLoad.Values)
            {
                mLoadList[key] = key;
            }
            return mLoadList;
        }
    }

    void Awake()
    {
        m_LoaderMgr = Singlton.getInstance("NvCharacterLoaderManager") as NvCharacterLoaderManager;
    }
    void Start()
    {
    }
    void Update()
    {

    }

    public void Load()
    {
        float timestart = 0.0f;
        // Each call spends at most about 0.1 seconds of real time. The check runs before each
        // load, so the last load may overrun the budget.
        while (m_Player != null && m_ResourcesNeedLoad.Count > 0 && timestart < 0.1f)
        {
            float tim = Time.realtimeSinceStartup;
            string firstres = GetFirstRes();
            Object obj = Resources.Load(firstres);
            if (obj == null)
            {
                Utility.DebugLogError("Check here Load false!!  :resname: " + firstres);
            }
            else
            {
                resmap[firstres] = obj;
            }

            // The name is removed even when loading failed, so a missing resource is logged once
            // and not retried.
            m_ResourcesNeedLoad.Remove(firstres);

            float tim1 = Time.realtimeSinceStartup;
            timestart += (tim1 - tim);

            // This fires only in the call that empties the queue, and the loop then ends.
            if (m_ResourcesNeedLoad.Count <= 0)
            {
                m_Player.OnResourceAllLoaded();
            }
        }
    }

    public bool IsLoadOver()
    {
        if (m_ResourcesNeedLoad.Count <= 0)
        {
            return true;
        }
        return false;
    }

    private string GetFirstRes()
    {
        string firsrtres = string.Empty;

        foreach (string key in m_ResourcesNeedLoad.Values)
        {
            firsrtres = key;
            break;
        }
        return firsrtres;
    }

    public Object GetResAlreadyLoaded(string resname)
    {
        Object obj = null;
        resmap.TryGetValue(resname, out obj);
        return obj;
    }

    public void AddResource(NvCharacterView mplayer, List<string> reslist)
    {
        foreach (string key in reslist)
        {
            m_ResourcesNeedLoad[key] = key;
        }

        // The whole pending set is handed over, not just the new names. Duplicate names collapse
        // into one entry.
        m_LoaderMgr.AddResEx(this, m_ResourcesNeedLoad);

        m_Player = mplayer;
    }

    public void AddResource(NvCharacterView mplayer, List<string> reslist, List<string> animationList)
    {
        foreach (string key in reslist)
        {
            m_ResourcesNeedLoad[key] = key;
        }

        // Animation names load as ordinary resources too. Being in this set only makes LoadRes
        // register them with the animation store.
        foreach (string key in animationList)
        {
            m_AmimationNeedLoad.Add(key);
            m_ResourcesNeedLoad[key] = key;
        }

        m_LoaderMgr.AddResEx(this, m_ResourcesNeedLoad);

        m_Player = mplayer;
    }

    //游戏管理器Push，给事件用
    public void LoadRes(object obj, string resname)
    {
        // Unlike Load, this does not notify the view; LoadEnd does that.
        resmap[resname] = (Object)obj;

        if (m_AmimationNeedLoad.Contains(resname))
        {
            NvAnimationStore.Inst.AddAnimation(resname, (Object)obj);
        }

        m_ResourcesNeedLoad.Remove(resname);
    }

    public void LoadEnd()
    {
        m_Player.OnResourceAllLoaded();
    }
    public void RemoveAllResources()
    {
        // The animation name set and the view reference are kept.
        m_ResourcesNeedLoad.Clear();
        resmap.Clear();
    }
}
