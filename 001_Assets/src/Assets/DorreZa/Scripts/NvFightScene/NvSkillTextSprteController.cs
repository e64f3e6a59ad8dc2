using UnityEngine;

// The sprite text of the skill names shown over the fighters (Singlton "NvSkillTextSprteController"); the fight scene
// waits until it is ready before it adds the fight controller. It is ready once it has woken up.
public class NvSkillTextSprteController : MonoBehaviour
{
	private bool m_IsInit = false;

	void Awake()
	{
		m_IsInit = true;
	}

	public bool IsInit()
	{
		return m_IsInit;
	}
}
