/*
 * Holds one effect instance as an entry in a cache. It stores the descriptor, the loaded resource
 * and its instantiated object, owner and target links, and callbacks waiting for creation.
 * OnLoaded instantiates the resource under the effect node, records the resource's transform,
 * starts the sprite's default animation and leaves the object inactive. Create reapplies that
 * transform, lets NvEfxController mirror, position and parent the object, attaches an
 * NvParticleListener, activates the object and fires the pending create callbacks. When the effect
 * ends, DeletEfx or DeletEfxInterface notifies the listener, marks the entry unused and drops the
 * callbacks, while DestroyEfx releases all references and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
//the entity about effect and effect's player
public class NvParticle 
{
    public int m_EfxId;
    public EfxDesc m_desc;

    public GameObject m_Res;

    public GameObject m_Owner;
    public GameObject m_Hurt;

    public GameObject m_Obj;
    public float m_OffSet;
    public float m_Speed = 1.0f;
    /// <summary>
    /// Starts at 15 and is replaced in OnLoaded by the sprite's own fps.
    /// </summary>
    public float m_DefaultFps = 15.0f;
    public GameObject m_Parent;
    public GameObject m_HuntTarget;
    public List<Vector3> m_TargetPosList= new List<Vector3>();//now should be save target module info!! 

    public bool m_IsMirror;
    /// <summary>
    /// Cleared when the effect finishes, in DeletEfxinternal.
    /// </summary>
    public bool m_IsUsed;

    public Vector3 m_OwnerScale = Vector3.one;
    /// <summary>
    /// These hold the resource transform captured in OnLoaded and are reapplied by ResetTrans on
    /// each Create; the scale is zero until SetInitTrans runs.
    /// </summary>
    Vector3 m_LocalPostion = Vector3.zero;
    Quaternion m_Rot = Quaternion.identity;
    Vector3 m_LocalScale = Vector3.zero;

    public NvParticleListener m_Listener;

    /// <summary>
    /// Keyed by the callback itself, so registering the same callback twice keeps a single entry.
    /// </summary>
    Dictionary<OnCreateOk, OnCreateOk> m_EvtOnCreate = new Dictionary<OnCreateOk, OnCreateOk>();//like battleMgr and so on
    NvEfxController m_EfxCtr;

    public NvParticle()
    {
        m_EfxCtr = (NvEfxController)Singlton.getInstance("NvEfxController");
        m_EvtOnCreate.Clear();
    }

    /// <summary>
    /// Passing true includes inactive children, so hidden parts also move to the new layer.
    /// </summary>
    public void SetLayer(string layername)
    { 
        if (m_Obj!=null)
        {
            Transform[] childlist = m_Obj.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in childlist)
            { 
                child.gameObject.layer = LayerMask.NameToLayer(layername);
            }
        }
    }

    public string GetLayer()
    { 
        // Reads the layer of the source resource, not of the instance in m_Obj.
        return LayerMask.LayerToName(m_Res.layer);
    }

    /// <summary>
    /// Applies the saved values as world position, world rotation and local scale.
    /// </summary>
    public void ResetTrans()
    {
        m_Obj.transform.position = m_LocalPostion;
        m_Obj.transform.rotation = m_Rot;
        m_Obj.transform.localScale = m_LocalScale;
    }

    public void SetInitTrans(Vector3 p,Quaternion q, Vector3 s)
    { 
        m_LocalPostion = p;
        m_Rot = q;
        m_LocalScale = s;
    }

    public void registerCreateCallBack(OnCreateOk callback)
    {
        if (callback != null)
        {
            m_EvtOnCreate[callback] = callback;
        }
    }

    public void unregisterCreateCallBack(OnCreateOk callback)
    {
        if (m_EvtOnCreate.ContainsKey(callback))
        {
            m_EvtOnCreate.Remove(callback);
        }
    }

    /// <summary>
    /// True only when the first TextureAnim of the first PackedSprite found under the object has
    /// loopCycles above 0. No object or no sprite gives false.
    /// </summary>
    public bool IsLoop()
    {
        if (m_Obj != null)
        {
            PackedSprite sprite = m_Obj.GetComponentInChildren<PackedSprite>();
            if (sprite != null)
            {
                TextureAnim[] anims = sprite.textureAnimations;
                if (anims != null && anims.Length > 0 && anims[0].loopCycles > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetAlpha(float alpha)
    {
        if (m_Obj != null)
        {
            Renderer render = m_Obj.GetComponent<Renderer>();
            // Only alpha changes; the red, green and blue parts are copied from the current
            // material color.
            render.material.color = new Color(render.material.color.r, render.material.color.g, render.material.color.b, alpha);
        }
    }

    /// <summary>
    /// Every child renderer is toggled. For 3D effects the whole object is also activated or
    /// deactivated, and a missing object is logged and pauses the editor through Debug.Break.
    /// </summary>
    public void SetVisable(bool Isvisable)
    {
        if (m_Obj != null)
        {
            Renderer[] rendlist = m_Obj.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rendlist)
            {
                rend.enabled = Isvisable;
            }
        }

        if (m_desc.m_Is3dEfx)
        {
            if (m_Obj != null)
            {
                m_Obj.SetActive(Isvisable);
            }
            else
            {
                Utility.DebugLogError("========= patical error!!!! :" + m_desc.m_ResName);

                Debug.Break();
            }
        }
    }

    //caution!!! in order to do a new effect for battle, we use cache list to restore effect and so on. this function only can be
    //call where the  effect is destroyed!!
    public void DestroyEfx()
    {
        m_Owner = null;
        m_Parent = null;
        m_HuntTarget = null;
        m_TargetPosList.Clear();
        m_Res = null;
        if (m_Obj != null)
        {
            // m_IsUsed and the create callbacks are not touched here.
            GameObject.Destroy(m_Obj);
        }
        m_Obj = null;
    }

    /// <summary>
    /// The argument is ignored; both this and DeletEfxInterface run the same shared cleanup.
    /// </summary>
    public void DeletEfx(SpriteBase sprite)
    {
        DeletEfxinternal();
    }
    public void DeletEfxInterface(NvFxInterface fx)
    {
        DeletEfxinternal();
    }

    void DeletEfxinternal()
    {
        if (m_Listener != null)
        {
            m_Listener.DoEfxOver();
        }

        m_IsUsed = false;
        m_EvtOnCreate.Clear();
    }

    /// <summary>
    /// Requires the resource named by m_desc.m_ResName to be loaded already. The efx id is appended
    /// to the instance name, and the object stays inactive until Create.
    /// </summary>
    public void OnLoaded()
    {
        m_Res = m_EfxCtr.GetResAlreadyLoaded(m_desc.m_ResName);

        m_Obj = m_EfxCtr.GetInstantiateRes(m_Res);
        m_Obj.transform.parent = m_EfxCtr.GetEfxNode().transform;
        m_Obj.name += m_desc.m_EfxId.ToString();

        SetInitTrans(m_Res.transform.localPosition, m_Res.transform.rotation, m_Res.transform.localScale);

        SpriteBase sprite = m_Obj.GetComponent<SpriteBase>();
        if (sprite != null)
        {
            sprite.PlayAnim (sprite.defaultAnim);
            m_DefaultFps = sprite.GetFps();
        }
        else
        {
            Utility.DebugLogError("==>> basesprite == null!! ");
        }

        m_Obj.SetActive(false);
    }

    /// <summary>
    /// The efxid argument is not used. ResetTrans runs first, so a reused cached object starts
    /// again from the resource transform before it is mirrored and positioned.
    /// </summary>
    public void Create(int efxid)
    {
        ResetTrans();
        m_EfxCtr.DoEfxChildrenMirror(ref m_Obj, m_IsMirror);
        // A local copy is needed because the controller takes the effect by ref, and this cannot
        // be passed by ref in a class.
        NvParticle playerefx = this;
        Vector3 postion = m_EfxCtr.GetEfxPos(ref playerefx, m_Owner);
        m_EfxCtr.SetTransform(ref playerefx,postion, m_IsMirror, m_OffSet);
        m_EfxCtr.SetParentHunterandOwner(ref playerefx, m_Owner, m_Hurt);
        m_EfxCtr.SetTargetPostionList(ref playerefx);

        
        if (m_desc.m_CameEfx!=null)
        {
            Utility.DebugLogError("===========>  effectinfo.m_CameEfx!!!");
            m_EfxCtr.m_CameraEfxCtr.SetCameraEfx(this);
        }

        // An existing listener is reused, and its camera effect handle is cleared before Init.
        NvParticleListener listen = m_Obj.GetComponent<NvParticleListener>();
        if (listen == null)
        {
            listen = m_Obj.AddComponent<NvParticleListener>();
        }
        else
        {
            //clear memory!!! if not  clear, will cause camera shake some time
            listen.m_CameraEfxHandle.ClearHandle();
        }

        if (listen != null)
        {
            listen.Init(m_OffSet, this, m_Res.transform.localPosition);
        }
        m_Listener = listen;

        m_Obj.SetActive(true);

        // Callbacks fire only after activation. Those whose _Listener is null are skipped but
        // still removed by Clear, so each registration fires at most once.
        if (m_EvtOnCreate.Count > 0)
        {
            foreach (OnCreateOk func in m_EvtOnCreate.Keys)
            {
                if (func._Listener != null)
                {
                    func._CallBack(this, func._ParaList);
                }
            }

            m_EvtOnCreate.Clear();
        }
    }


    /// <summary>
    /// Treats any object carrying an NvFxInterface component as a 3D effect; null gives false.
    /// </summary>
    public static bool Is3dPaticle(GameObject obj)
    { 
        if (obj != null )
        {
            if (obj.GetComponent<NvFxInterface>() != null)
            {
                return true;
            }
        }
        return false;
    }
};
