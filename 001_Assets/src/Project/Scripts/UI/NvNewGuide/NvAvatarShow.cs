/*
 * Builds a 3D avatar display inside an NGUI viewport: a viewport root prefab, a background prefab,
 * a cover prefab, and a character model with an optional looping rank effect. Setup runs as a
 * chain of timer ticks and async instantiations: RealCreate, InitAvatarBackgroundPrefab,
 * InitAfterAvatarBackgroundPrefab, the cover load, InitAvatarConverPrefab, and finally a timer
 * that marks creation done and fires the queued callbacks. m_IsCreating stops a second chain from
 * starting while one is running, and callers that arrive meanwhile are only queued.
 * OnSetAvatarAttr uses mViewportCam, so CreateAvatar belongs after the show has been created.
 * setVisible and LateUpdate keep the background, cover and avatar in step with visibility, the
 * viewport centre and this object's scale.
 */
using System;
using UnityEngine;

public class NvAvatarShow : NvUIStatic
{
    private Camera mViewportCam;
    private Transform mViewportLeftTop;
    private Transform mViewportRightBottom;
    public Transform TrTopLeft;
    public Transform TrBottomRight;
    public GameObject mAvatarViewportPrefab;
    private NvGameUIManager mGameMgr;
    private NvCharacterController mCharaAvatarCtrler;
    private NvCharacterView mAvatar;
    private GameObject mAvatarShowRoot;
    private Transform mAvatarBackgroundTr;
    private Transform mAvatarConverTr;
    private Transform mAvatarTr;
    private NvUIBase mAvatarBGScript;
    private NvUIBase mAvatarConverScript;
    private GameObject mAvatarBG;
    private GameObject mAvatarConver;
    private GameObject mAvatarBackgroundPrefab;
    private GameObject mAvatarConverPrefab;
    private Camera mAvatarBGCam;
    /// <summary>
    /// Added to the root's position to give the avatar's local position in OnSetAvatarAttr. With
    /// the root at the origin the avatar lands at (0, -0.85, 12). The rotation offset is applied as
    /// Euler angles.
    /// </summary>
    public Vector3 mAvatarPositionOffset = new Vector3(0, -0.85f, 12);
    public Vector3 mAvatarRotationOffset = new Vector3(0, 150, 0);
    /// <summary>
    /// Scale computed by GetBeatuyScale, kept separately so LateUpdate can multiply it by this
    /// object's x scale without compounding.
    /// </summary>
    private Vector3 mActualScale = Vector3.one;
    /// <summary>
    /// Last local scale seen by LateUpdate. Scale is pushed to the children only when the current
    /// scale differs from this value.
    /// </summary>
    private Vector3 mScale = Vector3.one;
    public string mAvatarBackgroundPrefabName = string.Empty;
    public string mAvatarConverPrefabName = string.Empty;
    private NvTimerController m_TimerCtr;
    [HideInInspector]
    public bool m_IsrealCreated = false;
    /// <summary>
    /// Uniform factor for the rank effect, multiplied component-wise with the appearance's attach
    /// scale.
    /// </summary>
    private readonly float fxScale = 0.175f;
    /// <summary>
    /// -1 means no rank effect. Any other value picks a path through a clamped index and also tags
    /// the asset load.
    /// </summary>
    private int efxRank;
    /// <summary>
    /// Indexed by the rank clamped to 0..5, so rank 9 uses the last entry and rank -3 would use the
    /// first.
    /// </summary>
    private readonly string[] rankEffectPath = new string[]
    {
        "Combat Prefabs/Particle/Test/ninjia_lv1",
        "Combat Prefabs/Particle/Test/ninjia_lv2",
        "Combat Prefabs/Particle/Test/ninjia_lv3",
        "Combat Prefabs/Particle/Test/ninjia_lv4",
        "Combat Prefabs/Particle/Test/ninjia_lv5",
        "Combat Prefabs/Particle/Test/ninjia_lv6",
    };
    private GameObject fxObj;
    /// <summary>
    /// Raised once the avatar is ready: after the async character load, or at once when
    /// CreateAvatar is called again with the same character id.
    /// </summary>
    public event OnElementTriggered eventOnAvatarLoaded;

    private bool m_IsInit;
    private bool m_IsCreating;
    private int waittoinitobjnum;
    /// <summary>
    /// Midpoint of the viewport corners with z zeroed, computed during background setup and reused
    /// when placing the cover.
    /// </summary>
    private Vector3 center = Vector3.zero;
    /// <summary>
    /// Requested visibility, remembered so that a cover finishing its load later can apply it.
    /// </summary>
    public bool m_Avatarvis = false;

    /// <summary>
    /// Callbacks queued by CreateAvatarShow. The whole list is fired with null and then cleared,
    /// either immediately if already created or at the end of the creation chain.
    /// </summary>
    private event Utility.InstCallBack evtOnInitAvatarShow;
    public NvUIBase AvatarBGScript
    {
        get
        {
            return mAvatarBGScript;
        }
    }

    public NvUIBase AvatarConverScript
    {
        get
        {
            return mAvatarConverScript;
        }
    }

    public bool m_IsCreated
    {
        get
        {
            return m_IsrealCreated;
        }
        set
        {
            m_IsrealCreated = value;
        }
    }

    /// <summary>
    /// Runs Init only once. RealCreate repeats the same guard, so creation also works if it is
    /// called before Awake.
    /// </summary>
    protected override void AwakeImpl()
    {
        if (!m_IsInit)
        {
            Init();
        }
    }

    private void Init()
    {
        m_IsInit = true;
        m_IsCreated = false;

        mCharaAvatarCtrler = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        mGameMgr = Singlton.getInstance("NvGameUIManager") as NvGameUIManager;

        m_TimerCtr = Singlton.getInstance("NvTimerController") as NvTimerController;
    }

    public bool IsCreatOk()
    {
        return m_IsCreated;
    }

    public void CreateAvatarShow(Utility.InstCallBack callback)
    {
        RealCreate(callback);
    }

    /// <summary>
    /// Adding the callback first ensures it fires exactly once: now if creation is done, or later
    /// when the running or new chain completes.
    /// </summary>
    private void RealCreate(Utility.InstCallBack callback)
    {
        if (!m_IsInit)
        {
            Init();
        }

        evtOnInitAvatarShow += callback;

        if (m_IsCreated)
        {
            evtOnInitAvatarShow(null);
            evtOnInitAvatarShow = null;
            return;
        }

        // While a chain is in flight, a further call only queues its callback.
        if (!m_IsCreating)
        {
            m_IsCreating = true;
            GameObject obj = null;
            NvConstructionAtlasHolder holder = Singlton.getInstance("NvConstructionAtlasHolder") as NvConstructionAtlasHolder;
            bool newflag = false;
            // Without a viewport prefab, obj stays null and newflag stays false, so background
            // setup starts immediately with no camera panels located.
            if (mAvatarViewportPrefab != null)
            {
                // A root kept by Clear(false) is reused instead of instantiating another copy.
                if (mAvatarShowRoot == null)
                {
                    obj = Utility.Instantiate(mAvatarViewportPrefab) as GameObject;
                    newflag = true;
                }
                else
                {
                    obj = mAvatarShowRoot;
                }


                if (obj != null)
                {
                    obj.name = mAvatarViewportPrefab.name;
                    obj.transform.position = gameObject.transform.root.position;
                    obj.transform.localRotation = Quaternion.identity;
                    obj.transform.localScale = Vector3.one;

                    // These child paths must exist in the viewport prefab, because their
                    // components are fetched without null checks.
                    mAvatarTr = obj.transform.FindChild("Camera (Avatar)");
                    UIViewport viewport = mAvatarTr.GetComponent<UIViewport>();
                    viewport.sourceCamera = gameObject.transform.root.GetComponentInChildren<Camera>();
                    viewport.topLeft = TrTopLeft;
                    viewport.bottomRight = TrBottomRight;

                    mViewportCam = mAvatarTr.GetComponent<Camera>();
                    // The avatar camera stays off until setVisible or SetAvatarVisible enables it.
                    mViewportCam.enabled = false;
                    mAvatarBGCam = obj.transform.FindChild("UIAvatarCamera/Camera (Avatar Background)").GetComponent<Camera>();

                    mAvatarBackgroundTr = obj.transform.FindChild("UIAvatarCamera/Camera (Avatar Background)/Anchor/Panel");
                    mAvatarConverTr = obj.transform.FindChild("UIAvatarCamera/Camera (Avatar Conver)/Anchor/Panel");
                    mAvatarShowRoot = obj;
                }
            }

            // A newly instantiated root waits one 0.01 s timer tick before background setup, while
            // a reused root continues straight away.
            if (newflag)
            {
                m_TimerCtr.SetTimer(this as NvTimerListener, new NvTimerController.OnCallBack(InitAvatarBackgroundPrefab), null, 0.01f);
            }
            else
            {
                InitAvatarBackgroundPrefab(null);
            }

        }
    }

    /// <summary>
    /// The corner transforms are stored here for LateUpdate. An empty background name skips the
    /// background and goes straight on to the cover.
    /// </summary>
    private void InitAvatarBackgroundPrefab(object arg)
    {
        mViewportLeftTop = TrTopLeft;
        mViewportRightBottom = TrBottomRight;
        bool needres = false;
        if (mAvatarBackgroundPrefabName != string.Empty)
        {
            if (mAvatarBackgroundPrefab == null)
            {
                // needres is true only when the prefab was loaded in this call, and in that case
                // instantiation is deferred by one timer tick.
                needres = true;
                mAvatarBackgroundPrefab = Resources.Load(mAvatarBackgroundPrefabName) as GameObject;
            }
            if (needres)
            {
                m_TimerCtr.SetTimer(this as NvTimerListener, new NvTimerController.OnCallBack((object resobj) =>
                {
                    // If Resources.Load returned null, nothing further runs: no cover is made, the
                    // queued callbacks never fire, and m_IsCreating stays true.
                    if (mAvatarBackgroundPrefab != null)
                    {
                        
                            // An existing background instance is reparented and reset rather than
                            // instantiated again.
                            if (mAvatarBG == null)
                            {
                                Utility.InstantiateAsyn(mAvatarBackgroundPrefab, new Utility.InstCallBack((UnityEngine.Object realobj) =>
                                {
                                    InitAfterAvatarBackgroundPrefab(realobj);
                                }));
                              
                            }
                            else
                            {
                                InitAfterAvatarBackgroundPrefab(mAvatarBG);
                            }
                        
                        
                    }
                }), null, 0.01f);
            }
            else
            {
                if (mAvatarBackgroundPrefab != null)
                {
                   
                        if (mAvatarBG == null)
                        {
                            Utility.InstantiateAsyn(mAvatarBackgroundPrefab, new Utility.InstCallBack((UnityEngine.Object realobj) =>
                            {
                                InitAfterAvatarBackgroundPrefab(realobj);
                            }));
                           
                        }
                        else
                        {
                            InitAfterAvatarBackgroundPrefab(mAvatarBG);
                        }
                    

                }

            }

        }
        else
        {
            InitAfterAvatarBackgroundPrefab(null);
        }
    }

    /// <summary>
    /// realobj2 is null when no background is configured, and then only the cover steps run.
    /// </summary>
    private void InitAfterAvatarBackgroundPrefab(object realobj2)
    {
        if (realobj2 != null)
        {
            // Example: corners at (-1,3,5) and (3,1,5) sum to (2,4,10). Halving gives (1,2,5), and
            // zeroing z gives (1,2,0).
            center = Utility.CalcuateWorldPosition(TrTopLeft) + Utility.CalcuateWorldPosition(TrBottomRight);
            center /= 2;
            center.z = 0;

            GameObject obj = realobj2 as GameObject;
            obj.name = mAvatarBackgroundPrefab.name;
            obj.transform.parent = mAvatarBackgroundTr;
            // When an NvTransitionForward component is present it receives the position; otherwise
            // the local position is set directly.
            NvTransitionForward tran = obj.GetComponent<NvTransitionForward>();
            if(tran != null)
            {
                tran.Position = center;
            }
            else
            {
                obj.transform.localPosition = center;
            }
            
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            Utility.SetLayer(obj, LayerMask.NameToLayer("Avatar3DBackgroundLayer"), true);
            Utility.SetAnchorCamera(obj);
            mAvatarBGScript = obj.GetComponent<NvUIBase>();
            // The background stays hidden until the cover is ready. InitAvatarConverPrefab then
            // applies m_Avatarvis to both.
            mAvatarBGScript.setVisible(false);
            mAvatarBG = obj;
        }
        if (mAvatarConverPrefab == null)
        {
          mAvatarConverPrefab = Resources.Load(mAvatarConverPrefabName) as GameObject;
        }
        // The cover is resolved on the next timer tick. If its prefab failed to load, the chain
        // ends here without marking creation done.
        m_TimerCtr.SetTimer(this as NvTimerListener, new NvTimerController.OnCallBack(newobj =>
        {
            if (mAvatarConverPrefab != null)
            {
                NvConstructionAtlasHolder holder = Singlton.getInstance("NvConstructionAtlasHolder") as NvConstructionAtlasHolder;
                // A cached instance from the atlas holder, looked up by the path GetPrefabName
                // returns, takes priority over the existing or a new instance.
                GameObject obj1 = holder.GetPerfab(GetPrefabName(mAvatarConverPrefab));

                if (obj1 == null)
                {
                    if (mAvatarConver == null)
                    {
                        Utility.InstantiateAsyn(mAvatarConverPrefab, InitAfterAvatarConverPrefab);
                    }
                    else
                    {
                        InitAfterAvatarConverPrefab(mAvatarConver);
                    }
                }
                else
                {
                    InitAfterAvatarConverPrefab(obj1);
                }
            }
        }), null, 0.01f);
    }

    private void InitAfterAvatarConverPrefab(UnityEngine.Object realobj3)
    {
        GameObject obj1 = (GameObject)realobj3;
        obj1.name = mAvatarConverPrefab.name;

        InitAvatarConverPrefab(obj1, center);
    }

    /// <summary>
    /// Places the cover the same way the background is placed, but on the cover layer, and then
    /// applies the remembered visibility to both.
    /// </summary>
    private void InitAvatarConverPrefab(GameObject obj, Vector3 center)
    {

        obj.transform.parent = mAvatarConverTr;
        NvTransitionForward tran = obj.GetComponent<NvTransitionForward>();
        if (tran != null)
        {
            tran.Position = center;
        }
        else
        {
            obj.transform.localPosition = center;
        }
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        Utility.SetLayer(obj, LayerMask.NameToLayer("Avatar3DConverLayer"), true);
        Utility.SetAnchorCamera(obj);
        mAvatarConverScript = obj.GetComponent<NvUIBase>();
        mAvatarConver = obj;
        mAvatarConverScript.setVisible(m_Avatarvis);
        if (AvatarBGScript != null)
            AvatarBGScript.setVisible(m_Avatarvis);

        SetAvatarCoverUICameraEnable(m_Avatarvis);
        // The cover panel is scaled by the screen ratio after the cover is attached.
        mAvatarConverTr.localScale = Utility.GetScreenRatio();

        // IsCreatOk reports false until this 0.1 s timer runs. Only then do the flags flip and the
        // queued callbacks fire.
        m_TimerCtr.SetTimer(this as NvTimerListener, new NvTimerController.OnCallBack((object arg) =>
        {
            m_IsCreating = false;
            m_IsCreated = true;
            if (evtOnInitAvatarShow != null)
            {
                evtOnInitAvatarShow(null);
                evtOnInitAvatarShow = null;
            }
        }), null, 0.1f);

    }

    /// <summary>
    /// Only ever enables: hiding returns early and leaves the cover's UICamera as it is. Matching
    /// is by the object name of active cameras.
    /// </summary>
    private void SetAvatarCoverUICameraEnable(bool isvis)
    {
        if (!isvis)
        {
            return;
        }
        Camera[] cameraList = NGUITools.FindActive<Camera>();
        for (int i = 0; i < cameraList.Length; i++)
        {
            UICamera uiCamera = cameraList[i].GetComponent<UICamera>();
            if (uiCamera != null && uiCamera.gameObject.name == "Camera (Avatar Conver)")
            {
                uiCamera.enabled = true;
            }
        }
    }

    /// <summary>
    /// Maps a prefab name to its resource path by substring. "CardPetConver" does not contain
    /// "CardConver", so the two tests cannot overlap. Any other name yields an empty string.
    /// </summary>
    public string GetPrefabName(GameObject obj)
    {
        if (obj.name.Contains("CardConver"))
        {
            return "UI Prefabs/Prefabs/CardProtrait/CardConver";
        }
        else if (obj.name.Contains("CardPetConver"))
        {
            return "UI Prefabs/Prefabs/CardProtrait/CardPetConver";
        }

        return string.Empty;
    }

    /// <summary>
    /// A new character id hides the previous model, without destroying it, and starts an async load
    /// that ends in OnSetAvatarAttr. The same id replays the intro motion and raises the loaded
    /// event at once, ignoring app_id and rank.
    /// </summary>
    public void CreateAvatar(int chara_id, int app_id = 1, int rank = -1)
    {
        if (mAvatar == null || mAvatar.m_CharId != chara_id)
        {
            if (mAvatar != null)
            {
                mAvatar.SetVisable(false);
            }

            NvAvatarCreatedEventItem callback = new NvAvatarCreatedEventItem(OnSetAvatarAttr, true);
            GameObject obj = mCharaAvatarCtrler.CreateCardCharacter(chara_id, app_id, callback);
            obj.name = "Chara3DAvatarShow(" + chara_id + ")";
            mAvatar = obj.GetComponent<NvCharacterView>();

            obj.transform.position = gameObject.transform.root.position;
            // The rank is stored for OnSetAvatarAttr. Any effect from the previous character is
            // destroyed now.
            efxRank = rank;
            if (fxObj != null)
                Destroy(fxObj);

        }
        else
        {
            mAvatar.StopMotion();
            mAvatar.PlayMotion(1001, WrapMode.Once, 1.0f);
            mAvatar.EvtOnAnimEnd -= OnPlayerCommonMotion;
            mAvatar.EvtOnAnimEnd += OnPlayerCommonMotion;
            if (eventOnAvatarLoaded != null)
            {
                eventOnAvatarLoaded(this, null);
            }
        }
    }

    /// <summary>
    /// Resetting m_IsCreated makes the next CreateAvatarShow rebuild the show. Without destroyRoot
    /// the root survives and RealCreate reuses it.
    /// </summary>
    public void Clear(bool destroyRoot = false)
    {
        
        if (destroyRoot)
        {
            Utility.DebugLogWarning("Clear!!!! ", null, false);
        }
        if (mAvatar != null)
        {
            mCharaAvatarCtrler.DestroyCharacter(mAvatar.m_Chargid, true);
            mAvatar = null;
        }
        if (fxObj != null)
        {
            Destroy(fxObj);
        }

        if (destroyRoot)
        {
            Destroy(mAvatarShowRoot);
        }
        m_IsCreated = false;
    }

    /// <summary>
    /// Toggles only the model and the viewport camera. The background and cover are left to
    /// setVisible.
    /// </summary>
    public void SetAvatarVisible(bool flag)
    {
        if (mAvatar != null)
        {
            mAvatar.SetVisable(flag);
        }
        if (mViewportCam != null)
        {
            mViewportCam.enabled = flag;
        }
    }

    /// <summary>
    /// Completion callback of CreateCardCharacter, reached through the callback item built in
    /// CreateAvatar.
    /// </summary>
    private void OnSetAvatarAttr(GameObject obj)
    {
        NvGlobalFunc.TryToGC();
        Utility.SetLayer(mAvatar.gameObject, LayerMask.NameToLayer("Avatar3DUILayer"), true);
        mAvatar.transform.LookAt(mViewportCam.transform);
        // Example: root at (0,0,0) with the default offset gives a local position of (0,-0.85,12).
        mAvatar.transform.localPosition = gameObject.transform.root.position + mAvatarPositionOffset;

        mAvatar.transform.localRotation = Quaternion.Euler(mAvatarRotationOffset);
        Vector3 BeatuyScale = GetBeatuyScale();
        // Kept so LateUpdate can rescale the model as this object's scale changes.
        mActualScale = BeatuyScale;
        mAvatar.SetScale(BeatuyScale);
        mAvatar.StopMotion();
        // Motion 1001 plays once. OnPlayerCommonMotion then switches to motion 1000 on loop.
        mAvatar.PlayMotion(1001, WrapMode.Once, 1.0f);

        // Removing the handler before adding it keeps a single subscription if this runs more than
        // once for the same view.
        mAvatar.EvtOnAnimEnd -= OnPlayerCommonMotion;
        mAvatar.EvtOnAnimEnd += OnPlayerCommonMotion;

        if (efxRank != -1)
        {
            AddSchoolFx(mAvatar);
        }
        if (eventOnAvatarLoaded != null)
        {
            eventOnAvatarLoaded(this, null);
        }
    }

    /// <summary>
    /// Loads the rank effect asynchronously. The callback compares the load's extra argument with
    /// the current efxRank, so a load started for an earlier rank creates nothing.
    /// </summary>
    private void AddSchoolFx(NvCharacterView avatar)
    {
        AssetCallbackWarpper warpper = new AssetCallbackWarpper(this, delegate(System.Object loadObj,AssetLoadHandle args, bool isError){
            if (avatar!= null && (int)args.ExArg == efxRank && loadObj is GameObject)
            {
                fxObj = Instantiate(loadObj as GameObject) as GameObject;
                // Example: an attach scale of (2,2,2) gives an effect scale of (0.35,0.35,0.35).
                fxObj.transform.localScale = Vector3.Scale(Vector3.one * fxScale, avatar.m_Appearance.mAttachScaleSzie.ToVector3());
                fxObj.transform.parent = avatar.transform;
                fxObj.transform.localPosition = Vector3.zero;
                NvFxInterface fx = fxObj.GetComponent<NvFxInterface>();
                if (fx != null)
                {
                    fx.ChangeLayer(avatar.gameObject.layer);
                    // Restarting on completion keeps the effect playing in a loop.
                    fx.SetAnimCompleteDelegate(delegate (NvFxInterface x) { fx.Restart(); });
                }
            }
        });
        string effectPath=  rankEffectPath[Mathf.Clamp(efxRank, 0, rankEffectPath.Length - 1)];
        AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
        loader.LoadSingleAsset(effectPath, warpper.SingleCallback, efxRank);
    }

    /// <summary>
    /// Returns a uniform scale whose every axis equals the y of the appearance's bounding box size,
    /// so y = 1.2 gives (1.2,1.2,1.2). Returns one when there is no avatar.
    /// </summary>
    public Vector3 GetBeatuyScale()
    {
        if (mAvatar != null)
        {
            Vector3 showBoundSizes = mAvatar.GetShowBoundSizes();
            Vector3 resScale = mAvatar.GetResObj().transform.localScale;
            float size = 8.0f / showBoundSizes.y;
            Vector3 scale1 = new Vector3(resScale.x * size, resScale.y * size, resScale.z * size);
            float auraScale = mAvatar.m_Appearance.mBoundingBoxSize.ToVector3().y;
            Vector3 scale = new Vector3(auraScale, auraScale, auraScale);
            return scale;
        }
        return Vector3.one;
    }

    /// <summary>
    /// Unsubscribes itself, so the switch to the looping motion happens once per intro.
    /// </summary>
    private void OnPlayerCommonMotion()
    {
        mAvatar.PlayMotion(1000, WrapMode.Loop, 1.0f);
        mAvatar.EvtOnAnimEnd -= OnPlayerCommonMotion;
    }


    /// <summary>
    /// The flag is stored even when the root does not exist yet, so the cover and background pick
    /// it up when creation finishes.
    /// </summary>
    public override void setVisible(bool flag)
    {
        m_Avatarvis = flag;
        if (mAvatarShowRoot != null)
        {
            // SetActive is called only when the active state actually changes.
            if (mAvatarShowRoot.gameObject.activeSelf != m_Avatarvis) mAvatarShowRoot.SetActive(m_Avatarvis);
            if (mAvatarBGScript != null)
            {
                mAvatarBGScript.setVisible(m_Avatarvis);
            }
            if (mAvatarConverScript != null)
            {
                mAvatarConverScript.setVisible(m_Avatarvis);
                SetAvatarCoverUICameraEnable(m_Avatarvis);
            }
            if (mViewportCam != null)
            {
                mViewportCam.enabled = m_Avatarvis;
            }

            base.setVisible(flag);
            // Applies setVisibleCallback across the root's transforms with the same flag.
            Utility.enumWidgets(mAvatarShowRoot.transform, new Utility.widgetCallback(setVisibleCallback), flag);

        }
    }

    /// <summary>
    /// Transforms with an NvUIBase use its own setVisible and return true. Other transforms get
    /// their box collider and camera toggled and return false.
    /// </summary>
    private bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        NvUIBase uibase = tr.GetComponent<NvUIBase>();
        if (uibase != null)
        {
            uibase.setVisible(flag);
            return true;
        }

        BoxCollider collider = tr.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = flag;
        }

        Camera camera = tr.GetComponent<Camera>();
        if (camera != null)
        {
            camera.enabled = flag;
        }
        return false;
    }

    /// <summary>
    /// Every frame, the background and cover are moved to the world-space midpoint of the viewport
    /// corners, with z set to 0.
    /// </summary>
    void LateUpdate()
    {
        if (mViewportLeftTop != null && mViewportRightBottom != null)
        {
            Vector3 center = (mViewportLeftTop.transform.position + mViewportRightBottom.transform.position) / 2;
            center.z = 0;
            if (mAvatarBG != null)
            {

                Vector3 mCenter = center;


                mAvatarBG.transform.position = mCenter;
                
            }

            if (mAvatarConver != null)
            {

                Vector3 mCenter = center;
                
                    mAvatarConver.transform.position = mCenter;
            }
        }
        // Scale is propagated only when it changes. Example: a stored avatar scale of
        // (1.2,1.2,1.2) and a local x scale of 0.5 give the model 0.6 on every axis.
        if (mScale != transform.localScale)
        {
            mScale = transform.localScale;
            if (mAvatarBG != null)
        {
            NvTransitionForward tran = mAvatarBG.GetComponent<NvTransitionForward>();
            if (tran != null)
            {
                tran.Scale = mScale;
            }
            else
            {
                mAvatarBG.transform.localScale = (mScale);
            }
        }
            if (mAvatarConver != null)
        {
            NvTransitionForward tran = mAvatarConver.GetComponent<NvTransitionForward>();
            if (tran != null)
            {
                tran.Scale = mScale;
            }
            else
            {
                mAvatarConver.transform.localScale = (mScale);
            }
        }
            if(mAvatar != null)
            {
                mAvatar.SetScale(mActualScale * mScale.x);
            }
        }
        
    }
}
