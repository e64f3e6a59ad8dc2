using UnityEngine;

// Tints the whole 3D scene (Singlton "NvSceneChangeColor"): the battle's camera effects fade the scene colour
// (the global shader colour the scene's materials multiply with) to a skill's colour and back to white.
public class NvSceneChangeColor : MonoBehaviour
{
	public enum E_TYPE
	{
		E_ONCE = 0,		// fade to the colour once and keep it until Revert
	}

	private const string SCENE_COLOR = "_SceneColor";

	private Color m_Color = Color.white;
	private Color m_From = Color.white;
	private Color m_To = Color.white;
	private float m_Duration = 0.0f;
	private float m_PassTime = 0.0f;
	private bool m_IsChanging = false;

	void Awake()
	{
		Apply(Color.white);
	}

	// Fades the scene from its current colour to color in time seconds.
	public void Play(E_TYPE type, Color color, float time)
	{
		switch (type)
		{
			case E_TYPE.E_ONCE:
				StartChange(color, time);
				break;
		}
	}

	// Fades the scene back to its own colours in time seconds, or at once.
	public void Revert(float time, bool immediately)
	{
		if (immediately)
		{
			m_IsChanging = false;
			Apply(Color.white);
			return;
		}
		StartChange(Color.white, time);
	}

	private void StartChange(Color to, float time)
	{
		m_From = m_Color;
		m_To = to;
		m_Duration = time;
		m_PassTime = 0.0f;
		m_IsChanging = true;
		if (time <= 0.0f)
		{
			m_IsChanging = false;
			Apply(to);
		}
	}

	void Update()
	{
		if (!m_IsChanging)
		{
			return;
		}
		m_PassTime += Time.deltaTime;
		float t = Mathf.Clamp01(m_PassTime / m_Duration);
		Apply(Color.Lerp(m_From, m_To, t));
		if (t >= 1.0f)
		{
			m_IsChanging = false;
		}
	}

	private void Apply(Color color)
	{
		m_Color = color;
		Shader.SetGlobalColor(SCENE_COLOR, color);
	}
}
