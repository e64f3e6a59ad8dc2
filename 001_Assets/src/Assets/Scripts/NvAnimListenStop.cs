using UnityEngine;
/// <summary>
/// This script adds liston function to unity Animation for animation over event.
/// attach this script to request object.
/// add this script listen to other object event :obj.AddComponent("NvAnimListenStop");
/// </summary>
public class NvAnimListenStop : MonoBehaviour {
    public delegate void delegateAnimStop(string animname, GameObject obj);
    public event delegateAnimStop evtAnimStop;
    
    //anim componnent on this obj
    private Animation m_Animation;
    
    //current anim state 
    private AnimationState m_CurAnimState;

    /// <summary>
    ///  Start is called just before any of the Update methods is called the first time.
    /// </summary>
	void Start () {
	}
	
    /// <summary>
    /// Update is called once per frame.
    /// </summary>
	void Update () {
        m_Animation = this.gameObject.animation;
        if (m_Animation != null )
        {
            if (m_CurAnimState != null)
            {
                if (m_Animation[m_CurAnimState.name].wrapMode != UnityEngine.WrapMode.ClampForever && !m_Animation.IsPlaying(m_CurAnimState.name))
                {
                    //anim stop,and then fire event
                    this.OnAnimStop(m_CurAnimState.name);
                    this.m_CurAnimState = this.GetPlayingState();
                }
                else if (m_Animation[m_CurAnimState.name].wrapMode == UnityEngine.WrapMode.ClampForever && m_Animation[m_CurAnimState.name].time > m_Animation[m_CurAnimState.name].length)
                {
                    this.OnAnimStop(m_CurAnimState.name);
                    this.m_CurAnimState = this.GetPlayingState();
                }
            }
            else
            {
                this.m_CurAnimState = this.GetPlayingState();
            }
        }
	}

    private AnimationState GetPlayingState()
    {
        AnimationState state = null;
        if (m_Animation != null)
        {
            foreach (AnimationState tmpstate in m_Animation)
            {
                if (m_Animation.IsPlaying(tmpstate.name))
                {
                    state = tmpstate;
                    break;
                }
            }
        }
        return state;
    }

    /************************************************************************/
    /*                     following function for anim event.               */
    /************************************************************************/
    
    private void OnAnimStop(string animname)
    {
        if (evtAnimStop != null)
        {
            evtAnimStop(animname, this.gameObject);
        }
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// clear animation events
    /// </summary>
    public void ClearEvt()
    {
        this.evtAnimStop = null;
        this.m_CurAnimState = null;
    }
}
