/*
 * Drives six test characters around the waypoint graph in an endless loop. Each character is
 * created, placed on a start waypoint and subscribed to its stop event. Every stop runs DoStop,
 * which waits for the avatar and a pause before BeginOnMove sends the character to its next
 * waypoint, and arriving there stops it again. The point and lastpoint tables, keyed by gid, carry
 * each character's current and previous waypoint between these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MoveTest : MonoBehaviour
{
    private Dictionary<int, NvWayPoint> lastpoint = new Dictionary<int, NvWayPoint>();
    private Dictionary<int, NvWayPoint> point = new Dictionary<int, NvWayPoint>();

    private NvWayPointManager wpManager;
    private NvCharacterController m_CharacterController;
    
    void Awake()
    {
        wpManager = Singlton.getInstance("NvWayPointManager") as NvWayPointManager;

        m_CharacterController = Singlton.getInstance("NvCharacterController") as NvCharacterController;
    }
    void Start()
    {
        BeginToTest();
    }
    void Update()
    {

    }

    void SendMove(Vector3 pos, int gid)
    {
        NvCharacterController charactermgr = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        charactermgr.SendMove(gid, pos);
    }

    void BeginToTest()
    {
        // The post-increment gives the gids 10002 through 10007.
        int len = 10002;

        CreateChara(520000, len++);
        CreateChara(520000, len++);
        CreateChara(520000, len++);
        CreateChara(520000, len++);
        CreateChara(520000, len++);
        CreateChara(520000, len++);
        
    }

    void CreateChara(int charid, int chargid,int appearanceid=1)
    {
        NvCharacterController mgr = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        GameObject go = mgr.CreateMoveCharacter(charid, chargid, appearanceid);

        NvCharacterView view = go.GetComponent<NvCharacterView>();
        if (view == null)
        {
            Utility.DebugLogError("Check it");
            return;
        }

        NvWayPoint rp = wpManager.GetStartPoint();

        // Current and previous waypoint both start at the start point, so the first
        // GetNextWayPoint call receives the same point twice.
        point[view.m_Chargid] = rp;
        lastpoint[view.m_Chargid] = rp;
        Vector3 pos = Vector3.zero;
        // Waypoint m_x and m_y map to world x and z, with the height fixed at 100.
        pos.x = point[view.m_Chargid].m_x;
        pos.y = 100;
        pos.z = point[view.m_Chargid].m_y;
        go.transform.position = pos;

        view.EventOnStop += OnStop;
        // Called once directly so the first move starts without waiting for a stop event.
        OnStop(view.m_Chargid);
    }

    void BeginOnMove(int gid)
    {
        NvWayPoint nextpoint = wpManager.GetNextWayPoint(gid, point[gid], lastpoint[gid]);
        lastpoint[gid] = point[gid];
        point[gid] = nextpoint;

        Vector3 pos = Vector3.zero;
        pos.x = point[gid].m_x;
        pos.y = 100;
        pos.z = point[gid].m_y;
        SendMove(pos, gid);
    }

    void OnStop(int gid)
    {
        StartCoroutine(DoStop(gid));
    }

    IEnumerator DoStop(int gid)
    {
        NvCharacterController charactercontroller =
            Singlton.getInstance("NvCharacterController") as NvCharacterController;

        NvCharacterView view = charactercontroller.GetCharacterView(gid);

        // Checks every 0.1 s until the avatar exists, then waits 2 s before moving.
        while (view.IsAvatarCreated() == false) 
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(2.0f);

        BeginOnMove(gid);

    }
    public void OnDestroy()
    {
        if(m_CharacterController!=null)
        {
            m_CharacterController.DestroyAllPlayer();
        }
        
    }
}
