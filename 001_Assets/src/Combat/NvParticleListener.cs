/*
 * Drives one spawned effect object frame by frame: it advances a time cursor from Init, moves the
 * object, fires timed events and reports hits to the effect controller. Depending on the effect
 * description, the object follows a parent with a camera-facing offset, flies toward a hunt
 * target, or flies through a list of world positions, in a straight line or along an arc from
 * NvCircleAlgorithm. Awake binds the sprite or 3D fx completion callback to m_Efx's delete
 * methods, so m_Efx must already be set when Awake runs. Init must then be called before Update
 * does any work. Child effects spawned by events are tracked and deleted when this effect ends or
 * is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
public class NvParticleListener : MonoBehaviour
{
    /// <summary>
    /// The particle record this listener drives; Update returns at once while it is null.
    /// </summary>
    public NvParticle m_Efx;
    public GameObject m_Parent;
    /// <summary>
    /// When set and the description's fly speed is positive, the object flies toward this object
    /// each frame.
    /// </summary>
    public GameObject m_Hunt;
    /// <summary>
    /// Distance in world units that the position is pulled toward the camera on the horizontal
    /// plane when not in 3D mode.
    /// </summary>
    public float m_Width = 1;
    /// <summary>
    /// Set true in Awake when an NvFxInterface is found; it turns off the camera offset and makes
    /// scale events multiply by the owner's scale.
    /// </summary>
    public bool m_Is3d = false;
    /// <summary>
    /// Captured in Init and reapplied every frame in local-follow mode.
    /// </summary>
    private Quaternion m_LocalRot = Quaternion.identity;
    /// <summary>
    /// Offset from m_Parent captured in Init, with x mirrored to match the object's scale sign.
    /// </summary>
    private Vector3 m_LocalPosition = Vector3.zero;
    /// <summary>
    /// Position from the previous frame, used by the arrival test to detect overshoot.
    /// </summary>
    private Vector3 m_LastPostion = Vector3.zero;
    /// <summary>
    /// Arc height handed to NvCircleAlgorithm; Init sets it to FlyUpMaxOffSet / 1000.
    /// </summary>
    private float m_FlyMaxDis = 0f;
    /// <summary>
    /// Rebuilt at the start of each flight leg; while null, a parabola step leaves the position
    /// unchanged.
    /// </summary>
    private NvCircleAlgorithm m_InterpAlg;
    /// <summary>
    /// Pending timed events; each one is removed after it fires.
    /// </summary>
    public List<NvEfxEvent> m_EfxEventList = new List<NvEfxEvent>();
    private NvEfxController efxctr;
    /// <summary>
    /// Effects spawned by AddEfx events; they are deleted together with this one.
    /// </summary>
    private List<NvParticle> m_ChildrenEfx = new List<NvParticle>();
    public NvCamerEfxHandleGroup m_CameraEfxHandle = new NvCamerEfxHandleGroup();
    /// <summary>
    /// Seconds since Init, compared against event and hit times that are stored in milliseconds.
    /// </summary>
    public float m_CurTimePos;
    /// <summary>
    /// Set by Bingo; it keeps the hit from being reported twice and makes arrival delete the effect
    /// instead.
    /// </summary>
    public bool m_IsAlreadyHit;
    public SpriteBase m_Sprite = null;
    public NvFxInterface m_fx = null;
    /// <summary>
    /// Set by Init so that SetFps runs on the next Update instead of inside Init.
    /// </summary>
    private bool m_IsWaitForSetFps = false;
    private FightCamAnimCtr m_CamAnimCtr = null;
    void Awake()
    {
        efxctr = Singlton.getInstance("NvEfxController") as NvEfxController;
        m_CameraEfxHandle = new NvCamerEfxHandleGroup();
        // A 2D sprite takes precedence; the 3D interface is looked up only when no SpriteBase
        // exists.
        m_Sprite = (SpriteBase)gameObject.GetComponent("SpriteBase");
        if (m_Sprite != null)
        {
            m_Sprite.SetAnimCompleteDelegate(m_Efx.DeletEfx);
        }
        else
        {
            m_fx = (NvFxInterface)gameObject.GetComponent("NvFxInterface");
            if (m_fx != null)
            {
                m_Is3d = true;
                m_fx.SetAnimCompleteDelegate(m_Efx.DeletEfxInterface);
            }
        }
    }

    private void Start()
    {

    }

    void OnFinish(object sender)
    {

    }


    /// <summary>
    /// Searches from the root of m_Hunt's hierarchy for an NvCharacterView and returns its object,
    /// or null when there is none.
    /// </summary>
    private GameObject FindHuntChara()
    {
        NvCharacterView charview = (NvCharacterView)m_Hunt.transform.root.gameObject.GetComponentInChildren(typeof(NvCharacterView));
        if (charview != null)
        {
            return charview.gameObject;
        }
        return null;
    }
    /// <summary>
    /// Per-frame order: advance time, move, fire due events, drop them, apply the deferred frame
    /// rate, then keep the layer in sync while in battle.
    /// </summary>
    void Update()
    {
        if (m_Efx == null)
        {
            return;
        }
        m_CurTimePos += Time.deltaTime;
        CheckIsEfxFinish();
        UpdataTransform();
        // Due events go into a separate list, so m_EfxEventList can be changed after the loop has
        // fired them.
        List<NvEfxEvent> evtlist = GetDoEvent();
        foreach (NvEfxEvent evt in evtlist)
        {
            DoEvent(evt);
        }
        foreach (NvEfxEvent evt in evtlist)
        {
            m_EfxEventList.Remove(evt);
        }
        if (m_IsWaitForSetFps)
        {
            m_IsWaitForSetFps = false;
            SetFps();
        }
        // The camera controller is cached once it is found; until then the lookup is retried every
        // frame.
        if (m_CamAnimCtr == null)
        {
            m_CamAnimCtr = (FightCamAnimCtr)GameObject.FindObjectOfType(typeof(FightCamAnimCtr));
        }
        // Runs every frame in battle; SetFxLayer changes only objects that are not already on the
        // layer.
        if (m_CamAnimCtr != null && m_CamAnimCtr.m_IsInBattle == true)
        {
            SetFxLayer( "BattleScene");
        }
    }

    /// <summary>
    /// Moves the sprite object, or every descendant of the 3D fx including inactive ones, onto the
    /// named layer, and logs an error when this takes longer than 5 ms.
    /// </summary>
    void SetFxLayer( string  layername )
    {
        float start = Time.realtimeSinceStartup;
        if (m_Sprite != null && m_Sprite.gameObject.layer != LayerMask.NameToLayer(layername) )
        {
            m_Sprite.gameObject.layer = LayerMask.NameToLayer(layername);
        }
        if (m_fx != null)
        {
            Transform[] trs = m_fx.gameObject.GetComponentsInChildren<Transform>( true);
            foreach (Transform tr in trs)
            {
                if (tr.gameObject.layer != LayerMask.NameToLayer(layername))
                {
                    tr.gameObject.layer = LayerMask.NameToLayer(layername);
                }
            }
        }
       float end = Time.realtimeSinceStartup;

       if (end - start > 0.005)
       {
           Utility.DebugLogError("===>>>>>Set Layer Time:" + (end - start));
       }
    }
    void UpdataTransform()
    {
 
        // Local-follow mode needs no hunt target, a live object, a parent and a description marked
        // local.
        if (m_Hunt == null && m_Efx.m_Obj != null && m_Parent != null && m_Efx.m_desc.m_IsLocal)
        {
            Vector3 worldpos = m_Parent.transform.position + m_LocalPosition;
            Vector3 camerapos = Camera.mainCamera.transform.position;
            // In 2D the point is pushed m_Width toward the camera on the horizontal plane. For
            // example, a point at (0,0,0), a camera at (0,5,-10) and a width of 1 give a direction
            // of (0,0,-1) and a final position of (0,0,-1).
            if (m_Is3d == false)
            {
                camerapos.y = worldpos.y;
                Vector3 dir = camerapos - worldpos;
                dir.Normalize();
                worldpos += m_Width * dir;
            }
            gameObject.transform.position = worldpos;
            gameObject.transform.rotation = Quaternion.identity;
            gameObject.transform.LookAt(camerapos);
            // This assignment replaces the rotation that LookAt produced, so the rotation that
            // remains is m_LocalRot relative to the transform's parent.
            gameObject.transform.localRotation = m_LocalRot;
            m_LastPostion = worldpos;
        }
        else if (m_Hunt != null && m_Efx.m_desc.m_FlySpeed > 0)
        {
            Vector3 pos = gameObject.transform.position;
            Vector3 nextpos = new Vector3(pos.x, pos.y, pos.z);
            Vector3 targetpos = GetTargetPos();
            // For fly types other than Line and Parabola, nextpos stays equal to pos and the
            // object does not move.
            GetFlyMove(ref nextpos);
            SetAngle(pos, nextpos);
            pos = nextpos;
            gameObject.transform.position = pos;
            // A timed hit can happen mid-flight; Bingo(false) reports it without asking for
            // immediate deletion.
            if (CheckBingo())
            {
                Bingo(false);
            }
            if (CheckIsArrivedTarget(pos, targetpos, m_LastPostion))
            {
                SetArrived();
            }
            m_LastPostion = pos;
        }
        else if (m_Efx.m_TargetPosList != null && m_Efx.m_TargetPosList.Count > 0 && m_Efx.m_desc.m_FlySpeed > 0)
        {
            Vector3 pos = gameObject.transform.position;
            Vector3 nextpos = new Vector3(pos.x, pos.y, pos.z);
            Vector3 targetpos = GetTargetPos();
            GetFlyMove(ref nextpos);
            SetAngle(pos, nextpos);
            pos = nextpos;
            gameObject.transform.position = pos;
            if (CheckBingo())
            {
                Bingo(false);
            }
            if (CheckIsArrivedTarget(pos, targetpos, m_LastPostion))
            {
                m_Efx.m_TargetPosList.RemoveAt(0);
                if (m_Efx.m_TargetPosList.Count == 0)
                {
                    SetArrived();
                }
                else
                {
                    SetInterpAlg();
                }
            }
            m_LastPostion = pos;
        }
    }
    /// <summary>
    /// A flight that arrives without a prior hit reports one with immediate deletion; after a hit,
    /// arrival simply deletes the effect.
    /// </summary>
    void SetArrived()
    {
        if (!m_IsAlreadyHit)
        {
            Bingo(true); 
        }
        else if (m_Efx.m_Obj != null)
        {
            m_Efx.DeletEfx(null);
        }
    }

    /// <summary>
    /// Arrival means either the step from the last position overshoots the target or the target is
    /// within 3 units of the last position. With last (0,0,0), target (10,0,0) and current
    /// (12,0,0), the step of 12 is more than 10, so this returns true. A target at (2,0,0) gives
    /// true before any move.
    /// </summary>
    bool CheckIsArrivedTarget(Vector3 curpos, Vector3 targetpos, Vector3 lastpos)
    {
        Vector3 move = curpos - lastpos;
        float maxdis = (targetpos - lastpos).magnitude;
        float curdis = move.magnitude;
        if (curdis > maxdis || maxdis < 3.0f)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A hunt target is used only for the Hunt type; otherwise the first list entry is used;
    /// otherwise zero. The 2D camera offset is applied in every case, including the zero fallback.
    /// </summary>
    public Vector3 GetTargetPos()
    {
           Vector3 targetwolrdpos = Vector3.zero ;
        if (m_Hunt != null && m_Efx.m_desc.m_EfxType == (int)EfxType.Hunt && m_Efx.m_desc.m_FlySpeed > 0)
        {
            targetwolrdpos = m_Hunt.transform.position;
        }
        else if (m_Efx.m_TargetPosList != null && m_Efx.m_TargetPosList.Count > 0 && m_Efx.m_desc.m_FlySpeed > 0)
        {
            targetwolrdpos = m_Efx.m_TargetPosList[0];
        }

        if (m_Is3d == false)
        {
            Vector3 camerapos = Camera.mainCamera.transform.position;
            camerapos.y = targetwolrdpos.y;
            Vector3 dir = camerapos - targetwolrdpos;
            dir.Normalize();
            targetwolrdpos += m_Width * dir;
        }

        return targetwolrdpos;
    }

    void GetFlyMove(ref Vector3 targetpos)
    {
        if (m_Efx.m_desc.m_FlyType == (int)FlyType.Line)
        {
            GetLineFlyMove(ref targetpos);
        }
        else if (m_Efx.m_desc.m_FlyType == (int)FlyType.Parabola)
        {
            GetParabolaFlyMove(ref targetpos);
        }
    }
    /// <summary>
    /// Step length is FlySpeed / 1000 * m_Speed * deltaTime; FlySpeed 5000, speed 1 and deltaTime
    /// 0.02 give 0.1. When GetNextPos fails, the effect is hidden but still moved to the returned
    /// position.
    /// </summary>
    void GetParabolaFlyMove(ref Vector3 nextpos)
    {
        if (m_InterpAlg != null)
        {
            Vector3 curpos = gameObject.transform.position;
            float move = m_Efx.m_desc.m_FlySpeed / 1000f * m_Efx.m_Speed * Time.deltaTime;
            Vector3 endpos = new Vector3(curpos.x, curpos.y, curpos.z);
            bool isok = m_InterpAlg.GetNextPos(curpos, move, ref endpos);
            if (!isok)
            {
                m_Efx.SetVisable(false);
            }
            nextpos.x = endpos.x;
            nextpos.y = endpos.y;
            nextpos.z = endpos.z;
        }
    }
    /// <summary>
    /// Moves a fixed distance per frame toward the target along the straight line; a zero-length
    /// direction normalizes to zero, so no move happens.
    /// </summary>
    void GetMoveTargetpos(Vector3 curpos, ref Vector3 targetpos)
    {
        Vector3 dir = targetpos - curpos;
        dir.Normalize();
        Vector3 move = dir * Time.deltaTime * (m_Efx.m_desc.m_FlySpeed / 1000f) * m_Efx.m_Speed;
        Vector3 magettarget = curpos + move;
        targetpos = magettarget;
    }
    /// <summary>
    /// The target is fetched again every frame, so a moving hunt target is followed.
    /// </summary>
    void GetLineFlyMove(ref Vector3 targetpos)
    {
        Vector3 curpos = gameObject.transform.position;
        targetpos = GetTargetPos();
        GetMoveTargetpos(curpos, ref targetpos);
    }
    /// <summary>
    /// HitTime is in milliseconds; zero or less turns off the timed hit.
    /// </summary>
    bool CheckBingo()
    {
        if (!m_IsAlreadyHit && m_Efx.m_desc.m_HitTime > 0 && m_CurTimePos > m_Efx.m_desc.m_HitTime / 1000f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tilts the object around z to match its screen-space slope: the angle is asin(height change /
    /// distance) in viewport coordinates, which gives -90 to 90 degrees. A purely horizontal step
    /// keeps the previous angle.
    /// </summary>
    void SetAngle(Vector3 curpos, Vector3 nextpos)
    {
        if (m_Efx.m_desc.m_IsRotAuto && Camera.mainCamera != null)
        {
            Vector3 cursp = Camera.mainCamera.WorldToViewportPoint(curpos);
            cursp.z = 0;
            Vector3 nextsp = Camera.mainCamera.WorldToViewportPoint(nextpos);
            nextsp.z = 0;
            float h = nextsp.y - cursp.y;
            float d = (cursp - nextsp).magnitude;
            if (Mathf.Abs(h) > 0.00001f)
            {
                float a = Mathf.Asin(h / d) * Mathf.Rad2Deg;
                Vector3 newrot = gameObject.transform.localRotation.eulerAngles;
                newrot.z = a;
                Quaternion newyuat = Quaternion.identity;
                newyuat.eulerAngles = newrot;
                gameObject.transform.localRotation = newyuat;
            }
        }
    }

    /// <summary>
    /// Fires every remaining event regardless of its time, then clears the list.
    /// </summary>
    void DoAllEvent()
    {
        foreach (NvEfxEvent evt in m_EfxEventList)
        {
            DoEvent(evt);
        }
        m_EfxEventList.Clear();
    }

    /// <summary>
    /// Each field is optional and applied independently, so one event can set position, scale,
    /// color and spawn an effect, in that order.
    /// </summary>
    private void DoEvent(NvEfxEvent evt)
    {
        if (evt != null)
        {
            if (evt.m_LocalPostion != null)
            {
                DoLocalposEvent(evt.m_LocalPostion.ToVector3());
            }
            if (evt.m_LocalScale != null)
            {
                DoScaleEvent(evt.m_LocalScale.ToVector3());
            }
            if (evt.m_Color != null)
            {
                DoColorEvent(evt.m_Color.ToColor());
            }
            if (evt.m_AddEfx != null)
            {
                DoAddEfxEvent(evt.m_AddEfx);
            }
        }
    }

    void DoLocalposEvent(Vector3 localpos)
    {
        gameObject.transform.localPosition = localpos;
    }

    void DoScaleEvent(Vector3 scale)
    {
        if (m_Efx != null && m_Is3d == true)
        {
            // For 3D effects the scale is multiplied component by component by the owner's scale;
            // for example, (2,2,2) with owner scale (-1,1,1) gives (-2,2,2).
            gameObject.transform.localScale = Vector3.Scale(scale, m_Efx.m_OwnerScale);
        }
        else
        {
            gameObject.transform.localScale = scale;
        }
    }

    void DoColorEvent(Color color)
    {
        PackedSprite[] sps = gameObject.GetComponentsInChildren<PackedSprite>();
        // Only more than one PackedSprite selects sprite tinting; with zero or one, the
        // NvFxInterface children are tinted instead.
        if (sps.Length > 1)
        {
            foreach (PackedSprite sp in sps)
            {
                sp.SetColor(color);
            }
        }
        else
        {
            NvFxInterface[] specils = gameObject.GetComponentsInChildren<NvFxInterface>();
            foreach (NvFxInterface fx in specils)
            {
                fx.SetColor(color);
            }
        }

    }
    /// <summary>
    /// Ids of zero or less are ignored. Attach-type children spawn with no target. Other children
    /// must match the parent's type; otherwise an error is logged and nothing is spawned.
    /// </summary>
    void DoAddEfxEvent(NvEfxEvent.AddEfx efx)
    {
        if (efx != null && efx.m_EfxId > 0)
        {
            NvEfxController efxctr = Singlton.getInstance("NvEfxController") as NvEfxController;
            EfxDesc evtdesc = (Singlton.getInstance("NvEfxController") as NvEfxController).GetEfxDesc(efx.m_EfxId);

            if (evtdesc == null)
            {
                Utility.DebugLogError("Check it  efx desc == null efxid:  " + efx.m_EfxId);
                return;
            }

            List<NvParticle> newefxlist = new List<NvParticle>();
            if (evtdesc.m_EfxType == (int)EfxType.Attach)
            {
                CreatOneEfx(efx.m_EfxId, null, ref newefxlist, evtdesc.m_FlyUpMaxOffSet / 1000f);
            }
            else if (evtdesc.m_EfxType == m_Efx.m_desc.m_EfxType)
            {
                if (evtdesc.m_EfxType == (int)EfxType.Hunt && m_Efx.m_HuntTarget != null)
                {
                    Vector3 curpos = gameObject.transform.position;
                    curpos.y = 0;
                    Vector3 huntpos = m_Efx.m_HuntTarget.transform.position;
                    huntpos.y = 0;
                    float dis = (curpos - huntpos).magnitude;
                    // The arc offset grows with the horizontal distance to the target.
                    // FlyUpMaxOffSet 2000 and a distance of 6 give 2 * 3 = 6.
                    float offset = evtdesc.m_FlyUpMaxOffSet / 1000f * (dis / 2);
                    if (efx.m_AddEfxSizeType == (int)NvEfxEvent.AddEfxSizeType.One)
                    {
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, offset);
                    }
                    else if (efx.m_AddEfxSizeType == (int)NvEfxEvent.AddEfxSizeType.Two)
                    {
                        // Two children curve to opposite sides using +offset and -offset.
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, offset);
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, -offset);
                    }
                    else if (efx.m_AddEfxSizeType == (int)NvEfxEvent.AddEfxSizeType.Three)
                    {
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, offset);
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, -offset);
                        // The third child gets a fixed offset of 5000 instead of one scaled by
                        // distance.
                        CreatOneEfx(efx.m_EfxId, m_Efx.m_HuntTarget, ref newefxlist, 5000f);
                    }
                    else if (efx.m_AddEfxSizeType == (int)NvEfxEvent.AddEfxSizeType.HurtersNum)
                    {
                        if (m_Efx.m_Owner != null)
                        {
                            NvPlayerBattle playerbattle = m_Efx.m_Owner.GetComponent<NvPlayerBattle>();
                            List<GameObject> targets = playerbattle.GetTargets();
                            float newoffset = evtdesc.m_FlyUpMaxOffSet / 1000f;
                            // The offsets step down evenly from newoffset. With an offset of 2 and
                            // 4 targets, the step is 1, giving 2, 1, 0, -1. The owner is skipped,
                            // but it still counts toward the step size.
                            float splite = newoffset / (targets.Count / 2f);
                            foreach (GameObject mgame in targets)
                            {
                                if (mgame != m_Efx.m_Owner)
                                {
                                    CreatOneEfx(efx.m_EfxId, mgame, ref newefxlist, newoffset);
                                    newoffset -= splite;
                                }
                            }
                        }
                    }
                }
                else if (evtdesc.m_EfxType == (int)EfxType.WorldPosList ||
                 evtdesc.m_EfxType == (int)EfxType.OneBoxPosMoveList ||
                 evtdesc.m_EfxType == (int)EfxType.BoxMoveList)
                {
                    // Position-list types spawn a single child at 0.5 that is handed this effect's
                    // target list.
                    NvParticle childEfx = efxctr.CreateEfx(efx.m_EfxId, gameObject, null, m_Efx.m_IsMirror, 0.5f, m_Efx.m_Speed);
                    if (childEfx != null)
                    {
                        childEfx.m_TargetPosList = m_Efx.m_TargetPosList;
                        newefxlist.Add(childEfx);
                    }
                }
            }
            else
            {
                Utility.DebugLogError("Check it ! Efx Event add efx type:  " + evtdesc.m_EfxType + " parent efx type:  " + m_Efx.m_desc.m_EfxType);
            }
            // New children are registered with the owner's character view as well as with this
            // listener.
            if (m_Efx.m_Owner != null)
            {
                NvCharacterView charview = m_Efx.m_Owner.transform.root.GetComponent<NvCharacterView>();
                if (charview != null)
                {
                    foreach (NvParticle newefx in newefxlist)
                    {
                        charview.AddParticle(newefx);
                    }
                }
            }
            foreach (NvParticle newefx in newefxlist)
            {
                m_ChildrenEfx.Add(newefx);
            }
        }
    }

    /// <summary>
    /// Packs the arc offset so that it reaches OnCreateOneEfxOk as para[0].
    /// </summary>
    OnCreateOk GetCreateOneEfxOnOk(float tmp)
    {
        object[] objects = new object[1];
        objects[0] = tmp;
        OnCreateOk createoneok = new OnCreateOk(OnCreateOneEfxOk, this, objects);
        return createoneok;
    }

    void CreatOneEfx(int newefxid, GameObject Hunter, ref List<NvParticle> newefxlist, float maxoffset)
    {
        EfxDesc evtdesc = efxctr.GetEfxDesc(newefxid);
        OnCreateOk createoneok = GetCreateOneEfxOnOk(maxoffset);
        NvParticle childEfx = efxctr.CreateEfx(newefxid, gameObject, Hunter, m_Efx.m_IsMirror, 0.5f, m_Efx.m_Speed, createoneok);
        newefxlist.Add(childEfx);
    }

    /// <summary>
    /// Runs when a child finishes creating. A parabola child with m_Hurt set gets the packed offset
    /// as its arc height (modefy of 1 leaves it unchanged), and every child gets this effect's
    /// target list.
    /// </summary>
    public void OnCreateOneEfxOk(NvParticle particle, object[] para)
    {
        if (para.Length > 0 && particle != null)
        {
            if (particle.m_desc.m_FlyType == (int)FlyType.Parabola && particle.m_Hurt != null)
            {
                NvParticleListener listener = particle.m_Obj.GetComponent<NvParticleListener>();
                if (listener != null)
                {
                    float modefy = 1;
                    float startflydis = (float)para[0];
                    float dis = startflydis * modefy;
                    listener.SetFlyMaxDis(dis);
                }
            }
            particle.m_TargetPosList = m_Efx.m_TargetPosList;
        }
    }

    /// <summary>
    /// An event is due once the elapsed seconds strictly exceed its millisecond time / 1000; a time
    /// of 0 fires on the first Update.
    /// </summary>
    List<NvEfxEvent> GetDoEvent()
    {
        List<NvEfxEvent> doevtlist = new List<NvEfxEvent>();
        if (m_EfxEventList != null && m_EfxEventList.Count > 0)
        {
            foreach (NvEfxEvent evt in m_EfxEventList)
            {
                if (m_CurTimePos > evt.m_Time / 1000f)
                {
                    doevtlist.Add(evt);
                }
            }
        }
        return doevtlist;
    }

    /// <summary>
    /// Rebuilds the arc at once from the current position, so m_Efx.m_Obj must exist when this is
    /// called.
    /// </summary>
    public void SetFlyMaxDis(float mFlyadis)
    {
        m_FlyMaxDis = mFlyadis;
        SetInterpAlg();
    }

    /// <summary>
    /// Resets timing and hit state, copies the description's events, and takes the parent, hunt
    /// target and rotation from the particle.
    /// </summary>
    public void Init(float width, NvParticle Efx, Vector3 InitLocalPostion)
    {
        m_Width = width;
        m_Efx = Efx;
        m_CurTimePos = 0;
        m_IsAlreadyHit = false;
        m_LastPostion = gameObject.transform.position;
        m_FlyMaxDis = m_Efx.m_desc.m_FlyUpMaxOffSet / 1000f;
        if (m_Efx.m_desc.m_EventList != null && m_Efx.m_desc.m_EventList.Count > 0)
        {
            foreach (NvEfxEvent evt in m_Efx.m_desc.m_EventList)
            {
                m_EfxEventList.Add(evt);
            }
        }
        if (Efx != null && m_Efx.m_Obj != null)
        {
            m_Parent = Efx.m_Parent;
            m_Hunt = Efx.m_HuntTarget;
            m_LocalRot = m_Efx.m_Obj.transform.localRotation;
            m_LocalPosition = InitLocalPostion;
            // A negative x scale marks a mirrored object, so the x offset is negated; for example,
            // (1,2,0) becomes (-1,2,0).
            m_LocalPosition.x = m_LocalPosition.x * (m_Efx.m_Obj.transform.localScale.x > 0 ? 1 : -1);
            if (m_Efx.m_TargetPosList != null && m_Efx.m_TargetPosList.Count > 0)
            {
                // The first target position is dropped before the flight starts.
                m_Efx.m_TargetPosList.Remove(m_Efx.m_TargetPosList[0]);
            }
        }

        // The arc is built here only for a parabola with positive speed and offset; otherwise
        // m_InterpAlg stays null until SetFlyMaxDis or the next leg.
        if (m_Efx.m_desc.m_FlySpeed > 0 && m_Efx.m_desc.m_FlyType == (int)FlyType.Parabola && m_Efx.m_desc.m_FlyUpMaxOffSet > 0)
        {
            SetInterpAlg();
        }
        m_IsWaitForSetFps = true;
    }

    void SetFps()
    {
        if (m_Sprite != null)
        {
            m_Sprite.PlayAnim(m_Sprite.defaultAnim);
            // The frame rate scales with playback speed; 30 fps at speed 1.5 gives 45.
            m_Sprite.SetFramerate(m_Efx.m_DefaultFps * m_Efx.m_Speed);
        }
        else if (m_fx != null)
        {
            m_fx.SetSpeed(m_Efx.m_Speed);
        }
        else
        {
            Utility.DebugLogError("==>>sprite==null!!!  ");
        }
    }

    /// <summary>
    /// The arc runs from the object's current position to the current target, so it is recomputed
    /// for each new leg.
    /// </summary>
    void SetInterpAlg()
    {
        Vector3 start = m_Efx.m_Obj.transform.position;
        Vector3 end = GetTargetPos();
        m_InterpAlg = new NvCircleAlgorithm(start, end, m_FlyMaxDis);
    }
    /// <summary>
    /// The object is deactivated first. A hit is then reported if the description does not finish
    /// by itself and none was reported. Remaining events are flushed before children are deleted,
    /// so children spawned by the flush are removed too.
    /// </summary>
    public void DoEfxOver()
    {
        gameObject.active = false;
        if (!m_Efx.m_desc.IsFinishMySelf() && !m_IsAlreadyHit)
        {
            Bingo(false);
        }
        DoAllEvent();
        OnCreateOk createoneok = GetCreateOneEfxOnOk(0);
        m_Efx.unregisterCreateCallBack(createoneok);
        foreach (NvParticle newefx in m_ChildrenEfx)
        {
            newefx.DeletEfx(null);
        }
        m_ChildrenEfx.Clear();
        m_CameraEfxHandle.DoHandler( NvCamerEfxHandle.CameraEfxHandleType.Over );
        if (m_Efx.m_Owner != null)
        {
            NvCharacterView charview = m_Efx.m_Owner.transform.root.GetComponent<NvCharacterView>();
            if (charview != null)
            {
                charview.RemoveParticle(m_Efx);
            }
        }
    }
    /// <summary>
    /// The hit flag is set before the controller call; m_Efx is passed by ref, so the controller
    /// can replace it.
    /// </summary>
    void Bingo(bool isDeletimm)
    {
        m_IsAlreadyHit = true;
        efxctr.OnEfxBingo(ref m_Efx, isDeletimm);
    }
    /// <summary>
    /// Non-null children are copied first, so m_ChildrenEfx can change during the deletions
    /// (RemoveChildrenEfx removes from it) without breaking the loop. The controller's RemoveUser
    /// is called only when children existed.
    /// </summary>
    void OnDestroy()
    {
        if (m_ChildrenEfx.Count > 0)
        {
            List<NvParticle> tmplist = new List<NvParticle>();
            foreach (NvParticle newefx in m_ChildrenEfx)
            {
                if (newefx != null)
                {
                    tmplist.Add(newefx);
                }
            }
            foreach (NvParticle newefx in tmplist)
            {
                if (newefx != null)
                {
                    newefx.DeletEfx(null);
                }
            }
            m_ChildrenEfx.Clear();
            if( efxctr != null )
            {
                efxctr.RemoveUser( gameObject );
            }
        }
    }
    public void RemoveChildrenEfx(NvParticle efx)
    {
        Utility.DebugLog("RemoveChildrenEfx parent: " + gameObject.name + " childname: " + efx.m_Obj.name);
        m_ChildrenEfx.Remove(efx);
    }

    void CheckIsEfxFinish()
    {
    }
}
