using UnityEngine;

// The tab strip of a dialog: tab button i shows page i and hides the others. SetActiveTab(true) brings the
// strip up on its current tab (the first one at the start); SetActiveTab(false) hides every page.
public class NvUITab : NvUIBase
{
	public NvUIButton[] m_TabButtons;
	public GameObject[] m_TabPages;

	private int m_CurrentTab = 0;

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		if (m_TabButtons != null)
		{
			for (int i = 0; i < m_TabButtons.Length; i++)
			{
				if (m_TabButtons[i] != null)
				{
					m_TabButtons[i].index = i;
					m_TabButtons[i].eventOnClick -= OnTabClicked;
					m_TabButtons[i].eventOnClick += OnTabClicked;
				}
			}
		}
	}

	void OnTabClicked(object sender, object context)
	{
		int tab = (int)context;
		if (tab != m_CurrentTab)
		{
			ShowTab(tab);
		}
	}

	void ShowTab(int tab)
	{
		m_CurrentTab = tab;
		if (m_TabPages == null)
		{
			return;
		}
		for (int i = 0; i < m_TabPages.Length; i++)
		{
			if (m_TabPages[i] != null)
			{
				NGUITools.SetActive(m_TabPages[i], i == tab);
			}
		}
	}

	public void SetActiveTab(bool flag)
	{
		if (flag)
		{
			ShowTab(m_CurrentTab);
		}
		else if (m_TabPages != null)
		{
			foreach (GameObject page in m_TabPages)
			{
				if (page != null)
				{
					NGUITools.SetActive(page, false);
				}
			}
		}
	}
}
