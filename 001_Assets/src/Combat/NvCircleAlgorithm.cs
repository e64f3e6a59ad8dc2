using UnityEngine;

// The path of an effect flying in a parabola (NvParticleListener): a circular arc from start to end that rises
// maxOffset above the straight line at its middle (below it for a negative offset). GetNextPos moves a point
// along the arc toward the end.
public class NvCircleAlgorithm
{
	private const float kEpsilon = 0.0001f;

	private Vector3 m_Start;
	private Vector3 m_End;
	private Vector3 m_Center;
	private Vector3 m_Dir;			// along the chord, start to end
	private Vector3 m_Normal;		// from the chord toward the top of the arc
	private float m_Radius;
	private float m_EndAngle;
	private bool m_IsLine;			// no arc (no offset or no distance): the path is the straight line

	public NvCircleAlgorithm(Vector3 start, Vector3 end, float maxOffset)
	{
		m_Start = start;
		m_End = end;

		Vector3 chord = end - start;
		float length = chord.magnitude;
		float height = Mathf.Abs(maxOffset);
		m_IsLine = length < kEpsilon || height < kEpsilon;
		if (m_IsLine)
		{
			return;
		}

		m_Dir = chord / length;
		// the arc rises upward: the part of "up" across the chord (or "forward" for a vertical chord)
		Vector3 up = Vector3.up - m_Dir * Vector3.Dot(Vector3.up, m_Dir);
		if (up.magnitude < kEpsilon)
		{
			up = Vector3.forward - m_Dir * Vector3.Dot(Vector3.forward, m_Dir);
		}
		m_Normal = up.normalized * (maxOffset < 0f ? -1f : 1f);

		float half = length / 2f;
		// The radius comes from the half chord and the height: r = (h² + c²) / (2h). A chord of 8
		// and height 2 give r = (4 + 16) / 4 = 5, with the center 3 below the middle.
		m_Radius = (height * height + half * half) / (2f * height);
		Vector3 middle = (start + end) / 2f;
		m_Center = middle - m_Normal * (m_Radius - height);
		// Angles are measured from m_Dir toward m_Normal. With the numbers above, the end is
		// atan2(3, 4) ≈ 0.64 rad and the start is π − 0.64. The angle falls along the path.
		m_EndAngle = (float)System.Math.Atan2(m_Radius - height, half);
	}

	// Moves cur by move along the path toward the end (next; the end when the step reaches it). False when cur is
	// already at the end: the flight is over.
	public bool GetNextPos(Vector3 cur, float move, ref Vector3 next)
	{
		if (m_IsLine)
		{
			Vector3 rest = m_End - cur;
			float dist = rest.magnitude;
			if (dist < kEpsilon)
			{
				next = m_End;
				return false;
			}
			next = (move >= dist) ? m_End : cur + rest / dist * move;
			return true;
		}

		Vector3 rel = cur - m_Center;
		float angle = (float)System.Math.Atan2(Vector3.Dot(rel, m_Normal), Vector3.Dot(rel, m_Dir));
		// On an arc higher than half the chord, the start lies past π. Atan2 returns it as
		// negative, so it is wrapped back above π.
		if (angle < -Mathf.PI / 2f)
		{
			angle += 2f * Mathf.PI;
		}
		if (angle <= m_EndAngle + kEpsilon)
		{
			next = m_End;
			return false;
		}

		// Arc length over the radius gives the angle step. For example, a move of 0.5 on r = 5 is
		// 0.1 rad.
		float nextAngle = angle - move / m_Radius;
		if (nextAngle <= m_EndAngle)
		{
			next = m_End;
			// The step that reaches the end still returns true. The next call returns false.
			return true;
		}
		next = m_Center + (m_Dir * Mathf.Cos(nextAngle) + m_Normal * Mathf.Sin(nextAngle)) * m_Radius;
		return true;
	}
}
