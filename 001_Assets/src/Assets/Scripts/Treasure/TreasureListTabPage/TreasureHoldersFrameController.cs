using System.Collections.Generic;
using UnityEngine;

// The list of the players who hold a treasure (collection), opened by the treasure list's Rob button: a dialog
// spawned once (OnCreated) and opened over the list (openDialog). RequestCollection asks the collection's holders
// (a page at a time) through the scene's TreasureBattleListModel, which sets IsDirty when a page has come; the
// list then shows a FighterFrame (rob mode) for each holder. Dragging the list to its end asks the next page.
public class TreasureHoldersFrameController : NvUIDialogBase
{
	[System.ComponentModel.DefaultValue(null)]
	public TreasureBattleListModel m_Model;
	public UIDraggablePanel m_DragPanel;
	public UIGrid m_Grid;
	public UnityEngine.Object m_FighterFramePrefab;

	public bool IsDirty = false;

	private int m_CollectionId;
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
		m_Model.m_HoldersController = this;
		m_DragPanel.onDragFinished += OnDragFinished;
	}

	public void RequestCollection(int collectionId)
	{
		m_CollectionId = collectionId;
		m_Model.m_HoldersController = this;
		m_Model.ClearPageInfo();
		foreach (FighterFrame frame in m_Frames)
		{
			frame.gameObject.SetActive(false);
		}
		m_Model.RequestHolders(collectionId);
	}

	protected override void OnDlgRun()
	{
		base.OnDlgRun();
		if (IsDirty)
		{
			IsDirty = false;
			ApplyHolders();
		}
	}

	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		if (IsDirty)
		{
			IsDirty = false;
			ApplyHolders();
		}
	}

	// the model's battle is this dialog's only while it is open
	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		m_Model.m_HoldersController = null;
	}

	// a frame for each holder the model has
	private void ApplyHolders()
	{
		List<UserBaseData> holders = m_Model.m_HoldersList;
		for (int i = 0; i < holders.Count; ++i)
		{
			FighterFrame frame;
			if (i < m_Frames.Count)
			{
				frame = m_Frames[i];
			}
			else
			{
				GameObject go = Utility.Instantiate(m_FighterFramePrefab) as GameObject;
				go.name = "holder_" + string.Format("{0:D3}", i);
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
			frame.SetUserData(holders[i], m_CollectionId, 1);
		}
		for (int i = holders.Count; i < m_Frames.Count; ++i)
		{
			m_Frames[i].gameObject.SetActive(false);
		}
		m_Grid.Reposition();
	}

	// the next page, while there is one
	private void OnDragFinished()
	{
		if (isRun && m_Model.m_CanViewNextHoldersPage)
		{
			m_Model.RequestHolders(m_CollectionId);
		}
	}

	// the close button
	void OnCloseClicked()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
		closeDialog();
	}
}
