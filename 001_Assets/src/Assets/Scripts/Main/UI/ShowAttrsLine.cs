using UnityEngine;

// One attribute line of a success panel (NvUIPetStrengthenSuccess): the attribute's name, its value before and
// after (green when it changed). The panel fills the fields and calls ApplyAttrLine; a line not used is hidden.
public class ShowAttrsLine : MonoBehaviour
{
	public UILabel m_NameLbl;
	public UILabel m_FromLbl;
	public UILabel m_ToLbl;

	public bool m_IsVisable = false;
	public string m_AttrName = string.Empty;
	public int m_FromValue;
	public int m_ToValue;

	public void ApplyAttrLine()
	{
		gameObject.SetActive(m_IsVisable);
		if (!m_IsVisable)
		{
			return;
		}
		m_NameLbl.text = "[000000]" + m_AttrName;
		m_FromLbl.text = "[000000]" + m_FromValue.ToString();
		if (m_ToValue != m_FromValue)
		{
			m_ToLbl.text = "[00ff00]" + m_ToValue.ToString();
		}
		else
		{
			m_ToLbl.text = "[000000]" + m_ToValue.ToString();
		}
	}
}
