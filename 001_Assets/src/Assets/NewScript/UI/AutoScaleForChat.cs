using UnityEngine;

// Keeps a chat line at its size on any screen: its scale is m_InitLocalScale times the screen's ratio to the
// size the UI is laid out for (Utility.GetScreenRatio), set again when the line is shown and whenever the screen
// size changes.
public class AutoScaleForChat : MonoBehaviour
{
	public Vector3 m_InitLocalScale = Vector3.one;

	private int m_ScreenWidth = -1;
	private int m_ScreenHeight = -1;

	void OnEnable()
	{
		ApplyScale();
	}

	void Update()
	{
		if (m_ScreenWidth != Screen.width || m_ScreenHeight != Screen.height)
		{
			ApplyScale();
		}
	}

	void ApplyScale()
	{
		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;
		transform.localScale = Vector3.Scale(m_InitLocalScale, Utility.GetScreenRatio());
	}
}
