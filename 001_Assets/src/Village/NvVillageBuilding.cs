using UnityEngine;

// One building of the union village's main screen (NvVillageMainDlg.m_BuildingList, in BuildType order): its
// picture (m_BuildingSprite, the guild's icon), the menu a tap opens (enter, level up: NvVillageMainDlg.OnEnter /
// OnLvUp; selecting one building closes the menu of the other) and its level-up effect, whose end the main
// dialog hears through NvAnimListenStop (NvVillageMainDlg.OnLvUpAnimStop).
public class NvVillageBuilding : MonoBehaviour
{
	// the building's type is its place in the main dialog's list
	public NvVillageMainDlg.BuildType m_BuildType
	{
		get { return (NvVillageMainDlg.BuildType)System.Array.IndexOf(m_MainDlg.m_BuildingList, this); }
	}
	public UITexture m_BuildingSprite;
	public GameObject m_Menu;
	public GameObject m_LvUpEffect;

	[HideInInspector]
	public NvVillageMainDlg m_MainDlg;

	private bool m_IsLvUp = false;

	public void Init()
	{
		m_IsLvUp = false;
		SetMenuVisible(false);
		SetEffectVisible(false);
	}

	// a tap on the building opens its menu (or closes it)
	void OnClick()
	{
		if (m_Menu != null && m_Menu.active)
		{
			Close(null);
			return;
		}
		if (m_MainDlg != null)
		{
			m_MainDlg.SetSelect(m_BuildType);
		}
		SetMenuVisible(true);
	}

	void OnEnterClick()
	{
		Close(null);
		if (m_MainDlg != null)
		{
			m_MainDlg.OnEnter(m_BuildType);
		}
	}

	void OnLvUpClick()
	{
		Close(null);
		if (m_MainDlg != null)
		{
			m_MainDlg.OnLvUp(m_BuildType);
		}
	}

	// closes the building's menu, then calls back
	public void Close(NvVillageBaseDlg.OnPlayAnimCallBack onClosed)
	{
		SetMenuVisible(false);
		if (onClosed != null)
		{
			onClosed();
		}
	}

	// true: the building has gone up a level and plays its effect; false: it has not
	public void LevelUp(bool playAnim)
	{
		m_IsLvUp = playAnim;
		if (!playAnim)
		{
			SetEffectVisible(false);
			return;
		}

		SetEffectVisible(true);
		Animation anim = m_LvUpEffect != null ? m_LvUpEffect.animation : null;
		if (anim == null)
		{
			m_IsLvUp = false;
			if (m_MainDlg != null)
			{
				m_MainDlg.OnLvUpAnimStop(string.Empty, m_LvUpEffect);
			}
			return;
		}

		NvAnimListenStop listener = m_LvUpEffect.GetComponent<NvAnimListenStop>();
		if (listener == null)
		{
			listener = m_LvUpEffect.AddComponent<NvAnimListenStop>();
		}
		listener.ClearEvt();
		if (m_MainDlg != null)
		{
			listener.evtAnimStop += m_MainDlg.OnLvUpAnimStop;
		}
		anim.Play();
	}

	public bool IsLvUpAnimPlaying()
	{
		if (!m_IsLvUp || m_LvUpEffect == null)
		{
			return false;
		}
		Animation anim = m_LvUpEffect.animation;
		return anim != null && anim.isPlaying;
	}

	// every level-up effect is over
	public void OnLvUpAnimStop()
	{
		m_IsLvUp = false;
		SetEffectVisible(false);
	}

	private void SetMenuVisible(bool visible)
	{
		if (m_Menu != null)
		{
			m_Menu.SetActiveRecursively(visible);
		}
	}

	private void SetEffectVisible(bool visible)
	{
		if (m_LvUpEffect != null)
		{
			m_LvUpEffect.SetActiveRecursively(visible);
		}
	}
}
