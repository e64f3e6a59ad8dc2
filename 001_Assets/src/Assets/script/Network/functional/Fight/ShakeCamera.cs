using UnityEngine;

// Shakes the scene camera it sits on (NvFightView.Shake, a skill's camera shock): the camera swings back and forth
// along the shock's direction (x: the camera's right, y: its up), less and less over the shock's time, then stands
// where it stood. Shake() without arguments gives the default shock.
public class ShakeCamera : MonoBehaviour
{
	public Vector2 m_DefaultDir = new Vector2(0f, 1f);
	public float m_DefaultTime = 0.3f;
	public float m_Frequency = 25f;			// swings per second

	private bool m_IsShaking = false;
	private Vector3 m_OriginPos = Vector3.zero;
	private Vector2 m_Dir = Vector2.zero;
	private float m_Duration = 0f;
	private float m_PassTime = 0f;

	public void Shake()
	{
		Shake(m_DefaultDir, m_DefaultTime, false);
	}

	// IsShakePhone: the shock also shakes the device; the engine stand-in has no device vibration, so only the camera shakes.
	public void Shake(Vector2 dir, float time, bool IsShakePhone)
	{
		if (!m_IsShaking)
		{
			m_OriginPos = transform.localPosition;
		}
		m_Dir = dir;
		m_Duration = Mathf.Max(0f, time);
		m_PassTime = 0f;
		m_IsShaking = m_Duration > 0f;
		if (!m_IsShaking)
		{
			transform.localPosition = m_OriginPos;
		}
	}

	void LateUpdate()
	{
		if (!m_IsShaking)
		{
			return;
		}

		m_PassTime += Time.deltaTime;
		if (m_PassTime >= m_Duration)
		{
			m_IsShaking = false;
			transform.localPosition = m_OriginPos;
			return;
		}

		float damping = 1f - m_PassTime / m_Duration;
		float swing = Mathf.Sin(m_PassTime * m_Frequency * 2f * Mathf.PI) * damping;
		// the camera's right and up in its parent's space
		Quaternion rot = transform.localRotation;
		Vector3 offset = (rot * Vector3.right * m_Dir.x + rot * Vector3.up * m_Dir.y) * swing;
		transform.localPosition = m_OriginPos + offset;
	}

	void OnDisable()
	{
		if (m_IsShaking)
		{
			m_IsShaking = false;
			transform.localPosition = m_OriginPos;
		}
	}
}
