/*
 * Wraps one UISpriteAnimation so callers can swap it, restart it and poll whether it is still
 * running.
 */
using UnityEngine;

public class StarSpriteAnim
{
    float   m_Duration;
    float   m_BeginTime;

    UISpriteAnimation   m_Anim = new UISpriteAnimation();

    /// <summary>
    /// Stops and rewinds the current animation before replacing it.
    /// </summary>
    public void SetSpriteAnim(UISpriteAnimation anim)
    {
        if (m_Anim != null)
        {
            m_Anim.Reset();
            m_Anim.enabled = false;
        }
        m_Anim = anim;
    }
    public void Play()
    {
        if (m_Anim != null)
        {
            m_Anim.enabled = true;
            m_Anim.Reset();
        }
    }

    public bool isPlaying()
    {
        if (m_Anim != null)
        {
            return m_Anim.isPlaying;
        }
        // With no animation set, this reports playing.
        return true;
    }
}
