/*
 * Drives the construction scene: on start it adds its model and view components, then a small
 * state machine runs their one-time initialization and, when told, a view data refresh.
 * Initialization loads the main menu UI scene additively and holds the current tutorial until that
 * scene reports it is loaded, at which point the view may start applying quest counts. After
 * start, structure interaction processing runs every frame whatever the state.
 */
using System.Collections.Generic;

public class NvConstructionController : ControllerBase
{
	public enum EState : int
	{
		eState_None = 0,
		eState_Init,
		eState_Start,
		eState_Idle,
		eState_Run
	}

	public UnityEngine.GameObject[] m_spawnPoints;

	public UnityEngine.GameObject[] spawnPoints
	{
		get { return m_spawnPoints; }
	}

	public NvConstructionView m_ConstructionView = null;

    public NvFunctionedStructure m_Arena;

    public NvFunctionedStructure m_GhostTower;

    private NvTutorial m_Tutorial;

    private bool m_started = false;

    private List<string> m_levelAdded = new List<string>();

	private EState m_state = EState.eState_None;

	/// <summary>
	/// Exposed as uint to match changeState, so outside code can read the state and set it again.
	/// </summary>
	public uint State
	{
		get { return (uint)m_state; }
	}

	protected override void OnAwake()
	{
		base.OnAwake();
        Singlton.getInstance("SceneManager");
    }
	
	protected override void OnStart()
	{
		// create Model
		ModelBase _model = m_modelNode.AddComponent<NvConstructionModel>();
		// The model and view must be registered before the first OnUpdate, which sends
		// "initialize" to them while in eState_Init.
		addModel(_model);
		
		
		// create View
		ViewBase _view = m_viewNode.AddComponent<NvConstructionView>();
		addView(_view);

		m_ConstructionView = _view as NvConstructionView;

		// OnUpdate handles Init only once, then moves to Idle; other code returns to Start through
		// changeState to get a single "updateData" refresh.
		m_state = EState.eState_Init;

		m_started = true;

        // Paired with OnDestroy, which hides the menu bar again.
        Utility.SetMenuBarVisible(true);

        m_Tutorial = NvTutorialManager.getInstance().CurrentTutorial;
    }


    protected override void OnUpdate()
	{
        if (!m_started)
        {
            return;
        }

        if (m_state == EState.eState_Init)
        {
            this.requestAllViews("initialize", null);
            this.requestAllModels("initialize", null);
            // Runs after the views and models have handled "initialize".
            initialize();
            m_state = EState.eState_Idle;
        }
        else if (m_state == EState.eState_Start)
        {
            Utility.DebugLog(">>> before request all ");
            requestAllViews("updateData", null);
            Utility.DebugLog(">>> after request all ");
            m_state = EState.eState_Idle;
        }
        else if (m_state == EState.eState_Idle)
        {
        }
        else if (m_state == EState.eState_Run)
        {
        }
        NvStructure.ProcessInteract();

    }

	public void changeState(uint state)
	{
		// Casts without a range check, so any value outside EState matches no branch in OnUpdate.
		m_state = (EState)state;
	}

	protected override void OnDataRetrieveFailed(ModelBase.DataContext ctx)
	{
		MsgError _err = ctx.m_obj as MsgError;
		Utility.DebugLog("NvConstructionController: " + _err.err.code);
		Utility.DebugLog("NvConstructionController: " + _err.err.debug);
	}

	protected void initialize()
	{
        SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;
        if(m_Tutorial != null)
            m_Tutorial.OnNeedWait();

        sceneManager.AddScene("Scene_UI_MainMenu", onLoadedScene, true);
        
        // Scene names stay in this list until their load callback removes them.
        m_levelAdded.Add("Scene_UI_MainMenu");

        NvBattleManager nv = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		nv.SetBattleType(BattleMode.DungeonBattle);

        NvCommonUIManager cm = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        cm.RequestShoutBoxText();
    }

    private void onLoadedScene(string str)
    {
        if (m_Tutorial != null)
            m_Tutorial.OnWaitFinished();

        Utility.DebugLog("Finish Load Scene: " + str);
        m_levelAdded.Remove(str);

        if (str == "Scene_UI_MainMenu")
        {
            // Quest counts are applied by the view only once the main menu scene has finished
            // loading.
            m_ConstructionView.m_CanApplyQuestNum = true;
        }
    }

    private void OnDestroy()
    {
        Utility.SetMenuBarVisible(false);
    }
}
