using UnityEngine;

// One seal's button on the training screen (NvUITrainDlg.m_SealUILiList): its background (the tap target the
// screen's OnSeal checks, with the highlight moved onto it), its icon, the mark of a finished seal and the lock of
// a seal not open yet.
public class SealUIItem : MonoBehaviour
{
	public UISprite m_BackGroudSprite;
	public UISprite m_IconSprite;
	public GameObject m_FinishedMark;
	public GameObject m_LockMark;

	public Color m_OpenColor = Color.white;
	public Color m_LockedColor = Color.gray;

	public void ApplyItem(bool isFinished, bool isOpen, string iconStr)
	{
		m_IconSprite.spriteName = iconStr;
		m_IconSprite.color = isOpen ? m_OpenColor : m_LockedColor;
		if (m_FinishedMark != null)
		{
			m_FinishedMark.SetActive(isFinished);
		}
		if (m_LockMark != null)
		{
			m_LockMark.SetActive(!isOpen);
		}
	}
}
