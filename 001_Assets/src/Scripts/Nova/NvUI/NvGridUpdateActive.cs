using System.Collections.Generic;
using UnityEngine;

// One cell of a clipped grid built by NvUIListClipCreateHelper (only the cells in or next to the panel's clip
// area exist). Each frame (UpdateForCheck) the cell finds where it lies against the clip area along x and y
// (m_CurType): a cell inside asks the helper for its missing neighbours (m_Neighbours: grid positions 0..8 around
// it, -1 for none); a cell outside with no neighbour inside gives itself back to the helper.
public class NvGridUpdateActive : MonoBehaviour
{
	public enum GridItemType
	{
		InClipArea,
		MinOutOfClipArea,
		MaxOutOfClipArea,
	}

	public int m_DataIndex = -1;
	public int m_Index = -1;
	public Dictionary<int, int> m_Neighbours = new Dictionary<int, int>();
	public GridItemType[] m_CurType = new GridItemType[2];
	public Bounds m_Bound;

	private NvUIListClipCreateHelper m_Helper;
	private UIPanel m_Panel;
	private float m_CheckPointOffset = 0f;
	private bool m_IsCheck = false;

	public void SetInit(NvUIListClipCreateHelper helper, UIPanel panel, float checkPointOffset)
	{
		m_Helper = helper;
		m_Panel = panel;
		m_CheckPointOffset = checkPointOffset;
	}

	public void SetCheck(bool flag)
	{
		m_IsCheck = flag;
	}

	public void SetDataIndex(int index)
	{
		m_DataIndex = index;
		m_CurType[0] = GridItemType.InClipArea;
		m_CurType[1] = GridItemType.InClipArea;
	}

	public bool IsInClipArea
	{
		get { return m_CurType[0] == GridItemType.InClipArea && m_CurType[1] == GridItemType.InClipArea; }
	}

	// Where the cell lies against the clip area, in the space of the panel's parent (as the clip check points are).
	void UpdateType()
	{
		Vector2[] check = NvGlobalFunc.GetClipCheckPoint(m_Panel, m_CheckPointOffset);
		Transform space = m_Panel.transform.parent;
		Vector3 pos = space != null ? space.InverseTransformPoint(transform.position) : transform.position;
		Vector3 center = pos + m_Bound.center;
		Vector3 ext = m_Bound.extents;

		// x grows to the right: check[0] is the left edge, check[1] the right one.
		if (center.x - ext.x > check[1].x)
		{
			m_CurType[0] = GridItemType.MaxOutOfClipArea;
		}
		else if (center.x + ext.x < check[0].x)
		{
			m_CurType[0] = GridItemType.MinOutOfClipArea;
		}
		else
		{
			m_CurType[0] = GridItemType.InClipArea;
		}

		// y grows upwards and the grid goes down: check[0] is the top edge, check[1] the bottom one.
		if (center.y + ext.y < check[1].y)
		{
			m_CurType[1] = GridItemType.MaxOutOfClipArea;
		}
		else if (center.y - ext.y > check[0].y)
		{
			m_CurType[1] = GridItemType.MinOutOfClipArea;
		}
		else
		{
			m_CurType[1] = GridItemType.InClipArea;
		}
	}

	bool HasNeighbourInClipArea()
	{
		foreach (int dataIndex in m_Neighbours.Values)
		{
			NvGridUpdateActive cell;
			if (dataIndex >= 0 && m_Helper.m_AllItemDict.TryGetValue(dataIndex, out cell) && cell != null && cell.IsInClipArea)
			{
				return true;
			}
		}
		return false;
	}

	bool AnyCellInClipArea()
	{
		foreach (NvGridUpdateActive cell in m_Helper.m_AllItemDict.Values)
		{
			if (cell != null && cell.IsInClipArea)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateForCheck()
	{
		if (!m_IsCheck || m_Helper == null || m_Panel == null || !gameObject.activeSelf)
		{
			return;
		}
		UpdateType();
		if (IsInClipArea)
		{
			m_Helper.NeedToCreateNewItem(this);
		}
		else if (!HasNeighbourInClipArea() && AnyCellInClipArea())
		{
			m_Helper.NeedToDeletItem(this);
		}
	}
}
