using UnityEngine;
using System.Collections.Generic;

public class WayPointController : MonoBehaviour
{

    public List<WayPoint> m_WayPointList = new List<WayPoint>();

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
