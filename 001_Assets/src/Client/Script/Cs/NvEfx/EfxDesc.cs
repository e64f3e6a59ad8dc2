/*
 * Serializable description of one effect: its resource name, attachment and type codes, speed,
 * flight and scale settings, an optional camera effect, an integer parameter list and a list of
 * events. GetSpeed and IsFinishMySelf read these fields. CopyTo fills this instance from another
 * description.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class EfxDesc
{
    public int m_EfxId;
    public string m_ResName;
    public int m_AttachType;

    public int m_EfxType;

    public bool m_Is3dEfx;
    public bool m_IsLocal = true;
    public int m_Speed = 1000;
    public int m_OneBoxMoveType;
    public int m_HitTime;
    public bool m_IsRotAuto;
    public int m_Scale;
    public int m_FlySpeed;
    public int m_FlyType; 
    public int m_FlyUpMaxOffSet;

    public NvCameraEfx m_CameEfx;

    public List<int> m_ParameterList = new List<int>();

    public List<NvEfxEvent> m_EventList = new List<NvEfxEvent>();

    public float GetSpeed()
    {
        // Speed is kept as an integer in thousandths, so the default 1000 gives 1.0f and 500 gives
        // 0.5f.
        return m_Speed/1000.0f;
    }



    public bool IsFinishMySelf()
    {

        // Types 1 through 4 return false; any other value, including 0, returns true.
        if (m_EfxType == 0x1 || m_EfxType == 0x2 || m_EfxType == 0x4 || m_EfxType == 0x3)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Copies from tmp into this instance, not the other way round; the lists are refilled rather
    /// than shared, and each event is duplicated into a new NvEfxEvent.
    /// </summary>
    public void CopyTo(EfxDesc tmp)
    {
        this.m_EfxId = tmp.m_EfxId;
        this.m_ResName = tmp.m_ResName;
        this.m_AttachType = tmp.m_AttachType;
        this.m_EfxType = tmp.m_EfxType;
        this.m_Is3dEfx = tmp.m_Is3dEfx;
        this.m_Speed = tmp.m_Speed;
        this.m_OneBoxMoveType = tmp.m_OneBoxMoveType;
        this.m_HitTime = tmp.m_HitTime;
        this.m_IsLocal = tmp.m_IsLocal;
        m_IsRotAuto = tmp.m_IsRotAuto;
        m_Scale = tmp.m_Scale;
        m_FlySpeed = tmp.m_FlySpeed;
        m_FlyType = tmp.m_FlyType;
        m_FlyUpMaxOffSet = tmp.m_FlyUpMaxOffSet;
        // An existing camera effect is reused, one is created if this instance has none, and it is
        // dropped when the source has none.
        if(tmp.m_CameEfx != null)
        {
            if(m_CameEfx == null)
            {
                m_CameEfx = new NvCameraEfx();
            }

            m_CameEfx.CopyTo(tmp.m_CameEfx);
        }
        else
        {
            m_CameEfx = null;
        }
         
        // Clearing first means no entries from an earlier copy survive.
        m_ParameterList.Clear();
        if (tmp.m_ParameterList != null && tmp.m_ParameterList.Count > 0)
        {
            foreach (int para in tmp.m_ParameterList)
            {
                m_ParameterList.Add(para);
            }
        }

        m_EventList.Clear();
        if (tmp.m_EventList != null && tmp.m_EventList.Count > 0)
        {
            foreach (NvEfxEvent evt in tmp.m_EventList)
            {
                NvEfxEvent temp = new NvEfxEvent();
                if (evt == null)
                {
                    Utility.DebugLogError("evt == null");
                }
                temp.CopyTo(evt);
                this.m_EventList.Add(temp);
            }
        }
            

    }

}
