/*
 * Manages the visible side of one battle character. It requests appearance resources, fight BB
 * resources and animation resources through its own NvCharacterLoader. Once OnResourceAllLoaded is
 * called, it builds or resets an NvAvatar, plays motions, moves the object toward targets, and
 * shows HP/MP bars and floating damage, skill and buff text. Several coroutines poll every 0.1
 * seconds until the model exists, and in combine mode until the mesh combiner and mirroring have
 * finished. They then start the first motion, apply visibility and scale, and raise
 * OnAvatarResetOver. Shared flags link these steps and guard PlayMotion and movement:
 * m_IsCreateRes, m_IsInitMotion, m_IsMove, plus m_CurMotion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxdalorUnity.PlatformSupport.JSON;
using UnityEngine;

/// <summary>
/// Awake wires this component to global controllers through Singlton.getInstance and adds its own
/// NvCharacterLoader. Every member that uses m_Loader or those controllers assumes Awake has
/// already run.
/// </summary>
[Serializable]
public class NvCharacterView: MonoBehaviour
{
    /// <summary>
    /// Keys the per-character motion table. GetMotion looks motions up under this id first, and
    /// GetAnimationList reads the fight controller's motion set under it.
    /// </summary>
    public int m_CharId;
    /// <summary>
    /// Identifier passed to EventOnStop subscribers and to NvCharacterController.DestroyCharacter
    /// in OnDestroy. The values -2 and 10 only switch on extra logging.
    /// </summary>
    public int m_Chargid;
    public int m_AppearanceId;
    public string m_ObjName = string.Empty;
    /// <summary>
    /// InitChar and SetAppearance fill this in place through Copy, and the weapon methods extend or
    /// reduce it. Resource changes reach the model only through PrepareResources. SetScale and the
    /// bound-size methods read it directly.
    /// </summary>
    public Appearance m_Appearance = new Appearance(); //形象
    /// <summary>
    /// Created on the first OnResourceAllLoaded and reused by later loads. DeletAvatar sets it back
    /// to null; ResetAvatar does so only when the avatar has a combine object.
    /// </summary>
    public NvAvatar m_Avatar;
    public Animation m_Animation;
    /// <summary>
    /// PlayMotion overwrites this with the chosen descriptor before checking whether the avatar
    /// exists, so it can name a motion that has not started. ClearCurMotion resets it to the wait
    /// motion.
    /// </summary>
    public MotionDesc m_CurMotion = new MotionDesc();//播放动作
    /// <summary>
    /// Distance per second used by UpdataMove. It is also passed to NvGlobalFunc.IsStopMove.
    /// </summary>
    public float m_MoveSpeed = 15.0f;
    public float m_Alpha = 1;
    /// <summary>
    /// Remembered so that objects created later start with the same visibility: the fight BB in
    /// LoadBB and particles in AddParticle.
    /// </summary>
    public bool m_IsVisable = true;
    /// <summary>
    /// When true, the three waiting coroutines also block until a SkinnedMeshCombinertest under the
    /// resource object reports m_IsCombiner.
    /// </summary>
    public bool m_IsCombine = false;
    /// <summary>
    /// Set by WaitToPlayMotion after the first motion request. OnAvatarChange waits for this before
    /// it applies visibility and scale and raises the created event.
    /// </summary>
    public bool m_IsInitMotion = false;
    /// <summary>
    /// Applied to the shadow and avatar by SetScale once OnAvatarChange runs.
    /// </summary>
    public Vector3 m_Scale = new Vector3(1,1,1);

    /// <summary>
    /// Maps a weapon slot to the appearance whose item for that slot last had a non-empty resource
    /// name; see SetWeapon.
    /// </summary>
    public Dictionary<EquipPos, Appearance> m_Weapons = new Dictionary<EquipPos, Appearance>();

    /// <summary>
    /// Each particle is stored as its own key and value, so the dictionary works as a set. Adding
    /// the same particle twice keeps one entry.
    /// </summary>
    private Dictionary<NvParticle, NvParticle> m_ParticleList = new Dictionary<NvParticle, NvParticle>();

    /// <summary>
    /// Set inside the asynchronous instantiate callback in LoadBB, so it stays null until the
    /// FightBB2 copy exists.
    /// </summary>
    private NvBillboard m_CurHpBillboard;// 延生的血条
    /// <summary>
    /// Found lazily under the billboard entity by OnHpMpUpdata. Both bars are looked up together,
    /// and the lookup is retried while either is null.
    /// </summary>
    private NvUIProgressBar m_hpBar;
    private NvUIProgressBar m_mpBar;

    /// <summary>
    /// The damage, critical, skill and buff billboards all report creation through
    /// OnDamageHintCreated, which fills the matching label field below.
    /// </summary>
    private NvBillboard m_damageHint;//伤害提示
    private NvBillboard m_damageHintCrt;//暴击伤害提示
    private NvBillboard m_skillupname;//技能名称
    private NvBillboard m_buffupname;//buff名称
    private NvUITextImageLable m_SkillUpLabel;
    private NvUITextImageLable m_BuffUpLabel;
    /// <summary>
    /// Null until OnDamageHintCreated runs for m_damageHint. SetHurtBBText writes to it without a
    /// check.
    /// </summary>
    private NvUINumLabel m_damageHintLabel;
    private NvUINumLabel m_damageHintLabelCrt;

    private NvCharacterController m_CharacterCtr;
    /// <summary>
    /// Chosen in OnDead from the battle component's m_IsNeedResurgence and exposed through
    /// IsNeedDestroy.
    /// </summary>
    private bool m_IsNeedToDestroy = false;
    /// <summary>
    /// Set only after a successful ResetAvatar in OnResourceAllLoaded. PrepareResources, InitChar
    /// and both weapon methods clear it. PlayMotion plays nothing while it is false.
    /// </summary>
    private bool m_IsCreateRes;
    /// <summary>
    /// Set in the LoadBB callback once the prefab copy is wired. LoadBB skips instantiation while
    /// it is true.
    /// </summary>
    private bool m_IsLoadBBFight = false;
    /// <summary>
    /// True from MoveTo until Stop. UpdataMove only steps the position while it is set.
    /// </summary>
    private bool m_IsMove = false;
    /// <summary>
    /// Handler item that OnAvatarChange merges into OnAvatarResetOver. InitChar and AddEventCreated
    /// replace it.
    /// </summary>
    private NvAvatarCreatedEventItem m_EvtHandleCreated;
    public delegate void AvatarResetOver(GameObject obj);
    public delegate void CharacterAnimEnd();
    /// <summary>
    /// Awake subscribes the empty tmpfuc, which gives the event a subscriber when OnAvatarChange
    /// invokes it without a null check.
    /// </summary>
    private event AvatarResetOver OnAvatarResetOver;
    /// <summary>
    /// Invoked by NotifyHpMpListener with m_uuid and the clamped HP and MP.
    /// </summary>
    private event NvFightController.HpMpUpdateEvent m_HpMpUpdateCallback;
    /// <summary>
    /// Move target for UpdataMove. OnResourceAllLoaded sets it to the model's position, and Stop
    /// leaves it at the final position, so GetTargetPos reports where the character stands when
    /// idle.
    /// </summary>
    private Vector3 m_CurTargetPos = Vector3.zero;
    private NvEfxController m_EfxCtr;
    private NvCharacterLoader m_Loader;
    /// <summary>
    /// One id shared by all HP/MP listeners. Each AddHpMpUpdateListener call overwrites it.
    /// </summary>
    private string m_uuid = string.Empty;
    public delegate void StopHandler(int gid);
    /// <summary>
    /// Raised by Stop with m_Chargid when a move reaches its target. Awake adds the empty OnStop
    /// handler.
    /// </summary>
    public event StopHandler EventOnStop;
    /// <summary>
    /// Raised by OnAnimEnd. Awake adds the empty defaultonanimend handler.
    /// </summary>
    public event CharacterAnimEnd EvtOnAnimEnd;
    
    
    /// <summary>
    /// Each Awake adds a fresh NvCharacterLoader. AddResource, RemoveAllResources and
    /// GetResAlreadyLoaded all go through that instance.
    /// </summary>
    void Awake()
    {
        EventOnStop += OnStop;
        OnAvatarResetOver += tmpfuc;
        EvtOnAnimEnd += defaultonanimend;
        m_CharacterCtr = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        m_Loader = gameObject.AddComponent<NvCharacterLoader>();
        m_EfxCtr = Singlton.getInstance("NvEfxController") as NvEfxController;
        m_FightCtr = FindObjectOfType(typeof(NvFightController)) as NvFightController;
    }

    void Start()
    {
    }

    /// <summary>
    /// Movement is the only per-frame work done here. Motions and billboard setup advance through
    /// coroutines and callbacks.
    /// </summary>
    void Update()
    {
		UpdataMove();
    }

    /// 角色形象是否已创建成功
    public bool IsAvatarCreated()
    {

        // The result is true only after OnResourceAllLoaded has finished a successful ResetAvatar
        // and nothing has cleared m_IsCreateRes since. It is false while the loader still has
        // queued resources.
        if (m_IsCreateRes == false && m_Loader.m_WaitToLoadResList.Count > 0)
        {
            return false;
        }

        return m_IsCreateRes;
    }

    /// <summary>
    /// Delegates to the loader, so only resources requested through PrepareResources can be
    /// returned. LoadBB uses it to fetch the FightBB2 prefab.
    /// </summary>
    public UnityEngine.Object GetResAlreadyLoaded(string resname)
    {
        return m_Loader.GetResAlreadyLoaded(resname);
    }

    /// 所有资源加载完成
    ///需要在这里进行Avatar的时间，才能应用到已经加载好的资源
    public void OnResourceAllLoaded()
    {
        // Order matters below. The avatar must reset before m_IsCreateRes is set, and
        // m_IsCreateRes must be set before InitAnimation's coroutine calls PlayMotion.
        // OnAvatarChange is started last and waits for the first motion itself.
        if( m_Avatar == null )
        {
            m_Avatar = new NvAvatar(m_Appearance, this.gameObject, this);
        }

        bool bOk = m_Avatar.ResetAvatar();
        if (bOk == false)
        {
            Utility.DebugLogError("==> check it m_Avatar.ResetAvatar()==false!!");
            // On failure m_IsCreateRes stays false, and no animation, BB or created event is
            // started for this load.
            return;
        }
        m_IsCreateRes = true;
        if (m_Avatar != null && m_Avatar.m_ResObj != null)
        {
            Utility.DebugLog(" name: "+gameObject.name  + " OnResourceAllLoaded");
            // Starting the target at the current position means GetTargetPos reports the spawn
            // point until the first MoveTo.
            m_CurTargetPos = m_Avatar.m_ResObj.transform.position;
            m_Avatar.m_ResObj.layer = LayerMask.NameToLayer( "FightPlayer" );
        }
        if (m_IsCombine)
        {
            m_Avatar.CombineBody(m_IsVisable);
        }
        // This coroutine and WaitToPlayMotion start together. In combine mode WaitToPlayMotion
        // waits for the m_IsMirrorBody flag that this one sets.
        StartCoroutine(WaitToMirrorBody());
        InitAnimation();
        

        // Starts loading the fight BB. The billboard copy is made asynchronously, so
        // m_CurHpBillboard may still be null just below; the bars are then filled later by
        // OnHpMpBarCreated.
        OnAvatarResetOk();

        GameObject obj = NvGlobalFunc.GetResObj(gameObject);
        // Bars are refreshed here only when the run type is Game.
        if( obj != null && NvConst.GetRunType() == RunType.Game )
        {
            OnHpMpUpdata();
        }
        
        StartCoroutine( OnAvatarChange() );
    }

    /// <summary>
    /// Stores the model's legacy Animation. AlwaysAnimate keeps it updating while off screen. The
    /// first motion is queued through WaitToPlayMotion. Without an Animation on the model,
    /// m_Animation keeps its old value and no first motion is queued.
    /// </summary>
    public void InitAnimation()
    {
        GameObject obj = NvGlobalFunc.GetResObj(gameObject);
        if( obj != null && obj.animation != null )
        {
            m_Animation = obj.animation;
            m_Animation.cullingType = AnimationCullingType.AlwaysAnimate;
            StartCoroutine( WaitToPlayMotion() );
        }
    }

    /// <summary>
    /// Fallback that PlayMotion uses when the model lacks a clip. It builds the shared animation
    /// resource name from the clip name and the current model name, and loads that object through
    /// NvAnimationStore. It returns the loaded object's clip of the same name, or null with an
    /// error log.
    /// </summary>
    AnimationClip LoadClipFromCommonAnimRes( string clipname )
    {
        if( m_Avatar == null )
        {
            Utility.DebugLogError("!!!!!!  m_Avatar == null");
            return null;
        }
        
        if( m_Avatar.m_ResObj == null )
        {
            Utility.DebugLogError("!!!!!!  m_Avatar.m_ResObj == null");
            return null;
        }
        
        GameObject objclipanim = null;
        string animresname = string.Empty;

        animresname = GetClipResNameByClipName( clipname );
        
        objclipanim = NvAnimationStore.Inst.LoadAnimationObj( animresname );

        if (objclipanim != null && objclipanim.animation != null )
        {
            return objclipanim.animation.GetClip( clipname ); 
        }

        Utility.DebugLogError(gameObject.name + "Check it!!animres  animresname: " + animresname);
        return null;
    }

    /// <summary>
    /// Example: resName "wolfM01" with clipname "run" gives main name "wolf", then
    /// "player/Animation/wolf". Because the name contains an upper-case M, the result is
    /// "player/Animation/wolfM@run". A name with an F and no M gets "F@", anything else just "@",
    /// and M is tested first. With resName empty, the model name is used, so either the argument or
    /// a loaded m_Avatar.m_ResObj must supply a name.
    /// </summary>
    public string GetClipResNameByClipName( string clipname, string resName = null )
    {
        //角色动作动画资源:播放角色动作必须要从这个资源中读取clip
        string animresname = string.Empty;
        if( string.IsNullOrEmpty( resName ) && m_Avatar != null && m_Avatar.m_ResObj != null )
        {
            resName = m_Avatar.m_ResObj.name;
        }

        string mainname = SplitAvatarMainTypeName(resName);
        mainname = "player/Animation/" + mainname;
        //资源的命名跟clipname的时间轴名字必须保持一致,如: yaksha_playerM_fight_wait_01
        if (resName.Contains("M"))
        {
            mainname = mainname + "M@" + clipname;
        }   
        else if(resName.Contains("F"))
        {
            mainname = mainname + "F@" + clipname;
        }
        else
        {
            mainname = mainname + "@" + clipname;
        }
        
        animresname = mainname;
        return animresname;
    }

    /// <summary>
    /// Collects the leading run of lower-case ASCII letters and stops at the first other character.
    /// "wolfM01" gives "wolf", while "Wolf" and an empty input both give an empty string.
    /// </summary>
    string SplitAvatarMainTypeName( string resobjname )
    {
        string mainname = string.Empty;
        for( int i = 0; i < resobjname.Length; i++ )
        {
            if( resobjname[i] < 'a' || resobjname[i] > 'z' )
            {
                break;
            }

            mainname += resobjname[i];
        }
        return mainname;
    }

    /// <summary>
    /// Polls every 0.1 seconds until the model exists, then until m_Avatar exists, and in combine
    /// mode until the combiner has finished. Only characters whose NvCharacterModule has a negative
    /// m_BoxIndex are mirrored. m_IsMirrorBody is set at the end either way, which releases the
    /// waits in WaitToPlayMotion and OnAvatarChange.
    /// </summary>
    IEnumerator WaitToMirrorBody()
    {
        while( NvGlobalFunc.GetResObj(this.gameObject) == null )
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        while( m_Avatar == null )
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        GameObject objtmp = NvGlobalFunc.GetResObj(this.gameObject);

        if (m_IsCombine)
        {
            while (objtmp.GetComponentInChildren<SkinnedMeshCombinertest>() == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
        
            SkinnedMeshCombinertest combiner = objtmp.GetComponentInChildren<SkinnedMeshCombinertest>();
           
            while (combiner.m_IsCombiner == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        NvCharacterModule modeule = gameObject.GetComponent<NvCharacterModule>();
        if( modeule != null )
        {
            int boxid = modeule.m_BoxIndex;
            if( boxid < 0 )
            {
                m_Avatar.MirrorBody();
            }
        }
        m_Avatar.m_IsMirrorBody = true;
    }

    /// <summary>
    /// Starts the current motion when m_CurMotion holds a non-zero id, otherwise the wait motion,
    /// looped in both cases. m_IsInitMotion is set even when PlayMotion returned early, so
    /// OnAvatarChange continues regardless.
    /// </summary>
    IEnumerator WaitToPlayMotion()
    {
        while( NvGlobalFunc.GetResObj(this.gameObject) == null )
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        GameObject objtmp = NvGlobalFunc.GetResObj(this.gameObject);

        if (m_IsCombine)
        {
            while (objtmp.GetComponentInChildren<SkinnedMeshCombinertest>() == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            SkinnedMeshCombinertest combiner = objtmp.GetComponentInChildren<SkinnedMeshCombinertest>();

            while (combiner.m_IsCombiner == false)
            {
                yield return new WaitForSeconds(0.1f);
            }

            while (m_Avatar.m_IsMirrorBody == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        if (m_CurMotion == null || m_CurMotion.m_MotionId == 0)
        {
            PlayMotion(NvConst.WAIT_MOTION_ID, WrapMode.Loop);
        }
        else
        {
            PlayMotion(m_CurMotion.m_MotionId, WrapMode.Loop);
        } 
        m_IsInitMotion = true;
    }

    //==============================================以下的是做战斗逻辑的BB=============================================
    private bool IsCanUseBB()
    {
        // True only when the run type is Game and the NvBattleManager singleton reports a fight.
        // PrepareResources and LoadBB both ask this, so the prefab is requested and instantiated
        // under the same test at those two moments.
        if (NvConst.GetRunType() != RunType.Game)
        {
            Utility.DebugLogError("NvConst.GetRunType()!= RunType.Game");
            return false;
        }

        NvBattleManager sBattleManager = Singlton.getInstance("NvBattleManager") as NvBattleManager;
        if (sBattleManager.IsFighting())
        {
            Utility.DebugLogError("levelname.Contains(construction) || levelname.Contains(avata)");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reached by name: LoadBB stores "OnHpMpBarCreated" in the billboard's EventFunc, so renaming
    /// this method breaks the link. It fills the bars, then scales the billboard to 0.4 by 0.4.
    /// </summary>
    private void OnHpMpBarCreated(object sender)
    {
        OnHpMpUpdata();
        m_CurHpBillboard.scale = new Vector3(0.4f, 0.4f, 1.0f);
    }

    /// <summary>
    /// Shared creation handler for the four hint billboards, also bound by name from LoadBB. It
    /// identifies the sender by reference and caches that billboard's label. The critical label's
    /// sprite table gets "yellow_0" to "yellow_9" at indices 0 to 9 and the minus and plus sprites
    /// at 10 and 11. The sender is deactivated at the end, so the hint stays hidden until a hint
    /// method shows it.
    /// </summary>
    private void OnDamageHintCreated(object sender)
    {
        NvBillboard bb = sender as NvBillboard;
        if (bb == m_damageHint)
        {
            m_damageHintLabel = m_damageHint.Entity.transform.Find("UINumLabel").GetComponent<NvUINumLabel>();
            m_damageHintLabel.isFixedWidth = true;
        }
        else if (bb == m_damageHintCrt)
        {
            m_damageHintLabelCrt = m_damageHintCrt.Entity.transform.Find("UINumLabel").GetComponent<NvUINumLabel>();
            for (uint i = 0; i < 10; i++)
            {
                m_damageHintLabelCrt.spriteTable[i] = "yellow_" + i;
            }
            m_damageHintLabelCrt.spriteTable[10] = "yellow_minus";
            m_damageHintLabelCrt.spriteTable[11] = "yellow_plus";
            m_damageHintLabelCrt.isFixedWidth = true;
        }
        else if (bb == m_skillupname)
        {
            m_SkillUpLabel = m_skillupname.Entity.transform.Find("SkillNameUp").GetComponent<NvUITextImageLable>();
            m_SkillUpLabel.isFixedWidth = false;
        }

        else if (bb == m_buffupname)
        {
            m_BuffUpLabel = m_buffupname.Entity.transform.Find("BuffCreate").GetComponent<NvUITextImageLable>();
            m_BuffUpLabel.isFixedWidth = false;
        }
        bb.activate = false;
    }

    /// <summary>
    /// Handles only the buff billboard and ignores other senders. It prepares m_BuffUpLabel the
    /// same way as the buff branch of OnDamageHintCreated.
    /// </summary>
    private void OnBuffBeginCreated(object sender)
    {
        NvBillboard bb = sender as NvBillboard;
        if (bb != m_buffupname)
        { return; }
        m_BuffUpLabel = m_buffupname.Entity.transform.Find("BuffCreate").GetComponent<NvUITextImageLable>();
        m_BuffUpLabel.isFixedWidth = false;
        bb.activate = false;
    }
    /// <summary>
    /// Same as OnBuffBeginCreated, for the skill-name billboard and m_SkillUpLabel.
    /// </summary>
    private void OnSkillNameCreated(object sender)
    {
        NvBillboard bb = sender as NvBillboard;
        if (bb != m_skillupname)
        { return; }
        m_SkillUpLabel = m_skillupname.Entity.transform.Find("SkillNameUp").GetComponent<NvUITextImageLable>();
        m_SkillUpLabel.isFixedWidth = false;
        bb.activate = false;
    }

    /// <summary>
    /// Needs the FightBB2 prefab among the loaded resources, which PrepareResources requests when
    /// IsCanUseBB holds. The callback parents the copy under this object with identity local
    /// position, rotation and scale. It then hooks each billboard's creation callback by method
    /// name, marks the BB as loaded and applies the stored visibility.
    /// </summary>
    private void LoadBB()
    {
        if( IsCanUseBB() )
        {                        
            UnityEngine.Object BBObj = GetResAlreadyLoaded("Combat Prefabs/FightBB2");

            if (BBObj == null)
            {
                Utility.DebugLog("BBObj == null !!");
            }

            if (BBObj != null && m_Avatar != null && m_Avatar.m_ResObj != null && m_IsLoadBBFight == false)
            {
                Utility.InstantiateAsyn(BBObj, (realobj) =>
                {
                    GameObject child = (GameObject)realobj;
                    child.name = BBObj.name;
                        child.transform.parent = this.transform;
                        child.transform.localPosition = Vector3.zero;
                        child.transform.localRotation = Quaternion.identity;
                        child.transform.localScale = Vector3.one;
                        // The hit-point board path must exist in the prefab. The hint paths below
                        // are optional and skipped when missing.
                        m_CurHpBillboard = child.transform.FindChild("bloodboard/HpBar").GetComponent<NvBillboard>();
                        m_CurHpBillboard.EventReceiver = this.gameObject;
                        m_CurHpBillboard.EventFunc = "OnHpMpBarCreated";

                        Transform damageHintTrans = child.transform.FindChild("hurtboardnode/damage_hint");
                        if (damageHintTrans != null)
                        {
                            m_damageHint = damageHintTrans.GetComponent<NvBillboard>();
                            m_damageHint.EventReceiver = this.gameObject;
                            m_damageHint.EventFunc = "OnDamageHintCreated";
                        }

                        Transform damageHintTransCrt = child.transform.FindChild("hurtboardnode/damage_hint_cri");
                        if (damageHintTransCrt != null)
                        {
                            m_damageHintCrt = damageHintTransCrt.GetComponent<NvBillboard>();
                            m_damageHintCrt.EventReceiver = this.gameObject;
                            m_damageHintCrt.EventFunc = "OnDamageHintCreated";
                        }

                        Transform skillname = child.transform.FindChild("hurtboardnode/SkillName");
                        if (skillname != null)
                        {
                            m_skillupname = skillname.GetComponent<NvBillboard>();
                            m_skillupname.EventReceiver = this.gameObject;
                            m_skillupname.EventFunc = "OnDamageHintCreated";
                        }

                        Transform buffname = child.transform.FindChild("hurtboardnode/BuffCreateprafb");
                        if (buffname != null)
                        {
                            m_buffupname = buffname.GetComponent<NvBillboard>();
                            m_buffupname.EventReceiver = this.gameObject;
                            m_buffupname.EventFunc = "OnDamageHintCreated";
                        }
                        m_IsLoadBBFight = true;
                        SetBBVisable(m_IsVisable);
                    }
                    );
            }
        }
    }
    //==============================================以上的是做战斗逻辑的BB=============================================

    public void OnAvatarResetOk()
    {
        // Runs from OnResourceAllLoaded after the avatar reset, so m_Avatar.m_ResObj is already
        // set when LoadBB checks it.
        LoadBB();
    }
    
    /// <summary>
    /// Returns a fixed weight of 1 for every character.
    /// </summary>
    public float GetWeightToCreateRes()
    {
        return 1.0f;
    }

    /// <summary>
    /// Null before the first successful load and after DeletAvatar.
    /// </summary>
    public GameObject GetResObj()
    {
        if (m_Avatar != null)
        {
            return m_Avatar.m_ResObj;
        }
        return null;
    }
    
    /// <summary>
    /// Maps a hit to NvConst.ANIM_CHAR_ATK and a critical to NvConst.ANIM_CHAR_CRTI. Any other
    /// result gives an empty string.
    /// </summary>
    string GetHurtBBtextStateByResult(string attackresult)
    {
        if (attackresult == NvConst.HURT_RESULT_HIT)
        {
            return NvConst.ANIM_CHAR_ATK;
        }
        else if (attackresult == NvConst.HURT_RESULT_CRT)
        {
            return NvConst.ANIM_CHAR_CRTI;
        }
        return string.Empty;
    }

    /// <summary>
    /// A value of zero is ignored. Hit and buff-hit results show the value on the normal label and
    /// hide the critical board. A critical shows it on the critical label and hides the normal one,
    /// and other results change nothing. Values above zero are tinted (0,1,0,1) and values at or
    /// below zero (1,1,1,1), so -35 on a hit is drawn white. Both label fields must already be
    /// filled by OnDamageHintCreated.
    /// </summary>
    void SetHurtBBText(int val, string result)
    {
        if (val == 0)
        {
            return;
        }

        if (m_damageHint != null && m_damageHintCrt != null)
        {
            bool isneedplay = false;
            NvUINumLabel itemplay = null;

            if (result == NvConst.HURT_RESULT_HIT)
            {
                m_damageHintLabel.Value = val;
                m_damageHint.activate = true;
                Color color = GetOneBBColor(m_damageHint);
                if (val <= 0)//闪避
                {
                    color.r = 1;
                    color.g = 1;
                    color.b = 1;
                    color.a = 1;
                }
                else//普通
                {
                    color.r = 0;
                    color.g = 1;
                    color.b = 0;
                    color.a = 1;
                }
                SetOneBBColor(m_damageHint, color);
                m_damageHintCrt.activate = false;
                
                isneedplay = true;
                itemplay = m_damageHintLabel;
                NvAnimListenStop animstop = itemplay.GetComponent<NvAnimListenStop>();
                // Removing before adding keeps at most one subscription per label, however many
                // hints are shown before its animation stops.
                animstop.evtAnimStop -= OnDamangeHintAnimationDone;
                animstop.evtAnimStop += OnDamangeHintAnimationDone;
            }
            else if (result == NvConst.HURT_RESULT_CRT)
            {
                m_damageHintLabelCrt.Value = val;
                m_damageHintCrt.activate = true;
                m_damageHint.activate = false;
                Color color = GetOneBBColor(m_damageHintCrt);
                if (val <= 0)//闪避
                {
                    color.r = 1;
                    color.g = 1;
                    color.b = 1;
                    color.a = 1;
                }
                else//普通
                {
                    color.r = 0;
                    color.g = 1;
                    color.b = 0;
                    color.a = 1;
                }
                SetOneBBColor(m_damageHintCrt, color);

                isneedplay = true;
                itemplay = m_damageHintLabelCrt;
                NvAnimListenStop animstop = itemplay.GetComponent<NvAnimListenStop>();
                animstop.evtAnimStop -= OnDamangeHintCrtAnimationDone;
                animstop.evtAnimStop += OnDamangeHintCrtAnimationDone;
            }
            else if (result == NvConst.HURT_RESULT_BUFFHIT)
            {
                m_damageHintLabel.Value = val;
                m_damageHint.activate = true;
                m_damageHintCrt.activate = false;
                Color color = GetOneBBColor(m_damageHint);
                if (val <= 0)//闪避
                {
                    color.r = 1;
                    color.g = 1;
                    color.b = 1;
                    color.a = 1;
                }
                else//普通
                {
                    color.r = 0;
                    color.g = 1;
                    color.b = 0;
                    color.a = 1;
                }
                SetOneBBColor(m_damageHint, color);

                isneedplay = true;
                itemplay = m_damageHintLabel;
                NvAnimListenStop animstop = itemplay.GetComponent<NvAnimListenStop>();
                animstop.evtAnimStop -= OnDamangeHintAnimationDone;
                animstop.evtAnimStop += OnDamangeHintAnimationDone;
            }

            if (isneedplay)
            {
                itemplay.PlayBBAnimation();
            }
        }
    }
    /// <summary>
    /// 设置buff飘字
    /// </summary>
    /// <param name="text"></param>
    public void SetBuffText( string text )
    {
        // Needs m_BuffUpLabel from the billboard creation callback. The tint components are byte
        // values divided by 255, so 0x78 becomes about 0.47. The board is shown, the text set and
        // its animation played; OnBuffUpAnimationDone hides the board when the animation stops.
        if (m_buffupname != null)
        {

            bool isneedplay = false;
            NvUIImageLable itemplay = null;
            m_buffupname.activate = true;
            Color color = GetOneBBColor(m_buffupname);
            color.r = 0x78 / 255.00f;
            color.g = 0x95 / 255.00f;
            color.b = 0xA9 / 255.00f;
            color.a = 1;
            SetOneBBColor(m_buffupname, color);

            m_BuffUpLabel.Value = text;
            isneedplay = true;
            itemplay = m_BuffUpLabel;
            if (isneedplay)
            {
                itemplay.PlayBBAnimation();
                NvAnimListenStop animstop = itemplay.GetComponent<NvAnimListenStop>();
                animstop.evtAnimStop -= OnBuffUpAnimationDone;
                animstop.evtAnimStop += OnBuffUpAnimationDone;
            }
        }

    }

    /// <summary>
    /// 设置技能名称飘字
    /// </summary>
    /// <param name="text"></param>
    public void SetSkillNameText(string text)
    {
        // Same pattern as SetBuffText, for the skill-name board and label with its own tint.
        // BBattackBegin also uses it to show the localized dodge text.
        if (m_skillupname != null)
        {
             bool isneedplay = false;
             Color skillnamecolor = GetOneBBColor(m_skillupname);
             skillnamecolor.r = 0xfd / 255.00f;
             skillnamecolor.g = 0xc4 / 255.00f;
             skillnamecolor.b = 0x17 / 255.00f;
             skillnamecolor.a = 1;
             SetOneBBColor(m_skillupname, skillnamecolor);
            NvUIImageLable itemplay = null;
            m_skillupname.activate = true;
            m_SkillUpLabel.Value = text;
            isneedplay = true;
            itemplay = m_SkillUpLabel;
            if (isneedplay)
            {
                itemplay.PlayBBAnimation();
                NvAnimListenStop animstop = itemplay.GetComponent<NvAnimListenStop>();
                animstop.evtAnimStop -= OnSkillUpAnimationDone;
                animstop.evtAnimStop += OnSkillUpAnimationDone;
            }
        }
    }

    /// <summary>
    /// Each of these done handlers removes itself from the label's stop event and hides its board,
    /// so one shown hint leads to one hide.
    /// </summary>
    private void OnDamangeHintAnimationDone(string name, GameObject obj)
    {

        NvAnimListenStop animlistenstop = obj.GetComponent<NvAnimListenStop>();
        if (animlistenstop != null)
        {
            animlistenstop.evtAnimStop -= OnDamangeHintAnimationDone;
        }
        m_damageHint.activate = false;
    }
    private void OnDamangeHintCrtAnimationDone(string name, GameObject obj)
    {

        NvAnimListenStop animlistenstop = obj.GetComponent<NvAnimListenStop>();
        if (animlistenstop != null)
        {
            animlistenstop.evtAnimStop -= OnDamangeHintCrtAnimationDone;
        }
        m_damageHintCrt.activate = false;
    }

    private void OnSkillUpAnimationDone(string name, GameObject obj)
    {

        NvAnimListenStop animlistenstop = obj.GetComponent<NvAnimListenStop>();
        if (animlistenstop != null)
        {
            animlistenstop.evtAnimStop -= OnSkillUpAnimationDone;
        }
        m_skillupname.activate = false;
    }
     private void OnBuffUpAnimationDone(string name, GameObject obj)
    {

        NvAnimListenStop animlistenstop = obj.GetComponent<NvAnimListenStop>();
        if (animlistenstop != null)
        {
            animlistenstop.evtAnimStop -= OnBuffUpAnimationDone;
        }
         m_buffupname.activate = false;
    }
    /// <summary>
    /// 伤害数字和暴击文字飘起
    /// </summary>
    /// <param name="m_HurtResult"></param>
    /// <param name="m_DeltaHp"></param>
    public void BBattackBegin( string m_HurtResult, int m_DeltaHp )
    {
        // A dodge shows the localized "SkillDodge" string on the skill-name board instead of a
        // number. Any result not listed here shows nothing.
        if (m_HurtResult == NvConst.HURT_RESULT_HIT)
        {
            SetHurtBBText(m_DeltaHp, NvConst.HURT_RESULT_HIT);
        }
        else if (m_HurtResult == NvConst.HURT_RESULT_CRT)
        {
            SetHurtBBText(m_DeltaHp, NvConst.HURT_RESULT_CRT);
        }
        else if (m_HurtResult == NvConst.HURT_RESULT_DODGE)
        {
            NvLocalizationManager sLocalizationManager1 = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string cont = sLocalizationManager1.GetValue("SkillDodge");

            SetSkillNameText(cont);
        }
        else if (m_HurtResult == NvConst.HURT_RESULT_BUFFHIT)
        {
            SetHurtBBText(m_DeltaHp, NvConst.HURT_RESULT_BUFFHIT);
        }
    }
    /// <summary>
    /// Same dispatch as the string overload, reading the result and the HP change from the hurt
    /// instance.
    /// </summary>
    public void BBattackBegin(HurtInstance hurtinstance)
    {
        if (hurtinstance.m_HurtResult == NvConst.HURT_RESULT_HIT)
        {
            SetHurtBBText(hurtinstance.m_DeltaHp, NvConst.HURT_RESULT_HIT);
        }
        else if (hurtinstance.m_HurtResult == NvConst.HURT_RESULT_CRT)
        {
            SetHurtBBText(hurtinstance.m_DeltaHp, NvConst.HURT_RESULT_CRT);
        }
        else if (hurtinstance.m_HurtResult == NvConst.HURT_RESULT_DODGE)
        {
            NvLocalizationManager sLocalizationManager1 = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string cont = sLocalizationManager1.GetValue("SkillDodge");

            SetSkillNameText(cont);
        }
        else if (hurtinstance.m_HurtResult == NvConst.HURT_RESULT_BUFFHIT)
        {
            SetHurtBBText(hurtinstance.m_DeltaHp, NvConst.HURT_RESULT_BUFFHIT);
        }
    }
    
    /// <summary>
    /// Hides both damage boards without touching the skill or buff boards.
    /// </summary>
    void ResetBBhurt()
    {
        if (m_damageHint != null)
        {
            m_damageHint.activate = false;
        }

        if (m_damageHintCrt != null)
        {
            m_damageHintCrt.activate = false;
        }
    }
    void ResetSkillName()
    {
        if (m_skillupname != null)
        {
            m_skillupname.activate = false;
        }
    }

    /// <summary>
    /// Both branches play the death motion once. They differ in m_IsNeedToDestroy and, for a
    /// character that revives, in removing the first FadeOut-type event from the motion listener's
    /// current motion. This needs NvPlayerBattle and, on the revive path, NvMotionListener. When no
    /// death motion descriptor is found, OnDeadEnd is called directly.
    /// </summary>
    public void OnDead()
    {
        Utility.DebugLogError("=========>OnDead!!!  name: " + gameObject.name);

        NvPlayerBattle battle = GetComponent<NvPlayerBattle>();
        if( battle.m_IsNeedResurgence )
        {
            Utility.DebugLogError("Need Resurgence!!!");
            m_IsNeedToDestroy = false;
            PlayMotion(NvConst.DEAD_MOTION_ID, WrapMode.Once);
            NvMotionListener MotionListener = gameObject.GetComponent<NvMotionListener>();
            MotionEvent eventRoleDead = null; 
            foreach( var item in MotionListener.m_CurMotion.m_MotionEvtList )
            {
                if( item.m_MotionEvtType == (int)MotionEvtType.FadeOut )
                {
                    eventRoleDead = item;
                    break; 
                }
            }
            if( eventRoleDead != null )
            {
                MotionListener.RemoveMotionEvent( eventRoleDead );
            }
        }
        else
        {
            Utility.DebugLogError("Don't Need Resurgence!!!");
            m_IsNeedToDestroy = true;
            PlayMotion(NvConst.DEAD_MOTION_ID, WrapMode.Once);
        }

        MotionDesc md = GetMotion(NvConst.DEAD_MOTION_ID);
        if (md == null)
        {
            battle.OnDeadEnd();
        }
    }

    //格挡播放
    public void OnParry( HurtInstance hurtinstance )
    {        
        // A parry shows the same floating text as the hurt result it carries; no motion is played.
        Utility.DebugLog("=====>   OnParry :    "+ hurtinstance.m_HurtResult );
        BBattackBegin(hurtinstance);
    }

    public void OnBuffUp(string upstr)
    {
        SetBuffText(upstr);
    }

    /// <summary>
    /// Plays the hurt motion once and, for a critical result, shakes the NvFightView. When the hurt
    /// motion has no descriptor, OnHurtEndImm ends the hurt at once. m_Speeds needs at least one
    /// element because its first entry is read.
    /// </summary>
    public void OnHurt( HurtInstance hurtinstance )
    {
        int newhurtmotion = hurtinstance.m_HurtMotion;
        MotionDesc desc = null;

        desc = GetMotion(newhurtmotion);
        PlayMotion( newhurtmotion, WrapMode.Once, hurtinstance.m_Speeds[0] );
        if( hurtinstance.m_HurtResult == NvConst.HURT_RESULT_CRT )
        {
            //添加摇晃屏幕的代码挂上去
            ((NvGlobalFunc.GetFightController().findView("NvFightView")) as NvFightView).Shake();
        }

        if( desc == null )
        {
            NvPlayerBattle battle = GetComponent<NvPlayerBattle>();

            battle.OnHurtEndImm();
        }
    }

    //更新血量和怒气
    private void OnHpMpUpdata()
    {     
        // Clamps before display: HP and MP below 0 become 0, and maxima below 1 become 1, so hp
        // -20 with max 0 shows 0 of 1. The bars are found under the billboard entity the first
        // time it exists, and their MaxValue is written only then; later calls update Value alone.
        // Nothing is shown while the billboard or its entity is missing.
        NvCharacterModule module = gameObject.GetComponent<NvCharacterModule>();
        int hp = module.m_CurHp;
        int maxhp = module.m_MaxHp;

        if( hp < 0 )
        {
            hp = 0;
        }

        if( maxhp < 1 )
        {
            maxhp = 1;
        }

        int mp = module.m_CurMp;
        if( mp < 0 )
        {
            mp = 0;
        }
        int maxmp = module.m_MaxMp;
        if( maxmp < 1 )
        {
            maxmp = 1;
        }

        // Extra logging for the character whose gid is -2 only.
        if (m_Chargid == -2)
        {
            Debug.LogError("===>>>-2 hp: " + hp);
            if (m_hpBar != null)
            {
                Debug.LogError("===>>>-2 m_hpBar.Value: " + m_hpBar.Value);
            }
        }

        if (m_hpBar == null || m_mpBar == null)
        {
            if (m_CurHpBillboard != null )
            {
                GameObject child = m_CurHpBillboard.Entity;
                if( child )
                {
                    m_hpBar = child.transform.FindChild("Health").GetComponent<NvUIProgressBar>(); 
                    m_mpBar = child.transform.FindChild("Mana").GetComponent<NvUIProgressBar>(); 

                    m_hpBar.MaxValue = maxhp;
                    m_mpBar.MaxValue = maxmp;
                    m_hpBar.Value = hp;
                    m_mpBar.Value = mp;
                }
            }
        }
        else
        { 
            m_hpBar.Value = hp;
            m_mpBar.Value = mp ;
        }
    }

    /// <summary>
    /// The module applies the hurt first, so the bars and the listeners see the updated totals.
    /// </summary>
    public void OnHpMpUpdata(HurtInstance hurt)
    {
        NvCharacterModule module = gameObject.GetComponent<NvCharacterModule>();
        module.SetHurtHpMp(hurt);

        OnHpMpUpdata();

        NotifyHpMpListener(module.m_CurHp, module.m_CurMp);
    }

    /// <summary>
    /// Same flow as the hurt overload, with explicit HP and MP changes.
    /// </summary>
    public void OnHpMpUpdata(int delthp, int deltmp)
    {
        NvCharacterModule module = gameObject.GetComponent<NvCharacterModule>();
        module.SetHurtHpMp(delthp, deltmp);

        OnHpMpUpdata();

        NotifyHpMpListener(module.m_CurHp, module.m_CurMp);
    }

    /// <summary>
    /// Negative totals are reported as 0, matching the clamp the bars use.
    /// </summary>
    void NotifyHpMpListener(int hp,int mp)
    {
        if (hp < 0)
        {
            hp = 0;
        }
        if(mp < 0)
        {
            mp = 0;
        }
        if (m_HpMpUpdateCallback != null)
        {
            m_HpMpUpdateCallback.Invoke(m_uuid,hp, mp);
        }
    }

    /// <summary>
    /// Callbacks accumulate on the event, but they all share the latest uuid.
    /// </summary>
    public void AddHpMpUpdateListener(string uuid,NvFightController.HpMpUpdateEvent callback)
    {
        m_uuid = uuid;
        m_HpMpUpdateCallback += callback;
    }

    /// <summary>
    /// A mismatched uuid is only logged; the callback is still removed.
    /// </summary>
    public void DeleteHpMpUpdateListener(string uuid, NvFightController.HpMpUpdateEvent callback)
    {
        if (uuid != m_uuid)
        {
            Utility.DebugLogError("Check it!!! The uuid doesn't match the original uuid.");
        }
        m_HpMpUpdateCallback -= callback;
    }

    #region 生成Avatar
    void DoCreateResObj()
    {
        PrepareResources();
    }
    
    /// <summary>
    /// Marks the avatar as not created, then builds the request. It takes the appearance resources
    /// from NvAppearanceController and adds the fight BB resource when IsCanUseBB holds.
    /// m_CurMotion is reset to the wait motion, the animation resources come from GetAnimationList,
    /// and the loader receives this view as owner.
    /// </summary>
    void PrepareResources()
    {
        m_IsCreateRes = false;

        List<string> reslist = new List<string>();
        reslist = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearanceNeedRes(m_Appearance);
        //物件资源
        if (IsCanUseBB())
        {
            reslist.Add(NvConst.FIGHT_BB_RESNAME);
        }

        ClearCurMotion();
        
        List<string> aniManeList = GetAnimationList();
        m_Loader.AddResource(this,reslist,aniManeList);
    }
    /**
     * 将玩家用到的动作资源名存到一个list中返回
     **/
    List<string> GetAnimationList()
    {
        // When the fight controller has a motion set for m_CharId, returns one clip resource name
        // per motion that has a descriptor. Unknown non-zero ids are logged and skipped, and id 0
        // is skipped silently. Without a controller, dictionary or entry, it falls back to the
        // wait and run motions only. Those entries can be empty strings when the motions have no
        // descriptor.
        List<string> list = new List<string>();

        NvFightController controller = NvGlobalFunc.GetFightController();
        if (controller != null && controller.m_MotionDic != null)
        {
            HashSet<int> motions;
            if (controller.m_MotionDic.TryGetValue(m_CharId, out motions))
            {
                foreach (int motionId in motions)
                {
                    string clipName = GetAnimNameByMotion(motionId);

                    if (!string.IsNullOrEmpty(clipName))
                    {
                        Debug.LogWarning("===" + clipName);
                        list.Add(clipName);
                    }
                    else
                    {
                        if (motionId != 0)
                        {
                            Utility.DebugLogError(" m_CharId:" + m_CharId + "  motionId:" + motionId + " not find motion name!!!");
                        }
                    }
                }
                return list;
            }
            else
            {
                Utility.DebugLogError("error m_CharId:" + m_CharId + " not find motion list!!! ");
            }
        }
        else
        {
            Utility.DebugLogWarning("============ m_CharId:" + m_CharId + " load animation out ... Battle:" + (controller != null ? controller.ToString() : "null") + "  ontroller.m_MotionDic:" + (controller != null && controller.m_MotionDic != null ? controller.m_MotionDic.ToString() : "null"));
        }
   
        list.Add(GetAnimNameByMotion(NvConst.WAIT_MOTION_ID));
        list.Add(GetAnimNameByMotion(NvConst.RUN_MOTION_ID));
        return list;
    }

    /// <summary>
    /// Hands the body part's resource path and '/' to NvGlobalFunc.GetLastString and uses the
    /// result as the model name for GetClipResNameByClipName. A BODY entry must exist in
    /// m_allItems. An unknown motion gives an empty string.
    /// </summary>
    string GetAnimNameByMotion(int motionId)
    {
        MotionDesc desc = GetMotion(motionId);

        if (desc != null)
        {
            string modelresource = m_Appearance.m_allItems[NvConst.EAppearPartType.BODY.ToString()].m_ResName;
            string modelResname = string.Empty;
            modelResname = NvGlobalFunc.GetLastString(modelresource, new[]{'/'});
            return GetClipResNameByClipName(desc.m_ClipName, modelResname);
        }
        return string.Empty;
    }
    #endregion

    /// <summary>
    /// 清空当前动作类型
    /// </summary>
    public void ClearCurMotion()
    {
        // Sets id, type, clip name and event list from the wait motion descriptor field by field.
        // The wait motion must exist for this character or in the default set.
        MotionDesc dsec = GetMotion(NvConst.WAIT_MOTION_ID);
        
        m_CurMotion.m_MotionId = dsec.m_MotionId;
        m_CurMotion.m_MotionType = dsec.m_MotionType;
        m_CurMotion.m_ClipName = dsec.m_ClipName;
        m_CurMotion.m_MotionEvtList = dsec.m_MotionEvtList;
    }

    /// <summary>
    /// 初始化角色形象
    /// </summary>
    /// <param name="appearanceid"></param>
    public void InitChar(string charname,int charid, int appearanceid, int chargid, ref Appearance app, Vector3 scale, bool IsVisable, bool IsCombine, NvAvatarCreatedEventItem evt)
    {
        // Stores data only. The appearance is copied into m_Appearance, weapons are recorded, the
        // creation handler and scale are kept, and m_IsCreateRes is cleared. Loading starts when
        // ResetAvatar or PrepareResources is called.
        if( scale != Vector3.one )
        {
            Utility.DebugLogError("Check hure");
        }
        IsCombine = false;
        m_ObjName = charname;
        m_CharId = charid;
        m_AppearanceId = appearanceid;
        m_Chargid = chargid;
        m_Appearance.Copy(app);

        m_IsCreateRes = false;
        m_IsVisable = IsVisable;
        m_IsCombine = IsCombine;
        SetWeapon(m_Appearance);
        m_EvtHandleCreated = evt;
        m_Scale = scale;
    }
    /// <summary>
    /// Replaces any stored creation handler. It is attached on the next OnAvatarChange.
    /// </summary>
    public void AddEventCreated(NvAvatarCreatedEventItem evt)
    {
        m_EvtHandleCreated = evt;
    }

    /// <summary>
    /// Clears the stored item when its handle equals evt, and also unsubscribes evt, so an already
    /// attached handler stops receiving calls.
    /// </summary>
    public void RemoveEventCreated(AvatarResetOver evt)
    {
        if (m_EvtHandleCreated != null && m_EvtHandleCreated.m_EventAvatarCreatedHandle == evt)
        {
            m_EvtHandleCreated = null;
        }
        this.OnAvatarResetOver -= evt;
    }

    /// <summary>
    /// Looks up the weapon appearance, records its slot, merges it into m_Appearance and clears
    /// m_IsCreateRes. With IsUpdataImmd false nothing reloads until ResetAvatar is called. An
    /// unknown weapon is only logged.
    /// </summary>
    public void EquipWeapon( int weapnid, int Appid, bool IsUpdataImmd = true )
    {
        NvAppearanceController sAppearanceController = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
        Appearance app = sAppearanceController.GetAppearance(weapnid, Appid);
        if (app != null)
        {
            SetWeapon(app);
            m_Appearance.AddAppearance( app);
            m_IsCreateRes = false;
            if( IsUpdataImmd )
            {
                ResetAvatar();
            }
        }
        else
        {
            Utility.DebugLog("app == null   weapnid: "+weapnid+" Appid:  "+ Appid );
        }
    }

    /// <summary>
    /// Counterpart of EquipWeapon: the looked-up appearance is removed from m_Appearance, and the
    /// avatar is rebuilt when IsUpdataImmd is true.
    /// </summary>
    public void RemoveWeapon( int weapnid, int Appid, bool IsUpdataImmd = true )
    {
        NvAppearanceController sAppearanceController = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
        Appearance app = sAppearanceController.GetAppearance(weapnid, Appid);
        if (app == null)
        {
            Utility.DebugLog(" app == null  weapid : " + weapnid +"  appid: " + Appid );
            return;
        }
        SetWeapon(app);
        m_Appearance.RemoveAppearance( app );
        m_IsCreateRes = false;
        if (IsUpdataImmd)
        {
            ResetAvatar();
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name, so every m_Appearance inside refers to the
    /// argument. For each weapon part present, a non-empty resource name records that appearance
    /// under the slot, and an empty one removes the slot. An absent part leaves its slot unchanged,
    /// and null does nothing.
    /// </summary>
    public void SetWeapon( Appearance m_Appearance )
    {
        if( m_Appearance != null )
        {
            if (m_Appearance.m_allItems.ContainsKey(NvConst.EAppearPartType.LEFT_WEAPON.ToString()))
            {
                if (m_Appearance.m_allItems[NvConst.EAppearPartType.LEFT_WEAPON.ToString()].m_ResName != string.Empty)
                {
                    m_Weapons[EquipPos.LEFTWEAPON] = m_Appearance;
                }
                else
                {
                    m_Weapons.Remove(EquipPos.LEFTWEAPON);
                }
            }

            if (m_Appearance.m_allItems.ContainsKey(NvConst.EAppearPartType.RIGHT_WEAPON.ToString()))
            {
                if (m_Appearance.m_allItems[NvConst.EAppearPartType.RIGHT_WEAPON.ToString()].m_ResName != string.Empty)
                {
                    m_Weapons[EquipPos.RIGHTWEAPON] = m_Appearance;
                }
                else
                {
                    m_Weapons.Remove(EquipPos.RIGHTWEAPON);
                }
            }
        }
    }

    /// <summary>
    /// Changes data only; ResetAvatar loads the new look.
    /// </summary>
    public void SetAppearance( Appearance newapp )
    {
        m_Appearance.Copy(newapp);
    }

    /// <summary>
    /// Merges into the stored appearance without reloading.
    /// </summary>
    public void AddAppearance( Appearance newapp )
    {
        m_Appearance.AddAppearance(newapp);
    }

    /// <summary>
    /// Clears the model through NvAvatar.DeletAvatar and drops the reference, so the next
    /// OnResourceAllLoaded builds a new NvAvatar.
    /// </summary>
    public void DeletAvatar()
    {
        if (m_Avatar != null)
        {
            m_Avatar.DeletAvatar();
            m_Avatar = null;
        }
    }

    /// <summary>
    /// The avatar object is dropped only when it has a combine object. Otherwise it is kept, and
    /// OnResourceAllLoaded resets the same instance. Loaded resources are released before the new
    /// request is queued.
    /// </summary>
    public void ResetAvatar()
    {
        if( m_Avatar != null && m_Avatar.combine != null)
        {
            m_Avatar.DeletAvatar();
            m_Avatar = null;
        }

        RemoveAllResources();
        
        DoCreateResObj();
    }

    public void RemoveAllResources()
    {
        m_Loader.RemoveAllResources();
    }
    
    /// <summary>
    /// Waits like the other coroutines, then also for m_IsInitMotion, before applying visibility
    /// and scale. A single-handle item is unsubscribed before it is subscribed, so it is attached
    /// at most once. The event is then raised with this object, reaching tmpfuc and any other
    /// subscribers.
    /// </summary>
    IEnumerator OnAvatarChange()
    {
        while( NvGlobalFunc.GetResObj(this.gameObject) == null )
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameObject objtmp = NvGlobalFunc.GetResObj(this.gameObject);
        if (m_IsCombine)
        {
            while (objtmp.GetComponentInChildren<SkinnedMeshCombinertest>() == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            SkinnedMeshCombinertest combiner = objtmp.GetComponentInChildren<SkinnedMeshCombinertest>();

            while (combiner.m_IsCombiner == false)
            {
                yield return new WaitForSeconds(0.1f);
            }

            while (m_Avatar.m_IsMirrorBody == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        //初始化显示和缩放
        while (m_IsInitMotion == false)
        {
            yield return new WaitForSeconds(0.1f);
        }
        SetVisable( m_IsVisable );       
        SetScale( m_Scale );
        
        if ( m_EvtHandleCreated != null )
        {
            if (m_EvtHandleCreated.m_IsSingleEventHandle)
            {
                OnAvatarResetOver -= m_EvtHandleCreated.m_EventAvatarCreatedHandle;
            }
            OnAvatarResetOver += m_EvtHandleCreated.m_EventAvatarCreatedHandle;
        }

        OnAvatarResetOver(this.gameObject);
    }
    /// <summary>
    /// Empty handler that keeps OnAvatarResetOver from being empty.
    /// </summary>
    void tmpfuc( GameObject obj )
    {
        
    }

    /// <summary>
    /// Returns the current clip's length in seconds, ignoring the play speed set by PlayMotion.
    /// Returns 0 when the animation, the current motion or the clip is missing.
    /// </summary>
    public float GetCurMotionLength()
    {
        if( m_Animation == null )
        {
            Utility.DebugLogError("  check it  ");
            return 0;
        }

        if( m_CurMotion == null )
        {
            Utility.DebugLogError("  check it  ");
            return 0;
        }

        if( m_Animation.GetClip( m_CurMotion.m_ClipName ) == null )
        {
            Utility.DebugLogError("  check it  ");
            return 0;
        }

        return m_Animation.GetClip( m_CurMotion.m_ClipName ).length;
    }

    /// <summary>
    /// False when there is no Animation yet or the clip has not been added.
    /// </summary>
    public bool IsHaveClip( string tclipname )
    {
        if( m_Animation != null && m_Animation.GetClip( tclipname ) != null )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 仅查询可播放的动作,不查询原技能
    /// </summary>
    /// <param name="motionid"></param>
    /// <returns></returns>
    public MotionDesc GetMotion( int motionid )
    {
        // Looks up the descriptor under m_CharId and falls back to the
        // NvConst.DEFAULT_MOTION_SKILLID set. Returns null only when both miss.
        NvMotionController sMotionController = Singlton.getInstance("NvMotionController") as NvMotionController;

        MotionDesc desc = sMotionController.GetMotion(m_CharId, motionid);
        if (desc == null)
        {
            desc = (Singlton.getInstance("NvMotionController") as NvMotionController).GetMotion(NvConst.DEFAULT_MOTION_SKILLID, motionid);
        }

        return desc;
    }

    /// <summary>
    /// Stops every clip on the Animation; m_CurMotion keeps its last value.
    /// </summary>
    public void StopMotion()
    {
        if (m_Animation == null)
        {
            Utility.DebugLog("  check it  ");
                return;
        }
        m_Animation.Stop();
    }

    /// <summary>
    /// Ids at or below 0, and calls before InitAnimation, are ignored. The descriptor is copied
    /// into m_CurMotion before the created check, so m_CurMotion may name a motion that was not
    /// played. A missing clip is fetched with LoadClipFromCommonAnimRes and added to the Animation.
    /// </summary>
    public void PlayMotion(int motionid, WrapMode mwrapmode = WrapMode.Default, float speed = 1.0f)
    {
        if (motionid <= 0)
        {
            Utility.DebugLog(" motionid<=0 !!  motionid:  " + motionid);
            return;
        }

        if (m_Animation == null)
        {
            Utility.DebugLog("  check it  ");
            return;
        }

        MotionDesc desc = GetMotion(motionid);

        if (desc == null)
        {
            Utility.DebugLogError("desc == null   motionid:  " + motionid + "  charaid:  " + m_CharId);
            return;
        }

        m_CurMotion.Copy(desc);

        if (IsAvatarCreated())
        {
            if ( m_Animation.GetClip( m_CurMotion.m_ClipName ) == null )
            {
                AnimationClip clip = LoadClipFromCommonAnimRes( m_CurMotion.m_ClipName );
                if (clip != null)
                {
                    m_Animation.AddClip(clip, m_CurMotion.m_ClipName);
                }
                else
                {
                    Utility.DebugLog("======> gameObject: " + gameObject.name + "  ==  don't have clip:  " + m_CurMotion.m_ClipName);
                }
            }
            
            if( m_Animation.GetClip(m_CurMotion.m_ClipName) == null )
            {
                Utility.DebugLogWarning("====> animtion clip null: gameObject.name: " + gameObject.name +"   clip: " + m_CurMotion.m_ClipName);
                return;
            }
            m_Animation.CrossFade( m_CurMotion.m_ClipName );
            // An explicit wrap mode wins. With WrapMode.Default, the descriptor's m_IsLoop picks
            // Loop (above 0) or Once.
            WrapMode wrapmode = m_CurMotion.m_IsLoop > 0 ? WrapMode.Loop : WrapMode.Once;
            m_Animation[m_CurMotion.m_ClipName].wrapMode = mwrapmode != WrapMode.Default ? mwrapmode : wrapmode;
            // m_Speed is in thousandths: 1500 plays at 1.5 times and 1000 at normal speed.
            float playspeed = m_CurMotion.m_Speed / 1000.0f;
            m_Animation[m_CurMotion.m_ClipName].speed = playspeed;
            NvMotionListener motionlistener = gameObject.GetComponent<NvMotionListener>();
            if (motionlistener != null)
            {
                motionlistener.RestartListen();
            }
        }
    }

    /// <summary>
    /// Hides the character. If it has a current hurt, it then waits in 0.1 second steps until the
    /// attacker's battle component reports IsOverOneAction.
    /// </summary>
    IEnumerator WaitFadeOutDelChar()
    {
        NvPlayerBattle battle = gameObject.GetComponent<NvPlayerBattle>();
        SetVisable(false);

        if (battle.GetHurt() != null)
        {
            NvPlayerBattle battlehurt = battle.GetHurt().m_Attacker.GetComponent<NvPlayerBattle>();
            while (battlehurt.IsOverOneAction() == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Reflects the branch OnDead took: true when no revival is expected.
    /// </summary>
    public bool IsNeedDestroy()
    {
        return m_IsNeedToDestroy;
    }

    /// <summary>
    /// Finish callback for NvCharacterFade, set in OnFadeOut.
    /// </summary>
    void OverFadeOut()
    {
        StartCoroutine(WaitFadeOutDelChar());
    }

    /// <summary>
    /// Needs an NvCharacterFade. OverFadeOut is set as its finish callback before the fade starts.
    /// </summary>
    public void OnFadeOut()
    {
        Utility.DebugLog("OnFadeOut");
        
        NvCharacterFade fade = GetComponent<NvCharacterFade>();
        fade.FunOnOver = OverFadeOut;
        fade.SetFadeOut();
    }

    public Vector3 GetTargetPos()
    {
        return m_CurTargetPos;
    }

    /// <summary>
    /// 跑动到某个位置
    /// </summary>
    /// <param name="targetpos"></param>
    public void MoveTo( Vector3 targetpos , bool IsChangeDir = true)
    {
        // Works only once the model exists. The run motion starts only when not already moving, so
        // changing the target mid-run keeps the clip going. With IsChangeDir the character turns
        // to face the target at once.
        Utility.DebugLog(" MoveTo  Begin name: "+ gameObject.name + "  MoveTo!!!!!!!  targetpos: " + targetpos);

        if (m_Avatar != null && m_Avatar.m_ResObj != null)
        {
            if (m_IsMove == false)
            {
                PlayMotion(NvConst.RUN_MOTION_ID , WrapMode.Loop  );
            }
            m_CurTargetPos = targetpos;
            m_IsMove = true;
            if( IsChangeDir )
            {
                ChangeDir();
            }
        }
        else
        {
            Utility.DebugLogError("m_Avatar==null || m_Avatar.m_ResObj==null");
        }
    }

    /// <summary>
    /// Moves in the horizontal plane at m_MoveSpeed. The frame time is clamped to [0.0001, 0.1]
    /// seconds: at speed 15 and 0.05 s the step is 0.75 units, and a 0.5 s frame still moves only
    /// 1.5. Height is set to the target's height each step. Stop is called when
    /// NvGlobalFunc.IsStopMove reports arrival.
    /// </summary>
    void UpdataMove()
    {
        if(m_IsMove )
        {
            //移动过程中忽略高度影响
            Vector3 MoveVec = m_CurTargetPos - transform.position;
            MoveVec.y = 0;            
            if( NvGlobalFunc.IsStopMove(transform.position, m_CurTargetPos, m_MoveSpeed) )
            {
                Stop();
            }
            else
            {
                MoveVec.Normalize();
                Vector3 pos = transform.position;
                float deltime = Mathf.Min( Time.smoothDeltaTime, 0.1f);
                deltime = Mathf.Max( 0.0001f, deltime);
                pos = pos + deltime * m_MoveSpeed * MoveVec;
                pos.y = m_CurTargetPos.y;

                transform.position = pos;
            }
        }
    }

    /// <summary>
    /// The target's height is replaced by the character's own, so LookAt only turns about the
    /// vertical axis.
    /// </summary>
    void ChangeDir()
    {
        if( m_IsMove )
        {
            Vector3 CurDirPos = m_CurTargetPos;
            CurDirPos.y = transform.position.y;
            transform.LookAt(CurDirPos);
        }
    }

    /// <summary>
    /// Snaps to the target, clears the moving flag, loops the wait motion and raises EventOnStop
    /// with m_Chargid. Does nothing when not moving or when the model is missing.
    /// </summary>
    void Stop()
    {
        if( m_IsMove && m_Avatar != null && m_Avatar.m_ResObj != null )
        {
            transform.position = m_CurTargetPos;
            m_CurTargetPos = transform.position;
            m_IsMove = false;
            PlayMotion(NvConst.WAIT_MOTION_ID, WrapMode.Loop);
            if (EventOnStop != null)
            {
                EventOnStop.Invoke(m_Chargid);
            }
        }
    }

    /// <summary>
    /// Reads the colour of the NvUIImage on the first child of the billboard's first target.
    /// Color.black is returned when any step is missing.
    /// </summary>
    public Color GetOneBBColor( NvBillboard bb )
    {
        if (bb != null)
        {
            NvBillboardUIMessage message = bb.m_billboardEntity.GetComponent<NvBillboardUIMessage>();

            if (message != null)
            {
                if (message.targets.Length > 0 && message.targets[0].gameObject.transform.childCount > 0)//阴影层
                {
                    GameObject obj = message.targets[0].gameObject.transform.GetChild(0).gameObject;
                    NvUIImage image = obj.GetComponent<NvUIImage>();
                    if (image != null)
                    {
                        return new Color(image.spriteColor.r, image.spriteColor.g, image.spriteColor.b, image.spriteColor.a);
                    }
                }
            }
        }

        return Color.black;
    }
    /// <summary>
    /// Writes the colour to the NvUIImage on every direct child of each target and, for targets
    /// that are image labels, to m_SlotAlpha.
    /// </summary>
    public void SetOneBBColor( NvBillboard bb, Color color )
    {
        if (bb == null)
        {
            return;
        }
        NvBillboardUIMessage message = bb.m_billboardEntity.GetComponent<NvBillboardUIMessage>();
        if (message != null)
        {
            foreach (NvUIBase parche in message.targets)
            {
                for (int i = 0; i < parche.gameObject.transform.childCount; ++i)
                {
                    GameObject obj = parche.gameObject.transform.GetChild(i).gameObject;
                    NvUIImage image = obj.GetComponent<NvUIImage>();
                    if (image != null)
                    {
                        image.spriteColor = new Color(color.r, color.g, color.b, color.a);
                    }
                }

                NvUIImageLable imagelable = parche as NvUIImageLable;
                if (imagelable != null)
                {
                    imagelable.m_SlotAlpha = new Color(color.r, color.g, color.b, color.a);
                }
            }
        }
    }
    /// <summary>
    /// alpha  当前的alpha值 
    /// newalpha 角色透明度的alpha值
    /// </summary>
    /// <param name="alpha"></param>
    /// <param name="newalpha"></param>
    public void SetOneBBAlpha(NvBillboard bb, float alpha, float targetalpha)
    {
        // Skips boards that are inactive or whose animation has stopped, and targets whose
        // animation exists but is not playing. For each child image, alpha is written only when
        // the sign of the image's own trend (spriteColor minus PrevColor) differs from the sign of
        // targetalpha minus alpha. Example: fading out with alpha 0.6 and target 0 gives sign -1,
        // so an image rising from 0.5 to 0.8 (sign +1) is set to 0.6, while an image already
        // falling is left alone. Mathf.Sign returns 1 for 0, so an unchanged image counts as
        // rising.
        if (bb == null || ( !bb.activate ) || ( bb.animation != null && !bb.animation.isPlaying  ) )
        {
            return;
        }
        NvBillboardUIMessage message = bb.m_billboardEntity.GetComponent<NvBillboardUIMessage>();
        if (message != null)
        {
            foreach (NvUIBase parche in message.targets)
            {
                if (parche.animation == null || ( parche.animation != null && parche.animation.isPlaying ))
                {
                    for (int i = 0; i < parche.gameObject.transform.childCount; ++i)
                    {
                        GameObject obj = parche.gameObject.transform.GetChild(i).gameObject;
                        NvUIImage image = obj.GetComponent<NvUIImage>();
                        if (image != null)
                        {
                            if (Mathf.Sign(image.spriteColor.a - image.PrevColor.a) != Mathf.Sign(targetalpha - alpha))
                            {
                                image.spriteColor = new Color(image.spriteColor.r, image.spriteColor.g, image.spriteColor.b, alpha);
                            }

                        }
                    }

                
                }
            }
        }
    }
    /// <summary>
    /// Runs the alpha pass on each fight BB that exists.
    /// </summary>
    public void SetBBAlpha( float alpha, float targetalpha )
    {
        if (m_CurHpBillboard != null)
        {
            SetOneBBAlpha(m_CurHpBillboard, alpha, targetalpha);
        }
        if (m_damageHint != null)
        {
            SetOneBBAlpha(m_damageHint, alpha, targetalpha);
        }
        if (m_damageHintCrt != null)
        {
            SetOneBBAlpha(m_damageHintCrt, alpha, targetalpha);
        }
        if (m_skillupname != null)
        {
            SetOneBBAlpha(m_skillupname, alpha, targetalpha);
        }
        if (m_buffupname != null)
        {
            SetOneBBAlpha(m_buffupname, alpha, targetalpha);
        }
    }

    /// <summary>
    /// Applies one colour to each existing fight BB through SetOneBBColor.
    /// </summary>
    public void SetBBColor(Color color)
    {
        if (m_CurHpBillboard != null)
        {
            SetOneBBColor(m_CurHpBillboard,color );
        }
        if (m_damageHint != null)
        {
            SetOneBBColor(m_damageHint, color);
        }

        if (m_damageHintCrt != null)
        {
            SetOneBBColor(m_damageHintCrt,color);
        }

        if (m_skillupname != null)
        {
            SetOneBBColor(m_skillupname, color);
        }
        if (m_buffupname != null)
        {
            SetOneBBColor(m_buffupname, color);
        }
    }

    /// <summary>
    /// Shows or hides each existing fight BB, including hint boards that are not currently playing.
    /// </summary>
    public void SetBBVisable(bool isvisable)
    {
        if (m_CurHpBillboard != null)
        {
            m_CurHpBillboard.activate = isvisable;
        }

        if (m_damageHint != null)
        {
            m_damageHint.activate = isvisable;
        }

        if (m_damageHintCrt != null)
        {
            m_damageHintCrt.activate = isvisable;
        }

        if (m_skillupname != null)
        {
            m_skillupname.activate = isvisable;
        }

        if (m_buffupname != null)
        {
            m_buffupname.activate = isvisable;
        }
    }

    /// <summary>
    /// Applies visibility to each tracked particle; particles added later take m_IsVisable in
    /// AddParticle.
    /// </summary>
    public void SetParticleVisable( bool visable )
    {
        
        foreach (NvParticle particle in m_ParticleList.Values)
        {
            particle.SetVisable(visable);
        }
    }
    /// <summary>
    /// Stores the alpha and passes it to the BBs, the shadow and the avatar. targetalpha only
    /// steers the BB pass.
    /// </summary>
    public void SetAlpha( float newalpha, float targetalpha )
    {
        m_Alpha = newalpha;
        SetBBAlpha(newalpha, targetalpha);

        NvCharacterShadow shadow = gameObject.GetComponent<NvCharacterShadow>();
        if (shadow != null)
        {
            shadow.SetAlpha(newalpha);
        }

        if (m_Avatar != null)
        {
            m_Avatar.SetAlpha(newalpha);
        }
    }

    /// <summary>
    /// Stores the flag first, so BBs and particles created later match it, then updates the BBs,
    /// shadow and avatar.
    /// </summary>
    public void SetVisable( bool isvisable )
    {
        
        m_IsVisable = isvisable;
        //主角血条怎么显示
        SetBBVisable(isvisable);
        
        NvCharacterShadow shadow = gameObject.GetComponent<NvCharacterShadow>();
        if (shadow != null)
        {
            shadow.SetVisable(isvisable);
        }

        if (m_Avatar != null)
        {
            m_Avatar.SetVisable(isvisable);
        }
    }
    /// <summary>
    /// The shadow size comes from the appearance's attach scale with height forced to 1, scaled per
    /// axis: attach (2,3,2) with scale (1.5,1.5,1.5) gives (3,1.5,3).
    /// </summary>
    public void SetScale( Vector3 vecscale )
    {
        m_Scale = vecscale;
        NvCharacterShadow shadow = gameObject.GetComponent<NvCharacterShadow>();
        if (shadow != null)
        {
            Vector3 shadowsize = m_Appearance.mAttachScaleSzie.ToVector3();
            shadowsize.y = 1.0f;
            shadow.SetScale(Vector3.Scale(shadowsize, vecscale));
        }

        if (m_Avatar != null)
        {
            m_Avatar.SetScale( vecscale );
        }
    }

    public Vector3 GetScale()
    {
        return m_Scale;
    }

    /// <summary>
    /// Default handler added in Awake.
    /// </summary>
    void OnStop(int gid)
    {
    }
    //返回角色展示体积
    public Vector3 GetBoundSizes()
    {
        // Returns Appearance.ATTACH_BASE_SIZE scaled per axis by the appearance's attach scale and
        // then by the object's world scale.
        Vector3 size1 = m_Appearance.mBoundingBoxSize.ToVector3();
        Vector3 size2 = Vector3.Scale(Appearance.ATTACH_BASE_SIZE(), m_Appearance.mAttachScaleSzie.ToVector3());
        size2 = Vector3.Scale(transform.lossyScale, size2);
        return size2;
    }
    //返回展示体积
    public Vector3 GetShowBoundSizes()
    {
        // Builds the union of the world bounds of all skinned mesh renderers by tracking per-axis
        // maxima and minima. Boxes centred at (0,1,0) and (1,1,0), each of size (1,2,1), give max
        // (1.5,2,0.5), min (-0.5,0,-0.5) and size (2,2,1). That size is then scaled per axis by
        // the appearance's bounding-box size. Returns zero when there is no avatar.
        Vector3 size = Vector3.zero;
        if (m_Avatar != null)
        {
            SkinnedMeshRenderer[] skis = m_Avatar.m_ResObj.GetComponentsInChildren<SkinnedMeshRenderer>();
            Vector3 vecmax = Vector3.one * float.MinValue;
            Vector3 vecmin = Vector3.one * float.MaxValue;
            foreach (SkinnedMeshRenderer ski in skis)
            {
                Vector3 tmax = ski.bounds.size / 2 + ski.bounds.center;
                Vector3 tmin = -ski.bounds.size / 2 + ski.bounds.center;
                if (vecmax.x < tmax.x)
                {
                    vecmax.x = tmax.x;
                }
                if (vecmax.y < tmax.y)
                {
                    vecmax.y = tmax.y;
                }
                if (vecmax.z < tmax.z)
                {
                    vecmax.z = tmax.z;
                }
                if (vecmin.x > tmin.x)
                {
                    vecmin.x = tmin.x;
                }
                if (vecmin.y > tmin.y)
                {
                    vecmin.y = tmin.y;
                }
                if (vecmin.z > tmin.z)
                {
                    vecmin.z = tmin.z;
                }

            }

            Vector3 useboundsize = vecmax - vecmin;
            size.x = Mathf.Abs(useboundsize.x);
            size.y = Mathf.Abs(useboundsize.y);
            size.z = Mathf.Abs(useboundsize.z);
            Vector3 usescale = m_Appearance.mBoundingBoxSize.ToVector3();
            size = new Vector3(size.x*usescale.x, size.y*usescale.y , size.z * usescale.z);
        }
        return size;
    }

    /// <summary>
    /// The particle takes the current visibility before it is stored.
    /// </summary>
    public void AddParticle( NvParticle particle )
    {
        particle.SetVisable(m_IsVisable);
        m_ParticleList[particle] = particle;
    }
    /// <summary>
    /// The battle component is told the effect finished even when the particle is not tracked here.
    /// </summary>
    public void RemoveParticle( NvParticle particle )
    {
        NvPlayerBattle battle = gameObject.GetComponent<NvPlayerBattle>();
        if( battle != null )
        {
            battle.EfxFinish(particle);
        }

        NvParticle tparticle = null;
        if(  m_ParticleList.TryGetValue( particle, out tparticle) )
        {
            if (m_Chargid == 10)
            {
                Utility.DebugLog("==========>RemoveParticle gid: " + m_Chargid);
            }
            m_ParticleList.Remove( particle );
        }
    }

    /// <summary>
    /// Copies the non-null particles into a separate list, so the dictionary is not enumerated
    /// while DeletEfx runs, then clears the dictionary. Next it unregisters the model from the
    /// effect controller and asks the character controller to destroy this character by m_Chargid.
    /// Finally it releases the loaded resources.
    /// </summary>
    public void OnDestroy()
    {
        List<NvParticle> removelist = new List<NvParticle>();
        foreach( NvParticle item in m_ParticleList.Values )
        {
            if( item != null )
            {
                removelist.Add( item );
            }
        }

        foreach (NvParticle item in removelist)
        {
            if (item != null)
            {
                item.DeletEfx(null);
            }
        }

        m_ParticleList.Clear();

        if (m_EfxCtr != null)
        {
            m_EfxCtr.RemoveUser(GetResObj());
        }

        if (m_CharacterCtr != null)
        {
            m_CharacterCtr.DestroyCharacter(m_Chargid, false);
        }

        RemoveAllResources();
    }

    /// <summary>
    /// Found with FindObjectOfType in Awake.
    /// </summary>
    NvFightController m_FightCtr;
    
    /// <summary>
    /// Forwards to EvtOnAnimEnd, which has the empty default handler from Awake.
    /// </summary>
    public void OnAnimEnd()
    {
        if (EvtOnAnimEnd != null)
        {
            EvtOnAnimEnd();
        }

    }

    void defaultonanimend()
    {

    }

    //播放buff伤害数字的动画
    public void PlayBBAnimation()
    {
        // Restarts the default clip of an Animation on this object. Nothing happens without an
        // Animation or a clip.
        Animation anim;
        anim = gameObject.GetComponent<Animation>();
        if (anim != null)
        {
            if (anim.clip != null)
            {
                anim.Stop();
                anim.Play();
            }
        }

    }
    /// <summary>
    /// Utility.enumWidgets walks this object's transforms with SetChildLayer, passing the layer
    /// name as the argument.
    /// </summary>
    public void SetLayer( string layername )
    {
        Utility.enumWidgets(this.gameObject.transform, SetChildLayer, layername);
    }
    
    //根据角色设置层次
    bool SetChildLayer( Transform tras, object args )
    {
        // Converts the name with LayerMask.NameToLayer for each visited transform. The false
        // return value is handed back to enumWidgets.
        string layername = args as string;
        tras.gameObject.layer = LayerMask.NameToLayer(layername);
        return false;
    }
}
