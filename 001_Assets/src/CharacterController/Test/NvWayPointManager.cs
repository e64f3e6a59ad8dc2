using System.Collections.Generic;
using UnityEngine;

// The walking net of the move test (MoveTest): the points are the children of the manager's object (a scene
// places an "NvWayPointManager" object holding them), two points are linked when they are at most m_LinkDistance
// apart. A character starts on a random point and walks from point to point, not straight back when it can go on.
public class NvWayPointManager : MonoBehaviour
{
	public float m_LinkDistance = 10f;

	private List<NvWayPoint> m_Points = null;

	void Awake()
	{
		Build();
	}

	private void Build()
	{
		if (m_Points != null)
		{
			return;
		}
		m_Points = new List<NvWayPoint>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Vector3 pos = transform.GetChild(i).position;
			NvWayPoint point = new NvWayPoint();
			point.m_Id = i;
			point.m_x = pos.x;
			point.m_y = pos.z;
			m_Points.Add(point);
		}
		foreach (NvWayPoint a in m_Points)
		{
			foreach (NvWayPoint b in m_Points)
			{
				if (a != b && Vector3.Distance(new Vector3(a.m_x, 0f, a.m_y), new Vector3(b.m_x, 0f, b.m_y)) <= m_LinkDistance)
				{
					a.m_Links.Add(b);
				}
			}
		}
	}

	// a random point of the net (a point at the origin when the net has none)
	public NvWayPoint GetStartPoint()
	{
		Build();
		if (m_Points.Count == 0)
		{
			return new NvWayPoint();
		}
		return m_Points[Random.Range(0, m_Points.Count)];
	}

	// where the character gid goes from current, having come from last: a random linked point other than last
	// when there is one, last when it is the only way, current when nothing is linked
	public NvWayPoint GetNextWayPoint(int gid, NvWayPoint current, NvWayPoint last)
	{
		if (current == null)
		{
			return GetStartPoint();
		}
		List<NvWayPoint> ways = new List<NvWayPoint>();
		foreach (NvWayPoint p in current.m_Links)
		{
			if (p != last)
			{
				ways.Add(p);
			}
		}
		if (ways.Count == 0)
		{
			return current.m_Links.Count > 0 ? current.m_Links[0] : current;
		}
		return ways[Random.Range(0, ways.Count)];
	}
}
