using UnityEngine;

// The player's figure on the raid boss area map (NvUIRaidAreaDlg): it runs (PlayRun(true)) while an encounter is
// asked for and stands again after it; HideRole hides it or shows it again. Its frames are the atlas sprites named
// after the running or the standing figure (UISpriteAnimation).
public class NvRaidBossSpriteAnim : MonoBehaviour
{
	public GameObject m_Role;				// the figure; this object when not set
	public UISpriteAnimation m_SpriteAnim;
	public string m_RunPrefix = "run";
	public string m_IdlePrefix = "idle";

	public void PlayRun(bool run)
	{
		if (m_SpriteAnim == null)
		{
			m_SpriteAnim = (m_Role != null ? m_Role : gameObject).GetComponentInChildren<UISpriteAnimation>();
		}
		if (m_SpriteAnim != null)
		{
			m_SpriteAnim.namePrefix = run ? m_RunPrefix : m_IdlePrefix;
			m_SpriteAnim.loop = true;
			m_SpriteAnim.Reset();
		}
	}

	public void HideRole(bool hide)
	{
		GameObject role = (m_Role != null) ? m_Role : gameObject;
		role.SetActiveRecursively(!hide);
	}
}
