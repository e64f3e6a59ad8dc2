/*
 * Manages one building slot in the construction view. It keeps the slot's building data,
 * instantiates the building prefab under a spawn point, hooks up the billboard UI callbacks, and
 * runs a per-frame state machine that plays the build, upgrade, sell and spawn effects. It also
 * counts down the harvest cooldown, shows the matching collector button, and handles harvest and
 * upgrade replies from the building proxy. Build, Upgrade and Spawn only queue a state while idle,
 * and Update carries it out on a later frame. Clicks from every structure go into one static list
 * with a short shared cooldown, and the static ProcessInteract dispatches only the first entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Registered in Start for the harvest and upgrade network commands, so OnPlayerDataOk receives
/// those replies for every structure and filters them by building id and location.
/// </summary>
public class NvStructure : MonoBehaviour,IPlayerDataListener
{
	/// <summary>
	/// Used by DoInteractCC as an optional gate: if it returns false, the interaction is dropped
	/// before anything is recorded or opened.
	/// </summary>
	public delegate bool ConditionCheck();

    [HideInInspector]
    public NvConstructionView Owner;

    /// <summary>
    /// Describes the building that occupies this slot; the location must be set before
    /// UpdateContext, because it is used as the key into the building's instance table.
    /// </summary>
    [System.Serializable]
    public class BuildingContext
    {
        public uint m_buildingId = 0;
        public GameObject m_buildingPrefab = null;    
        public NvPlayerBuildingProxy.NvBuildingInstance m_BuildingInstance = null;
        public int m_buildingLocation = -1;
        public string m_buildingName = string.Empty;

        public bool isEmpty
        {
            // Sell zeroes the id but keeps the prefab reference, so a sold slot still counts as
            // empty here.
            get { return m_buildingId==0 || m_buildingPrefab == null; }
        }
    }

    /// <summary>
    /// Each command state (Build, Upgrade, Sell, Spawn) is consumed by one Update and turned into
    /// its matching effect state, which then resolves back to Nothing. Harvest is set only by
    /// ShowHarvest while a harvest request is pending.
    /// </summary>
    private enum EState
    {
        eState_Nothing = 0,
        eState_Build = 1,
        eState_Upgrade = 2,
        eState_Sell = 3,
        eState_Spawn = 4,
        eState_Harvest = 5,
        eState_BuildEffect = 6,
        eState_UpgradeEffect = 7,
        eState_SellEffect = 8,
        eState_SpawnEffect = 9,
    }

    public Transform m_SpawnPoint;

    public BoxCollider mDefaultHitBox;

    /// <summary>
    /// Shared by all structures and holds the clicks gathered since the last ProcessInteract, which
    /// takes only the first entry and clears the list.
    /// </summary>
    private static List<NvStructure> m_interactSignal = new List<NvStructure>();

    public BuildingContext m_Context = new BuildingContext();

    private GameObject m_spawnedBuilding = null;

    /// <summary>
    /// Seconds left until the next harvest. Update subtracts frame time, so the value can dip below
    /// zero before the check that stops the countdown.
    /// </summary>
    private float m_gatherCounter;
    private bool m_startCountDown;
    private bool m_canGather;
    private bool m_ShowLeftTime = true;

    private NvPlayer m_Player;
    private NvPlayerBuildingProxy m_ReqProxy;

    static private bool s_Cooldown = false;
    static private float s_LastCooldownTicks = 0f;
    /// <summary>
    /// The cooldown is measured in real time since startup, so it still runs when time scale is
    /// changed.
    /// </summary>
    static private float s_CooldownThreshold = 0.1f;

    public int location{
		get{return m_Context.m_buildingLocation;}
		set{m_Context.m_buildingLocation = value;}
	}
	
	public int buildingId
	{
		// Stored as uint but exposed as int, so ids are only meaningful here within int range.
		get{return (int)m_Context.m_buildingId;}
		set{m_Context.m_buildingId = (uint)value;}
	}
	
	public static bool IsInteractCooldown
	{
		get{ return s_Cooldown; }	
	}
	
	public float GatherCounter
	{
		// Clamps the overshoot left by the last frame of the countdown, so callers never see a
		// negative value.
		get{ return m_gatherCounter < 0f ? 0f : m_gatherCounter; }
	}

    public bool IsEmpty
    {
		get{return m_Context.isEmpty;}
	}

    /// <summary>
    /// Falls back to this object's own transform when no spawn point is assigned, so the prefab and
    /// the dust effect always have a parent.
    /// </summary>
    void Start()
    {
        if (m_SpawnPoint == null)
        {
            m_SpawnPoint = this.transform;
        }

        if (dustEffectPrefab != null)
        {
            // The dust effect is made a child of the spawn point with an identity local transform,
            // then stopped and set to non-looping until an effect state plays it.
            GameObject obj = Utility.Instantiate(dustEffectPrefab) as GameObject;
            obj.name = dustEffectPrefab.name;

            obj.transform.parent = m_SpawnPoint;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;

            dustEffect = obj.GetComponent<ParticleSystem>();
            dustEffect.loop = false;
            dustEffect.Stop();

        }

		m_Player = NvPlayerManager.getInstance().CurrentPlayer;
		m_ReqProxy = m_Player.GetProxy((int)NvProxy.EProxyType.ePT_Building) as NvPlayerBuildingProxy;
		// These registrations are removed in OnDestroy through the same proxy reference.
		m_ReqProxy.RegisterPlayerDataListener((int)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST, this);
		m_ReqProxy.RegisterPlayerDataListener((int)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE,this);
        // The flag is static, so the Start of any structure clears the click cooldown for all of
        // them.
        s_Cooldown = false;
    }

    private ParticleSystem dustEffect = null;
    private Transform effectSpawnPoint = null;

    private EState m_state = EState.eState_Nothing;
    private List<UITweener> m_TweenerList = new List<UITweener>();

    public Animation buildingAnim;

    private String m_loadingPrefabName = string.Empty;

    public UnityEngine.Object dustEffectPrefab = null;
    //bill board elems
    private NvUILabel m_title = null;
    private NvUIButton m_coinCollector = null;
    private NvUIButton m_oreCollector = null;
    private NvUIButton m_waterCollector = null;
    private NvUIButton m_newQuest = null;
    private NvUIButton m_finishedQuest = null;
    private NvUIButton m_hitBox2D = null;
	private NvUIProgressBar m_HarvestBar = null;
    private NvUIGroup m_FlyIcon = null;
    private NvUILabel m_LeftTime = null;
    private bool m_ReadyHarvest = false;
    private Vector3 m_FlyIconOriginPos;

    private bool m_billboardPrepared = false;
    public bool billboardPrepared
    {
        get { return m_billboardPrepared; }
    }

    /// <summary>
    /// Each frame runs one step of the state machine. Command states take one frame to create or
    /// hide things, and effect states take the next frame to play them.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case EState.eState_Nothing:
                if (m_startCountDown)
                {
                    m_gatherCounter -= Time.deltaTime;
                    if (m_LeftTime != null)
                    {
                        if (m_ShowLeftTime)
                        {
                            m_LeftTime.setVisible(true);
                            // Splits whole seconds into hours, minutes and seconds; for example,
                            // 3725.4 becomes 3725, giving 3725/3600=1, 3725/60%60=2 and 3725%60=5,
                            // shown as "01:02:05".
                            m_LeftTime.text = string.Format("{0:00}:{1:00}:{2:00}", (int)m_gatherCounter / 3600, (int)m_gatherCounter / 60 % 60, (int)m_gatherCounter % 60);
						}
                        else
                        {
                            m_LeftTime.setVisible(false);
						}
					 
                    }

                    // Once the countdown reaches zero, it stops and the structure is marked as
                    // ready to gather.
                    if (m_gatherCounter <= 0.0f)
                    {
                        m_startCountDown = false;
						m_canGather = true;
					}
				} 
				else if (m_LeftTime != null && !m_ShowLeftTime)
                {
                    m_LeftTime.setVisible(false);
                }

                // m_canGather stays true until the billboard is prepared, so the collector button
                // appears as soon as its UI exists, even if the countdown ended earlier.
                if (m_canGather)
                {
                    if (m_LeftTime != null)
                    {
                        m_ShowLeftTime = false;
                    }

                    // 如果构造物已经完成初始化
                    if (m_billboardPrepared)
                    {
                        m_canGather = false;
                        applyCollector(true);
                    }
                }
                break;
            // Build and Spawn both re-instantiate the prefab, which CreatePrefab leaves inactive.
            // Build then plays the construction animation with a sound, while Spawn only
            // reactivates the building on the next frame.
            case EState.eState_Build:
            case EState.eState_Spawn:
                CreatePrefab();
                DisableEffect();

                if (m_state == EState.eState_Build)
                {
                    m_state = EState.eState_BuildEffect;

                    NvSoundController sound = Singlton.getInstance("NvSoundController") as NvSoundController;
                    sound.PlaySe("se_build", false);
                }
                else if (m_state == EState.eState_Spawn)
                {
                    m_state = EState.eState_SpawnEffect;
				}
				
                break;
            // Upgrade does not re-instantiate the prefab here; it only hides effects and moves on
            // to the upgrade animation.
            case EState.eState_Upgrade:
                DisableEffect();
                m_state = EState.eState_UpgradeEffect;
                break;

            // Sell has already destroyed the building instance, so this step only stops effects
            // and plays the destroy sound.
            case EState.eState_Sell:
                DisableEffect();

                NvSoundController sound3 = Singlton.getInstance("NvSoundController") as NvSoundController;
                sound3.PlaySe("se_destroy", false);
                m_state = EState.eState_SellEffect;
                break;

            case EState.eState_BuildEffect:
            case EState.eState_UpgradeEffect:
            case EState.eState_SellEffect:
                // ActiveEffect always returns the state to Nothing, so each effect state is
                // handled for only one frame.
                ActiveEffect();
                break;

            case EState.eState_SpawnEffect:
                // The building was left inactive by CreatePrefab and is shown here without any
                // effect.
                if (m_spawnedBuilding != null)
                {
                    m_spawnedBuilding.SetActiveRecursively(true);
				}
				m_state = EState.eState_Nothing;
				
                break;
        }
    }

    /// <summary>
    /// A negative rewardId means the building gives no harvest, so both flags stay off. Otherwise
    /// the remaining seconds come from the last harvest time and the cooldown, and a value of zero
    /// or less makes the structure gatherable at once.
    /// </summary>
    private void StartHarvestCountDown()
    {
        if (m_Context.m_BuildingInstance.rewardId >= 0)
        {
            // The result is converted to text and parsed back into a float to store it as the
            // counter.
            m_gatherCounter = float.Parse(Utility.GatherLeftSeconds(m_Context.m_BuildingInstance.lastHarvest, m_Context.m_BuildingInstance.harvestCoolDown).ToString());
            if (m_gatherCounter > 0.0f)
            {
                m_startCountDown = true;
                m_canGather = false;
            }
            else
            {
                m_startCountDown = false;
                m_canGather = true;
            }
        }
        else
        {
            m_startCountDown = false;
            m_canGather = false;
        }
    }

    /// <summary>
    /// Hides the collector only when the billboard elements exist, because applyCollector uses
    /// them, and then restarts the countdown from the building instance.
    /// </summary>
    public void Harvest()
    {
        if (m_billboardPrepared)
        {
            applyCollector(false);
        }

        StartHarvestCountDown();
    }

    /// <summary>
    /// Sizes the 2D click area to the building. It searches the spawned hierarchy for the first
    /// BoxCollider and copies its center and its x/y size, and falls back to mDefaultHitBox when
    /// none is found or no building exists. It does nothing until OnHitboxSpawned has set
    /// m_hitBox2D.
    /// </summary>
    private void SetHitbox()
    {
		if (m_hitBox2D != null)
        {
            BoxCollider hitBox = m_hitBox2D.transform.GetComponentInChildren<BoxCollider>();
            if (m_spawnedBuilding != null)
            {
                List<Transform> handlerList = new List<Transform>();
                handlerList.Add(m_spawnedBuilding.transform);

                bool applied = false;
                while (handlerList.Count > 0)
                {
                    // Taking items from the front of the list makes the search breadth-first, so
                    // the shallowest collider wins, and among siblings the one with the lowest
                    // child index wins.
                    Transform t = handlerList[0];
                    handlerList.RemoveAt(0);

                    BoxCollider tHitbox = t.GetComponent<BoxCollider>();
                    if (tHitbox != null)
                    {
                        hitBox.center = tHitbox.center;

                        // 把z值无视，贴图本来没有深度，所以作为2D计算
                        hitBox.size = new Vector3(tHitbox.size.x, tHitbox.size.y, 0.0f);
                        applied = true;
                        break;
                    }
                    else
                    {
                        if (t.childCount > 0)
                        {
                            for (int i = 0;i < t.childCount;i++)
                            {
                                handlerList.Add(t.GetChild(i));
                            }
                        }
                    }
                }

                handlerList.Clear();

				if(!applied)
				{					
					hitBox.center = mDefaultHitBox.center;
					hitBox.size = new Vector3(mDefaultHitBox.size.x,mDefaultHitBox.size.y,0.0f);
				}
            }else
            {
                hitBox.center = mDefaultHitBox.center;
                hitBox.size = new Vector3(mDefaultHitBox.size.x, mDefaultHitBox.size.y, 0.0f);
            }
        }
    }

    void CreatePrefab()
    {
        // Any previous instance is destroyed first, so at most one building object is kept per
        // slot.
        if (!m_Context.isEmpty)
        {
            if (m_spawnedBuilding != null)
            {
                Destroy(m_spawnedBuilding);
                m_spawnedBuilding = null;
            }

            GameObject building = Utility.Instantiate(m_Context.m_buildingPrefab) as GameObject;
            
            // NvAtlasGet, Uitextureのベースアトラスリセット
            NvAtlasGet nag = building.AddComponent<NvAtlasGet>();
            nag.m_UIName = m_Context.m_buildingPrefab.name;

			// The new object is renamed to the prefab name and reset to identity under the spawn
			// point, so its children line up with the slot.
			if (building == null)
            {
                Utility.DebugLog("NvStructure: cant spwan specified building with id = " + m_Context.m_buildingId);
                return;
            }
            building.name = m_Context.m_buildingPrefab.name;
            building.transform.parent = m_SpawnPoint;
            building.transform.localPosition = Vector3.zero;
            building.transform.localRotation = Quaternion.identity;
            building.transform.localScale = Vector3.one;

            m_spawnedBuilding = building;

            SetHitbox();

            // The prefab must have a direct child named "title" with a billboard. Its spawn
            // callback prepares the quest and collector buttons.
            NvBillboard billboard = building.transform.FindChild("title").GetComponent<NvBillboard>();
            if (billboard != null)
            {
                billboard.EventReceiver = this.gameObject;
                billboard.EventFunc = "OnBillboardSpawned";
            }
            // Cleared so that the collector and countdown wait for OnBillboardSpawned to find the
            // new instance's UI elements.
            m_billboardPrepared = false;


            Transform progressBarBillboard = building.transform.FindChild("harvest bar");
            if (progressBarBillboard != null)
            {
				billboard = progressBarBillboard.GetComponent<NvBillboard>();
                if (billboard != null)
                {
                    billboard.EventReceiver = this.gameObject;
                    billboard.EventFunc = "OnHarvestBarSpawned";
                }
            }

			Transform flyIconBillboard = building.transform.FindChild("flying icon");
            if(flyIconBillboard != null)
            {
				billboard = flyIconBillboard.GetComponent<NvBillboard>();
                if (billboard != null)
                {
                    billboard.EventReceiver = this.gameObject;
                    billboard.EventFunc = "OnFlyingIconSpawned";
                }
            }

            // The effect point is looked up only while effectSpawnPoint is still null, so it is
            // taken from the first spawned prefab that has such a child.
            if (effectSpawnPoint == null)
            {
                effectSpawnPoint = m_spawnedBuilding.transform.FindChild("effectSpawnPoint");
                if (effectSpawnPoint != null)
                {
                    ApplyEffectPosition();
                }
            }

			// Kept hidden until the effect states or OnAnimationEvent show it, so the building
			// does not appear before its construction effect.
			m_spawnedBuilding.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Works because the building sits at zero position, identity rotation and unit scale under the
    /// same spawn point as the dust effect. A direct child's local position is therefore also its
    /// position relative to the spawn point.
    /// </summary>
    void ApplyEffectPosition()
    {
        if (dustEffect != null)
        {
            dustEffect.transform.localPosition = effectSpawnPoint.localPosition;
        }

    }

    private void DisableEffect()
    {
        if (buildingAnim != null)
        {
            buildingAnim.gameObject.SetActiveRecursively(false);
        }

        if (dustEffect != null)
        {
            dustEffect.Stop();
        }
    }

    /// <summary>
    /// Effects play only when both the animation object and the dust effect exist; otherwise the
    /// building is simply shown. In every case the state ends as Nothing.
    /// </summary>
    private void ActiveEffect()
    {
        if (buildingAnim != null && dustEffect != null)
        {
            switch (m_state)
            {
                case EState.eState_BuildEffect:
                case EState.eState_UpgradeEffect:
                    if (m_state == EState.eState_UpgradeEffect)
                    {
                        // During an upgrade the old building is hidden while the construction
                        // animation plays, and OnAnimationEvent shows it again.
                        m_spawnedBuilding.SetActiveRecursively(false);
                    }

                    buildingAnim.gameObject.SetActiveRecursively(true);
                    if (dustEffect != null)
                    {
                        dustEffect.loop = true;
                        dustEffect.Play();
                    }

                    // Adds an event at the end of the clip that calls OnAnimationEvent with this
                    // structure as its parameter, so the animation ends the effect by itself.
                    AnimationState animstate = buildingAnim["Take 001"];
					animstate.wrapMode = WrapMode.Once;
					
                    AnimationEvent animEvent = new AnimationEvent();
                    animEvent.functionName = "OnAnimationEvent";
                    animEvent.time = animstate.clip.length;
                    animEvent.objectReferenceParameter = this;
                    animstate.clip.AddEvent(animEvent);
                    buildingAnim.Play("Take 001");
                    break;
                case EState.eState_SellEffect:
                case EState.eState_SpawnEffect:
                    if (dustEffect != null)
                    {
                        dustEffect.loop = false;
                        dustEffect.Play();
                    }

                    if (m_state == EState.eState_SpawnEffect)
                    {
                        m_spawnedBuilding.SetActiveRecursively(true);
                    }
                    else if (m_state == EState.eState_SellEffect && m_hitBox2D != null)
                    {
                        BoxCollider hitBox = m_hitBox2D.transform.GetComponentInChildren<BoxCollider>();
                        hitBox.center = mDefaultHitBox.center;
                        hitBox.size = new Vector3(mDefaultHitBox.size.x, mDefaultHitBox.size.y, 0.0f);
                    }
                    break;
            }
		}
		else if (m_spawnedBuilding != null)
		{
			m_spawnedBuilding.SetActiveRecursively(true);
		}
		
		// The state returns to idle right away even while the animation runs; DoInteract checks
		// buildingAnim.isPlaying to ignore clicks until it finishes.
		m_state = EState.eState_Nothing;
    }
	
	void OnAnimationEvent(AnimationEvent evt)
	{
		// Acts only on the event that this structure added, because events carry the structure as
		// their object parameter.
		if(evt.objectReferenceParameter == this)
		{
			this.buildingAnim.gameObject.SetActiveRecursively(false);
			if(m_spawnedBuilding != null)
			{
				m_spawnedBuilding.SetActiveRecursively(true);
			}
			
			DisableEffect();	
		}
	}

    public GameObject GetResObj()
    {
        return m_spawnedBuilding;
    }

    /// <summary>
    /// Ignored unless the structure is idle, so a second command in the same frame, or during an
    /// effect, is dropped rather than queued.
    /// </summary>
    public void Build(NvPlayerBuildingProxy.NvBuildingInfo info)
    {
        if (m_state == EState.eState_Nothing)
        {
            UpdateContext(info);
            m_state = EState.eState_Build;
        }
    }

    public void Upgrade(NvPlayerBuildingProxy.NvBuildingInfo info)
    {
        if (m_state == EState.eState_Nothing)
        {
            UpdateContext(info);
            m_state = EState.eState_Upgrade;
        }
    }

    /// <summary>
    /// Reuses the owner info of the context's building instance, so ctx.m_BuildingInstance must be
    /// non-null.
    /// </summary>
    public void Spawn(BuildingContext ctx)
    {
        if (m_state == EState.eState_Nothing)
        {
            UpdateContext(ctx.m_BuildingInstance.owner);
            m_state = EState.eState_Spawn;
        }
    }

    /// <summary>
    /// Unlike Build, Upgrade and Spawn, this runs in any state. Clearing the id makes the slot
    /// empty, the collector is hidden before the UI goes away with the destroyed instance, and the
    /// harvest countdown is stopped.
    /// </summary>
    public void Sell()
    {
        m_Context.m_buildingId = 0;
        m_Context.m_buildingName = string.Empty;
        m_Context.m_BuildingInstance = null;

        if (m_billboardPrepared)
        {
            applyCollector(false);
        }

        if (m_spawnedBuilding != null)
        {
            Destroy(m_spawnedBuilding);
            m_spawnedBuilding = null;
            m_billboardPrepared = false;
        }

        m_state = EState.eState_Sell;

        m_startCountDown = false;
        m_canGather = false;
    }

    /// <summary>
    /// The prefab is loaded directly only when its name differs from the current one and no load is
    /// pending. If loading fails, the prefab becomes null, which makes the context empty.
    /// Afterwards the instance is looked up by the current location, and Harvest restarts the
    /// countdown.
    /// </summary>
    void UpdateContext(NvPlayerBuildingProxy.NvBuildingInfo info)
    {
        if (m_Context.m_buildingPrefab == null || m_Context.m_buildingPrefab.name != info.prefabName)
        {
            if (info.prefabName != string.Empty && m_loadingPrefabName == string.Empty)
            {
                // general load seems no use, we now have to use direct load
                ResourceHandle rh = ResourceManager.getInstance().loadResourceDirect(ResourceManager.EResourceType.eRT_Building, info.prefabName);
                m_Context.m_buildingPrefab = rh != null ? rh.resourceObj as GameObject : null;
            }
        }

        m_Context.m_buildingId = info.id;
        m_Context.m_buildingName = info.name;
        m_Context.m_BuildingInstance = info.InstanceTable[m_Context.m_buildingLocation];

        Harvest();
    }

    /// <summary>
    /// Fills in the prefab from the owner's already loaded resources when none is set, then clears
    /// the pending name so that UpdateContext may load again.
    /// </summary>
    void OnBuildingLoaded(object args)
    {
        if (m_Context.m_buildingPrefab == null)
        {
            m_Context.m_buildingPrefab = Owner.GetResAlreadyLoaded(m_loadingPrefabName) as GameObject;
            m_loadingPrefabName = string.Empty;
        }
    }

    #region // billboard handler

    /// <summary>
    /// The elements are prepared once per spawned prefab, while the title is hidden every time this
    /// fires.
    /// </summary>
    void OnBillboardSpawned(NvBillboard billboard)
    {
        if (!m_billboardPrepared)
        {
            prepareBillboardElems(billboard);
        }
        // apply context
        applyTitle();
    }

    void OnHitboxSpawned(NvBillboard billboard)
    {
        // The prefab's billboard must contain a "UIButton" child. Its clicks go through the same
        // handler as the quest and collector buttons.
        m_hitBox2D = billboard.Entity.transform.FindChild("UIButton").GetComponent<NvUIButton>();
        m_hitBox2D.eventOnClick += OnBillboardButtonClick;
        SetHitbox();
    }

    /// <summary>
    /// Caches the billboard's quest and collector buttons, hides them all, and routes their clicks
    /// to onInteract. It then starts the countdown and marks the UI ready, which Update waits for
    /// before showing a collector.
    /// </summary>
    void prepareBillboardElems(NvBillboard billboard)
    {

        m_title = billboard.Entity.transform.FindChild("Title").GetComponent<NvUILabel>();
        m_newQuest = billboard.Entity.transform.FindChild("Quest_Exclamation").GetComponent<NvUIButton>();
        m_finishedQuest = billboard.Entity.transform.FindChild("Quest_Question").GetComponent<NvUIButton>();
        m_coinCollector = billboard.Entity.transform.FindChild("Collectable_Coin").GetComponent<NvUIButton>();
        m_oreCollector = billboard.Entity.transform.FindChild("Collectable_Ore").GetComponent<NvUIButton>();
        m_waterCollector = billboard.Entity.transform.FindChild("Collectable_Water").GetComponent<NvUIButton>();

        // dismiss
        m_newQuest.setVisible(false);
        m_finishedQuest.setVisible(false);
        m_coinCollector.setVisible(false);
        m_oreCollector.setVisible(false);
        m_waterCollector.setVisible(false);
        m_newQuest.eventOnClick += OnBillboardButtonClick;
        m_finishedQuest.eventOnClick += OnBillboardButtonClick;
        m_coinCollector.eventOnClick += OnBillboardButtonClick;
        m_oreCollector.eventOnClick += OnBillboardButtonClick;
        m_waterCollector.eventOnClick += OnBillboardButtonClick;

        // Start CD just after prepare billboard
        StartHarvestCountDown();
        m_billboardPrepared = true;
    }

    /// <summary>
    /// The bar stays hidden until a harvest reply arrives. The label text is drawn in white so the
    /// countdown can be read.
    /// </summary>
    void OnHarvestBarSpawned(NvBillboard billboard)
    {
        m_HarvestBar = billboard.Entity.transform.FindChild("HarvestProgressBar").GetComponent<NvUIProgressBar>();
        m_LeftTime = billboard.Entity.transform.FindChild("HarvestTime").GetComponent<NvUILabel>();
        // Make sure the color is visible;
        m_LeftTime.fontColor = Color.white;
        m_HarvestBar.setVisible(false);
    }

    void OnFlyingIconSpawned(NvBillboard billboard)
    {
        m_FlyIcon = billboard.Entity.transform.FindChild("FlyIcon").GetComponent<NvUIGroup>();
        // The starting position is saved so that TweenAnimeEnd can reset the icon after each
        // rising animation.
        m_FlyIconOriginPos = m_FlyIcon.transform.localPosition;
        m_FlyIcon.setVisible(false);
    }

    void applyTitle()
    {
        // need to dismiss the title
        m_title.setVisible(false);
    }
    /// <summary>
    /// Shows the new or finished quest mark from the owner's quest state, and other states leave
    /// both marks unchanged. It needs the billboard elements to be prepared. A finished quest on
    /// the GROUND17 building with the tutorial flag set completes the current tutorial task.
    /// </summary>
    public void applyQuest()
    {
        NvConstructionQuestGroup.QuestShowBBType showBBType = Owner.GetCurrentQuestShowType((int)m_Context.m_buildingId);
        if (showBBType == NvConstructionQuestGroup.QuestShowBBType.QUESTNEW)
        {
            m_newQuest.setVisible(true);
            m_finishedQuest.setVisible(false);
        }
        else if (showBBType == NvConstructionQuestGroup.QuestShowBBType.QUESTOVER)
        {
            m_newQuest.setVisible(false);
            m_finishedQuest.setVisible(true);

            if (m_Context.m_buildingId == (uint)NvConstructionView.ConstructionType.GROUND17 && Owner.QuestTutorialFlag((int)m_Context.m_buildingId) == true)
            {
                NvTutorial crtorial = NvTutorialManager.getInstance().CurrentTutorial;
                if (crtorial != null)
                    crtorial.TutorialTaskFinished();
            }
        }
        else if(showBBType == NvConstructionQuestGroup.QuestShowBBType.NOQUEST)
        {
            m_newQuest.setVisible(false);
            m_finishedQuest.setVisible(false);
        }
    }

    /// <summary>
    /// Only one collector is toggled, chosen by reward type: 0 is coin, 1 is ore and 2 is water.
    /// Any other type changes neither a button nor m_ReadyHarvest.
    /// </summary>
    void applyCollector(bool flag)
    {
        if (m_Context.m_BuildingInstance != null)
        {
            if (m_Context.m_BuildingInstance.rewardType == 0)
            {
                m_coinCollector.setVisible(flag);
                m_ReadyHarvest = flag;
            }
            else if (m_Context.m_BuildingInstance.rewardType == 1)
            {
                m_oreCollector.setVisible(flag);
                m_ReadyHarvest = flag;
            }
            else if (m_Context.m_BuildingInstance.rewardType == 2)
            {
                m_waterCollector.setVisible(flag);
                m_ReadyHarvest = flag;
            }
        }
    }

    void OnBillboardButtonClick(object sender, System.Object context)
    {
        onInteract();
    }
    #endregion

    void onInteract()
    {
        // Clicks within 0.1 s of the last queued click are dropped. For example, a click at 5.00 s
        // queues this structure, one at 5.05 s is ignored, and one at 5.20 s clears the cooldown
        // and queues again through the recursive call.
        if (!s_Cooldown)
        {

            // If this structure is already queued, the cooldown is not restarted.
            if (!m_interactSignal.Contains(this))
            {
                s_Cooldown = true;
                s_LastCooldownTicks = Time.realtimeSinceStartup;
                m_interactSignal.Add(this);
            }
        }
        else
        {
            float deltaTime = Time.realtimeSinceStartup - s_LastCooldownTicks;
            if (deltaTime > s_CooldownThreshold)
            {
                s_Cooldown = false;
                onInteract();
            }
        }
    }

    /// <summary>
    /// Dispatches the interaction of only the first structure clicked since the last call, invoking
    /// the private DoInteract by name. It also expires the cooldown once 0.1 s of real time has
    /// passed.
    /// </summary>
    static public void ProcessInteract()
    {
        if (m_interactSignal.Count > 0)
        {
            if (m_interactSignal.Count > 1)
            {
                Utility.DebugLogWarning("NvStructure: More than one structure has been clicked, only trigger first of them");
            }

            NvStructure sure = m_interactSignal[0];
            m_interactSignal.Clear();

            sure.SendMessage("DoInteract");
        }

        if (s_Cooldown)
        {
            float deltaTime = Time.realtimeSinceStartup - s_LastCooldownTicks;
            if (deltaTime > s_CooldownThreshold)
            {
                s_Cooldown = false;
            }
        }
    }

	private void DoInteract()
    {
        // Interaction is blocked until the owner view has initialized and while the construction
        // animation is still playing.
        if (!this.Owner.HasInitialized || (buildingAnim!=null && buildingAnim.isPlaying) )
            return;

        // tutorial check
        this.DoInteractCC(delegate() 
		{ 
			Utility.DebugLog("NvStructure: ######################## NvTutorialManager.TUTORIAL_LOADED is "+ NvTutorialManager.TUTORIAL_LOADED); 
			return true; 
		});
    }

    /// <summary>
    /// After the optional gate, the structure records itself for the next scene. An empty slot
    /// opens the building list scene, but only when the main menu dialog manager is found. A built
    /// slot sends a harvest request if one is ready, or otherwise opens the construction details,
    /// unless a harvest request is still pending.
    /// </summary>
    private void DoInteractCC(ConditionCheck cc=null)
    {
        // prevent interact
		if(cc != null){
			if(cc()==false){
				return;
			}
		}
		
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		if(player != null)
		{
			//Store intance to player's x change proxy so next scene can get info about current selected structure
			NvPlayerDataXChange dataXChange = player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
			dataXChange.LastSelectedStructure = this;
		}

        if (m_Context.isEmpty)
        {
            NvGameUISceneManager manager = Singlton.getInstance("NvGameUISceneManager") as NvGameUISceneManager;
            NvUIDialogManager dialogManager = manager.findUIDialogManager("MainMenuUIRoot");
            if (dialogManager != null)
            {
				SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
				sceneManager.AddScene("Scene_BuildingList");
            }
        }
        else
        {
            Utility.DebugLog("construct " + m_Context.m_buildingName + " status is " + m_state);

            if (m_ReadyHarvest)
            {
                ShowHarvest();
            }
            else if (m_state != NvStructure.EState.eState_Harvest)
            {
                Owner.OpenConstructionDetail();
            }
        }

    }
	
	/// <summary>
	/// Runs the same interaction as DoInteract without its initialization and animation guards and
	/// without a gate.
	/// </summary>
	private void DoInteractNoStuck()
	{
		this.DoInteractCC();
	}

    void OnDestroy()
    {
        // m_ReqProxy is set in Start, so these calls assume Start has already run on this object.
        m_ReqProxy.UnregisterPlayerDataListener((int)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST, this);
        m_ReqProxy.UnregisterPlayerDataListener((int)NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE, this);
    }

    #region Harvest
    /// <summary>
    /// Clearing the ready flag and entering the Harvest state stop repeated clicks from sending
    /// more requests or opening details. OnPlayerDataOk resets both once the reply arrives.
    /// </summary>
    private void ShowHarvest()
    {
        m_state = EState.eState_Harvest;
        m_ReadyHarvest = false;
        m_ReqProxy.RequestHarvestBuilding(this.buildingId, this.location);
    }

    /// <summary>
    /// Called on each update of the harvest bar value animation with a value from 0 to 100. The
    /// countdown label stays hidden while the bar fills.
    /// </summary>
    private void SetHarvest(float v)
    {
        m_ShowLeftTime = false;
        if (m_HarvestBar != null)
        {
            m_HarvestBar.Value = v;
        }
    }

    /// <summary>
    /// Called once the bar animation completes. It restores the countdown label, hides the bar and
    /// starts the reward icons from the stored reply.
    /// </summary>
    private void HarvestDone()
    {
        m_ShowLeftTime = true;
        if (m_HarvestBar != null)
        {
            m_HarvestBar.setVisible(false);
        }
        PlayResEft();
    }

    private MsgBldgHarvest m_GatherRes = null;

    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        MsgBase msgb = msgObj as MsgBase;
        // On failure, a cooldown-not-finished error sends the game back to the title screen. A
        // not-built or short-of-resources error, matched by the id and location passed as an int
        // array in userObj, restores the idle state and ready flag and shows the server message.
        // Other errors are ignored.
        if (!msgb.isSuccess)
        {
            MsgError err = msgObj as MsgError;
            if (err.err.code == (uint)IxdalorStatusCode.BUILDING_COOL_DOWN_NOT_FINISHED)
            {
                HarvestError();
                m_ReadyHarvest = true;
                return;
            }
            else if(err.err.code == (uint)IxdalorStatusCode.BUILDING_NOT_BUILD_OR_RESOURCE_DEFICIENT)
            {
                int[] tmp = userObj as int[];
                int bSucID = tmp[0];
                int bSucLocation = tmp[1];
                if (bSucID == this.m_Context.m_buildingId && bSucLocation == this.m_Context.m_buildingLocation)
                {
                    m_state = EState.eState_Nothing;
                    m_ReadyHarvest = true;

                    NvCommonUIManager manager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                    manager.showMessageBox(err.err.message.message, err.err.message.title, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
                    return;
                }
            }
            return;
        }

        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_HARVEST:
                MsgBldgHarvest harvest = msgObj as MsgBldgHarvest;
                // Only the structure whose building id and location match the reply reacts to it.
                if (harvest.building.bldg_id == this.m_Context.m_buildingId && harvest.building.location == this.m_Context.m_buildingLocation)
                {
                    NvSoundController sound = Singlton.getInstance("NvSoundController") as NvSoundController;
                    sound.PlaySe("se_gather", false);
                    if (m_HarvestBar != null)
                    {
                        m_HarvestBar.Value = 0.0f;
                        m_HarvestBar.setVisible(true);
                    }
                    // Fills the bar from 0 to 100 over one second at a steady rate. SetHarvest
                    // receives each value and HarvestDone runs at the end.
                    iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 100, "time", 1, "easetype", iTween.EaseType.linear, "onupdate", "SetHarvest", "oncompletetarget", this.gameObject, "oncomplete", "HarvestDone"));
                    // Set res counter
                    m_GatherRes = harvest;
                    // reset fsm
                    m_state = EState.eState_Nothing;
                    // Harvest hides the collector and restarts the countdown from the building
                    // instance.
                    Harvest();
                }
                break;

            case NetworkUtils.ENetworkCmd.eNC_MSG_BLDG_UPGRADE:
                MsgBldgConstruct upgrade = msgObj as MsgBldgConstruct;
                if (m_Context != null)
                {
                    // An upgrade reply for this building hides the title again.
                    if ((int)m_Context.m_buildingId == upgrade.building.bldg_id)
                    {
                        this.applyTitle();
                    }
                }
                break;
        }
    }

    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
    }

    /// <summary>
    /// One pending reward popup: m_lab is the text shown, such as "+50", and m_resname is the
    /// sprite name.
    /// </summary>
    public class FlyMesItem
    {
        public string m_lab = string.Empty;
        public string m_resname = string.Empty;
    }

    private List<FlyMesItem> m_WaitForFlyIcon = new List<FlyMesItem>();
    /// <summary>
    /// Rebuilds the popup queue from the last harvest reply. Gold comes first, and only if it is
    /// above zero; each material follows, with its sprite name taken from the reply's resource
    /// table under the key "0".
    /// </summary>
    private void SetWaitForFly()
    {
        m_WaitForFlyIcon.Clear();
        if (m_GatherRes.reward.gold > 0)
        {
            FlyMesItem fim = new FlyMesItem();
            fim.m_lab = "+" + m_GatherRes.reward.gold.ToString();
            fim.m_resname = "money";
            m_WaitForFlyIcon.Add(fim);
        }
        foreach (KeyValuePair<string, RewardItemBase> res in m_GatherRes.reward.material_list)
        {
            FlyMesItem fim = new FlyMesItem();
            fim.m_resname = m_GatherRes.resource[res.Key]["0"].res_filename;;
            fim.m_lab = "+" + res.Value.amount.ToString();
            m_WaitForFlyIcon.Add(fim);
        }
    }

    private void PlayResEft()
    {
        // Reward popups need both the flying icon UI and a harvest reply.
        if (m_FlyIcon == null) return;
        if (m_GatherRes != null)
        {
            SetWaitForFly();
            DoOneFlyIcon();
        }
    }
    /// <summary>
    /// Shows the next reward: the icon rises 100 units and fades from 1 to 0 over 2 seconds. Both
    /// animations are tracked so that TweenAnimeEnd waits for the slower one.
    /// </summary>
    private void DoOneFlyIcon()
    {
        if (m_WaitForFlyIcon.Count > 0)
        {
            m_FlyIcon.setVisible(true);
            FlyMesItem fitem = m_WaitForFlyIcon[0];
            m_WaitForFlyIcon.RemoveAt(0);

            NvUIImage img = m_FlyIcon.GetComponentInChildren<NvUIImage>();
            NvUILabel label = m_FlyIcon.GetComponentInChildren<NvUILabel>();
            label.text = fitem.m_lab;
            img.spriteName = fitem.m_resname;

            TweenPosition tp = TweenPosition.Begin(m_FlyIcon.gameObject, 2, m_FlyIcon.transform.localPosition + new Vector3(0, 100, 0));
            tp.eventReceiver = this.gameObject;
            tp.callWhenFinished = "TweenAnimeEnd";
            m_TweenerList.Add(tp);

            TweenAlphas ta = TweenAlphas.Begin(m_FlyIcon.gameObject, 2, 1, 0);
            ta.eventReceiver = this.gameObject;
            ta.callWhenFinished = "TweenAnimeEnd";
            m_TweenerList.Add(ta);

        }
    }

    /// <summary>
    /// The next popup starts only when both animations of the current one have finished. For
    /// example, a reply with gold and two materials shows three popups one after another, about 6
    /// seconds in total.
    /// </summary>
    private void TweenAnimeEnd(UITweener uit)
    {
        m_TweenerList.Remove(uit);
        if (m_TweenerList.Count <= 0)
        {
            m_FlyIcon.transform.localPosition = m_FlyIconOriginPos;
            m_FlyIcon.setVisible(false);
            if (m_WaitForFlyIcon.Count > 0)
            {
                DoOneFlyIcon();
            }
        }
    }
    #endregion

    /// <summary>
    /// Makes the building gatherable at once and hides the countdown label; the next Update shows
    /// the collector if the billboard is ready.
    /// </summary>
    public void ClearGatherCounter()
    {
        m_gatherCounter = 0.0f;
        m_startCountDown = false;
		m_canGather = true;
        m_ShowLeftTime = false;
    }

    /// <summary>
    /// Leaves the current scene and returns to the title screen with the localized harvest-time
    /// message.
    /// </summary>
    void HarvestError()
    {
        NvLocalizationManager lz = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        NvGame.getInstance().ForceBackToTitle(lz.GetValue("HarvestTimeError"));
    }

}
