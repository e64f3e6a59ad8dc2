using UnityEngine;
using System.Collections;

// The base of the union village's dialogs (main, shop, shop level-up, technology, technology level-up, hunting
// ground, statue), each the root of its scene and driven by its NvUnionVillageBaseController (m_VillageCtr).
// Start plays the open animation ("common_in"), Close the close animation ("common_out"); the subclasses hook
// the animation's events with SetCallBack (OpenBegin, OpenEnd, CloseBegin, CloseEnd). At the end of the close
// the controller removes the dialog's scene. m_Collider covers the dialog while it waits (Lock).
public class NvVillageBaseDlg : MonoBehaviour
{
	public enum AnimEvtType
	{
		OpenBegin = 0,
		OpenEnd = 1,
		CloseBegin = 2,
		CloseEnd = 3,
	}

	public delegate void OnPlayAnimCallBack();

	private const string OPEN_ANIM = "common_in";
	private const string CLOSE_ANIM = "common_out";

	public Collider m_Collider;

	protected NvUnionVillageBaseController m_VillageCtr;
	protected NvSoundController m_SoundCtr;
	protected OnPlayAnimCallBack[] m_PlayAnimCallBack = new OnPlayAnimCallBack[4];

	private bool m_IsClosing = false;

	protected virtual void Awake()
	{
		m_SoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
		Lock(false);
	}

	protected virtual void Start()
	{
		StartCoroutine(PlayAnim(OPEN_ANIM, AnimEvtType.OpenBegin, AnimEvtType.OpenEnd));
	}

	public void SetCallBack(AnimEvtType type, OnPlayAnimCallBack callback)
	{
		m_PlayAnimCallBack[(int)type] = callback;
	}

	// covers (true) or uncovers the dialog against taps
	public void Lock(bool flag = true)
	{
		if (m_Collider != null)
		{
			m_Collider.enabled = flag;
		}
	}

	// The close button: the controller closes the area (a scene change, or Close here).
	public virtual void OnDlgClose()
	{
		if (m_SoundCtr != null)
		{
			m_SoundCtr.PlaySe("se_quit", false);
		}
		if (m_VillageCtr != null)
		{
			m_VillageCtr.Close();
		}
		else
		{
			Close();
		}
	}

	// Plays the close animation; at its end the controller removes the dialog's scene.
	public void Close()
	{
		if (m_IsClosing)
		{
			return;
		}
		m_IsClosing = true;
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(CloseAnim());
		}
		else
		{
			CallBack(AnimEvtType.CloseBegin);
			CallBack(AnimEvtType.CloseEnd);
			CloseEnd();
		}
	}

	private IEnumerator CloseAnim()
	{
		yield return StartCoroutine(PlayAnim(CLOSE_ANIM, AnimEvtType.CloseBegin, AnimEvtType.CloseEnd));
		CloseEnd();
	}

	private void CloseEnd()
	{
		m_IsClosing = false;
		if (m_VillageCtr != null)
		{
			m_VillageCtr.CloseEndCallback();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// the Begin event, the animation over the frames it lasts, the End event
	private IEnumerator PlayAnim(string animName, AnimEvtType begin, AnimEvtType end)
	{
		yield return null;
		CallBack(begin);
		Animation anim = animation;
		if (anim != null)
		{
			anim.Play(animName);
			while (anim != null && anim.IsPlaying(animName))
			{
				yield return null;
			}
		}
		CallBack(end);
	}

	private void CallBack(AnimEvtType type)
	{
		OnPlayAnimCallBack callback = m_PlayAnimCallBack[(int)type];
		if (callback != null)
		{
			callback();
		}
	}
}
