using System.Collections.Generic;
using UnityEngine;

// Shows the story lines of a dungeon step before and after its battle (Singlton "NvScenarioController"): the lines
// play one after the other, each until it is tapped (OnClick) or its reading time is over; the scene's music turns to
// the story's while they play; when the last line is over the caller's callback runs. Placed in a scene on an
// object of its name, it shows each line on its widgets (speaker name, portrait and words on the speaker's side,
// or the narration panel).
public class NvScenarioController : MonoBehaviour
{
	public delegate void CallBackFinishScenario();

	public GameObject m_ScenarioRoot;
	public GameObject m_LeftNode;
	public GameObject m_RightNode;
	public GameObject m_AsideNode;
	public UILabel m_NameLabel;
	public UILabel m_ContentLabel;
	public UISprite m_HeadSprite;

	public float m_MinLineTime = 1.5f;			// seconds a line stays at least
	public float m_TimePerChar = 0.08f;			// and this much more per character of its words

	private List<NvScenariogItem> m_Items = new List<NvScenariogItem>();
	private int m_CurIndex = -1;
	private float m_LineTimeLeft = 0f;
	private bool m_IsShowOver = true;
	private CallBackFinishScenario m_CallBack = null;

	public bool IsShowScenarioOver()
	{
		return m_IsShowOver;
	}

	public void SetScenario(List<NvScenariogItem> items, CallBackFinishScenario callback, bool isPlayMusic, string musicname)
	{
		m_Items.Clear();
		if (items != null)
		{
			m_Items.AddRange(items);
		}
		m_CallBack = callback;
		m_CurIndex = -1;
		m_IsShowOver = false;

		if (isPlayMusic && !string.IsNullOrEmpty(musicname))
		{
			NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
			if (soundCtr != null)
			{
				soundCtr.StopBgm(0.3f);
				soundCtr.PlayBgm(musicname, 0.3f, 0.3f);
			}
		}

		ShowNext();
	}

	// a tap on the story goes on to the next line
	void OnClick()
	{
		if (!m_IsShowOver)
		{
			ShowNext();
		}
	}

	void Update()
	{
		if (m_IsShowOver)
		{
			return;
		}
		m_LineTimeLeft -= Time.deltaTime;
		if (m_LineTimeLeft <= 0f)
		{
			ShowNext();
		}
	}

	private void ShowNext()
	{
		m_CurIndex++;
		if (m_CurIndex >= m_Items.Count)
		{
			FinishScenario();
			return;
		}

		NvScenariogItem item = m_Items[m_CurIndex];
		m_LineTimeLeft = m_MinLineTime + item.m_Content.Length * m_TimePerChar;
		ShowItem(item);
	}

	private void ShowItem(NvScenariogItem item)
	{
		bool isAside = item.m_BackgroudType == ScenarioBackgroudType.asidetype;
		SetNodeActive(m_ScenarioRoot, true);
		SetNodeActive(m_AsideNode, isAside);
		SetNodeActive(m_LeftNode, !isAside && item.m_SideType == ScenariogSideType.Left);
		SetNodeActive(m_RightNode, !isAside && item.m_SideType == ScenariogSideType.Right);

		if (m_NameLabel != null)
		{
			m_NameLabel.text = isAside ? string.Empty : item.m_Name;
		}
		if (m_ContentLabel != null)
		{
			m_ContentLabel.text = item.m_Content;
		}
		if (m_HeadSprite != null)
		{
			m_HeadSprite.spriteName = item.m_HeadIcon;
		}
		Utility.DebugLog("Scenario " + (m_CurIndex + 1) + "/" + m_Items.Count + " " + item.m_Name + ": " + item.m_Content);
	}

	private void FinishScenario()
	{
		m_IsShowOver = true;
		m_Items.Clear();
		m_CurIndex = -1;
		SetNodeActive(m_ScenarioRoot, false);

		CallBackFinishScenario callback = m_CallBack;
		m_CallBack = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void SetNodeActive(GameObject node, bool active)
	{
		if (node != null)
		{
			node.SetActiveRecursively(active);
		}
	}
}
