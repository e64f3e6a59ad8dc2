using System.Collections.Generic;

// A point characters walk between (x, y on the ground: the world's x and z) and the points reached from it.
public class NvWayPoint
{
	public int m_Id;
	public float m_x;
	public float m_y;
	public List<NvWayPoint> m_Links = new List<NvWayPoint>();
}
