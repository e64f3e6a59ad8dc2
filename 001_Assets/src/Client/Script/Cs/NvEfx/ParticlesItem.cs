/*
 * Holds the particle instances and users of one effect and the set of resource names it still
 * waits for. The constructor walks the effect and every effect reachable through its events'
 * m_AddEfx links, and records each resource name in m_WaitLoadRes. The lookups return null until
 * that set has been emptied by outside code. OnLoadAll then finishes particles that have no object
 * yet and raises the loaded event once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ParticlesItem
{
    private NvEfxController m_EfxCtr;
    private EfxDesc m_Desc;

    /// <summary>
    /// These dictionaries map each key to itself and serve as sets.
    /// </summary>
    public Dictionary<NvParticle, NvParticle> m_Particlelist = new Dictionary<NvParticle, NvParticle>();
    public Dictionary<GameObject, GameObject> m_UserList = new Dictionary<GameObject, GameObject>();
    //所有需要的res是否都已经准备好了

    public Dictionary<string,string> m_WaitLoadRes = new Dictionary<string,string>();

    public ParticlesItem(EfxDesc desc, NvEfxController efxctr)
    {
        m_Desc = desc;
        m_EfxCtr = efxctr;

        // Work list of effect ids still to visit. doneEfx keeps an effect that links back to an
        // earlier one from being queued again, so cycles end. Example: if 5 adds 7 and 7 adds 5,
        // then 5 is visited and 7 queued, and when 7 is visited the link back to 5 is skipped.
        Dictionary<int, int> needAddEfx = new Dictionary<int, int>();
        needAddEfx[m_Desc.m_EfxId] = m_Desc.m_EfxId;
        HashSet<int> doneEfx = new HashSet<int>();

        while(needAddEfx.Count>0)
        {
            int efxid = needAddEfx.First().Key;
            doneEfx.Add(efxid);
            EfxDesc item = m_EfxCtr.GetEfxDesc(efxid);
            // An id without a description is removed and adds no resource.
            if(item != null)
            {
                foreach(NvEfxEvent temp in item.m_EventList)
                {
                    if(temp.m_AddEfx != null && !doneEfx.Contains(temp.m_AddEfx.m_EfxId))
                    {
                        needAddEfx[temp.m_AddEfx.m_EfxId] = temp.m_AddEfx.m_EfxId;
                    }
                }

                // Effects that share a resource produce a single entry.
                m_WaitLoadRes[item.m_ResName] = item.m_ResName; 
            }

            needAddEfx.Remove(efxid);
        }
    }

    public bool m_IsResourcesAllRight
    {
        get
        {
            if(m_WaitLoadRes.Count >0)
            {
                return false;
            }

            return true;
        }
    }

    public event NvEfxController.OnEfxResoursesAllRight m_EvtResourcesLoaded;

    /// <summary>
    /// Returns null while resources are pending or when every particle is marked used.
    /// </summary>
    public NvParticle FindUnUsedParticle()
    {
        if (!m_IsResourcesAllRight)
        {
            return null;
        }

        foreach(NvParticle p in m_Particlelist.Keys)
        {
            if (p.m_IsUsed == false)
            {
                return p;
            }
        }

        return null;
    }

    public void OnLoadAll()
    {
        foreach (NvParticle p in m_Particlelist.Values)
        {
            // Only particles without an object get OnLoaded.
            if (p.m_Obj == null)
            {
                p.OnLoaded();
            }
        }

        if (m_EvtResourcesLoaded != null)
        {
            m_EvtResourcesLoaded(m_Desc.m_EfxId);
            // The event is cleared after firing, so each subscriber runs once, and later calls
            // raise nothing until new handlers subscribe.
            m_EvtResourcesLoaded = null;
        }


    }

    public NvParticle GetOnePartice()
    {
        if (!m_IsResourcesAllRight)
        {
            return null;
        }

        // Returns the first key in dictionary enumeration order, which .NET does not guarantee.
        foreach (NvParticle p in m_Particlelist.Keys)
        {
            return p;
        }

        return null;
    }

    /// <summary>
    /// Returns the first user in enumeration order, without any resource check, or null if there
    /// are none.
    /// </summary>
    public GameObject GetUser()
    {
        foreach (GameObject user in m_UserList.Keys)
        {
            return user;
        }

        return null;
    }
}
