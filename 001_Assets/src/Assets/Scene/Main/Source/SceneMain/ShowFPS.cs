using UnityEngine;

// The frame rate meter NvGame starts with the game: it counts the frames over each m_UpdateInterval seconds of
// real time and keeps the rate (m_FPS) and its text (m_FPSText, "FPS: 29.8"), logged each time when m_Log is set.
public class ShowFPS : MonoBehaviour
{
	public float m_UpdateInterval = 1.0f;
	public bool m_Log = false;

	public float m_FPS = 0f;
	public string m_FPSText = string.Empty;

	private int m_Frames = 0;
	private float m_IntervalStart;

	void Start()
	{
		m_IntervalStart = Time.realtimeSinceStartup;
		m_Frames = 0;
	}

	void Update()
	{
		++m_Frames;
		float now = Time.realtimeSinceStartup;
		float elapsed = now - m_IntervalStart;
		if (elapsed >= m_UpdateInterval && elapsed > 0f)
		{
			m_FPS = m_Frames / elapsed;
			m_FPSText = "FPS: " + m_FPS.ToString("0.0");
			m_Frames = 0;
			m_IntervalStart = now;
			if (m_Log)
			{
				Utility.DebugLog(m_FPSText);
			}
		}
	}
}
