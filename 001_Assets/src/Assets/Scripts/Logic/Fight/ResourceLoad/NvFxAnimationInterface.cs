/*
 * Delays, plays and ends a legacy Animation found on this object or, failing that, on a child.
 * When a delay is set, Start disables the animation and hides every child renderer. LateUpdate
 * waits out the delay, then shows the renderers again and replays the animation from time 0. It
 * ends the effect once the duration has passed, or, with no duration, once the animation stops
 * playing; ending stops it and can destroy the object. GetAnimationState reports the state to
 * callers: 1 while delayed or playing, 0 when stopped, -1 when no animation exists.
 */
using UnityEngine;

public class NvFxAnimationInterface : NcEffectBehaviour {
	public float m_fDelayTime;
	public float m_fDurationTime;
	protected float m_fStartTime;
    protected float m_fEndDelayTime;

	public bool m_bAutoDestruct = true;

    private UnityEngine.Animation interAnimation;

	public override int GetAnimationState()
	{
        CheckAnimation();

        if (interAnimation == null) {
            return -1;
        }
        
        // A positive delay with no recorded delay end means the delay is still running, so the
        // effect counts as alive even though the disabled animation is not playing.
        if (m_fDelayTime > 0.0f && m_fEndDelayTime == 0) {
            return 1;
        }
        return interAnimation.isPlaying ? 1 : 0;
	}
	
	public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
		// Timings shrink as speed grows: at rate 2, a 1 s delay becomes 0.5 s, while each clip
		// state plays twice as fast.
		m_fDelayTime /= fSpeedRate;
		m_fDurationTime /= fSpeedRate;
		
        CheckAnimation();

        if (interAnimation != null) {
            foreach (AnimationState state in interAnimation) {
                state.speed *= fSpeedRate;
            }
        }
	}

    /// <summary>
    /// The lookup result is cached; once an Animation is found, later calls do nothing.
    /// </summary>
    private void CheckAnimation() {
        if (interAnimation != null) {
            return;
        }

        //get Animation
        interAnimation = this.gameObject.animation;
        if (interAnimation == null) {
            //find in child
            interAnimation = this.GetComponentInChildren<Animation>();
        }
    }

    private void EndAnimation() {
        if (interAnimation != null) {
            interAnimation.Stop();
        }

        if (m_bAutoDestruct) {
            GameObject.DestroyObject(this.gameObject);        
        }
    }

	// Use this for initialization
	void Start () {

        m_fStartTime = GetEngineTime();
        if (m_fDelayTime == 0.0f) {
            // With no delay, the duration is counted from start time.
            m_fEndDelayTime = m_fStartTime;
        }

        CheckAnimation();

		if (interAnimation != null) {
			
			//if delaytime is exist, stop animation.	
			if (0.0f < m_fDelayTime) {
				
				//if animation is exist, stop animation. but Ignore animation if no exist. 	
                if (!!interAnimation)
                {
					interAnimation.enabled = false;
				}
				
				Renderer[] rendererList = this.GetComponentsInChildren<Renderer>( true );		
				foreach (Renderer renderItem in rendererList) {
					renderItem.enabled = false;
				}
			}
			//else start animation now
			else {
				interAnimation.Play();
			}
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		// Clearing m_fDelayTime after the wait makes this block run once. Duration timing then
		// starts from m_fEndDelayTime.
		if (m_fDelayTime != 0.0f) {
			
			if (GetEngineTime() < (m_fStartTime + m_fDelayTime))
			{
				return;
			}

			m_fDelayTime = 0.0f;
            m_fEndDelayTime = NcEffectBehaviour.GetEngineTime();

			Renderer[] rendererList = this.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer renderer in rendererList) {
				renderer.enabled = true;
			}

            if (!!interAnimation)
            {
                interAnimation.enabled = true;
                interAnimation.Stop();

                //set animation time to 0 like restart
                foreach (AnimationState state in interAnimation)
                {
                    // Rewinding every clip state to 0 replays the animation from its beginning
                    // rather than from where it stood when it was disabled.
                    state.time = 0;
                }

                interAnimation.Play();
            }
		}

		if (m_fDurationTime != 0.0f) {
			// Example: start 10, delay 1, duration 2 gives a delay end of 11, so the effect ends
			// once engine time passes 13.
			if (GetEngineTime() > (m_fEndDelayTime + m_fDurationTime)) {
				EndAnimation();
			}
		}
        else if (interAnimation != null && (interAnimation.isPlaying == false))
        {
            EndAnimation();
        }
	}
}
