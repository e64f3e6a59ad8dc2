using UnityEngine;

// A dialog's open/close effector (NvUIDialogBase.dialogEffector): plays the dialog's open animation ("common_in")
// or close animation ("common_out") on its Animation and tells eventReceiver (callWhenFinished, with the effect)
// when the animation is over. The dialog waits for it before it runs or closes.
public class NvUIDialogAnimate : MonoBehaviour
{
	public Animation target;
	public string openAnimation = "common_in";
	public string closeAnimation = "common_out";

	// notified with callWhenFinished(NvUIDialogBase.EDialogEffect) when an effect ends
	public GameObject eventReceiver;
	public string callWhenFinished;

	private string m_Playing = null;
	private NvUIDialogBase.EDialogEffect m_Effect;

	public bool isPlaying
	{
		get { return m_Playing != null; }
	}

	public void Play(NvUIDialogBase.EDialogEffect effect)
	{
		m_Effect = effect;
		m_Playing = effect == NvUIDialogBase.EDialogEffect.eDE_CloseEffect ? closeAnimation : openAnimation;
		Animation anim = Anim;
		if (anim != null && !string.IsNullOrEmpty(m_Playing))
		{
			anim.Play(m_Playing);
		}
	}

	// one frame of the effect: over once the animation has run out
	public void UpdateEffect()
	{
		if (m_Playing == null)
		{
			return;
		}
		Animation anim = Anim;
		if (anim != null && !string.IsNullOrEmpty(m_Playing) && anim.IsPlaying(m_Playing))
		{
			return;
		}
		m_Playing = null;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, m_Effect, SendMessageOptions.DontRequireReceiver);
		}
	}

	// stops the effect where it is (the dialog is hidden or goes away)
	public void Stop()
	{
		Animation anim = Anim;
		if (anim != null && m_Playing != null)
		{
			anim.Stop(m_Playing);
		}
		m_Playing = null;
	}

	private Animation Anim
	{
		get { return target != null ? target : animation; }
	}
}
