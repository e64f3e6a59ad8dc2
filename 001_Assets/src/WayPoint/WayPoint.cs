/*
 * Scene waypoint whose links to other waypoints count as connected only when each side lists the
 * other. Gizmos draw mutual links red and one-way links blue. Distroy detaches this point from its
 * neighbours' lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class WayPoint : MonoBehaviour {

    public int m_Index = 0;
    public bool m_isSpawnPoint = false;

    [SerializeField]
    public List<WayPoint> m_ConnectPoint = new List<WayPoint>();

	// Use this for initialization
	void Start () {
        GroundRayCheck gc = this.gameObject.AddComponent<GroundRayCheck>();
        gc.offset = 1.5f;
	}
	
	// Update is called once per frame
    void Update()
    {

    }

    void OnDrawGizmos()
    {
        if (m_ConnectPoint.Count > 0)
        {

            foreach (WayPoint wp in m_ConnectPoint)
            {
                if (wp != null)
                {
                    if (IsConnectOk(wp.m_Index) == true)
                    {
                        Gizmos.color = Color.red;

                        Gizmos.DrawLine(transform.position, wp.transform.position);
                    }

                    if (IsConnectOk(wp.m_Index) == false)
                    {
                        Gizmos.color = Color.blue;

                        Gizmos.DrawLine(transform.position, wp.transform.position);
                    }
                }                
            }
        }
    }

    public bool IsConnectOk(int index)
    {
        WayPoint oppoint = null;

        // The loop does not stop at a match, so if several points share an index, the last one
        // listed is the one tested.
        foreach (WayPoint wp in m_ConnectPoint)
        {
            if (wp != null)
            {
                if (wp.m_Index == index)
                {
                    oppoint = wp;
                }
            }

        }

        if (oppoint != null)
        {

            // Both directions must hold; a link listed only on this side returns false.
            if ((oppoint.m_ConnectPoint.Contains(this) &&
            (m_ConnectPoint.Contains(oppoint))))
            {
                return true;
            }
        }

        return false;
    }

    public void RemoveConnect(WayPoint point)
    {
        foreach (WayPoint wp in m_ConnectPoint)
        {
            // The break right after Remove is needed, because continuing a foreach over a list
            // that has just changed throws InvalidOperationException. Only the first occurrence is
            // removed.
            if (wp == point)
            {
                m_ConnectPoint.Remove(point);
                break;
            }
        }
    }

    public void Distroy()
    {
        // Only the neighbours' lists are edited; this point's own m_ConnectPoint keeps its
        // entries.
        if (m_ConnectPoint.Count > 0)
        {
            foreach (WayPoint wp in m_ConnectPoint)
            {
                if (wp != null)
                {
                    wp.RemoveConnect(this);
                }
            }
        }
    }
}
