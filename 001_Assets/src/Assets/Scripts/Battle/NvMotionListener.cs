/*
 * Watches the clip named by the current motion on the resource object and fires each motion event
 * once the clip's playback time reaches that event's keyframe. Update polls CheckEvent every
 * frame, then removes each due event from the list before dispatching it through DoEvent, so an
 * event fires at most once per loaded motion. RestartListen reloads the motion from the character
 * view and resets the sampled time. PlayAllMotionEvts fires whatever remains at once. What an
 * event does depends on whether an NvPlayerBattle component is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvMotionListener : MonoBehaviour {

    /// <summary>
    /// Clip time sampled on the previous check; it lets CheckEvent notice that playback has wrapped
    /// back to an earlier time.
    /// </summary>
    float m_LastAnimtime;

	public MotionDesc m_CurMotion = new MotionDesc();
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		GameObject res_obj = NvGlobalFunc.GetResObj(this.gameObject);
		if( res_obj == null )
			return;
		if( m_CurMotion != null )
		{
			List<MotionEvent> evtlist = CheckEvent();
			if( evtlist.Count > 0 )
			{
				foreach( MotionEvent evt in evtlist )
				{
					// evtlist is a separate list, so removing from m_MotionEvtList here does not
					// disturb this loop.
					RemoveMotionEvent(evt);
					DoEvent(evt);
				}
			}
		}
	}
	
	List<MotionEvent> CheckEvent()
	{
		GameObject res_obj = NvGlobalFunc.GetResObj(this.gameObject);
		List<MotionEvent> evtlist = new List<MotionEvent>();

		// With no such clip there is no time to compare, so every non-null event is returned and
		// fires at once.
		AnimationClip clip = res_obj.animation.GetClip(m_CurMotion.m_ClipName);
		if( clip != null )
		{
			float animtime = res_obj.animation[m_CurMotion.m_ClipName].time;
			bool ani_is_playing = res_obj.animation.IsPlaying(m_CurMotion.m_ClipName);
			foreach( MotionEvent evt in m_CurMotion.m_MotionEvtList )
			{
				if( evt != null )
				{
                    // Keyframes are stored in milliseconds, so 500 becomes 0.5 seconds.
                    float evttime = evt.m_KeyFrameTime / 1000.0f;
                    // An event is due if the time has reached it, or if time went backwards while
                    // the event lay beyond the last sample (a loop), or if both samples are zero
                    // and one frame step already exceeds it, or if the clip has stopped near zero.
                    if( (animtime >= evttime) || 
						(animtime<m_LastAnimtime && evttime>m_LastAnimtime)
                        || (animtime == 0 && m_LastAnimtime == 0 && Time.deltaTime >evttime )
                        || (animtime< 0.001f && m_LastAnimtime < 0.001f && !ani_is_playing))
						evtlist.Add(evt);
                }
                else
                {
                    Utility.DebugLogError("===>>evt==null "); ;
                }
			}
			m_LastAnimtime = animtime;
			return evtlist;
		}
		else
        {
            Utility.DebugLog("===>>>clip == null "); ;
            foreach (MotionEvent evt in m_CurMotion.m_MotionEvtList)
            {
                if (evt != null)
                    evtlist.Add(evt);
                else
                {
                    Utility.DebugLogError("===>>>clip == null "); ;
                }
            }      
		}
		return evtlist;
	}
	
	public void RestartListen()
	{
		m_CurMotion.Copy( GetComponent<NvCharacterView>().m_CurMotion);
		// With the last time at zero, the wrap-around test cannot match until the clip has
		// advanced.
		m_LastAnimtime = 0;
	}
	
	// Add an event when creates a motion description
	public void AddMotionEvent(MotionEvent evt)
	{
		if( evt != null )
		{
			m_CurMotion.m_MotionEvtList.Add(evt);
		}
	}
	
	public void RemoveMotionEvent(MotionEvent evt)
	{
		if( evt != null )
		{
			m_CurMotion.m_MotionEvtList.Remove(evt);
		}
	}
	
	void DoEvent( MotionEvent evt )
	{
		if (evt == null)
		{
            Utility.DebugLogWarning("===>>DoEvent evt == null");
			return ; 
		}
		// Without NvPlayerBattle, only AnimEnd has an effect, and it goes to the character view.
		if( evt.m_MotionEvtType == (int)MotionEvtType.AnimEnd && gameObject.GetComponent<NvPlayerBattle>() == null )
		{
			NvCharacterView cview = gameObject.GetComponent<NvCharacterView>();
			cview.OnAnimEnd();
		}
		NvPlayerBattle pb = gameObject.GetComponent<NvPlayerBattle>();
		if( pb != null && evt != null )
		{
			Utility.DebugLog("________DoEvent    m_MotionEvtType: "+(MotionEvtType)evt.m_MotionEvtType+ "   curanim: "+m_CurMotion.m_ClipName+ "          TIME: "+ Time.time);
			switch( evt.m_MotionEvtType )
			{
			case (int)MotionEvtType.GoAnimEfx:
				pb.OnPlayGoEffect();
				break;
			case (int)MotionEvtType.AnimEnd:
				NvCharacterView cview = gameObject.GetComponent<NvCharacterView>();
				cview.OnAnimEnd();
				pb.OnAnimEnd();
				break;
			case (int)MotionEvtType.HitPoint:
				pb.OnHit();
				break;
			case (int)MotionEvtType.SoundEffect:
				if( evt.m_ResStr != string.Empty )
				{
					NvSoundController sc = Singlton.getInstance("NvSoundController") as NvSoundController;
					sc.PlaySe(evt.m_ResStr);
				}
				break;
			case (int)MotionEvtType.FadeOut://消失
                    NvCharacterView cv = gameObject.GetComponent<NvCharacterView>();
                    cv.OnFadeOut();
                break;
			case (int)MotionEvtType.BuffActionUp:
				// For this event type, m_ParaObj must hold an int array with at least two entries.
				int[] paras = (int[])evt.m_ParaObj;
				pb.OnBuffNameUp(paras[0],paras[1]);
				break;
			case (int)MotionEvtType.BuffBeginUp:
				pb.OnBuffBeginAnimEnd();
				break;
			case (int)MotionEvtType.Efx:
			{
					if (evt.m_ResId != 0)
					{
						NvEfxController efxc = Singlton.getInstance("NvEfxController") as NvEfxController;
						// Half the character's bound depth is passed to CreateEfx as a size; for
						// example, a depth of 2 gives 1.
						float cosize = pb.m_Character.GetBoundSizes().z/2;
						NvParticle efx = efxc.CreateEfx(evt.m_ResId, NvGlobalFunc.GetResObj(pb.gameObject), null, pb.IsMirrorEfx(), cosize, 1f, null);
						if (efx != null)
						{
							pb.m_Character.AddParticle(efx);
						}
					}
					break;
				}
			}
		}
	}
	
	public void PlayAllMotionEvts()
	{
		if( m_CurMotion != null )
		{
			// The events are copied first because RemoveMotionEvent changes
			// m_CurMotion.m_MotionEvtList during the dispatch loop.
			List<MotionEvent> evtlist = new List<MotionEvent>();
			foreach( MotionEvent evt in m_CurMotion.m_MotionEvtList )
			{
				evtlist.Add(evt);
			}
			if( evtlist.Count > 0 )
			{
				foreach( MotionEvent evt in evtlist )
				{
					RemoveMotionEvent(evt);
					DoEvent(evt);
				}
			}
		}
		m_LastAnimtime = 0;
	}
}
