using UnityEngine;

// The tab strip of the daily challenge screen (Scene_DailyChallenge: daily challenge, repute ranking, treasure
// list, treasure battle history): tab button i opens page m_TabDialogs[i] from the screen's dialog manager and
// closes the page shown before. On start it opens tab g_TabIndex (a battle started from the treasure pages sets it
// so that the screen comes back on that page) and resets it. m_IsAddSceneOpenType: the screen was added over the
// village (closing it removes it) rather than loaded in its place (closing it goes back to the village).
// SetActive / SetCameraEnable hide the screen and stop its camera while another screen (a rival's details) is over it.
public class TreasureHuntTab : MonoBehaviour
{
	public static int g_TabIndex = 0;

	public bool m_IsAddSceneOpenType = false;

	public NvUIDialogManager m_DlgMgr;
	public NvUIButton[] m_TabButtons = new NvUIButton[4];
	// the page (dialog name) of each tab
	public string[] m_TabDialogs = { "DailyChallenge", "ReputeRanking", "TreasureList", "TreasureBattleList" };
	// the screen's UI root
	public GameObject m_UIRoot;

	private int m_CurTab = -1;

	void Start()
	{
		if (m_DlgMgr == null)
		{
			m_DlgMgr = GetComponentInChildren<NvUIDialogManager>();
		}
		if (m_TabButtons != null)
		{
			foreach (NvUIButton btn in m_TabButtons)
			{
				if (btn != null)
				{
					btn.eventOnClick += OnTabClicked;
				}
			}
		}

		OpenTab(g_TabIndex);
		g_TabIndex = 0;
	}

	void OnTabClicked(object sender, object context)
	{
		for (int i = 0; i < m_TabButtons.Length; ++i)
		{
			if (m_TabButtons[i] == sender)
			{
				if (i != m_CurTab)
				{
					(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
					OpenTab(i);
				}
				return;
			}
		}
	}

	public void OpenTab(int index)
	{
		if (m_DlgMgr == null || m_TabDialogs == null || m_TabDialogs.Length == 0)
		{
			return;
		}
		index = Mathf.Clamp(index, 0, m_TabDialogs.Length - 1);

		if (m_CurTab >= 0 && m_CurTab != index)
		{
			NvUIDialogBase page = m_DlgMgr.FindDialog(m_TabDialogs[m_CurTab]);
			if (page != null)
			{
				page.closeDialog();
			}
		}
		m_CurTab = index;

		if (m_TabButtons != null)
		{
			for (int i = 0; i < m_TabButtons.Length; ++i)
			{
				if (m_TabButtons[i] != null)
				{
					m_TabButtons[i].setEnable(i != m_CurTab);
				}
			}
		}

		m_DlgMgr.OpenDialog(m_TabDialogs[m_CurTab]);
	}

	public void SetActive(bool flag)
	{
		GameObject root = (m_UIRoot != null) ? m_UIRoot : gameObject;
		root.SetActive(flag);
	}

	public void SetCameraEnable(bool flag)
	{
		Camera cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("DailyChallenge"));
		if (cam == null)
		{
			return;
		}
		cam.enabled = flag;
		UICamera uiCam = cam.GetComponent<UICamera>();
		if (uiCam != null)
		{
			uiCam.enabled = flag;
		}
	}

	// the close button
	void OnClose()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
		if (m_IsAddSceneOpenType)
		{
			Destroy(m_UIRoot != null ? m_UIRoot : transform.root.gameObject);
		}
		else
		{
			(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite", null, false);
		}
	}
}
