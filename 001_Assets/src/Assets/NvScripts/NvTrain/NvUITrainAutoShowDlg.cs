using System.Collections;
using UnityEngine;

// The training screen's "auto rank-up" panel (NvTrainView.OpenTrainAutoRankUUI): it shows how many battles the
// auto rank-up fights and what it costs (from the last rank-up reply) and asks the player. OK plays the close
// animation and, once it is over, calls the callback set with SetCloseAnimOver (the training screen then asks the
// server for the auto rank-up battles); Cancel closes without it.
public class NvUITrainAutoShowDlg : MonoBehaviour
{
	public delegate void m_delegateOnCloseAnimOver();

	public GameObject m_Root;
	public Animation m_Anim;
	public UILabel m_NumLbl;
	public UILabel m_CostLbl;
	public NvTrainController m_TrainCtr;

	private const string OPEN_ANIM = "common_in";
	private const string CLOSE_ANIM = "common_out";

	private m_delegateOnCloseAnimOver m_OnCloseAnimOver;
	private bool m_IsOpen = false;
	private bool m_IsClosing = false;

	void Awake()
	{
		if (m_Root != null)
		{
			m_Root.SetActive(false);
		}
	}

	public void OpenAutoShowDlg()
	{
		if (m_IsOpen)
		{
			return;
		}
		m_IsOpen = true;
		m_IsClosing = false;

		if (m_TrainCtr == null)
		{
			m_TrainCtr = FindObjectOfType(typeof(NvTrainController)) as NvTrainController;
		}
		MsgRankUpDungenonList msg = (m_TrainCtr != null && m_TrainCtr.m_TrainModel != null)
			? m_TrainCtr.m_TrainModel.GetMsgRankUpDungenonList() : null;
		if (msg != null)
		{
			m_NumLbl.text = msg.auto_rankup_num.ToString();
			m_CostLbl.text = msg.auto_rankup_cost.ToString();
		}
		else
		{
			m_NumLbl.text = string.Empty;
			m_CostLbl.text = string.Empty;
		}

		if (m_Root != null)
		{
			m_Root.SetActive(true);
		}
		if (m_Anim != null)
		{
			m_Anim.Play(OPEN_ANIM);
		}
	}

	public void SetCloseAnimOver(m_delegateOnCloseAnimOver callback)
	{
		m_OnCloseAnimOver = callback;
	}

	void OnAutoShowOk()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		Close(true);
	}

	void OnAutoShowCancel()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
		Close(false);
	}

	void Close(bool confirmed)
	{
		if (!m_IsOpen || m_IsClosing)
		{
			return;
		}
		m_IsClosing = true;
		StartCoroutine(CloseAnim(confirmed));
	}

	IEnumerator CloseAnim(bool confirmed)
	{
		if (m_Anim != null)
		{
			m_Anim.Play(CLOSE_ANIM);
			while (m_Anim.IsPlaying(CLOSE_ANIM))
			{
				yield return null;
			}
		}
		if (m_Root != null)
		{
			m_Root.SetActive(false);
		}
		m_IsOpen = false;
		m_IsClosing = false;

		m_delegateOnCloseAnimOver callback = m_OnCloseAnimOver;
		m_OnCloseAnimOver = null;
		if (confirmed && callback != null)
		{
			callback();
		}
	}
}
