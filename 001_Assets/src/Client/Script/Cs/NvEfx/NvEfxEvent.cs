/*
 * A serializable effect keyframe: a time in milliseconds plus an optional local position, scale,
 * color and extra effect. CopyTo fills this instance from the argument. Each non-null part becomes
 * a new instance filled through its own CopyTo, and a null part stays null.
 */
using UnityEngine;
using System.Collections.Generic;




[System.Serializable]
public class NvEfxEvent
{
    public enum AddEfxSizeType
    { 
        One = 0,
        Two =1,
        Three =2,
        HurtersNum =3,
        None =4
    };

    public class AddEfx
    {
        public int m_EfxId;
        /// <summary>
        /// Stored as an int of AddEfxSizeType and defaults to None (4).
        /// </summary>
        public int m_AddEfxSizeType = (int)AddEfxSizeType.None;

        /// <summary>
        /// Copies from the argument into this instance.
        /// </summary>
        public void CopyTo(AddEfx tmp)
        { 
            m_EfxId = tmp.m_EfxId;
            m_AddEfxSizeType = tmp.m_AddEfxSizeType;
        }
    }

    public int m_Time;
    public NvJsonVector3 m_LocalPostion;
    public NvJsonVector3 m_LocalScale;
    public NvJsonColor m_Color;
    public AddEfx m_AddEfx;

    /// <summary>
    /// Converts milliseconds to seconds, for example 1500 becomes 1.5.
    /// </summary>
    public float GetKeyTime()
    {
        return m_Time / 1000.0f;
    }
    public void CopyTo(NvEfxEvent tmp)
    { 
        this.m_Time = tmp.m_Time;
        if(tmp.m_LocalPostion != null)
        {
            m_LocalPostion = new NvJsonVector3();
            m_LocalPostion.CopyTo(tmp.m_LocalPostion);
        }
        else
        {
            m_LocalPostion = null;
        }

        if(tmp.m_LocalScale != null)
        {
            m_LocalScale = new NvJsonVector3();
            m_LocalScale.CopyTo(tmp.m_LocalScale);
        }
        else
        {
            m_LocalScale = null;
        }

        if(tmp.m_Color != null)
        {
            m_Color = new NvJsonColor();
            m_Color.CopyTo(tmp.m_Color);
        }
        else
        {
            m_Color = null;
        }

        if(tmp.m_AddEfx != null)
        {
            m_AddEfx = new AddEfx();
            m_AddEfx.CopyTo(tmp.m_AddEfx);
        }
        else
        { 
        
            m_AddEfx =null;
        }

    }

}
