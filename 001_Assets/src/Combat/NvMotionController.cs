/*
 * Stores motion descriptions for each character: an outer map keyed by character id string leads
 * to a CharMotionTable, whose map is keyed by motion id string and leads to a MotionDesc with its
 * list of keyframe events. NvMotionController fills the table in Awake, from the config loader or,
 * if that returns null, by parsing JSON text, and only then marks itself initialised. Callers pass
 * integer ids, which are turned into decimal strings before every lookup. SetMotionTable replaces
 * or removes one character's entry, and SaveMotion writes the whole table back out as JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using NvLitJson;
using System;
[System.Serializable]
public class MotionEvent
{
    public string m_ResStr = string.Empty;
    public int m_KeyFrameTime;
    public int m_MotionEvtType;
    public int m_ResId;
    public int m_EvtListernerType;
    /// <summary>
    /// Copy assigns this reference as it is, so an event and its copy point at the same parameter
    /// object.
    /// </summary>
    public object m_ParaObj;
    /// <summary>
    /// A default event is an Efx-type event with the Common listener type, at keyframe 0 and
    /// resource 0.
    /// </summary>
    public MotionEvent()
    {
        m_KeyFrameTime = 0;
        m_MotionEvtType = (int)MotionEvtType.Efx;
        m_ResId = 0;
        m_EvtListernerType = (int)MotionEvtListernerType.Common;
        m_ParaObj = null;

    }
    public MotionEvent(int mKeyFrameTime, int mMotionEvtType, int mResId, int mEvtListernerType, object mparaobj = null)
    {
        m_KeyFrameTime = mKeyFrameTime;
        m_MotionEvtType = mMotionEvtType;
        m_ResId = mResId;
        m_EvtListernerType = mEvtListernerType;
        m_ParaObj = mparaobj;
    }
    public void Copy(MotionEvent evt)
    {
        m_KeyFrameTime = evt.m_KeyFrameTime;
        m_MotionEvtType = evt.m_MotionEvtType;
        m_ResId = evt.m_ResId;
        m_EvtListernerType = evt.m_EvtListernerType;
        m_ParaObj = evt.m_ParaObj;
    }

}

[System.Serializable]
public class MotionDesc
{
    public int m_MotionId;
    public int m_MotionType;
    public string m_ClipName;
    public int m_IsLoop;
    public int m_Speed = 1000 ;
    public List<MotionEvent> m_MotionEvtList = new List<MotionEvent>();
    public MotionDesc(){ }
    /// <summary>
    /// Deep-copies the event list: the current list is cleared first, then each source event is
    /// cloned into a new MotionEvent. A null or empty source list leaves this list empty.
    /// </summary>
    public void Copy(MotionDesc desc)
    {
        m_MotionId = desc.m_MotionId;
        m_MotionType = desc.m_MotionType;
        m_ClipName = desc.m_ClipName;
        m_IsLoop = desc.m_IsLoop;
        m_Speed = desc.m_Speed;
        m_MotionEvtList.Clear();
        if( desc.m_MotionEvtList != null && desc.m_MotionEvtList.Count > 0 )
        {
            foreach( MotionEvent evt in desc.m_MotionEvtList )
            {
                MotionEvent  addevt = new MotionEvent( ) ;
                addevt.Copy( evt );
                m_MotionEvtList.Add( addevt );
            }
        }
    }

}

public class CharMotionTable
{
    public int m_CharId;
    /// <summary>
    /// Keys are motion ids written as decimal strings, the same form SetMotionTable uses when it
    /// fills this map.
    /// </summary>
    public Dictionary<string, MotionDesc> m_CharMotionMap = new Dictionary<string, MotionDesc>();
}

public class NvMotionController : MonoBehaviour , IConfigStore
{
    /// <summary>
    /// Keyed by character id as a decimal string, e.g. character 12 is stored under "12".
    /// </summary>
    public Dictionary<string, CharMotionTable> m_MotionTable = new Dictionary<string, CharMotionTable>();
    private bool m_IsInit = false;
    public bool IsInit()
    {
        return m_IsInit;
    }
    /// <summary>
    /// The table is loaded before m_IsInit is set, so IsInit returns false until loading has run.
    /// </summary>
    void Awake()
    {
        ReloadConfigData();
        m_IsInit = true;
        Utility.DebugLog("===>>> NvMotionController Awake End");
    }

    /// <summary>
    /// Tries the config loader first and casts its result to the table type. A null result falls
    /// back to a TextAsset parsed with JsonMapper.
    /// </summary>
    public void ReloadConfigData()
    {
        float start = Time.realtimeSinceStartup;
        m_MotionTable = (Dictionary<string, CharMotionTable>)ActiveConfigLoad.Inst.LoadConfig<NvNewMotion>(this, "NewConfig/Motion");
        if (m_MotionTable == null)
        {
            TextAsset m_MotionText = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/Motion");
            m_MotionTable = JsonMapper.ToObject<Dictionary<string, CharMotionTable>>(m_MotionText.text);
        }
        // The JsonMapper error flag is checked whichever path loaded the table, and any error is
        // only logged as a warning.
        if (JsonMapper.HasInterpretError())
        {
             Utility.DebugLogWarning(JsonMapper.GetInterpretError());
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Returns null when the character has no entry.
    /// </summary>
    public CharMotionTable GetMotionTable(int chargid)
    {
        CharMotionTable char_table = null;
        if (m_MotionTable.ContainsKey(chargid.ToString()))
        {
            char_table = m_MotionTable[chargid.ToString()];
        }
        return char_table;
    }

    /// <summary>
    /// Two-level lookup, e.g. GetMotion(12, 3) reads key "12" and then key "3". It returns null if
    /// either level is missing.
    /// </summary>
    public MotionDesc GetMotion(int charid, int motionid)
    {
        if (m_MotionTable.ContainsKey(charid.ToString()))
        {
            Dictionary<string, MotionDesc> motion_map = m_MotionTable[charid.ToString()].m_CharMotionMap;
            if (motion_map.ContainsKey(motionid.ToString()))
            {
                return motion_map[motionid.ToString()];
            }
        }
        return null;
    }

    /// <summary>
    /// A null list removes the character's entry. For an existing character the same
    /// CharMotionTable is kept, with its m_CharId, and its map is cleared and refilled. Otherwise a
    /// new table is created. Descriptions are stored by reference, and when two share an m_MotionId
    /// the later one wins.
    /// </summary>
    public void SetMotionTable(int charid, List<MotionDesc> m_desclist)
    {
        if (m_desclist == null)
        {
            if (m_MotionTable.ContainsKey(charid.ToString()))
            {
                m_MotionTable.Remove(charid.ToString());
            }
        }
        else if (m_MotionTable.ContainsKey(charid.ToString()))
        {
            CharMotionTable m_member = m_MotionTable[charid.ToString()];
            m_member.m_CharMotionMap.Clear();
            foreach (MotionDesc desc in m_desclist)
            {
                m_member.m_CharMotionMap[desc.m_MotionId.ToString()] = desc;
            }
        }
        else
        {
            CharMotionTable m_member = new CharMotionTable();
            m_member.m_CharId = charid;
            foreach (MotionDesc desc in m_desclist)
            {
                m_member.m_CharMotionMap[desc.m_MotionId.ToString()] = desc;
            }
            m_MotionTable[charid.ToString()] = m_member;
        }
    }
    /// <summary>
    /// Serialises the entire table, every character included, to the fixed path under
    /// Assets/Resources.
    /// </summary>
    public void SaveMotion()
    {
        Utility.DebugLog("------>SaveMotionJson!!  "  ) ;
        NvGlobalFunc.SaveJson( m_MotionTable, "Assets/Resources/Combat Prefabs/Motion.txt");
    }
}
