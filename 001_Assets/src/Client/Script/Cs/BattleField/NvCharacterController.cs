/*
 * Keeps the battle-field characters in three maps keyed by the same gid: the GameObject, its
 * NvCharacterModule and its NvCharacterView. A character is built in two steps.
 * CreateCharacterModule makes the object and module, then InitModule fills the stats and calls
 * CreateCharacterView, which adds the view and queues it. The next Update calls ResetAvatar on
 * each queued view and empties the queue, and IsCreateResAllOver reports when every view's avatar
 * exists. The Create*Character helpers run this sequence for one gid, or re-initialize the view
 * already stored under it.
 */
using UnityEngine;
using System.Collections.Generic;

//===============
public class NvCharacterController : MonoBehaviour
{
    private bool m_IsInit;
    private NvEfxController m_EfxCtr;

    public Dictionary<int, NvCharacterModule> m_CharactersModuleMap = new Dictionary<int, NvCharacterModule>();
    public Dictionary<int, NvCharacterView> m_CharactersViewMap = new Dictionary<int, NvCharacterView>();
    public Dictionary<int, GameObject> m_GameObjectMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// Views added by CreateCharacterView that are waiting for their ResetAvatar call in the next
    /// Update.
    /// </summary>
    public Dictionary<int, NvCharacterView> m_WaitToCreateView = new Dictionary<int, NvCharacterView>();

    public bool IsInit()
    {
        return m_IsInit;
    }

    void Awake()
    {
        m_IsInit = true;
        m_EfxCtr = Singlton.getInstance("NvEfxController") as NvEfxController;
    }

    void Update()
    {
        if (m_WaitToCreateView.Count > 0)
        {
            foreach (int key in m_WaitToCreateView.Keys)
            {
                m_WaitToCreateView[key].ResetAvatar();
            }
            m_WaitToCreateView.Clear();
        }
    }

    /// <summary>
    /// Returns false while any view is still queued for Update, or while any registered view
    /// reports its avatar as not yet created.
    /// </summary>
    public bool IsCreateResAllOver()
    {

        if (m_WaitToCreateView.Count > 0)
        {
            Utility.DebugLog("========>  m_WaitToCreateView.Count>0  m_WaitToCreateView.Count:   " + m_WaitToCreateView.Count);
            return false;
        }

        foreach (NvCharacterView view in m_CharactersViewMap.Values)
        {
            if (!view.IsAvatarCreated())
            {
                Utility.DebugLogWarning("========> !view.IsAvatarCreated() <=============  view: " + view.name + " Time: " + Time.realtimeSinceStartup);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A gid that is already in m_CharactersModuleMap makes the Add at the end throw, after the new
    /// GameObject has been created. An already-present GameObject entry is kept rather than
    /// replaced.
    /// </summary>
    public NvCharacterModule CreateCharacterModule(int charid, int chargid,FightActorBase actorbase = null)
    {
        if (m_GameObjectMap.ContainsKey(chargid))
        {
            Utility.DebugLogError("Check it !  you already have a character gid = " + chargid);
        }

        GameObject charobj = new GameObject("Character_id(" + charid + ") gid(" + chargid +")");

        NvCharacterModule charModule = charobj.AddComponent<NvCharacterModule>() as NvCharacterModule;
        charModule.InitChar(charid, chargid, actorbase);

        if (m_GameObjectMap.ContainsKey(chargid))
        {
            Utility.DebugLog(" *******   Check it!!  ******** ");
        }
        else
        {
            m_GameObjectMap.Add(chargid, charobj);    
        }
        
        m_CharactersModuleMap.Add(chargid, charModule);

        return charModule;
    }

    public NvCharacterView GetCharacterView(int gid)
    {
        NvCharacterView view = null;
        m_CharactersViewMap.TryGetValue(gid, out view);
        return view;

    }

    public NvCharacterModule GetCharacterModule(int gid)
    {
        NvCharacterModule view = null;
        m_CharactersModuleMap.TryGetValue(gid, out view);
        return view;

    }

    /// <summary>
    /// Only acts on a gid that CreateCharacterModule registered first; an unknown gid is logged and
    /// ignored. Only maxhp is clamped, so maxhp 0 is stored as 1, while maxmp, hp and mp are stored
    /// as given.
    /// </summary>
    public void InitModule(int gid, string name, int appid, int maxhp = 1, int maxmp = 1, int hp = 1, int mp = 1, int boxid = 0, bool isvisable = true,
        bool IsCombine = false,NvAvatarCreatedEventItem evt = null)
    {
        // The caller's IsCombine is replaced with false here, so views created through this path
        // always get false.
        IsCombine = false;
        if (m_CharactersModuleMap.ContainsKey(gid))
        {
            m_CharactersModuleMap[gid].m_ObjName = name;
            m_CharactersModuleMap[gid].m_AppearceId = appid;

            maxhp = maxhp < 1?1:maxhp;
            m_CharactersModuleMap[gid].m_BoxIndex = boxid;
            m_CharactersModuleMap[gid].m_MaxHp = maxhp;
            m_CharactersModuleMap[gid].m_MaxMp = maxmp;
            m_CharactersModuleMap[gid].m_CurHp = hp;
            m_CharactersModuleMap[gid].m_CurMp = mp;

            int id = m_CharactersModuleMap[gid].m_CharId;
            CreateCharacterView(id, gid, name, appid, isvisable,IsCombine,evt);
        }
        else
        {
            Utility.DebugLog(" check it! !  gid: " + gid + "  name" + name + "  maxhp: " + maxhp);
        }
        
    }

    /// <summary>
    /// Returns null when the gid has no GameObject entry or no appearance is found. If both lookups
    /// fail, nothing is created.
    /// </summary>
    public NvCharacterView CreateCharacterView(int charid, int chargid, string objname,int appearceId , bool IsVisable, bool IsCombine,NvAvatarCreatedEventItem evt)
    {
        IsCombine = false;
        NvCharacterView view = null;
        Appearance appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(
            charid, appearceId);
        
        // Falls back to appearance (500001, 1), the same id GetCharaIdByJobAndGender gives for
        // gender 0, job 1.
        if (appearance == null)
        {
            appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(
                500001, 1);
        }

        if (appearance != null)
        {
            if (m_GameObjectMap.ContainsKey(chargid))
            {
                view = m_GameObjectMap[chargid].GetComponent<NvCharacterView>();
                // A new view and NvCharacterFade are added only when the object has no view and
                // the gid is not yet mapped. An existing view component is logged but still
                // re-initialized below.
                if (view == null && !m_CharactersViewMap.ContainsKey(chargid))
                {
                    view = m_GameObjectMap[chargid].AddComponent<NvCharacterView>();
					m_GameObjectMap[chargid].AddComponent<NvCharacterFade>();
                }
                else
                {
                    Utility.DebugLogError("  check it ");
                }

                if (view)
                {
                    view.InitChar(objname, charid, appearceId, chargid, ref appearance, Vector3.one, IsVisable,IsCombine,evt);

                    m_CharactersViewMap[chargid] = view;
                    // Add throws if the same gid is queued twice before the next Update clears the
                    // queue.
                    m_WaitToCreateView.Add(chargid, view);
                }
            }
        }
        else
        {
            Utility.DebugLog("check it");
        }

        return view;
    }

    /// <summary>
    /// Removes the gid from all three maps. Returns true only when IsDestroyObj is true and the
    /// GameObject was destroyed. With IsDestroyObj false, the entries are dropped but the object
    /// stays alive and false is returned.
    /// </summary>
    public bool DestroyCharacter(int chargid, bool IsDestroyObj = true)
    {
        if(m_GameObjectMap.ContainsKey(chargid))
        {
            GameObject gameobj = null;

            if (m_CharactersViewMap.ContainsKey(chargid))
            {
                m_CharactersViewMap.Remove(chargid);
            }

            if (m_CharactersModuleMap.ContainsKey(chargid))
            {
                m_CharactersModuleMap.Remove(chargid);
            }

            if (m_GameObjectMap.ContainsKey(chargid))
            {
                if (IsDestroyObj)
                {
                    gameobj = m_GameObjectMap[chargid];
                }
                m_GameObjectMap.Remove(chargid);
            }
            
            if (gameobj != null)
            {
                Object.Destroy(gameobj);
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// The gid must have a view; for an unknown gid, GetCharacterView returns null and MoveTo
    /// throws.
    /// </summary>
    public void SendMove(int chargid,Vector3 targetpos)
    {
        NvCharacterView view = GetCharacterView(chargid);
        view.MoveTo(targetpos, true);
    }

    public void DestroyAllPlayer()
    {
        // The objects are copied out first so the maps can be cleared before any Destroy call.
        List<GameObject> lstObj = new List<GameObject>();
        foreach (GameObject obj in this.m_GameObjectMap.Values)
        {
            lstObj.Add(obj);
        }
        m_GameObjectMap.Clear();
        m_CharactersViewMap.Clear();
        m_CharactersModuleMap.Clear();

        foreach (GameObject obj in lstObj)
        {
            // Unity's null test also skips objects that were already destroyed elsewhere.
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
    }

    public void OnDestroy()
    {
        DestroyAllPlayer();
    }

    /// <summary>
    /// Gids above 10020 are rejected, which keeps the fixed gids used by CreateCardCharacter
    /// (10021) and CreateSelectCharacter (10041) out of reach.
    /// </summary>
    public GameObject CreateMoveCharacter(int charid, int chargid, int appid = 1, NvAvatarCreatedEventItem evthandlecreate = null)
    {

        if (chargid > 10020)
        {
            Utility.DebugLogError("Check it!!");
            return null;
        }
        NvCharacterView view = GetCharacterView(chargid);
        // Reuse path: the existing view is re-initialized with the new charid and appid and reset
        // at once, without going through the Update queue. A null appearance is only warned about
        // and still passed on.
        if (view != null)
        {
            //拿到资源
            NvAppearanceController ctr = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
            Appearance app = ctr.GetAppearance(charid, appid);
            if (app == null)
            {
                Utility.DebugLogWarning("check it !!(app==null: charid:" + charid);
            }


            view.InitChar(view.m_ObjName, charid, appid, view.m_Chargid, ref app, Vector3.one, true,false,evthandlecreate);
            view.ResetAvatar();
            
            return view.gameObject;
           
        }

        // New path: CreateCharacterModule, then InitModule with every stat set to 1, then a motion
        // listener, ground ray check and shadow are attached.
        NvCharacterModule module = CreateCharacterModule(charid, chargid);
        if (module == null)
        {
            Utility.DebugLogError("Check it!!");
            return null;
        }

        InitModule(chargid, "moveChara_" + chargid, appid, 1, 1, 1, 1, 0, true,false, evthandlecreate);

        NvMotionListener motionlistener = module.gameObject.AddComponent<NvMotionListener>() as NvMotionListener;

        GroundRayCheck groundray = module.gameObject.AddComponent<GroundRayCheck>();
        // Height offset for the ground ray check; only move characters get this component.
        groundray.offset = 0.6f;
        //lighting
        NvCharacterShadow shadow = module.gameObject.AddComponent<NvCharacterShadow>();
        return module.gameObject;
    }

    /// <summary>
    /// Always uses gid 10041, so there is at most one select character. Unlike the move character,
    /// it gets no GroundRayCheck.
    /// </summary>
    public GameObject CreateSelectCharacter(int charid, int appid = 1, NvAvatarCreatedEventItem evthandlecreate = null)
    {
        int chargid = 10041;
        NvCharacterView view = GetCharacterView(chargid);
        Utility.DebugLogWarning("===================> CreateSelectCharacter:  gid: " + chargid + "  charid: " + charid);
        if (view != null)
        {
            NvAppearanceController ctr = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
            Appearance app = ctr.GetAppearance(charid, appid);
            if (app == null)
            {
                Utility.DebugLogWarning("check it !!(app==null: charid:" + charid);
            }

            view.InitChar(view.m_ObjName, charid, appid, chargid, ref app, Vector3.one, true,false,evthandlecreate);
            view.ResetAvatar();

            return view.gameObject;
        }

        NvCharacterModule module = CreateCharacterModule(charid, chargid);
        if (module == null)
        {
            Utility.DebugLogError("Check it!!");
            return null;
        }

        // IsCombine true is passed here, but InitModule overwrites it with false.
        InitModule(chargid, "SelectChara_" + chargid, appid, 1, 1, 1, 1, 0, true, true,evthandlecreate);

        NvMotionListener motionlistener = module.gameObject.AddComponent<NvMotionListener>() as NvMotionListener;

        //lighting
        NvCharacterShadow shadow = module.gameObject.AddComponent<NvCharacterShadow>();

        return module.gameObject;
    }

    /// <summary>
    /// Always uses gid 10021. The reuse path hands IsCombine true straight to the view, while a new
    /// card character ends up with false through InitModule. Only a motion listener is added.
    /// </summary>
    public GameObject CreateCardCharacter(int charid, int appid = 1, NvAvatarCreatedEventItem evthandlecreated = null)
    {
        int chargid = 10021;
        NvCharacterView view = GetCharacterView(chargid);
        if (view != null)
        {
            NvAppearanceController ctr = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
            Appearance app = ctr.GetAppearance(charid, appid);
            if (app == null)
            {
                Utility.DebugLogWarning("check it !!(app==null: charid:" + charid);
            }

            view.InitChar(view.m_ObjName, charid, appid, chargid, ref app, Vector3.one, true, true,evthandlecreated);
            view.ResetAvatar();

            return view.gameObject;
        }

        NvCharacterModule module = CreateCharacterModule(charid, chargid);
        if (module == null)
        {
            Utility.DebugLogError("Check it!!");
            return null;
        }

        InitModule(chargid, "CardChara_" + chargid, appid, 1, 1, 1, 1, 0, true, true, evthandlecreated);

        NvMotionListener motionlistener = module.gameObject.AddComponent<NvMotionListener>() as NvMotionListener;

        return module.gameObject;
    }

    /// <summary>
    /// Returns 0 for any job other than 1 to 3 or any gender other than 0 or 1. For example, gender
    /// 1 with job 2 gives 500004.
    /// </summary>
    public int GetCharaIdByJobAndGender( int job, int gender)
    {
        int charaid = 0;

        if (gender == 0)
        {
            switch (job)
            {
                case 1:
                    charaid = 500001;
                    break;

                case 2:
                    charaid = 500003;
                    break;

                case 3:
                    charaid = 500005;
                    break;

                default:
                    break;
            }

        }

        else if (gender == 1)
        {
            switch (job)
            {
                case 1:
                    charaid = 500002;
                    break;

                case 2:
                    charaid = 500004;
                    break;

                case 3:
                    charaid = 500006;
                    break;

                default:
                    break;
            }
        }

        return charaid;
    }

    public void TryToDestroyCharacters()
    {
        // Views are collected first because DestroyCharacter removes entries from
        // m_CharactersViewMap, and doing that while enumerating it would throw.
        List<NvCharacterView> todelete = new List<NvCharacterView>();
        foreach (NvCharacterView view in m_CharactersViewMap.Values)
        {
            if (view.IsNeedDestroy())
            {
                todelete.Add(view);
            }
        }

        foreach (NvCharacterView view in todelete)
        { 
            DestroyCharacter(view.m_Chargid);
        }
    }
}
