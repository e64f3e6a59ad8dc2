using UnityEngine;

// The speed lines over the battle scene during a camera effect (NvCameraEfxController, found in the scene): Play
// shows the lines, which then run at their speed and start over each time they have covered their distance;
// SetColor tints them; Stop hides them and puts them back where they started.
public class NvSpeedLineController : MonoBehaviour
{
	public Transform m_LineRoot;			// the lines; this object's transform when not set

	private Vector3 m_MoveDistance = Vector3.zero;
	private Vector3 m_MoveSpeed = Vector3.zero;
	private Color m_Color = Color.white;
	private bool m_IsPlaying = false;
	private Vector3 m_StartPos = Vector3.zero;
	private Vector3 m_Moved = Vector3.zero;

	void Awake()
	{
		if (m_LineRoot == null)
		{
			m_LineRoot = transform;
		}
		m_StartPos = m_LineRoot.localPosition;
		SetLinesVisible(false);
	}

	public bool IsPlaying()
	{
		return m_IsPlaying;
	}

	public void SetColor(Color color)
	{
		m_Color = color;
		ApplyColor();
	}

	// distance: how far the lines run before they start over (per axis); speed: how fast they run (per second)
	public void SetLineSpeed(Vector3 distance, Vector3 speed)
	{
		m_MoveDistance = distance;
		m_MoveSpeed = speed;
	}

	public void Play()
	{
		m_IsPlaying = true;
		m_Moved = Vector3.zero;
		m_LineRoot.localPosition = m_StartPos;
		ApplyColor();
		SetLinesVisible(true);
	}

	public void Stop()
	{
		m_IsPlaying = false;
		m_Moved = Vector3.zero;
		if (m_LineRoot != null)
		{
			m_LineRoot.localPosition = m_StartPos;
		}
		SetLinesVisible(false);
	}

	void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		m_Moved += m_MoveSpeed * Time.deltaTime;
		m_Moved.x = Wrap(m_Moved.x, m_MoveDistance.x);
		m_Moved.y = Wrap(m_Moved.y, m_MoveDistance.y);
		m_Moved.z = Wrap(m_Moved.z, m_MoveDistance.z);
		m_LineRoot.localPosition = m_StartPos + m_Moved;
	}

	// a run of one axis starts over once it has covered the distance of that axis
	private float Wrap(float moved, float distance)
	{
		float range = Mathf.Abs(distance);
		if (range <= 0f)
		{
			return moved;
		}
		while (moved >= range)
		{
			moved -= range;
		}
		while (moved <= -range)
		{
			moved += range;
		}
		return moved;
	}

	private void ApplyColor()
	{
		if (m_LineRoot == null)
		{
			return;
		}
		foreach (Renderer rend in m_LineRoot.GetComponentsInChildren<Renderer>(true))
		{
			rend.material.color = m_Color;
		}
		foreach (UIWidget widget in m_LineRoot.GetComponentsInChildren<UIWidget>(true))
		{
			widget.color = m_Color;
		}
	}

	private void SetLinesVisible(bool visible)
	{
		if (m_LineRoot == null)
		{
			return;
		}
		foreach (Renderer rend in m_LineRoot.GetComponentsInChildren<Renderer>(true))
		{
			rend.enabled = visible;
		}
		foreach (UIWidget widget in m_LineRoot.GetComponentsInChildren<UIWidget>(true))
		{
			widget.enabled = visible;
		}
	}
}
