/*
 * Loads a table of effect descriptions from a JSON config, keyed by effect id, and keeps pooled
 * particle effects grouped per id in ParticlesItem entries. CreateEfx and PreLoadEfx register
 * particles through AddToEfxPool. AddToEfxPool passes the item to AddWaitLoadEx, which requests
 * uncached asset paths from the asset bundle loader, caches them in m_Assets and calls the item's
 * OnLoadAll when done. A second queue, m_WaitForLoad, is drained by Update through Resources.Load,
 * one path per frame. Helper methods derive start positions, target lists, bone attachment, scale
 * and mirroring from an EfxDesc. Before a scene switch the asset cache is cleared and every pooled
 * effect object is destroyed, while a static parent node survives scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

/// <summary>
/// 特效播放，加载总管理
/// </summary>
public class NvEfxController : MonoBehaviour, IConfigStore ,SceneSwitchListener
{
    public NvCameraEfxController m_CameraEfxCtr;

    /// <summary>
    /// Set in Awake only after the config has been read, and reported by IsInit.
    /// </summary>
    private bool m_IsInit = false;
    #region 改变的内容


    /// <summary>
    /// Keyed by the effect id's decimal string (GetEfxDesc uses EfxId.ToString()). It is replaced
    /// wholesale by ReloadConfigData, edited by SetEfxDesc and written out by SaveEfx.
    /// </summary>
    public Dictionary<string, EfxDesc> m_listEfxTable = new Dictionary<string, EfxDesc>();
    /// <summary>
    /// One ParticlesItem per effect id, holding that id's particles, users and pending resources.
    /// It is emptied by ClearAllEfx.
    /// </summary>
    Dictionary<int, ParticlesItem> m_ParticesPool = new Dictionary<int, ParticlesItem>();
    /// <summary>
    /// Used as a set: key and value are the same item. AddWaitLoad fills it and Update drains it.
    /// </summary>
    Dictionary<ParticlesItem, ParticlesItem> m_WaitForLoad = new Dictionary<ParticlesItem, ParticlesItem>();
    /// <summary>
    /// Assets loaded by AddWaitLoadEx, keyed by asset path. GetResAlreadyLoaded reads them first,
    /// and OnPreSceneSwitch clears them.
    /// </summary>
    Dictionary<string, UnityEngine.Object> m_Assets = new Dictionary<string, UnityEngine.Object>();


    #endregion

    public bool IsInit()
    {
        return m_IsInit;
    }

    private void ReadMess()
    {
    }

    /// <summary>
    /// Static, so it is shared by all instances. Awake creates it and marks it DontDestroyOnLoad so
    /// it outlives scene loads, and OnDestroy destroys it.
    /// </summary>
    static GameObject m_EfxObj = null;


    void Awake()
    {
        // The table must be loaded before m_IsInit is raised, so IsInit only reports true once
        // descriptions are available.
        this.ReloadConfigData();

        m_IsInit = true;
        m_CameraEfxCtr = Singlton.getInstance("NvCameraEfxController") as NvCameraEfxController;
        m_EfxObj = new GameObject("ParticesNode");
        (Singlton.getInstance("SceneManager") as SceneManager).registerCallbackListener(this);
        GameObject.DontDestroyOnLoad(m_EfxObj);
    }

    public void ReloadConfigData()
    {
        TextAsset asset = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/Particle");
        string json_raw_vector_data = asset.text;
        // Replaces the whole table, so descriptions stored earlier by SetEfxDesc and not saved are
        // lost on reload.
        m_listEfxTable = NvLitJson.JsonMapper.ToObject<Dictionary<string, EfxDesc>>(json_raw_vector_data);
        // Parse problems are only logged as a warning, and the table keeps whatever ToObject
        // returned.
        if (NvLitJson.JsonMapper.HasInterpretError())
            Utility.DebugLogWarning(NvLitJson.JsonMapper.GetInterpretError());
    }

    // Update is called once per frame
    void Update()
    {
        // Performs at most one Resources.Load per frame. Items met before the first item with
        // pending paths are dequeued at once. For two queued items with two paths each, frames 1
        // and 2 load the first item's paths (it finishes in frame 2), and frames 3 and 4 load the
        // second item's.
        if (m_WaitForLoad.Count > 0)
        {
            // Removals are collected and applied after the loop, because a Dictionary cannot be
            // modified while it is being enumerated.
            List<ParticlesItem> retlist = new List<ParticlesItem>();
            foreach (ParticlesItem item in m_WaitForLoad.Values)
            {
                ParticlesItem Tmpitem = item;

                if (Tmpitem.m_WaitLoadRes.Count > 0)
                {
                    // Takes whichever pending path the dictionary enumerates first and drops it
                    // from the pending set, even if the load below fails.
                    string path = Tmpitem.m_WaitLoadRes.First().Key;
                    Tmpitem.m_WaitLoadRes.Remove(path);
                    UnityEngine.Object obj = Resources.Load(path, typeof(GameObject));
                    if (obj == null)
                    {
                        Utility.DebugLogError("===>>Check it! EfxLoadError restoload: " + path);
                    }
                    // When this load emptied the item's pending set, OnLoadAll fires and the item
                    // leaves the queue in this same frame.
                    if (Tmpitem.m_WaitLoadRes.Count <= 0)
                    {
                        Tmpitem.OnLoadAll();
                        retlist.Add(Tmpitem);
                    }
                    // Stops after one load so the per-frame cost stays at a single synchronous
                    // Resources.Load.
                    break;
                }
                else
                {
                    retlist.Add(Tmpitem);
                    // The outer check already found no pending paths, so this holds and OnLoadAll
                    // fires as the item is dequeued.
                    if (Tmpitem.m_WaitLoadRes.Count <= 0)
                    {
                        Tmpitem.OnLoadAll();
                    }
                }
            }

            foreach (ParticlesItem item in retlist)
            {
                m_WaitForLoad.Remove(item);
            }
        }
    }

    public GameObject GetEfxNode()
    {
        return m_EfxObj;
    }

    public void AddWaitLoad(ParticlesItem _item)
    {
        // Null items and items already queued are ignored, so an item is queued at most once.
        if (_item != null && !m_WaitForLoad.ContainsKey(_item))
        {
            m_WaitForLoad[_item] = _item;
        }
    }

    public void AddWaitLoadEx(ParticlesItem _item)
    {
        // Only paths missing from m_Assets are requested. Paths already cached count as available.
        List<string> retlist = new List<string>();
        foreach(string key in _item.m_WaitLoadRes.Keys)
        {
            if (!m_Assets.ContainsKey(key))
                retlist.Add(key);
        }
        if (retlist.Count > 0)
        {
            AssetBundleLoader tmpassetload = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
            // The first callback runs per asset and the second once the whole batch finishes.
            tmpassetload.LoadMultiAsset(retlist.ToArray(), delegate(object loadObj, AssetLoadHandle args, bool isError)
            {
                // A failed asset stays in the item's pending set and is not cached.
                if (!isError)
                {
                    _item.m_WaitLoadRes.Remove(args.AssetPath);
                    m_Assets[args.AssetPath] = loadObj as UnityEngine.Object;
                }
            }, delegate(object args, bool isError)
            {
                // OnLoadAll fires only for a batch that completes without error.
                if (_item != null && !isError)
                {
                    _item.OnLoadAll();
                }
            });

        }
        else
        {
            // Everything is already cached, so OnLoadAll runs synchronously inside this call.
            _item.OnLoadAll();
        }

    }

    public void OnPreSceneSwitch(string levelName)
    {
        // Clears the cache before destroying pooled objects. The next CreateEfx then reloads
        // assets for the new scene.
        this.ClearAssets();
        this.ClearAllEfx();
    }


    public void OnSceneSwitch(string levelName)
    {
    }

    public void ClearAssets()
    {
        this.m_Assets.Clear();
    }

    public EfxDesc GetEfxDesc(int EfxId)
    {

        EfxDesc tmpdesc = null;
        // Looks up by the id as a string, for example 1203 becomes "1203". An unknown id yields
        // null.
        if (m_listEfxTable.TryGetValue(EfxId.ToString(), out tmpdesc))
        {
            // Callers receive a new EfxDesc run through CopyTo with the stored one, not the
            // dictionary entry itself.
            EfxDesc retdesc = new EfxDesc();
            retdesc.CopyTo(tmpdesc);
            return retdesc;
        }

        return null;

    }

    public void SetEfxDesc(EfxDesc desc)
    {
        // A null description is ignored. Otherwise the entry under its m_EfxId replaces any
        // existing one, and the reference itself is stored.
        if(desc != null)
        {
            m_listEfxTable[desc.m_EfxId.ToString()] = desc;
        }
        return;
    }

    public void SaveEfx()
    {
        // Writes the whole in-memory table, including SetEfxDesc edits, to this project path.
        NvGlobalFunc.SaveJson(m_listEfxTable, "Assets/Resources/Combat Prefabs/Particle.txt");
    }

    /// <summary>
    /// Returns false for ids below 1 and for unknown ids. True means the callback has been run or
    /// registered, not that loading has finished.
    /// </summary>
    public bool PreLoadEfx(int EfxId, OnEfxResoursesAllRight _CallBack)
    {
      

        if (EfxId < 1)
        {
            return false;
        }

        NvParticle retparticle = null;
        ParticlesItem reitem = null;

        if (m_ParticesPool.TryGetValue(EfxId, out reitem) == false)
        {
            EfxDesc desc = null;
            desc = GetEfxDesc(EfxId);
            if (desc == null)
            {
                return false;
            }

            // A placeholder particle with no owner is pooled so that the item and its resource
            // loading exist ahead of any CreateEfx.
            retparticle = new NvParticle();
            retparticle.m_EfxId = EfxId;
            retparticle.m_desc = desc;
            AddToEfxPool(retparticle, null, _CallBack);
            return true;
        }

        // Resources are already in place, so the callback runs immediately. Otherwise it waits on
        // the item's loaded event.
        if(reitem.m_IsResourcesAllRight)
        {
            _CallBack(EfxId);
        }
        else
        {
            reitem.m_EvtResourcesLoaded += _CallBack;
          
        }

        return true;
    }

    //for cache 
    public void ClearAllEfx()
    {

        // Destroys each pooled effect object immediately, then empties every item's particle list
        // and finally the pool. Later requests build fresh items and request their resources
        // again.
        foreach(ParticlesItem item in m_ParticesPool.Values)
        {
            foreach (NvParticle particle in item.m_Particlelist.Values)
            {
                if (particle.m_Obj != null)
                {
                    GameObject.DestroyImmediate(particle.m_Obj);
                }
            }
            item.m_Particlelist.Clear();
        }
        

        m_ParticesPool.Clear();

    }

    public GameObject GetResAlreadyLoaded(string name)
    {
        // The cache is checked first. Otherwise Resources.Load is tried under the same name, and
        // the result is null when the asset is missing or not a GameObject.
        if (m_Assets.ContainsKey(name))
        {
            return m_Assets[name] as GameObject;
        }
        else
        {
            return Resources.Load(name) as GameObject;
        }
    }

    public GameObject GetInstantiateRes(GameObject res)
    {

        // A null source yields null instead of instantiating.
        if (res != null)
        {
            return GameObject.Instantiate(res) as GameObject;
        }
        return null;
    }

    /// <summary>
    /// Returns null for ids below 1 and unknown ids. Otherwise it reuses an unused pooled particle
    /// for the id, or creates one, and fills it from the description. obj must be non-null because
    /// its root is read below.
    /// </summary>
    public NvParticle CreateEfx(int EfxId, GameObject obj, GameObject huntobj, bool ismirror = false, float offset = 0, float speed = 1, OnCreateOk _CallBack = null)
    {

        if (EfxId < 1)
        {
            return null;
        }

        EfxDesc desc = null;
        desc = GetEfxDesc(EfxId);
        if (desc == null)
        {
            return null;
        }

        NvParticle retparticle = null;
        ParticlesItem reitem = null;

        if (m_ParticesPool.TryGetValue(EfxId, out reitem))
        {
            retparticle = reitem.FindUnUsedParticle();
        }

        if (retparticle == null)
        {
            retparticle = new NvParticle();
        }

        retparticle.m_IsUsed = true;

        // The description's speed is scaled by the caller's factor. A description speed of 2 with
        // speed 1.5 gives 3.
        retparticle.m_Speed = desc.GetSpeed() * speed;
        retparticle.m_Owner = obj;
        retparticle.m_IsMirror = ismirror;
        retparticle.m_EfxId = EfxId;
        retparticle.m_desc = desc;
        retparticle.m_OffSet = offset;
        retparticle.m_Hurt = huntobj;

        // Only owners whose root carries an NvCharacterView supply an owner scale. The
        // appearance's attach scale is clamped by GetRightScale.
        NvCharacterView viewchar = obj.transform.root.GetComponent<NvCharacterView>();
        if (viewchar != null)
        {
            retparticle.m_OwnerScale = GetRightScale(viewchar.m_Appearance.mAttachScaleSzie.ToVector3());
        }
        if(_CallBack != null)
            retparticle.registerCreateCallBack(_CallBack);
        // retparticle.Create is registered as the item's resources-loaded handler, so creation is
        // tied to the item's loading.
        AddToEfxPool(retparticle, obj, retparticle.Create);
        return retparticle;
    }

    /// <summary>
    /// x and z both become the larger of x and y, and y stays its own value. Each axis is capped at
    /// 5, and the input z is ignored. (1,3,9) gives (3,3,3), and (2,7,1) gives (5,5,5).
    /// </summary>
    Vector3 GetRightScale(Vector3 scaleSize)
    {

        float big = Mathf.Max(scaleSize.x, scaleSize.y);

        scaleSize = new Vector3(Mathf.Min(big, 5), Mathf.Min(scaleSize.y, 5), Mathf.Min(big, 5));
        return scaleSize;
    }


    private void TestFunc(int fxId)
    {
    }

    /// <summary>
    /// Rebuilds m_TargetPosList from the description's parameters. Attach and Hunt leave it empty.
    /// </summary>
    public void SetTargetPostionList(ref NvParticle retEffect)
    {
        EfxDesc desc = retEffect.m_desc;
        retEffect.m_TargetPosList.Clear();
        switch (desc.m_EfxType)
        {
            case (int)EfxType.BoxMoveList:
                {
                    // Parameters are read as box indices. Mirroring negates them, and each index
                    // is turned into a world position by the fight position controller.
                    List<int> tmplist = this.GetParamBoxIndexList(desc.m_EfxId);

                    if (retEffect.m_IsMirror)
                    {
                        GetMirrorParamBoxList(ref tmplist);
                    }

                    foreach (int reboxid in tmplist)
                    {
                        Vector3 repos = NvGlobalFunc.GetFightPostionController().GetPostion(reboxid);
                        retEffect.m_TargetPosList.Add(repos);
                    }
                }
                break;
            case (int)EfxType.OneBoxPosMoveList:
                {

                    // Offsets are taken relative to one box position. The owner must have a parent
                    // transform, because its NvPlayerBattle is read there.
                    List<Vector3> tmplist = GetParamVectorList(desc.m_EfxId);

                    NvPlayerBattle targetplayer = retEffect.m_Owner.transform.parent.GetComponent<NvPlayerBattle>();
                    // When the parent has no NvPlayerBattle, the effect object's current position
                    // serves as the base.
                    Vector3 boxpos = retEffect.m_Obj.transform.position;
                    if (targetplayer != null)
                    {
                        int boxindex = targetplayer.GetOneBoxMoveIndex(retEffect.m_EfxId);
                        boxpos = NvGlobalFunc.GetFightPostionController().GetPostion(boxindex);
                    }


                    if (retEffect.m_IsMirror)
                    {
                        GetMirrorParamVectorList(ref tmplist);
                    }

                    foreach (Vector3 pos in tmplist)
                    {
                        retEffect.m_TargetPosList.Add(pos + boxpos);
                    }
                }
                break;
            case (int)EfxType.WorldPosList:
                {
                    // Offsets are taken relative to the midpoint between the two teams.
                    List<Vector3> tmplist = GetParamVectorList(desc.m_EfxId);
                    Vector3 tmppos = NvGlobalFunc.GetFightPostionController().GetMidPosOfTwoTeam();
                    if (retEffect.m_IsMirror)
                    {
                        GetMirrorParamVectorList(ref tmplist);
                    }
                    foreach (Vector3 vec in tmplist)
                    {
                        retEffect.m_TargetPosList.Add(vec + tmppos);
                    }
                }
                break;
            case (int)EfxType.Attach:
                break;
            case (int)EfxType.Hunt:
                break;
        }

    }

    public void SetTransform(ref NvParticle retEffect, Vector3 parentobjPos, bool ismirror, float offsettocamera)
    {

        EfxDesc desc = retEffect.m_desc;
        if (retEffect.m_Obj == null)
        {
            Utility.DebugLogError("Check it!!");
            return;
        }

        // The description stores scale in thousandths, so m_Scale 1500 gives 1.5. 3D effects also
        // multiply by the owner scale.
        float showscale = desc.m_Scale/1000f;

        Vector3 scaleVec = desc.m_Is3dEfx ? (retEffect.m_OwnerScale * showscale) : (Vector3.one * showscale);

        // Multiplies the existing local scale, so each call compounds. Calling twice with 1.5
        // yields 2.25.
        retEffect.m_Obj.transform.localScale = Vector3.Scale(retEffect.m_Obj.transform.localScale, scaleVec);
        Vector3 selfpos = retEffect.m_Obj.transform.localPosition;
        // A negative x scale, as from mirroring, flips the local x offset. localPosition.x 0.4
        // with scale x -1.5 gives -0.4.
        selfpos.x *= (retEffect.m_Obj.transform.localScale.x > 0 ? 1 : -1);
        retEffect.m_Obj.transform.position = selfpos + parentobjPos;


        if (!NvParticle.Is3dPaticle(retEffect.m_Obj))
        {

            // Non-3D effects are pushed toward the camera along the horizontal plane. Zeroing y
            // keeps their height, and offsettocamera sets the distance.
            if (Camera.mainCamera != null)
            {
                Vector3 camearpos = Camera.mainCamera.transform.position - retEffect.m_Obj.transform.position;
                camearpos.y = 0;
                camearpos.Normalize();
                retEffect.m_Obj.transform.position += (camearpos * offsettocamera);

            }

        }
    }

    public void SetParentHunterandOwner(ref NvParticle retEffect, GameObject obj, GameObject huntobj)
    {

        // Attach and Hunt effects get a parent bone. Hunt also targets the waist bone of huntobj.
        // All other types have no parent and no hunt target.
        if (retEffect.m_desc.m_EfxType == (int)EfxType.Attach || retEffect.m_desc.m_EfxType == (int)EfxType.Hunt)
        {
            GameObject attachobj = GetEfxAttachObj(ref retEffect, obj);
            retEffect.m_Parent = attachobj;
            if (retEffect.m_desc.m_EfxType == (int)EfxType.Hunt)
            {
                retEffect.m_Owner = obj;
                GameObject neckobjHunter = GeBoneObjByType((int)AttachType.Waist, huntobj);
                retEffect.m_HuntTarget = neckobjHunter;
            }
        }
        else
        {
            retEffect.m_Parent = null;
            retEffect.m_Owner = obj;
            retEffect.m_HuntTarget = null;
        }
    }

    private GameObject GetEfxAttachObj(ref NvParticle retEffect, GameObject obj)
    {
        EfxDesc desc = retEffect.m_desc;
        GameObject attachobj = null;
        attachobj = GeBoneObjByType(desc.m_AttachType, obj);
        if (attachobj == null)
        {
            attachobj = obj;
        }
        return attachobj;
    }


    /// <summary>
    /// Gives the starting position per effect type. Unlisted types, and empty parameter lists for
    /// WorldPosList and BoxMoveList, give Vector3.zero.
    /// </summary>
    public Vector3 GetEfxPos(ref NvParticle retEffect, GameObject obj)
    {
        EfxDesc desc = retEffect.m_desc;
        Vector3 initpos = Vector3.zero;
        switch (desc.m_EfxType)
        {
            case (int)EfxType.Attach:
            case (int)EfxType.Hunt:
                {
                    GameObject attachobj = GetEfxAttachObj(ref retEffect, obj);
                    initpos = attachobj.transform.position;
                }
                break;
            case (int)EfxType.WorldPosList:
                {
                    List<Vector3> tmplist = GetParamVectorList(desc.m_EfxId);
                    Vector3 tmppos = NvGlobalFunc.GetFightPostionController().GetMidPosOfTwoTeam();
                    if (retEffect.m_IsMirror)
                    {
                        GetMirrorParamVectorList(ref tmplist);
                    }
                    // Only the first offset sets the start. The rest are targets set by
                    // SetTargetPostionList.
                    if (tmplist.Count > 0)
                    {
                        initpos = tmppos + tmplist[0];
                    }
                }
                break;
            case (int)EfxType.BoxMoveList:
                {

                    List<int> tmplist = this.GetParamBoxIndexList(desc.m_EfxId);

                    if (retEffect.m_IsMirror)
                    {
                        GetMirrorParamBoxList(ref tmplist);
                    }

                    if (tmplist.Count > 0)
                    {
                        initpos = NvGlobalFunc.GetFightPostionController().GetPostion(tmplist[0]);
                    }
                }
                break;
            case (int)EfxType.OneBoxPosMoveList:
                {


                    List<Vector3> tmplist = GetParamVectorList(desc.m_EfxId);


                    NvPlayerBattle targetplayer = retEffect.m_Owner.transform.parent.GetComponent<NvPlayerBattle>();
                    if (targetplayer != null)
                    {
                        int boxindex = targetplayer.GetOneBoxMoveIndex(retEffect.m_EfxId);
                        Vector3 boxpos = NvGlobalFunc.GetFightPostionController().GetPostion(boxindex);

                        if (retEffect.m_IsMirror)
                        {
                            GetMirrorParamVectorList(ref tmplist);
                        }

                        if (tmplist.Count > 0)
                        {
                            initpos = boxpos + tmplist[0];
                        }
                    }
                    else
                    {
                        // Without an NvPlayerBattle, the first offset is added to the effect
                        // object's current position.
                        initpos = retEffect.m_Obj.transform.position + tmplist[0];
                    }

                }
                break;
        }

        return initpos;
    }

    public void DoEfxChildrenMirror(ref GameObject efx, bool Ismirror)
    {
        // Flips x scale only when both conditions hold: the object's name contains "mirror" in any
        // letter case, and Ismirror is true.
        bool betoget = false;
        betoget = IsThisObjNeedMirror(efx);
        betoget = betoget && Ismirror;
        if (betoget)
        {
            efx.transform.localScale = new Vector3(efx.transform.localScale.x * -1, efx.transform.localScale.y, efx.transform.localScale.z);

            return;
        }
    }

    public bool IsThisObjNeedMirror(GameObject obj)
    {
        string name = (obj.name);
        name = name.ToLower();
        if (name.Contains("mirror"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Resolves a bone by its scene path, falling back from the requested type to Root, then Base,
    /// and finally to obj itself.
    /// </summary>
    private GameObject GeBoneObjByType(int mtype, GameObject obj)
    {
        string BonePath = GetRealBoneByType(mtype, obj);
        GameObject retObj = GameObject.Find(BonePath);
        if (retObj == null)
        {
            BonePath = GetRealBoneByType((int)AttachType.Root, obj);
            retObj = GameObject.Find(BonePath);
        }
        if (retObj == null)
        {
            BonePath = GetRealBoneByType((int)AttachType.Base, obj);
            retObj = GameObject.Find(BonePath);
        }
        if (retObj == null)
        {
            retObj = obj;
        }
        return retObj;
    }

    /// <summary>
    /// Paths are built as rootName/objName/... For root "Hero" and obj "Model", Waist gives
    /// "Hero/Model/root/spine". Types without a case return string.Empty.
    /// </summary>
    private string GetRealBoneByType(int mtype, GameObject obj)
    {
        string retStrPath = string.Empty;
        switch (mtype)
        {
            case (int)AttachType.Root:
                if (obj.transform.root == null)
                {
                    Utility.DebugLogError("Check it! AttachType.Root  obj.name: " + obj.name);
                }
                retStrPath = obj.transform.root.gameObject.name + "/" + obj.name + "/root";
                break;
            case (int)AttachType.Waist:
                retStrPath = obj.transform.root.gameObject.name + "/" + obj.name + "/root/spine";
                break;
            case (int)AttachType.Head:
                retStrPath = obj.transform.root.gameObject.name + "/" + obj.name + "/root/spine/neck/head";
                break;
        }
        return retStrPath;
    }

    /// <summary>
    /// Sends DoHit to the owner's root without requiring a receiver. Deletion happens only when
    /// there is an owner, the effect object exists and IsDelet is true.
    /// </summary>
    public void OnEfxBingo(ref NvParticle efx, bool IsDelet)
    {
        if (efx.m_Owner != null)
        {
            GameObject modelRoot = efx.m_Owner.transform.root.gameObject;
            modelRoot.SendMessage("DoHit", SendMessageOptions.DontRequireReceiver);

            if (efx.m_Obj != null && IsDelet)
                efx.DeletEfx(null);
        }
      
    }

    /// <summary>
    /// Negates x in place to mirror offsets, so (1.2, 0, 0.5) becomes (-1.2, 0, 0.5).
    /// </summary>
    public void GetMirrorParamVectorList(ref List<Vector3> veclist)
    {
        for (int i = 0; i < veclist.Count; i++)
        {
            Vector3 tmpPos = veclist[i];
            tmpPos.x = -tmpPos.x;
            veclist[i] = tmpPos;
        }
    }

    /// <summary>
    /// Mirroring box indices negates each value in place, so 3 becomes -3.
    /// </summary>
    public void GetMirrorParamBoxList(ref List<int> boxlist)
    {
        for (int i = 0; i < boxlist.Count; i++)
        {
            int tmpBox = boxlist[i];
            boxlist[i] = -tmpBox;
        }
    }

    /// <summary>
    /// Groups parameters into triples of thousandths, so [1500, 0, -250] gives (1.5, 0, -0.25). A
    /// count that is not a multiple of 3 is logged and yields an empty list, and an unknown id also
    /// yields an empty list.
    /// </summary>
    public List<Vector3> GetParamVectorList(int EfxId)
    {
        EfxDesc desc = GetEfxDesc(EfxId);
        List<Vector3> tmplist = new List<Vector3>();
        if (desc != null)
        {
            int i = 0;
            Vector3 parame = Vector3.zero;

            if (desc.m_ParameterList.Count % 3 != 0)
            {
                Utility.DebugLogError("Check it! ");
                return tmplist;
            }

            foreach (int param in desc.m_ParameterList)
            {
                if (i % 3 == 0)
                {
                    parame.x = param / 1000.0f;
                }
                else if (i % 3 == 1)
                {
                    parame.y = param / 1000.0f;
                }
                else if (i % 3 == 2)
                {
                    parame.z = param / 1000.0f;
                    tmplist.Add(parame);
                }
                i++;
            }
        }

        return tmplist;
    }

    /// <summary>
    /// Returns the description's parameter list as box indices, unscaled.
    /// </summary>
    public List<int> GetParamBoxIndexList(int EfxId)
    {
        EfxDesc desc = GetEfxDesc(EfxId);
        return desc.m_ParameterList;
    }
	
	#region  -----SkillUser accessor------
    
    /// <summary>
    /// 从特效管理池移除Skill使用者
    /// </summary>
    /// <param name="user"></param>
    public void RemoveUser(GameObject user)
    {
        if(user == null)
        {
            return;
        }
        // The user is dropped from every pool item that lists it. When an item's user list becomes
        // empty, its effects are destroyed and its particle list is cleared, but the item stays
        // pooled. Items without this user, such as those created by PreLoadEfx, are untouched.
        var iter = m_ParticesPool.GetEnumerator();
        while(iter.MoveNext())
        {
            ParticlesItem particle = iter.Current.Value;
            if(particle.m_UserList.ContainsKey(user))
            {
                particle.m_UserList.Remove(user);
                if (particle.m_UserList.Count <= 0)
                {
                    foreach (var efx in particle.m_Particlelist.Keys)
                    {
                        efx.DestroyEfx();
                    }

                    particle.m_Particlelist.Clear();

                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Adds the particle, the optional callback and the optional user to the item for the
    /// particle's id, creating the item first if needed. The item is then passed to AddWaitLoadEx
    /// on every call, so uncached paths are requested again, and a fully cached item runs OnLoadAll
    /// at once.
    /// </summary>
    private void AddToEfxPool(NvParticle efx, GameObject User,OnEfxResoursesAllRight callback)
    {
        if (efx != null)
        {
            ParticlesItem item = null;
            if (!m_ParticesPool.TryGetValue(efx.m_EfxId, out item))
            {
                item = new ParticlesItem(efx.m_desc, this);
                item.m_Particlelist[efx] = efx;
                if (callback != null)
                {
                    item.m_EvtResourcesLoaded += callback;
                }
                if (User != null)
                {
                    item.m_UserList[User] = User;
                }
            }
            else
            {
                if (callback != null)
                {
                    item.m_EvtResourcesLoaded += callback;
                }
                item.m_Particlelist[efx] = efx;
                if (User != null)
                {
                    item.m_UserList[User] = User;
                }
            }

            m_ParticesPool[efx.m_EfxId] = item;
            AddWaitLoadEx(item);
        }
    }

    public delegate void OnEfxCreateOk(NvParticle efx, object[] para);
    /// <summary>
    /// Receives the id of the effect whose resources are ready.
    /// </summary>
    public delegate void OnEfxResoursesAllRight(int efxid);

    void OnDestroy()
    {
        // Clears the static reference after destroying the node, so GetEfxNode returns null
        // afterwards.
        if (m_EfxObj != null)
        {
            Destroy(m_EfxObj);
            m_EfxObj = null;
        }
    }
}
