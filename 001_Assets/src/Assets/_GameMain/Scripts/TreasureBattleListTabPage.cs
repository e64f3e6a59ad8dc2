using System.Collections.Generic;
using UnityEngine;

// The treasure battle history page of the daily challenge screen: the battles other players fought for the
// player's treasures (a page at a time, asked through the scene's TreasureBattleListModel, which sets IsDirty
// when a page has come), a FighterFrame for each (revenge, and the rival's details). Dragging the list to its
// end asks the next page.
public class TreasureBattleListTabPage : NvUIDialogTabPage
{
	[System.ComponentModel.DefaultValue(null)]
	public TreasureBattleListModel m_Model;
	public UIDraggablePanel m_DragPanel;
	public UIGrid m_Grid;
	public UnityEngine.Object m_FighterFramePrefab;

	public bool IsDirty = false;

	private List<FighterFrame> m_Frames = new List<FighterFrame>();

	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		if (m_Model == null)
		{
			m_Model = FindObjectOfType(typeof(TreasureBattleListModel)) as TreasureBattleListModel;
		}
		if (m_Model == null)
		{
			m_Model = GetComponentInChildren<TreasureBattleListModel>();
		}
		m_Model.m_HistoryController = this;
		m_DragPanel.onDragFinished += OnDragFinished;
	}

	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		m_Model.m_HistoryController = this;
		if (m_Model.m_HistoryList.Count == 0)
		{
			m_Model.RequestBattleHistory();
		}
		else
		{
			IsDirty = true;
		}
	}

	// the model's revenge is this page's only while it is open
	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		m_Model.m_HistoryController = null;
	}

	protected override void OnDlgRun()
	{
		base.OnDlgRun();
		if (IsDirty)
		{
			IsDirty = false;
			ApplyHistory();
		}
	}

	// a frame for each battle the model has
	private void ApplyHistory()
	{
		List<BattleHistoryRecord> history = m_Model.m_HistoryList;
		for (int i = 0; i < history.Count; ++i)
		{
			FighterFrame frame;
			if (i < m_Frames.Count)
			{
				frame = m_Frames[i];
			}
			else
			{
				GameObject go = Utility.Instantiate(m_FighterFramePrefab) as GameObject;
				go.name = "history_" + string.Format("{0:D3}", i);
				go.transform.parent = m_Grid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				frame = go.GetComponent<FighterFrame>();
				m_Frames.Add(frame);
			}
			frame.gameObject.SetActive(true);
			frame.FightOnce = false;
			frame.SetDraggablePanel(m_DragPanel, m_Model);
			frame.SetFightDetail(history[i]);
		}
		for (int i = history.Count; i < m_Frames.Count; ++i)
		{
			m_Frames[i].gameObject.SetActive(false);
		}
		m_Grid.Reposition();
	}

	// the next page, while there is one
	private void OnDragFinished()
	{
		if (isRun && m_Model.m_CanViewNextHistoryPage)
		{
			m_Model.RequestBattleHistory();
		}
	}
}
