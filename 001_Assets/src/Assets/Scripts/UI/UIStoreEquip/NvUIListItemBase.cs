using UnityEngine;

// One item of a list: its data and its index in the list. An item of an NvUIList tells the list when it is
// tapped (the list raises eventOnItemSelected).
public class NvUIListItemBase : NvUIBase
{
	public object itemData;
	public int index = -1;

	private NvUIList m_OwnerList;

	public NvUIList ownerList
	{
		get { return m_OwnerList; }
		set { m_OwnerList = value; }
	}

	void OnClick()
	{
		if (m_visible && m_enabled && m_OwnerList != null)
		{
			m_OwnerList.OnItemClicked(this);
		}
	}
}
