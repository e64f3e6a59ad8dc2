/*
 * Runs one battle scene from loading to result. On awake it builds the fight model and view, then
 * waits until three things are ready: the loaded UI, the battle data delivered through the
 * Receive* methods, and the created characters. It then plays an optional opening scenario and
 * walks both teams on stage, one character from each side at a time. Each action is handed to the
 * view; after a timed pause the controller removes characters flagged for destruction and asks the
 * model for the next action. At the end it plays winner motions or a camera animation, an optional
 * closing scenario and the result dialog. Most methods share the two team dictionaries, keyed by
 * signed box index: positive for our side, negative for the other side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Several calls to the view and model name their target method and object by string through
/// requestView and requestModel, so those names must match the target classes exactly.
/// </summary>
public class NvFightController : ControllerBase {
	//常用引用
	private bool m_IsInit = false;
	/// <summary>
	/// Cached in OnStart and used to look up views by gid and to destroy characters; OnDestroy uses
	/// it, so OnStart must have run before the object is destroyed.
	/// </summary>
	private NvCharacterController m_CharacterController;
	/// <summary>
	/// Supplies the on-stage slot position for each signed box index in SetMoveFightPos.
	/// </summary>
	private NvFightPostionController m_FightPosCtr;

	// 战斗的数据
	public MsgFightRound m_FightRoundMsg;
	/// <summary>
	/// Shared by dungeon and training battles; it is also the only source of opening and closing
	/// scenario dialogs in GetScenariogList.
	/// </summary>
	public MsgExploreDungeon m_DungeonMsg;
	public MsgPKRound m_PkMsg;
	public MsgBossBattle m_BossBatMsg;
	public MsgUnionHuntBattle m_HuntBatMsg;
	/// <summary>
	/// Stays null until a Receive* method runs, and OnInit and ReBeginToRun poll it every 0.1 s, so
	/// the fight cannot start before data arrives; FadeCameraAndReset sets it back to null.
	/// </summary>
	public BattleRound m_FightRound = null;
	/// <summary>
	/// Cleared by FadeCameraAndReset; not read anywhere else in this class.
	/// </summary>
	public bool m_IsAlreadyDoNextAction = false;
	/// <summary>
	/// Cached in OnStart and read by OnOverOneAttack, OverOneAttack, ReturnScene and
	/// OpenFightOverUI; several methods fetch a fresh instance under the same name instead.
	/// </summary>
	private NvBattleManager battlemgr;
	/// <summary>
	/// Stops BeginToRun and BeginFightUI from restarting the fight music. It is cleared whenever a
	/// scenario takes over the music, so BeginFightUI starts a fight track again once the scenario
	/// ends.
	/// </summary>
	private bool m_IsPlayingFightBgm = false;
	/// <summary>
	/// Taken from the tutorial manager after the battle starts; null when no tutorial is running,
	/// and GetEnableQuit, ReturnScene and ReturnVilliage skip their tutorial checks in that case.
	/// </summary>
	private NvTutorial mTutorial;
	/// <summary>
	/// Set by SetQuestAndLevelUp. IsMainPlayer and GetName read it directly, so SetQuestAndLevelUp
	/// must have run before them.
	/// </summary>
	private NvPlayerManager m_PlayerMgr;//用来使播放动画任务冲突

	//show 
	public NvFightView m_FightView;
	public NvFightModel m_FightMode;

	//最基本的
	public NvEfxController m_EfxCtr;

	//战斗的数据
	private float m_PassTime = 0f;
	/// <summary>
	/// Time.time when DoOneAction last ran; OnOverOneAttack measures how long the current action
	/// has lasted from this.
	/// </summary>
	private float m_BeginActionTime;
	/// <summary>
	/// Set by OverFight and ForceOverFight and cleared by BeginOneFightDemo. ForceOverFight returns
	/// early while it is set, so the forced end sequence runs once per fight.
	/// </summary>
	private bool m_IsOverFighting = false;

	public Dictionary<int, HashSet<int>> m_MotionDic;
	/// <summary>
	/// Our side, keyed by positive box index; filled through AddTeam and emptied by destruction,
	/// reset and force-end paths.
	/// </summary>
	public Dictionary<int, GameObject> m_MyTeam = new Dictionary<int, GameObject>();
	/// <summary>
	/// Other side, keyed by negative box index, so GetGameObjectByIndex and the other lookups can
	/// pick the map from the sign of the key.
	/// </summary>
	public Dictionary<int, GameObject> m_OtherTeam = new Dictionary<int, GameObject>();
    /// <summary>
    /// Signed box index to whether that character dies somewhere in the recorded rounds; built by
    /// SetCharactorsIsDeadEndMap and read by IsFallBecauseTimesOver.
    /// </summary>
    public Dictionary<int,bool> m_IsDeadMap = new Dictionary<int, bool>();
	/// <summary>
	/// Walk-on or walk-off queues of characters that have not started moving yet; the SetMove*
	/// methods take from the front, one per team at a time.
	/// </summary>
	private List<GameObject> m_OursMovedToPos = new List<GameObject>();
	private List<GameObject> m_OthersMovedToPos = new List<GameObject>();
	/// <summary>
	/// Characters currently walking; the next pair is sent only when this list becomes empty, and
	/// BeginOneFightDemo waits for it and both queues to drain.
	/// </summary>
	private List<GameObject> m_CurMovingToFightPosObj = new List<GameObject>();
	private List<string> m_ErroLogList = new List<string>();



    public Action currFunc;

    #region 事件声明

    /// <summary>
    /// Listener signature passed through AddHpMpUpdateListener and DeleteHpMpUpdateListener to the
    /// character view that matches the uuid.
    /// </summary>
    public delegate void HpMpUpdateEvent(string uuid, System.Object para0, System.Object para1);

    /// <summary>
    /// Listener signature passed through AddBuffUpdateListener and DeleteBuffUpdateListener to the
    /// matching NvPlayerBattle.
    /// </summary>
    public delegate void BuffUpdateEvent(string uuid, System.Object para0, System.Object para1);
	#endregion
	
	
	public bool IsInit()
	{
		return m_IsInit;
	}
	
	/// <summary>
	/// True from OverFight or ForceOverFight until the next BeginOneFightDemo.
	/// </summary>
	public bool IsOverFight() {
		return m_IsOverFighting;
	}
	
	//---BEGIN--------------------------------------------------------------------

	protected override void OnStart()
	{
		//开始
		m_CharacterController = Singlton.getInstance("NvCharacterController") as NvCharacterController;
		// Marks the battle manager as fighting and applies its battle time scale; OnDestroy undoes
		// both.
		battlemgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		battlemgr.SetFighting(true);
		m_FightPosCtr = NvGlobalFunc.GetFightPostionController();
		m_EfxCtr = Singlton.getInstance("NvEfxController") as NvEfxController;
		// Time.timeScale also scales every WaitForSeconds in this class, so all the polling and
		// pause intervals below run faster or slower with the battle speed.
		Time.timeScale = battlemgr.GetBattleTimeScale();
	}

    /// <summary>
    /// Destroys the characters, clears the fighting flag, returns pending level-up, quest and score
    /// effects to the player manager, and restores normal time scale.
    /// </summary>
    void OnDestroy() {

        m_CharacterController.DestroyAllPlayer();

		battlemgr.SetFighting(false);

		ResetQuestAndLevelUp();
        Time.timeScale = 1f;
    }
	
	
	//-----BEGIN-----------------------------------------------------------------

	protected override void OnAwake() {
		base.OnAwake();		
		// Initialisation runs as a coroutine because it must wait across frames for UI, data and
		// character resources.
		StartCoroutine(OnInit());
	}
	
	//根据文件初始化信息
	private IEnumerator OnInit() {

		//模型
		ModelBase model = m_modelNode.AddComponent<NvFightModel>();
        // The model and view are added as components before initialize is broadcast, and they are
        // looked up by type name only after that.
        addModel(model);
		
		//添加视图
		ViewBase view = m_viewNode.AddComponent<NvFightView>();
        addView(view);

        // Views are initialised before models, and both before findView and findModel fetch them.
        requestAllViews("initialize", null);
		requestAllModels("initialize", null);
		
		m_FightView = findView("NvFightView") as NvFightView;
		m_FightMode = findModel("NvFightModel") as NvFightModel;
		// Pending level-up and quest effects are deferred before any data is requested, so they
		// cannot play over the battle.
		SetQuestAndLevelUp();
		
		// The loop below waits for m_FightRound, which only the Receive* methods set, while
		// LoadUIScene starts the UI load in parallel.
		m_FightMode.requestFightJson();
		LoadUIScene();
		
		// Both loops poll every 0.1 s and have no time limit; if the UI never loads or no data
		// arrives, initialisation waits indefinitely.
		while (!IsLoadUIOK()) {
			yield return new WaitForSeconds(0.1f);
		}
		
		while (m_FightRound == null) {
			yield return new WaitForSeconds(0.1f);
		}

		// The UI is set up and motions are preloaded before the model receives the round and
		// characters are created from it.
		m_FightView.InitUIForFight();
		m_FightView.PreLoadMotions();
		m_FightMode.SetMsgFound(m_FightRound);
		m_FightView.CreateFightPlayerByJson();
		
		NvCharacterController mcontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
		
		// Character creation finishes asynchronously; nothing is shown or moved until every
		// resource reports done.
		while (!mcontroller.IsCreateResAllOver()) {
			yield return new WaitForSeconds(0.1f);
		}

		// From here IsInit returns true, and the scene manager's loading bar is told to fade out.
		m_IsInit = true;
		SceneManager m_SceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
		m_SceneMgr.SetFadeOutPgBar();

		//播放开始的剧情
		BeginToRun();
		// The current tutorial is read after BeginToRun, so the opening scenario does not see it
		// yet.
		mTutorial = NvTutorialManager.getInstance().CurrentTutorial;

		// Particle preloading runs last, after the opening sequence has already started.
		m_FightView.PreLoadParticesNeed();

	}

	// 请求集中数据
	public List<NvScenariogItem> GetScenariogList(int scenariogappearstype) {

		// Filters the dungeon dialogs by their after field: BeginToRun asks for 0 (before the
		// fight), DoOverFIght asks for 1 (after it). It returns null when there is no dungeon
		// message or dialog list, and an empty list when nothing matches.
		if (m_DungeonMsg != null && m_DungeonMsg.dialog != null) {
			List<NvScenariogItem> nvlist = new List<NvScenariogItem>();
			foreach (MsgScenarioDlg msgsce in m_DungeonMsg.dialog) {
				if (msgsce.after == scenariogappearstype) {
					NvScenariogItem nvscenario = new NvScenariogItem(msgsce);
					nvlist.Add(nvscenario);
				}
			}
			return nvlist;
		}

		return null;
	}
	
	// 开始第一场战斗
	public void BeginToRun() {
		// Starts the fight music only if none is playing; a scenario below may replace it with
		// story music.
		if (!m_IsPlayingFightBgm) {
			NvSoundController mSoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
			mSoundCtr.PlayBgm(GetFightBgmName(), 0.3f, 0.3f);
			m_IsPlayingFightBgm = true;
		}
		
		List<NvScenariogItem> scenariogList = GetScenariogList(0);
		BattleMode FightType = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
		// The opening scenario plays only in dungeon battles that have at least one before-fight
		// dialog. The scenario controller calls BeginFightUI when it finishes, and clearing the
		// music flag lets BeginFightUI switch back to fight music.
		if (FightType == BattleMode.DungeonBattle && m_DungeonMsg != null && scenariogList != null && scenariogList.Count >0) {
			NvScenarioController mScene = (NvScenarioController)(Singlton.getInstance("NvScenarioController"));
			mScene.SetScenario(scenariogList, new NvScenarioController.CallBackFinishScenario(BeginFightUI), true, GetScenarioMusicName());
			m_IsPlayingFightBgm = false;
		} else {
			// Without a scenario the fight UI opens straight away.
			BeginFightUI();
		}
	}

	/// <summary>
	/// Camera animation at speed 1 in craft mode, focused on playerobj; the listener and callbacks
	/// pass through to the camera controller instead of leading to the end-of-fight coroutine.
	/// </summary>
	public void PlayCameraAnimationInBattle(GameObject playerobj, NvTimerListener obj, FightCamAnimCtr.OnAnimOver callbackincraft, NvTimerController.OnIsCanDo Iscando)
	{
		PlayCamAnim(1, playerobj, true, obj, callbackincraft, Iscando);
	}
	
	private int GetRandWinEfxId()
	{
		// Random.value lies in [0, 1], so each of the two effect ids is picked with roughly equal
		// chance.
		return UnityEngine.Random.value > 0.5f ? 1003 : 1004;
	}
	
	/// <summary>
	/// Plays a random win effect on one character, mirrored as the character's battle component
	/// says and offset by half its bound depth; a depth of 4 gives an offset of 2.
	/// </summary>
	private void PlayerWinEfx(NvCharacterView view) {
		NvEfxController efx = Singlton.getInstance("NvEfxController") as NvEfxController;
		
		int effectID = GetRandWinEfxId();
		NvPlayerBattle playerBattle = view.gameObject.GetComponent<NvPlayerBattle>();
		
		bool isMirror = playerBattle.IsMirrorEfx();
		
		Vector3 bSize = view.GetBoundSizes();
		float absolutePos = bSize.z / 2f;
		
		efx.CreateEfx(effectID, NvGlobalFunc.GetResObj(view.gameObject), null, isMirror, absolutePos, 1f);
	}

    /// <summary>
    /// Chooses how the fight ends on screen: the camera animation when IsNeedCamAnim allows it,
    /// otherwise the winner motion coroutine. Both paths end in DoOverFIght(false).
    /// </summary>
    private void SetFightOverMoitonAndEfx() {
		bool IsOneWin = false;
		bool isNeedCamAnim = IsNeedCamAnim();

		if (isNeedCamAnim) PlayCamAnim(5,null);	
		else StartCoroutine(WaitToPlayOverWinMotion());
	}


	/// <summary>
	/// Requires a FightCamAnimCtr in the scene with a camera and at least 9 position entries for
	/// each team; with fewer entries on either side the camera animation is skipped.
	/// </summary>
	private bool IsNeedCamAnim() {

		FightCamAnimCtr ctr = FindObjectOfType(typeof(FightCamAnimCtr)) as FightCamAnimCtr;


		if (ctr != null) {
			// Logs both position counts whenever a controller exists, before the decision is made.
			Utility.DebugLogWarning("===>>> IsNeedCamAnim ctr.m_MyTeamPos.Count: " + ctr.m_MyTeamPos.Count + " ctr.m_OtherTeamPos.Count: " + ctr.m_OtherTeamPos.Count);
		}

		if (ctr != null && ctr.m_Camera != null && ctr.m_MyTeamPos.Count >= 9 && ctr.m_OtherTeamPos.Count >= 9) {
			return true;
		}

		return false;  

	}

	/// <summary>
	/// Builds a camera animation item from every character not flagged for destruction, hiding
	/// their BB display first. The watch index is the focused character's m_Chargid, or 0 when no
	/// character is given.
	/// </summary>
	private void PlayCamAnim(float speed, GameObject character, bool isCraftAnim = false, NvTimerListener obj = null, FightCamAnimCtr.OnAnimOver callbackincraft = null, NvTimerController.OnIsCanDo Iscando = null) {
		int watchindex = 0;

		if (character != null) {
			NvCharacterView cview = character.GetComponent<NvCharacterView>();
			watchindex = cview.m_Chargid;
		}

		FightCamAnimCtr ctr = FindObjectOfType(typeof(FightCamAnimCtr)) as FightCamAnimCtr;
		CamAnimItem item = new CamAnimItem();
		item.animname = string.Empty;

		Dictionary<int, Transform> watchplayerposdic = new Dictionary<int, Transform>();

		// Keys from the two teams cannot collide in watchplayerposdic because our keys are
		// positive and theirs negative.
		foreach (KeyValuePair<int, GameObject> kvp in m_MyTeam) {
			NvCharacterView nvView = kvp.Value.GetComponent<NvCharacterView>();
			if (!nvView.IsNeedDestroy()) {
				nvView.SetBBVisable(false);
				watchplayerposdic[kvp.Key] = kvp.Value.transform;
			}
		}

		foreach (KeyValuePair<int, GameObject> kvp in m_OtherTeam) {
			NvCharacterView nvView = kvp.Value.GetComponent<NvCharacterView>();
			if (!nvView.IsNeedDestroy()) {
				nvView.SetBBVisable(false);
				watchplayerposdic[kvp.Key] = kvp.Value.transform;
			}
		}

		item.CareTrans = watchplayerposdic;
		item.watchindex = watchindex;

		// In craft mode the caller's callbacks go to the camera controller; otherwise the
		// completion callback starts the winner motion coroutine, which leads to DoOverFIght.
		if (isCraftAnim) {
			ctr.PlayCameraAnim(item, speed, character, true, null, obj, callbackincraft, Iscando);
		} else {
			ctr.PlayCameraAnim(item, speed, character, false, () => {
				StartCoroutine(WaitToPlayOverWinMotion());
			});
		}



	}

	/// <summary>
	/// Loops the winner motion on every living character of the winning side (ours when IsWin is
	/// true, otherwise theirs), waits 0.5 s, then finishes the fight without skipping the closing
	/// scenario.
	/// </summary>
	private IEnumerator WaitToPlayOverWinMotion() {
		if (IsWin()) {
			foreach (GameObject playerobj in m_MyTeam.Values) {
				NvCharacterView view = playerobj.GetComponent<NvCharacterView>();
				if (!view.IsNeedDestroy()) {
					view.PlayMotion(1009, WrapMode.Loop, 1f);
				}
			}
		} else {
			// The other team's living characters are collected first and then played in a second
			// loop.
			List<NvCharacterView> standedPlayers = new List<NvCharacterView>();
			foreach (GameObject playerobj in m_OtherTeam.Values) {
				NvCharacterView view = playerobj.GetComponent<NvCharacterView>();
				if (!view.IsNeedDestroy()) {
					standedPlayers.Add(view);
				}
			}

			for (int i = 0, imax = standedPlayers.Count; i < imax; ++i) {
				standedPlayers[i].PlayMotion(1009, WrapMode.Loop, 1f);
			}
		}

		yield return new WaitForSeconds(0.5f);
		DoOverFIght(false);
	}
	
	/// <summary>
	/// Teleports each character to its off-camera start point and queues it, then sends the first
	/// pair walking; null entries are logged and left out of the queues.
	/// </summary>
	private void SetMoveToFightPos()
	{
		//确定移动和摆放的POS
		foreach (GameObject player in m_MyTeam.Values)
		{
			if (player != null) {
				SetInitPos(TeamType.myteam, player);
				m_OursMovedToPos.Add(player);
			} else { 
				Utility.DebugLogError("Check it! SetMoveToFightPos 1");
			}
		}
 
		foreach (GameObject player in m_OtherTeam.Values)
		{
			if (player != null)
			{
				SetInitPos(TeamType.otherteam, player);
				m_OthersMovedToPos.Add(player);
			}
			else
			{
				Utility.DebugLogError("Check it! SetMoveToFightPos 2");
			}
		}

		// Only the first pair moves here; OnStopFightBeforeMove sends each following pair once the
		// current movers have stopped.
		SetMoveFightPos();
	}

	/// <summary>
	/// Rebuilds the queues from characters not flagged for destruction and starts walking them off
	/// stage, one pair at a time.
	/// </summary>
	private void SetMoveToQuitPos()
	{
		//确定移动和摆放的POS
		m_OursMovedToPos.Clear();
		m_OthersMovedToPos.Clear();
		m_CurMovingToFightPosObj.Clear();

		foreach (GameObject player in m_MyTeam.Values)
		{
			NvCharacterView vi = player.GetComponent<NvCharacterView>();
			if (!vi.IsNeedDestroy())
			{
				m_OursMovedToPos.Add(player);
			}
		}

		foreach (GameObject player in m_OtherTeam.Values)
		{
			NvCharacterView vi = player.GetComponent<NvCharacterView>();

			if (!vi.IsNeedDestroy())
			{
				m_OthersMovedToPos.Add(player);
			}
		}
																				
		SetMoveQuitPos();
	}											

	/// <summary>
	/// Sends the front character of each queue toward its off-camera point at the fight-over speed,
	/// so at most two characters move at once; OnStopFightOverMove sends the next pair.
	/// </summary>
	private void SetMoveQuitPos()
	{
		float speed = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetFightOverMoveSpeed();
		
		if (m_OursMovedToPos.Count > 0)
		{
			GameObject player = m_OursMovedToPos[0];
			if (player != null) {
				NvPlayerBattle battle = player.GetComponent<NvPlayerBattle>();
				if (battle != null) {
					// The team comes from the sign of the box index, not from which queue held the
					// character, so the character walks off on its own side.
					TeamType team = battle.GetBoxIndex() > 0 ? TeamType.myteam : TeamType.otherteam;
					Vector3 pos = GetOutCameraPos(team, player);
					SetOneMoveTargetPos(player, pos, OnStopFightOverMove, speed);
					m_OursMovedToPos.RemoveAt(0);
					m_CurMovingToFightPosObj.Add(player);
				} else {
					Utility.DebugLogError("SetMoveQuitPos battle == null");
				}
			} else {
				Utility.DebugLogError("SetMoveQuitPos battle == null 2");
			}
		}
		
		if (m_OthersMovedToPos.Count > 0)
		{
			GameObject player = m_OthersMovedToPos[0];
			if (player != null) {
				NvPlayerBattle battle = player.GetComponent<NvPlayerBattle>();
				if (battle != null) {
					TeamType team = battle.GetBoxIndex() > 0 ? TeamType.myteam : TeamType.otherteam;
					Vector3 pos = GetOutCameraPos(team, player);
					SetOneMoveTargetPos(player, pos, OnStopFightOverMove, speed);
					m_OthersMovedToPos.RemoveAt(0);
					m_CurMovingToFightPosObj.Add(player);
				} else {
					Utility.DebugLogError("SetMoveQuitPos battle==null");
				}
			} else {
				Utility.DebugLogError("SetMoveQuitPos battle==null 2");
			}
		} 
	}

	/// <summary>
	/// Same pairing as SetMoveQuitPos but at the fight-begin speed, with the target taken from the
	/// position controller for the character's signed box index.
	/// </summary>
	private void SetMoveFightPos()
	{
		float speed = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetFightBeginMoveSpeed();
		
		if (m_OursMovedToPos.Count > 0)
		{
			GameObject player = m_OursMovedToPos[0];
			NvPlayerBattle battle = player.GetComponent<NvPlayerBattle>();
			if (battle != null) {	
				Vector3 pos = m_FightPosCtr.GetPostion(battle.GetBoxIndex());
				SetOneMoveTargetPos(player, pos, OnStopFightBeforeMove, speed);
				m_OursMovedToPos.RemoveAt(0);
				m_CurMovingToFightPosObj.Add(player);
			} else {
				Utility.DebugLogError("SetMoveFightPos m_OursMovedToPos.Count>0 battle == null");
			}
		}
		
		if (m_OthersMovedToPos.Count > 0)
		{
			GameObject player = m_OthersMovedToPos[0];
			NvPlayerBattle battle = player.GetComponent<NvPlayerBattle>();

			if (battle != null) {
				Vector3 pos = m_FightPosCtr.GetPostion(battle.GetBoxIndex());
				SetOneMoveTargetPos(player, pos, OnStopFightBeforeMove, speed);
				m_OthersMovedToPos.RemoveAt(0);
				m_CurMovingToFightPosObj.Add(player);
			} else {
				Utility.DebugLogError("SetMoveFightPos m_OthersMovedToPos.Count>0 battle == null");
			}
		} 
	}
	
	/// <summary>
	/// Removing the handler before adding it leaves exactly one subscription even when a character
	/// is moved more than once; the speed is set before MoveTo starts the move.
	/// </summary>
	private void SetOneMoveTargetPos(GameObject obj, Vector3 TarPos, NvCharacterView.StopHandler hander, float speed) {
		NvCharacterView view = obj.GetComponent<NvCharacterView>();
		view.m_MoveSpeed = speed;
		view.EventOnStop -= hander;
		view.EventOnStop += hander;
		
		Vector3 pos = TarPos;
		view.MoveTo(pos, true);
	}
	
	/// <summary>
	/// Runs when a walking-off character stops. It unsubscribes, drops the character from the
	/// moving list, and when the list is empty sends the next pair. If the view cannot be found,
	/// its object stays in the list, so this call does not bring the count to zero.
	/// </summary>
	private void OnStopFightOverMove(int gid)
	{
		NvCharacterView view = m_CharacterController.GetCharacterView(gid);

		if (view == null || view.gameObject == null) {
			Utility.DebugLogError("====>>OnStopFightOverMove view == null || view.gameObject==null");
		}
		if (view != null)
		{
			view.EventOnStop -= OnStopFightOverMove;
			if (view.gameObject != null && m_CurMovingToFightPosObj.Contains(view.gameObject)) 
			{
				m_CurMovingToFightPosObj.Remove(view.gameObject);
			}
		}

		if (m_CurMovingToFightPosObj.Count == 0) {
			SetMoveQuitPos();
		}

	}

	/// <summary>
	/// Walk-on counterpart of OnStopFightOverMove; when the last mover of a pair stops,
	/// SetMoveFightPos sends the next pair, and the lists draining to empty ends the wait in
	/// BeginOneFightDemo.
	/// </summary>
	private void OnStopFightBeforeMove(int gid)
	{
		NvCharacterView view = m_CharacterController.GetCharacterView(gid);

		if (view == null || view.gameObject == null) {
			Utility.DebugLogError("====>>OnStopFightBeforeMove view == null || view.gameObject==null");
		}

		if (view != null)
		{
			view.EventOnStop -= OnStopFightBeforeMove;
			if (view.gameObject != null && m_CurMovingToFightPosObj.Contains(view.gameObject)) 
			{
				m_CurMovingToFightPosObj.Remove(view.gameObject);
			}
		}
		
		if (m_CurMovingToFightPosObj.Count == 0)
		{
			SetMoveFightPos();
		}
	}


	/// <summary>
	/// Places the character off camera immediately, with no walking.
	/// </summary>
	private void SetInitPos(TeamType team, GameObject obj)
	{
		Vector3 pos = GetOutCameraPos(team, obj);
		obj.transform.position = pos;
	}
	
	/// <summary>
	/// Pushes our side 20 units along +x, with x at least 80, and the other side 20 units along -x,
	/// with x at most -80. For example, our x of 30 gives 80 and our x of 70 gives 90; their x of
	/// -30 gives -80.
	/// </summary>
	private Vector3 GetOutCameraPos(TeamType team, GameObject obj)
	{
		Vector3 pos = Vector3.zero;
		
		pos = obj.transform.position;
		if (team == TeamType.myteam) {
			pos.x += 20f;
			pos.x = pos.x < 80f ? 80f : pos.x;
		} else if (team == TeamType.otherteam) {
			pos.x -= 20f;
			pos.x = pos.x > -80f ? -80f : pos.x;
		}

		return pos;
	}

	/// <summary>
	/// Scenario music depends on whether the other team has a character that IsMeetBoss matches.
	/// </summary>
	private string GetScenarioMusicName() {
		if (IsMeetBoss()) {
			return "bgm_nervous";
		} else {
			return "bgm_story";
		}
	}
	
	/// <summary>
	/// Asks the view to show the first-attack UI once every character has finished walking on.
	/// </summary>
	private void ShowFirstAttachUI() {

		Utility.DebugLog("====> ShowFirstAttachUI");
		requestView("NvFightView", "ShowFirstAttachUI", null);
	}
	
	/// <summary>
	/// Stops the current track and starts a fight track only when no fight music is playing, then
	/// asks the view to begin the fight UI.
	/// </summary>
	private void BeginFightUI()
	{
		if (!m_IsPlayingFightBgm) {
			NvSoundController mSoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
			mSoundCtr.StopBgm(0.3f);
			mSoundCtr.PlayBgm(GetFightBgmName(), 0.3f, 0.3f);
			m_IsPlayingFightBgm = true;
		}

		requestView("NvFightView", "BeginFightUI", null);
	}

	/// <summary>
	/// Public entry that starts the walk-on sequence; BeginOneFightDemo ends by showing the
	/// first-attack UI.
	/// </summary>
	public void BeginToFight() {
		Utility.DebugLog("======>real  BeginToFight");
		StartCoroutine(BeginOneFightDemo());
	}
	
	/// <summary>
	/// PK, treasure hunt, friend PK and raid-boss challenge share one track; other battles pick one
	/// of three tracks. Random.Range with int arguments excludes the upper bound, so id is 1, 2 or
	/// 3.
	/// </summary>
	public string GetFightBgmName() 
	{
		BattleMode fightType = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
		if (fightType == BattleMode.PkBattle 
			|| fightType == BattleMode.TreasureHunt 
			|| fightType == BattleMode.FriendPk
			|| fightType == BattleMode.ChanllegeInRaidBoss) {
			return "bgm_pvp";
		}
		
		int id = UnityEngine.Random.Range(1, 4);
		string bgm = "bgm_battle" + id;
		return bgm;
	}
	
	/// <summary>
	/// Integer division by 10000 keeps the leading digits of the character id; for example, 521005
	/// / 10000 gives 52, which matches.
	/// </summary>
	public bool IsMeetBoss() {
		foreach (GameObject player in m_OtherTeam.Values) {
			NvCharacterView view = player.GetComponent<NvCharacterView>();
			int temp = view.m_CharId / 10000;
			if (temp == 52) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Reads the side of the first actor in the first round; side 1 means our team acts first, and
	/// missing round data gives false.
	/// </summary>
	public bool IsMyFirstAttack() {
		if (m_FightRound != null && m_FightRound.round != null && m_FightRound.round.Round != null && m_FightRound.round.Round.Count > 0 && m_FightRound.round.Round[0].action != null) {
			int team = m_FightRound.round.Round[0].action[0].actor.side;

			return team == 1 ? true : false;
		}

		return false;
	}

	//---------处理战斗的截屏和lol
	protected void LoadUIScene()
	{
		// Starts the UI load only when the view exists; OnInit fetches the view before calling
		// this.
		if (m_FightView != null)
		{
			m_FightView.LoadUIScene();
		}
	}

	/// <summary>
	/// Returns false while the view is missing, which keeps OnInit polling.
	/// </summary>
	public bool IsLoadUIOK()
	{
		if (m_FightView != null)
		{
			return m_FightView.IsLoadUIOK();
		}
	
		return false;
	}

	/// <summary>
	/// Prepares a camera clip without playing it: it adds an Animation component if needed,
	/// registers the clip once under its own name, sets it to play once, and stops the component.
	/// </summary>
	private void SetWinCameraAnimClip(Camera cam, AnimationClip clip)
	{
		if (cam != null)
		{
			Animation cameraAni = cam.gameObject.animation;
			if (cameraAni == null)
			{
				cameraAni = cam.gameObject.AddComponent<Animation>();
			}
			cameraAni.playAutomatically = false;
			if (cameraAni.GetClip(clip.name) == null)
			{
				cameraAni.AddClip(clip, clip.name);
			}
			cameraAni[clip.name].wrapMode = WrapMode.Once;
			cameraAni.Stop();
		}
	}

	/// <summary>
	/// A forced end is attempted only after battle data has arrived.
	/// </summary>
	public void TryToForceOverFight() {

		if (m_FightRound != null) {
			ForceOverFight();
		}

	}

	/// <summary>
	/// In the editor only, releasing Q forces the fight to end.
	/// </summary>
	void Update() {
		if (Application.isEditor) {
			if (Input.GetKeyUp(KeyCode.Q))
			{
				TryToForceOverFight();
			}
		}

	}

	// 告知格挡
	public void TellParry(HurtInstance hurtinstance) {
		// Forwards the hit to the target's battle component; a hit with no target is ignored.
		if(hurtinstance.m_Targetobj != null){
			hurtinstance.m_Targetobj.GetComponent<NvPlayerBattle>().Parry(hurtinstance);
		}
	}
	
	// 告知死亡
	public void TellDead(HurtInstance hurtinstance) {
		// Unlike the parry and hurt forwarders, this one also skips targets that have no battle
		// component.
		if(hurtinstance.m_Targetobj != null){
			NvPlayerBattle bat = hurtinstance.m_Targetobj.GetComponent<NvPlayerBattle>();
			if(bat != null){
				bat.Dead(hurtinstance);
			}
		}
	}
	
	// 告知被攻击
	public void TellHurt(HurtInstance hurtinstance) {
		if(hurtinstance.m_Targetobj != null){
			hurtinstance.m_Targetobj.GetComponent<NvPlayerBattle>().Hurt(hurtinstance);
		}
	}
	
	/// <summary>
	/// Collects every character the character controller has flagged for destruction and removes
	/// each from its team map by box index. The controller's destroy call comes afterward, once the
	/// team maps no longer refer to the objects.
	/// </summary>
	public void TryToDestroyCharacters() {
		List<NvPlayerBattle> nvplayerList = new List<NvPlayerBattle>();
		foreach (NvCharacterView view in m_CharacterController.m_CharactersViewMap.Values) {
			bool isNeedDestroy = view.IsNeedDestroy();
			if (isNeedDestroy) {
				NvPlayerBattle nvplayer = view.GetComponent<NvPlayerBattle>();
				
				if (nvplayer != null) {
					nvplayerList.Add(nvplayer);
				}
			} 
		}
		
		foreach (NvPlayerBattle player in nvplayerList) {
			if (m_MyTeam.ContainsKey(player.GetBoxIndex())) {
				m_MyTeam.Remove(player.GetBoxIndex());
			} else if (m_OtherTeam.ContainsKey(player.GetBoxIndex())) {
				m_OtherTeam.Remove(player.GetBoxIndex());
			}
		}
		
		m_CharacterController.TryToDestroyCharacters();
	}
	
	/// <summary>
	/// Makes each action last at least the battle wait time. For example, with a wait time of 2 s,
	/// an action that ended after 0.5 s waits another 1.5 s before the HUD closes and the next
	/// action is queued.
	/// </summary>
	public void OnOverOneAttack() {
		float passtime = Time.time - m_BeginActionTime;
		
		if (passtime > battlemgr.GetBattleWaitTime()) {
			NvFightView fightview = findView("NvFightView") as NvFightView;
			fightview.CloseBattleHud();
			StartCoroutine(OverOneAttack());
		} else {
			// Mathf.Max keeps the wait positive when the two times are almost equal.
			StartCoroutine(WaitForOverAction(Mathf.Max(0.0001f, battlemgr.GetBattleWaitTime() - passtime)));
		}
	}
	
	/// <summary>
	/// Delayed path of OnOverOneAttack: after the remaining time it closes the HUD and queues the
	/// next action.
	/// </summary>
	IEnumerator WaitForOverAction(float waittime) {
		yield return new WaitForSeconds(waittime);
		NvFightView fightview = findView("NvFightView") as NvFightView;
		fightview.CloseBattleHud();
		StartCoroutine(OverOneAttack());
	}

	/// <summary>
	/// Clamps the pause before the next action to between 0.05 s and 1 s; a configured 0.02 becomes
	/// 0.05 and 3 becomes 1.
	/// </summary>
	private IEnumerator OverOneAttack() {
		float waittime = battlemgr.GetBattleWaitForDoNextActionTime();
		waittime = Mathf.Max(0.05f, waittime); // not too fast next action
		waittime = Mathf.Min(1f, waittime); // not too late next action
		yield return new WaitForSeconds(waittime);
		
		// Characters flagged for destruction are removed before the model runs its next action.
		TryToDestroyCharacters();
		
		requestModel("NvFightModel", "DoOneAction", null);

	}

	/// <summary>
	/// Each Receive* method stores its message and builds a new BattleRound from it; the non-null
	/// m_FightRound releases the wait loops in OnInit and ReBeginToRun.
	/// </summary>
	public void ReceiveFightJson(MsgFightRound mFightRound) {
		m_FightRoundMsg = mFightRound;
		m_FightRound = new BattleRound(m_FightRoundMsg);
	}

	public void ReceiveDungeonJson(MsgExploreDungeon mDungeon) {
		m_DungeonMsg = mDungeon;
		m_FightRound = new BattleRound(m_DungeonMsg);
	}

	/// <summary>
	/// Before storing, each side's portrait name is replaced with the resource file found for its
	/// character id under key "0"; when no resource is found, the name is left unchanged.
	/// </summary>
	public void ReceivePKJson(MsgPKRound mPk) {
		// fix pk name
		CommonRes commRes = null;
		if (mPk.rf_ours != null) {
			commRes = mPk.GetCommRes(mPk.rf_ours.chara_id.ToString(), "0");
			if (commRes != null) {
				mPk.rf_ours.portraitName = commRes.res_filename;
			}
		}
		
		if (mPk.rf_theirs != null) {
			commRes = mPk.GetCommRes(mPk.rf_theirs.chara_id.ToString(), "0");
			if (commRes != null) {
				mPk.rf_theirs.portraitName = commRes.res_filename;
			}
		}
		
		m_PkMsg = mPk;
		m_FightRound = new BattleRound(m_PkMsg);
	}
	
	/// <summary>
	/// Training data arrives as a dungeon message and shares the dungeon field, so GetCurMsg and
	/// the dungeon roster methods serve it too.
	/// </summary>
	public void ReceiveTrainJson(MsgExploreDungeon mbt){
		m_DungeonMsg = mbt;
		m_FightRound = new BattleRound(m_DungeonMsg);
	}

	public void ReceiveBossBattleJson(MsgBossBattle bossbat){
		m_BossBatMsg = bossbat;
		m_FightRound = new BattleRound(m_BossBatMsg);
	}

	public void ReceiveHuntBattleJson(MsgUnionHuntBattle huntbat)
	{
		m_HuntBatMsg = huntbat;
		m_FightRound = new BattleRound(m_HuntBatMsg);
	}

	/// <summary>
	/// Per-fight start: waits for character resources, builds the death map and skill queue, walks
	/// everyone on, shows pets, adjusts visibility, and shows the first-attack UI once all movement
	/// has stopped.
	/// </summary>
	private IEnumerator BeginOneFightDemo() {
		Utility.DebugLog("====================BeginOneFightDemo ");
		NvCharacterController mcontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
		// Clearing the end flag here allows ForceOverFight again for this fight.
		m_IsOverFighting = false;
		
		while (!mcontroller.IsCreateResAllOver()) {
			yield return new WaitForSeconds(0.1f);
		}


        // The death map is built from the current team maps, so it must run after the characters
        // exist.
        SetCharactorsIsDeadEndMap();
		
		//用json填充战斗模板
		SetPlayerBattleSkilles();
		
		//设置位置
		SetMoveToFightPos();
		
		// Pets are shown while the characters are still walking on.
		m_FightView.ShowPet();
		
		// 确定显示队列中的对象
		SetCharactorVisable(true);
		
		// 确定不可显示的队友
		SetHelpCharactorVisable(10, false);
		// Every character is made visible first, then the characters at box 10 and box -10, if
		// any, are hidden again.
		SetHelpCharactorVisable(-10, false);

		// 直到人物全部移动完毕
		while (m_CurMovingToFightPosObj.Count != 0 || m_OthersMovedToPos.Count != 0 || m_OursMovedToPos.Count != 0) {
			yield return new WaitForSeconds(0.1f);
		}

		Utility.DebugLog("OnStopFightBeforeMove:  ShowFirstAttachUI ");
		ShowFirstAttachUI();
	}
	
	/// <summary>
	/// The sign of boxid picks the team; 0 or a missing index does nothing.
	/// </summary>
	public void SetHelpCharactorVisable(int boxid, bool isvisable){
		GameObject obj = null;
		if(boxid > 0){
			m_MyTeam.TryGetValue(boxid, out obj);
		}else if(boxid < 0){
			m_OtherTeam.TryGetValue(boxid, out obj);
		}
		
		if(obj != null){
			NvCharacterView view = obj.GetComponent<NvCharacterView>();
			if(view != null){
				view.SetVisable(isvisable);
			}
		}
	}
	
	/// <summary>
	/// Sets the charactor visable.
	/// </summary>
	/// <param name="isvisable">If set to <c>true</c> isvisable.</param>
	public void SetCharactorVisable(bool isvisable) {
		// Applies visibility to every character of both teams that has a view component.
		foreach (GameObject obj in m_MyTeam.Values) {
			NvCharacterView view = obj.GetComponent<NvCharacterView>();
			if (view != null) {
				view.SetVisable(isvisable);
			}
		}
		
		foreach (GameObject obj in m_OtherTeam.Values) {
			NvCharacterView view = obj.GetComponent<NvCharacterView>();
			if (view != null) {
				view.SetVisable(isvisable);
			}
		}
	}
	
	/// <summary>
	/// A positive index searches our team and a negative one the other team; 0 or a missing key
	/// gives null.
	/// </summary>
	public GameObject GetGameObjectByIndex(int index) {
		GameObject objBox = null;
		if (index > 0) {
			m_MyTeam.TryGetValue(index, out objBox);
			return objBox;
		} else if (index < 0) {
			m_OtherTeam.TryGetValue(index, out objBox);
			return objBox;
		}
		
		return objBox;
	}

	/// <summary>
	/// 查找视图对象所隶属的玩家队伍
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public int GetTeam(GameObject obj)
	{
		// Returns 1 for a positive box index, 2 for zero or negative, and 0 when the object has no
		// battle component.
		NvPlayerBattle nvplayerbat = obj.GetComponent<NvPlayerBattle>();
		if (nvplayerbat != null) {
			return nvplayerbat.GetBoxIndex() > 0 ? 1 : 2;
		}

		return 0;
	}

	/// <summary>
	/// Team 1 and team 2 go to separate maps, and other team ids are ignored. Dictionary.Add throws
	/// on a duplicate index, and lookups expect team 2 keys to be negative, so callers must pass
	/// the signed index.
	/// </summary>
	public void AddTeam(int teamid, int index, GameObject obj)
	{
		if (teamid == 1)
		{
			m_MyTeam.Add(index, obj);
		}
		else if (teamid == 2) {
			m_OtherTeam.Add(index, obj);
		}
	}

	/// <summary>
	/// 获得战斗用的消息
	/// </summary>
	/// <returns></returns>
	public BattleRound GetMsgRound() {
		// Delegates to the model, which holds its own copy of the round set by SetMsgFound.
		NvFightModel model = (NvFightModel)findModel("NvFightModel");
		
		return model.GetMsgRound();
	}
	
	/// <summary>
	/// 销毁玩家
	/// </summary>
	public void DestroyAllFighter() {
		// Empties both team maps before the character controller destroys the objects.
		m_MyTeam.Clear();
		m_OtherTeam.Clear();
		m_CharacterController.DestroyAllPlayer();
	}

	/// <summary>
	/// Records the result with the battle manager and tells the model the fight is over, then shows
	/// the after-fight dungeon scenario unless IsCanSkipScenairo is true; the scenario's callback
	/// opens the result UI.
	/// </summary>
	void DoOverFIght(bool IsCanSkipScenairo = false) {
		NvBattleManager battlemgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		battlemgr.SetLastFightResult(m_FightRound.result);

		NvFightModel fmodel = findModel("NvFightModel") as NvFightModel;
		fmodel.OverFight();

		List<NvScenariogItem> scenariogList = GetScenariogList(1);
		BattleMode FightType = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
		if (!IsCanSkipScenairo && FightType == BattleMode.DungeonBattle && scenariogList != null && scenariogList.Count > 0) {
			NvScenarioController mScene = (NvScenarioController)(Singlton.getInstance("NvScenarioController"));
			mScene.SetScenario(scenariogList, new NvScenarioController.CallBackFinishScenario(OpenFightOverUI), true, GetScenarioMusicName());
			m_IsPlayingFightBgm = false;
		} else {
			OpenFightOverUI();
		}
		
	}

	/// <summary>
	/// 战斗结束
	/// </summary>
	public void OverFight() {
		// Any character alive on either side leads to the end motion or camera path; with no one
		// alive the fight finishes straight away.
		int livenum = GetLivedPlayerNum();
		m_IsOverFighting = true;
		m_FightView.CloseSkipBattle();
		if (livenum > 0) {
            //播放moti
			SetFightOverMoitonAndEfx();
		} else {
			//确定反击，或者所有人都死完了，直接跳出来
			DoOverFIght(false);
		}
	}

	/// <summary>
	/// Ignored while an end is already under way or when there is no view; otherwise it marks the
	/// end and starts the teardown coroutine.
	/// </summary>
	private void ForceOverFight()
	{
		if (m_IsOverFighting)
		{
			Utility.DebugLog("fight is already wait to over! ");
			return;
		}

		if (m_FightView == null) {
			Utility.DebugLogError("==>> ForceOverFight m_FightView==null");
			return;
		}

		m_IsOverFighting = true;
		StartCoroutine(WaitForForceOverFight());
	}

	/// <summary>
	/// Destroys every fighter first. It then waits for any HUD or skip dialog that is still opening
	/// to finish opening before closing them, so the close request does not overlap the opening.
	/// After effects and the camera are reset, it waits for both dialogs to close and finishes
	/// without the closing scenario.
	/// </summary>
	private IEnumerator WaitForForceOverFight() 
	{
		//先清除所有玩家，停止一切动作。瞬间关闭所有的窗口
		DestroyAllFighter();

		if (m_FightView.m_BattleHudDlg != null && m_FightView.m_BattleHudDlg.GetState() == NvUIDialogBase.EState.E_STATE_OPENING) {
			while (!m_FightView.m_BattleHudDlg.isRun) {
				yield return new WaitForSeconds(0.1f);
			}
		}

		if (m_FightView.m_BattleSkip != null && m_FightView.m_BattleSkip.GetState() == NvUIDialogBase.EState.E_STATE_OPENING) {
			while (!m_FightView.m_BattleSkip.isRun) {
				yield return new WaitForSeconds(0.1f);
			}
		}

		m_FightView.CloseDlgsWhenForceOverFight();
		m_EfxCtr.ClearAllEfx();

		if (m_FightView.m_CameraEfxCtr != null) {
			m_FightView.m_CameraEfxCtr.ResetCameraEfxAndVisablePlayer();
		}

		if (m_FightView.m_BattleHudDlg != null) {
			while (!m_FightView.m_BattleHudDlg.isClosed) {
				yield return new WaitForSeconds(0.1f);
			}
		}

		if (m_FightView.m_BattleSkip != null) {
			while (!m_FightView.m_BattleSkip.isClosed) {
				yield return new WaitForSeconds(0.1f);
			}
		}

		DoOverFIght(true);	
	}

	/// <summary>
	/// Counts characters on both teams whose current HP is above zero; objects without a character
	/// module are not counted.
	/// </summary>
	public int GetLivedPlayerNum()
	{
		int livenum = 0;
		foreach (GameObject obj in m_MyTeam.Values)
		{
			NvCharacterModule cmodule = obj.GetComponent<NvCharacterModule>();
			if (cmodule != null)
			{
				if (cmodule.m_CurHp > 0)
				{
					livenum += 1;
				}
			}
		}
		
		foreach (GameObject obj in m_OtherTeam.Values)
		{
			NvCharacterModule cmodule = obj.GetComponent<NvCharacterModule>();
			if (cmodule != null)
			{
				if (cmodule.m_CurHp > 0)
				{
					livenum += 1;
				}
			}
		}
		
		return livenum;
	}
	
	/// <summary>
	/// Resets the battle step to 1 and the re-fight flag to 0 before leaving.
	/// </summary>
	public void OverFightReturnScene()
	{
		SetStep(1);
		SetIsReFight(0);
		ReturnScene();
	}
	
	public void OverFightReturnVilliage()
	{
		SetStep(1);
		SetIsReFight(0);
		ReturnVilliage();
	}
	
	/// <summary>
	/// Loads the construction-site scene and lets any running tutorial check its fight-controller
	/// step.
	/// </summary>
	public void ReturnVilliage()
	{
		SceneManager sceneMan = Singlton.getInstance("SceneManager") as SceneManager;
		sceneMan.ChangeScene("Scene - ConstructionSite");
		
		if (mTutorial != null)
		{
			mTutorial.TutorialChkInside("FightCtrl");
		}
	}
	
	/// <summary>
	/// Picks the return destination by battle type: training, PK or treasure hunt, friend PK, raid
	/// boss and hunt each have a fixed scene, a dungeon reopens the area controller instead of
	/// changing scene, and any other type returns to the previous scene.
	/// </summary>
	public void ReturnScene()
	{
		SceneManager sceneMan = Singlton.getInstance("SceneManager") as SceneManager;

		if (battlemgr.GetBattleType() == BattleMode.TrainBattle)
		{
			sceneMan.ChangeScene("Scene_Train", null, true);

		}
		else if (battlemgr.GetBattleType() == BattleMode.PkBattle || battlemgr.GetBattleType() == BattleMode.TreasureHunt)
		{
			sceneMan.ChangeScene("Scene_DailyChallenge", null, true);
		}
		else if (battlemgr.GetBattleType() == BattleMode.DungeonBattle)
		{
			AreaSceneSingltonControler areaSceneControler = Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler;
			areaSceneControler.Open(true);
		}
		else if (battlemgr.GetBattleType() == BattleMode.FriendPk)
		{
            sceneMan.ChangeScene("FriendsScene", null, true);
		}
		else if(battlemgr.GetBattleType() == BattleMode.ChanllegeInRaidBoss)
		{
			sceneMan.ChangeScene("Scene_RaidBoss", null, true);
		}
		else if (battlemgr.GetBattleType() == BattleMode.HuntBattle)
		{
			// For hunt battles the hunting-ground controller is told about the return only in the
			// scene-loaded callback.
			sceneMan.ChangeScene("Scene - ConstructionSite", delegate(string scenename) {
				(Singlton.getInstance("NvUnionVillageHuntGroundController") as NvUnionVillageHuntGroundController).BackFromBattle();
		                }, true);
		}
		else
		{
			sceneMan.ChangeScene(sceneMan.msPreSceneName, null, false);
		}
		if (mTutorial != null)
		{
			mTutorial.TutorialChkInside("FightCtrl");
		}
	}
	
	/// <summary>
	/// Loads the raid-boss scene with false as its third argument, unlike the raid-boss branch of
	/// ReturnScene, which passes true.
	/// </summary>
	public void ReturnRaidBoss() {
		SceneManager sceneMan = Singlton.getInstance("SceneManager") as SceneManager;
		sceneMan.ChangeScene("Scene_RaidBoss", null, false);
	}

	/// <summary>
	/// Any lowercase or uppercase w in the result string counts as a win, so "win" and "W" both
	/// return true; with no battle data the result is false.
	/// </summary>
	public bool IsWin()
	{
		if (m_FightRound != null && (m_FightRound.result.Contains("w") || m_FightRound.result.Contains("W")))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Boss battles get their own end dialog; every other type gets the standard result dialog, and
	/// nothing opens without battle data.
	/// </summary>
	public void OpenFightOverUI() {
		if (m_FightRound == null)
		{
			Utility.DebugLogError("m_FightRound==null");
			return;
		}

		if (battlemgr.GetBattleType() == BattleMode.BossBattle)
		{
			m_FightView.OpenBossFightEndUI();
		}
		else
		{
			m_FightView.OpenFightOverUI();
		}
	}

	/// <summary>
	/// Same boss dialog as in OpenFightOverUI, but requested through the string-based view call.
	/// </summary>
	public void OpenBossFightEndUI() 
	{
		if (m_FightRound == null)
		{
			Utility.DebugLogError("m_FightRound==null");
			return;
		}
			
		requestView("NvFightView", "OpenBossFightEndUI", null);
	}

	/// <summary>
	/// The start time is stamped before the view runs the action, so OnOverOneAttack measures the
	/// full action.
	/// </summary>
	public void DoOneAction(int index, ActionClassBase tmpact)
	{
		m_BeginActionTime = Time.time;

		m_FightView.DoOneAction(index, tmpact);
	}

	public void DoFriendsHelpAttack(int boxindex, int skillid)
	{
		NvFightView nvview = findView("NvFightView") as NvFightView;
		nvview.DoFriendsHelpAttack(boxindex, skillid);
	}

    /// <summary>
    /// The sign of boxindex picks the team; 0 or a missing key returns null.
    /// </summary>
    public GameObject GetObjByBoxIndex(int boxindex) {
        if (boxindex > 0) {
            if (m_MyTeam.ContainsKey(boxindex)) {
                return m_MyTeam[boxindex];
            }
        } else if (boxindex < 0) {
            if (m_OtherTeam.ContainsKey(boxindex)) {
                return m_OtherTeam[boxindex];
            }
        }

        return null;
    }

	/// <summary>
	/// Like GetObjByBoxIndex, but returns the character's view component, which is null if the
	/// object has none.
	/// </summary>
	public NvCharacterView GetCharaViewByBoxIndex(int boxindex) {
		if (boxindex > 0) {
			if (m_MyTeam.ContainsKey(boxindex)) {
				GameObject obj = m_MyTeam[boxindex];
				if (obj != null) {
					NvCharacterView view = obj.GetComponent<NvCharacterView>();


					return view;
				}
			}
		} else if (boxindex < 0) {
			if (m_OtherTeam.ContainsKey(boxindex)) {
				GameObject obj = m_OtherTeam[boxindex];
				if (obj != null) {
					NvCharacterView view = obj.GetComponent<NvCharacterView>();
					
					return view;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the live team dictionary, so changes made by the caller alter the controller's
	/// teams; 0 gives null.
	/// </summary>
	public Dictionary<int, GameObject> GetPlayerTeam(int boxindex) {
		if (boxindex > 0) {
			return m_MyTeam;
		} else if (boxindex < 0) {
			return m_OtherTeam;
		}

		return null;
	}

	/// <summary>
	/// Turns an unsigned slot and a team id into the signed key used by the team maps: box 3 in
	/// team 2 gives -3, box 3 in team 1 gives 3, and any other team id gives 0.
	/// </summary>
	public int GetGidByBoxIndexAndTeamId(int boxindex, int teamid) {
		if (teamid == 2) {
			return -boxindex;
		} else if (teamid == 1) {
			return boxindex;
		}

		return 0;
	}

    /// <summary>
    /// Takes the unsigned box index plus a team id and negates it for team 2 before the lookup.
    /// </summary>
    public GameObject GetObjByBoxIndexAndTeamId(int boxindex, int teamid) {
        if (teamid == 2) {
            if (m_OtherTeam.ContainsKey(-boxindex)) {
                return m_OtherTeam[-boxindex];
            }
        } else if (teamid == 1) {
            if (m_MyTeam.ContainsKey(boxindex)) {
                return m_MyTeam[boxindex];
            }
        }

        return null;
    }

	//判断是否该开战了
	public bool IsCanBeginFightingCreate()
	{
		// True once the scenario controller reports that its scenario has finished.
		NvScenarioController mScene = (NvScenarioController)(Singlton.getInstance("NvScenarioController"));
				
		return mScene.IsShowScenarioOver();
	}


	//取得是修炼id
	public int GetTrainLevelId()
	{
		NvBattleManager battlemgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		int dungeonid = battlemgr.GetTrainDungeonId();
		return dungeonid;
	}

	//取得副本的id
	public int GetBattleDungeonId()
	{
		// Starts from the battle manager's default id and replaces it with the stored PlayerPrefs
		// id only when the previous scene name is non-empty and the key exists.
		SceneManager sceneMan = Singlton.getInstance("SceneManager") as SceneManager;
		int dungeonid = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetDefaultDungeonId();
		
		if (sceneMan.msPreSceneName != null && sceneMan.msPreSceneName != string.Empty && PlayerPrefs.HasKey("current_dungeon_id"))
		if (PlayerPrefs.HasKey("current_dungeon_id"))
		{
			dungeonid = PlayerPrefs.GetInt("current_dungeon_id");
		}
		
		
		
		return dungeonid;
		
	}

	//取得当前这场战斗是第几步
	public int GetCurBattleStep()
	{
		NvBattleManager man = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		return man.GetCurStep();
	}

	//取得当前副本的最后一步
	public int GetMaxBattleStep()
	{
		// Defaults to 3 when PlayerPrefs has no stored value.
		int maxBatId = 3;
		
		if (PlayerPrefs.HasKey("current_maxbattle_id"))
		{
			maxBatId = PlayerPrefs.GetInt("current_maxbattle_id");
		}
		
		return maxBatId;
	}

	public void SetStep(int Step)
	{
		NvBattleManager man = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		
		man.SetCurStep(Step);
	}

	/// <summary>
	/// Builds a roster entry of type 1 for each of our PK pets, copying its stats and using the
	/// portrait from the common resources, or "role_head" when none is found. It returns an empty
	/// array when there is no PK message or no pets.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetOurPetListPK() {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		if (m_PkMsg == null)
		{
			Utility.DebugLogError("GetOurPetListPK m_PkMsg == null");
			return fcList.ToArray();
		}
		if (m_PkMsg.p1_pet != null) {
			foreach (KeyValuePair<string, PetData> kvp in m_PkMsg.p1_pet) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				PetData petData = kvp.Value;
				
				cf.charaType = 1;
				cf.name = m_PkMsg.GetDictName(petData.pet_id);
				cf.description = m_PkMsg.GetDictDesc(petData.pet_id);
				
				cf.characterId = petData.pet_id;
				cf.characterLv = petData.pet_lv;
				
				cf.playerId = petData.player_id;
				cf.school = petData.school;
				cf.reg_date = petData.reg_date;
				cf.position = petData.position;
				cf.exp = petData.exp;
				cf.pts = petData.pts;
				cf.rank = petData.rank;
				cf.max_exp = petData.max_exp;
				cf.max_pts = petData.total_max_pts;
				cf.single_max_pts = petData.single_max_pts;
				cf.str = petData.str;
				cf.wiz = petData.wiz;
				cf.def = petData.def;
				cf.dex = petData.dex;
				cf.res = petData.res;
				cf.fire = petData.fire;
				cf.water = petData.water;
				cf.air = petData.air;
				cf.earth = petData.earth;
				cf.thunder = petData.thunder;
				cf.hp = petData.hp;
				
				CommonRes commRes = m_PkMsg.GetCommRes(petData.pet_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	/// <summary>
	/// Same mapping for the opposing PK pets, but it returns null instead of an empty array when
	/// there are no pets, and it reads the PK message without checking it first.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetOtherPetListPK() {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_PkMsg.p2_pet != null) {
			foreach (KeyValuePair<string, PetData> kvp in m_PkMsg.p2_pet) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				PetData petData = kvp.Value;
				
				cf.charaType = 1;
				cf.name = m_PkMsg.GetDictName(petData.pet_id);
				cf.description = m_PkMsg.GetDictDesc(petData.pet_id);

				cf.characterId = petData.pet_id;
				cf.characterLv = petData.pet_lv;
				
				cf.playerId = petData.player_id;
				cf.school = petData.school;
				cf.reg_date = petData.reg_date;
				cf.position = petData.position;
				cf.exp = petData.exp;
				cf.pts = petData.pts;
				cf.rank = petData.rank;
				cf.max_exp = petData.max_exp;
				cf.max_pts = petData.total_max_pts;
				cf.single_max_pts = petData.single_max_pts;
				cf.str = petData.str;
				cf.wiz = petData.wiz;
				cf.def = petData.def;
				cf.dex = petData.dex;
				cf.res = petData.res;
				cf.fire = petData.fire;
				cf.water = petData.water;
				cf.air = petData.air;
				cf.earth = petData.earth;
				cf.thunder = petData.thunder;
				cf.hp = petData.hp;
				
				CommonRes commRes = m_PkMsg.GetCommRes(petData.pet_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return null;
		}
		
		return fcList.ToArray();
	}
	
	/// <summary>
	/// Dungeon version of the pet roster; it reads the nested dungeon battle data, so a dungeon or
	/// training message must already be stored.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetOurPetListDungeon() {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_DungeonMsg.dungeon_battle.p1_pet != null) {
			foreach (KeyValuePair<string, PetData> kvp in m_DungeonMsg.dungeon_battle.p1_pet) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				PetData petData = kvp.Value;
				
				cf.charaType = 1;
				cf.name = m_DungeonMsg.GetDictName(petData.pet_id);
				cf.description = m_DungeonMsg.GetDictDesc(petData.pet_id);
				
				cf.characterId = petData.pet_id;
				cf.characterLv = petData.pet_lv;
				
				cf.playerId = petData.player_id;
				cf.school = petData.school;
				cf.reg_date = petData.reg_date;
				cf.position = petData.position;
				cf.exp = petData.exp;
				cf.pts = petData.pts;
				cf.rank = petData.rank;
				cf.max_exp = petData.max_exp;
				cf.max_pts = petData.total_max_pts;
				cf.single_max_pts = petData.single_max_pts;
				cf.str = petData.str;
				cf.wiz = petData.wiz;
				cf.def = petData.def;
				cf.dex = petData.dex;
				cf.res = petData.res;
				cf.fire = petData.fire;
				cf.water = petData.water;
				cf.air = petData.air;
				cf.earth = petData.earth;
				cf.thunder = petData.thunder;
				cf.hp = petData.hp;
				CommonRes commRes = m_DungeonMsg.GetCommRes(petData.pet_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	/// <summary>
	/// Hunt version of the pet roster, reading the hunt message's nested battle data, which must
	/// already be stored.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetOurPetListHunt()
	{
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_HuntBatMsg.hy_battle.p1_pet != null) {
			foreach (KeyValuePair<string, PetData> kvp in m_HuntBatMsg.hy_battle.p1_pet) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				PetData petData = kvp.Value;
				
				cf.charaType = 1;
				cf.name = m_HuntBatMsg.GetDictName(petData.pet_id);
				cf.description = m_HuntBatMsg.GetDictDesc(petData.pet_id);
				
				cf.characterId = petData.pet_id;
				cf.characterLv = petData.pet_lv;
				
				cf.playerId = petData.player_id;
				cf.school = petData.school;
				cf.reg_date = petData.reg_date;
				cf.position = petData.position;
				cf.exp = petData.exp;
				cf.pts = petData.pts;
				cf.rank = petData.rank;
				cf.max_exp = petData.max_exp;
				cf.max_pts = petData.total_max_pts;
				cf.single_max_pts = petData.single_max_pts;
				cf.str = petData.str;
				cf.wiz = petData.wiz;
				cf.def = petData.def;
				cf.dex = petData.dex;
				cf.res = petData.res;
				cf.fire = petData.fire;
				cf.water = petData.water;
				cf.air = petData.air;
				cf.earth = petData.earth;
				cf.thunder = petData.thunder;
				cf.hp = petData.hp;
				CommonRes commRes = m_HuntBatMsg.GetCommRes(petData.pet_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}
	
	/// <summary>
	/// Raid-boss version of the pet roster, reading the boss message's nested battle data, which
	/// must already be stored.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetOurPetListBoss() {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_BossBatMsg.raidboss_battle.p1_pet != null) {
			foreach (KeyValuePair<string, PetData> kvp in m_BossBatMsg.raidboss_battle.p1_pet) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				PetData petData = kvp.Value;
				
				cf.charaType = 1;
				cf.name = m_BossBatMsg.GetDictName(petData.pet_id);
				cf.description = m_BossBatMsg.GetDictDesc(petData.pet_id);
				
				cf.characterId = petData.pet_id;
				cf.characterLv = petData.pet_lv;
				
				cf.playerId = petData.player_id;
				cf.school = petData.school;
				cf.reg_date = petData.reg_date;
				cf.position = petData.position;
				cf.exp = petData.exp;
				cf.pts = petData.pts;
				cf.rank = petData.rank;
				cf.max_exp = petData.max_exp;
				cf.max_pts = petData.total_max_pts;
				cf.single_max_pts = petData.single_max_pts;
				cf.str = petData.str;
				cf.wiz = petData.wiz;
				cf.def = petData.def;
				cf.dex = petData.dex;
				cf.res = petData.res;
				cf.fire = petData.fire;
				cf.water = petData.water;
				cf.air = petData.air;
				cf.earth = petData.earth;
				cf.thunder = petData.thunder;
				cf.hp = petData.hp;
				CommonRes commRes = m_BossBatMsg.GetCommRes(petData.pet_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	/// <summary>
	/// True picks side p1 and false picks p2. Each character becomes a type 0 entry whose hp and mp
	/// are the actor's maxima, with the same portrait fallback as the pet lists.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetCharaListPK(bool our_or_other) {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_PkMsg == null) {
			Utility.DebugLogError("GetOurPetListPK m_PkMsg == null");
			return fcList.ToArray();
		}
		// This check happens after the null-message guard above, so the error return comes first.
		Dictionary<string, FightActorBase> charalist = our_or_other ? m_PkMsg.p1 : m_PkMsg.p2;

		if (charalist != null) {
			foreach (KeyValuePair<string, FightActorBase> kvp in charalist) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				FightActorBase charactor = kvp.Value;

				cf.charaType = 0;
				cf.name = m_PkMsg.GetDictName(charactor.chara_id);
				cf.description = m_PkMsg.GetDictDesc(charactor.chara_id);
				
				cf.characterId = charactor.chara_id;
				cf.characterLv = charactor.chara_lv;

				cf.school = charactor.school;
				cf.position = charactor.position;
				cf.rank = charactor.rank;
                cf.hp = charactor.hp_max;
                cf.mp = charactor.mp_max;

				CommonRes commRes = m_PkMsg.GetCommRes(charactor.chara_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}

				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	/// <summary>
	/// Hunt version of the character roster; a missing message gives an empty array with a logged
	/// error.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetCharaListHunt(bool our_or_other)
	{
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_HuntBatMsg == null) {
			Utility.DebugLogError("GetCharaListHunt m_HuntBatMsg == null");
			return fcList.ToArray();
		}
		Dictionary<string, FightActorBase> charalist = our_or_other ? m_HuntBatMsg.hy_battle.p1 : m_HuntBatMsg.hy_battle.p2;
		
		if (charalist != null) {
			foreach (KeyValuePair<string, FightActorBase> kvp in charalist) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				FightActorBase charactor = kvp.Value;
				
				cf.charaType = 0;
				cf.name = m_HuntBatMsg.GetDictName(charactor.chara_id);
				cf.description = m_HuntBatMsg.GetDictDesc(charactor.chara_id);
				
				cf.characterId = charactor.chara_id;
				cf.characterLv = charactor.chara_lv;
				
				cf.school = charactor.school;
				cf.position = charactor.position;
				cf.rank = charactor.rank;
				cf.hp = charactor.hp_max;
				cf.mp = charactor.mp_max;
				
				CommonRes commRes = m_HuntBatMsg.GetCommRes(charactor.chara_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	/// <summary>
	/// Raid-boss version of the character roster, with the same empty-array result when the message
	/// is missing.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetCharaListBoss(bool our_or_other) {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_BossBatMsg == null) {
			Utility.DebugLogError("GetCharaListBoss m_BossBatMsg == null");
			return fcList.ToArray();
		}
		Dictionary<string, FightActorBase> charalist = our_or_other ? m_BossBatMsg.raidboss_battle.p1 : m_BossBatMsg.raidboss_battle.p2;
		
		if (charalist != null) {
			foreach (KeyValuePair<string, FightActorBase> kvp in charalist) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				FightActorBase charactor = kvp.Value;
				
				cf.charaType = 0;
				cf.name = m_BossBatMsg.GetDictName(charactor.chara_id);
				cf.description = m_BossBatMsg.GetDictDesc(charactor.chara_id);
				
				cf.characterId = charactor.chara_id;
				cf.characterLv = charactor.chara_lv;
				
				cf.school = charactor.school;
				cf.position = charactor.position;
				cf.rank = charactor.rank;
				cf.hp = charactor.hp_max;
				cf.mp = charactor.mp_max;
				
				CommonRes commRes = m_BossBatMsg.GetCommRes(charactor.chara_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}
	
	/// <summary>
	/// Dungeon and training version of the character roster.
	/// </summary>
	public NvFormingProxy.FormingCharacter[] GetCharaListDungeon(bool our_or_other) {
		List<NvFormingProxy.FormingCharacter> fcList = new List<NvFormingProxy.FormingCharacter>();
		
		if (m_DungeonMsg == null) {
			Utility.DebugLogError("GetCharaListDungeon m_DungeonMsg == null");
			return fcList.ToArray();
		}
		Dictionary<string, FightActorBase> charalist = our_or_other ? m_DungeonMsg.dungeon_battle.p1 : m_DungeonMsg.dungeon_battle.p2;
		
		if (charalist != null) {
			foreach (KeyValuePair<string, FightActorBase> kvp in charalist) {
				NvFormingProxy.FormingCharacter cf = new NvFormingProxy.FormingCharacter();
				FightActorBase charactor = kvp.Value;
				
				cf.charaType = 0;
				cf.name = m_DungeonMsg.GetDictName(charactor.chara_id);
				cf.description = m_DungeonMsg.GetDictDesc(charactor.chara_id);
				
				cf.characterId = charactor.chara_id;
				cf.characterLv = charactor.chara_lv;
				
				cf.school = charactor.school;
				cf.position = charactor.position;
				cf.rank = charactor.rank;
				cf.hp = charactor.hp_max;
				cf.mp = charactor.mp_max;
				
				CommonRes commRes = m_DungeonMsg.GetCommRes(charactor.chara_id.ToString(), "0");
				if (commRes != null) {
					cf.protraitName = commRes.res_filename;
				} else {
					cf.protraitName = "role_head";
				}
				
				fcList.Add(cf);
			}
		} else {
			return fcList.ToArray();
		}
		
		return fcList.ToArray();
	}

	public void SetIsReFight(int IsReFight)
	{
		NvBattleManager battleman = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		battleman.SetIsReFight(IsReFight);
	}

	public int IsReFightDungeon()
	{
		NvBattleManager battleman = Singlton.getInstance("NvBattleManager") as NvBattleManager;

		return battleman.GetIsReFight();
	}

	//重置
	public void ResetFight() {
		// Restarts the battle in place, behind a fade to black.
		StartCoroutine(FadeCameraAndReset());
	}
	
	/// <summary>
	/// Fades to black, waits 1 s, resets the model and view, clears the teams, queues, fight
	/// message, dungeon message and round, destroys all characters, and restarts. The PK, boss and
	/// hunt messages are left as they are.
	/// </summary>
	IEnumerator FadeCameraAndReset() {
		FadeManage fademan = (Singlton.getInstance("FadeManage") as FadeManage);
		fademan.FadeIn(0.5f, FadeController.E_TYPE.E_BLACK);
		
		yield return new WaitForSeconds(1f);
		NvFightView view = findView("NvFightView") as NvFightView;
		NvFightModel model = findModel("NvFightModel") as NvFightModel;
		
		model.ResetFight();
		view.ResetFight();
		
		m_MyTeam.Clear();
		m_OtherTeam.Clear();
		// The fade out starts before the rest of the state is cleared, but it all happens in the
		// same frame.
		fademan.FadeOut(0.5f);
		
		m_FightRoundMsg = null;
		m_DungeonMsg = null;
		
		m_FightRound = null;
		m_OursMovedToPos.Clear();
		m_OthersMovedToPos.Clear();
		m_CurMovingToFightPosObj.Clear();
		m_IsAlreadyDoNextAction = false;
		m_CharacterController.DestroyAllPlayer();
		
		StartCoroutine(ReBeginToRun());
	}
	
	/// <summary>
	/// Re-runs the data and character setup through string requests, waiting only for new battle
	/// data. Unlike OnInit, it does not wait for the UI or for character resources before
	/// BeginToRun.
	/// </summary>
	IEnumerator ReBeginToRun() {
		SetQuestAndLevelUp();
		
		requestModel("NvFightModel", "requestFightJson", null);

		while (m_FightRound == null) {
			yield return new WaitForSeconds(0.1f);
		}
		requestModel("NvFightModel", "SetMsgFound", m_FightRound);
		requestView("NvFightView", "PreLoadParticesNeed", null);
		requestView("NvFightView", "PreLoadMotions", null);
		requestView("NvFightView", "CreateFightPlayerByJson", null);
		
		BeginToRun();
	}

	/// <summary>
	/// Box 0 is ignored. The index is looked up in our team first and then in the other team, and
	/// it is removed from the map before the character controller destroys the character.
	/// </summary>
	public void DestroyTeamPlayer(int BoxId) {
		if (BoxId != 0) {
			GameObject obj = null;
			if (m_MyTeam.TryGetValue(BoxId, out obj)) {
				m_MyTeam.Remove(BoxId);
				NvCharacterView cview = obj.GetComponent<NvCharacterView>();
				if (cview != null) {
					(Singlton.getInstance("NvCharacterController") as NvCharacterController).DestroyCharacter(cview.m_Chargid, true);
				} else {
					Utility.DebugLogError("Check it! ======> view == null");
				}
			} else if (m_OtherTeam.TryGetValue(BoxId, out obj)) {
				m_OtherTeam.Remove(BoxId);
				NvCharacterView cview = obj.GetComponent<NvCharacterView>();
				if (cview != null) {
					(Singlton.getInstance("NvCharacterController") as NvCharacterController).DestroyCharacter(cview.m_Chargid, true);
				} else {
					Utility.DebugLogError("Check it! ======> view == null");
				}
			}
		}
	}
	
	/// <summary>
	/// Without a tutorial quitting is allowed. With one, it is allowed once the last step is
	/// reached, after a loss, or in PK, friend PK and raid-boss challenge battles; otherwise the
	/// tutorial's fight-controller check decides.
	/// </summary>
	public bool GetEnableQuit() {
		if (mTutorial != null) {
			int step = GetMaxBattleStep();
			int curstep = 1;
			
			NvBattleManager man = Singlton.getInstance("NvBattleManager") as NvBattleManager;
			
			curstep = man.GetCurStep();
			if (curstep >= step || !IsWin() || man.GetBattleType() == BattleMode.PkBattle || man.GetBattleType() == BattleMode.FriendPk || man.GetBattleType() == BattleMode.ChanllegeInRaidBoss) {
				return true;
			}
			
			if (mTutorial.TutorialChkinFightCtrl()) {
				return false;
			} else {
				return true;
			}
		}
		
		return true;
	}

	//用来使战斗中播放动画的事件，与升级冲突
	private void SetQuestAndLevelUp() {
			// Tells the player manager that the battle will play level-up, quest-finish and score
			// effects, and hooks their end events. Removing each handler before adding it keeps a
			// single subscription when this runs again from ReBeginToRun.
			m_PlayerMgr = NvPlayerManager.getInstance();
			if (m_PlayerMgr != null) {
				//the battle will take over the responsability that player controller do
				m_PlayerMgr.PendingLevelupEffect = true;
				m_PlayerMgr.PendingQuestFinishEffect = true;

				m_PlayerMgr.m_PendingEvnetScore = true;

				m_PlayerMgr.eventQuestFinish -= OnPandingEfxOver;
				m_PlayerMgr.eventQuestFinish += OnPandingEfxOver;
				
				m_PlayerMgr.eventLevelupFinish -= OnPandingEfxOver;
				m_PlayerMgr.eventLevelupFinish += OnPandingEfxOver;

				m_PlayerMgr.m_OnEventScorePlayEnd -= OnPandingEfxOver;
				m_PlayerMgr.m_OnEventScorePlayEnd += OnPandingEfxOver;
			}
	}
	
	/// <summary>
	/// Undoes SetQuestAndLevelUp: it clears the three pending flags and unhooks the handlers. It
	/// does nothing if SetQuestAndLevelUp never found a player manager.
	/// </summary>
	private void ResetQuestAndLevelUp() {
		if (m_PlayerMgr != null) {
			m_PlayerMgr.PendingLevelupEffect = false;
			m_PlayerMgr.m_PendingEvnetScore = false;
			m_PlayerMgr.PendingQuestFinishEffect = false;
			
			m_PlayerMgr.eventQuestFinish -= OnPandingEfxOver;
			m_PlayerMgr.eventLevelupFinish -= OnPandingEfxOver;
			m_PlayerMgr.m_OnEventScorePlayEnd -= OnPandingEfxOver;
		}
	}
	
	/// <summary>
	/// Passes the end of a deferred effect to the battle end dialog, if the view has one open.
	/// </summary>
	private void OnPandingEfxOver(object Sender, System.EventArgs e) {
		NvFightView view = findView("NvFightView") as NvFightView;
		if (view != null && view.m_BattleEndDlg != null) {
			view.m_BattleEndDlg.OnPandingEfxOver();
		}
	}

	/// <summary>
	/// Maps the battle type to its stored message: PK-style modes share the PK message and training
	/// shares the dungeon message. Any other type gives null, which GetName and GetResNameById then
	/// dereference.
	/// </summary>
	public MsgBase GetCurMsg() {
		NvBattleManager man = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		BattleMode type = man.GetBattleType();
		MsgBase curMsg = null;
		switch(type)
		{
		case BattleMode.TestBattle: {
			curMsg = m_FightRoundMsg;
			break;
		}
		case BattleMode.DungeonBattle: {
			curMsg = m_DungeonMsg;
			break;
		}
		case BattleMode.PkBattle: {
			curMsg = m_PkMsg;
			break;
		}
		case BattleMode.FriendPk: {
			curMsg = m_PkMsg;
			break;
		}
		case BattleMode.ChanllegeInRaidBoss:{
			curMsg = m_PkMsg;
			break;
		}
		case BattleMode.TreasureHunt: {
			curMsg = m_PkMsg;
			break;
		}
		case BattleMode.TrainBattle: {
			curMsg = m_DungeonMsg;
			break;
		}
		case BattleMode.BossBattle: {
			curMsg = m_BossBatMsg;
			break;
		}
		case BattleMode.HuntBattle: {
			curMsg = m_HuntBatMsg;
			break;
		}
		}
		
		return curMsg;	
	}
	
	/// <summary>
	/// Determines whether this instance is main player the specified charid.
	/// </summary>
	/// <returns><c>true</c> if this instance is main player the specified charid; otherwise, <c>false</c>.</returns>
	/// <param name="charid">Charid.</param>
	public bool IsMainPlayer(int charid) {
		
		// Main-player ids lie strictly between 500000 and a limit that defaults to 500099. The
		// limit is replaced by the player's max_hero_id when that is above 500001. With the
		// default limit, 500050 matches but 500099 does not.
		NvPlayerManager pmanager = m_PlayerMgr;
		int mainPlayerMaxID = 500099;
		
		if (pmanager.CurrentPlayer != null && pmanager.CurrentPlayer.CostSettings != null) {
			CostConst costsetting = pmanager.CurrentPlayer.CostSettings.Clone();
			if (costsetting != null && costsetting.max_hero_id > 500001) {
				mainPlayerMaxID = costsetting.max_hero_id;
			}
		}
		
		if (charid > 500000 && charid < mainPlayerMaxID)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Non-main characters take their name from the current message's dictionary. A main character
	/// on our side (positive index) uses the current player's name. On the other side, the name
	/// comes from the PK target owner, which exists only when the current message is a PK message.
	/// </summary>
	public string GetName(int id, int index) {
		string name = string.Empty;
		bool ismp = IsMainPlayer(id);
		
		if (!ismp) {
			// pet
			name = GetCurMsg().GetDictName(id);
			return name;
		} else {
			if (index > 0) {
				if (m_PlayerMgr.CurrentPlayer != null) {
					// only myself
					return m_PlayerMgr.CurrentPlayer.playerName;
				} else {
					Utility.DebugLogError("=====>>> Check it! GetName  currentPlayer==null ");
					return string.Empty;
				}
			} else {
				//otherteamleader
				MsgBase curmsg = GetCurMsg();
				
				MsgPKRound pkmsg = curmsg as MsgPKRound;
				if (pkmsg != null) {
					return pkmsg.tgt_owner.nickname;
				} else {
					Utility.DebugLogError("=====>>> Check it! GetName  I can't find otherteamleader name ");
					return string.Empty;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the resource file name for the id under key "0", or an empty string when no resource
	/// exists.
	/// </summary>
	public string GetResNameById(int id) {
		CommonRes commRes = GetCurMsg().GetCommRes(id.ToString(), "0");
		if (commRes != null) {
			return commRes.res_filename;
		}
		return string.Empty;
	}	
	
	/// <summary>
	/// True when at least one slot from -9 to -1 and at least one slot from 1 to 9 are both marked
	/// not dead in m_IsDeadMap. Slots ±10 and beyond are not considered.
	/// </summary>
	public bool IsFallBecauseTimesOver() {
		bool haveLived = false;
		bool haveDied = false;
		foreach (KeyValuePair<int, bool> kvp in m_IsDeadMap) {
			if (kvp.Key < 0 && kvp.Key > -10 && !kvp.Value) {
				haveLived = true;
			}
			if (kvp.Key > 0 && kvp.Key < 10 && !kvp.Value) {
				haveDied = true;
			}
		}
		
		if (haveLived && haveDied) {
			return true;
		}
		
		return false;
	}

    /// <summary>
    /// The uuid is read as underscore-separated integers whose second part is the team id and third
    /// part the unsigned box index; "7_2_3" resolves to key -3. A uuid with fewer parts or
    /// non-numeric parts throws before any lookup.
    /// </summary>
    public void AddHpMpUpdateListener(string uuid, HpMpUpdateEvent eve)
    {
        string[] tempStrs = uuid.Split(new char[] { '_' });
        int classifyId = int.Parse(tempStrs[0]);
        int teamId = int.Parse(tempStrs[1]);
        int boxIndex = int.Parse(tempStrs[2]);

        int accurateIndex = GetGidByBoxIndexAndTeamId(boxIndex, teamId);
        GameObject obj = GetGameObjectByIndex(accurateIndex);

        if (obj != null)
        {
            NvCharacterView characView = obj.GetComponent<NvCharacterView>();
            if (characView != null)
            {
                characView.AddHpMpUpdateListener(uuid, eve);
            }
        }
        else
        {
            Utility.DebugLogError("Check it!!! Didn't find the player! uuid:" + uuid);
        }
    }

    /// <summary>
    /// Same uuid resolution as AddHpMpUpdateListener, removing the listener from the character
    /// view.
    /// </summary>
    public void DeleteHpMpUpdateListener(string uuid, HpMpUpdateEvent eve)
    {
        string[] tempStrs = uuid.Split(new char[] { '_' });
        int classifyId = int.Parse(tempStrs[0]);
        int teamId = int.Parse(tempStrs[1]);
        int boxIndex = int.Parse(tempStrs[2]);

        int accurateIndex = GetGidByBoxIndexAndTeamId(boxIndex, teamId);
        GameObject obj = GetGameObjectByIndex(accurateIndex);

        if (obj != null)
        {
            NvCharacterView characView = obj.GetComponent<NvCharacterView>();
            if (characView != null)
            {
                characView.DeleteHpMpUpdateListener(uuid, eve);
            }
        }
        else
        {
            Utility.DebugLogError("Check it!!! Didn't find the player! uuid:" + uuid);
        }
    }

    /// <summary>
    /// Same uuid resolution, but the buff listener goes to the battle component instead of the
    /// view.
    /// </summary>
    public void AddBuffUpdateListener(string uuid, BuffUpdateEvent eve)
    {
        string[] tempStrs = uuid.Split(new char[] { '_' });
        int classifyId = int.Parse(tempStrs[0]);
        int teamId = int.Parse(tempStrs[1]);
        int boxIndex = int.Parse(tempStrs[2]);

        int accurateIndex = GetGidByBoxIndexAndTeamId(boxIndex, teamId);
        GameObject obj = GetGameObjectByIndex(accurateIndex);

        if (obj != null)
        {
            NvPlayerBattle playerBattle = obj.GetComponent<NvPlayerBattle>();
            if (playerBattle != null)
            {
                playerBattle.AddBuffUpdateListener(uuid, eve);
            }
        }
        else
        {
            Utility.DebugLogError("Check it!!! Didn't find the player! uuid:" + uuid);
        }
    }

    /// <summary>
    /// Same uuid resolution, removing the buff listener from the battle component.
    /// </summary>
    public void DeleteBuffUpdateListener(string uuid, BuffUpdateEvent eve)
    {
        string[] tempStrs = uuid.Split(new char[] { '_' });
        int classifyId = int.Parse(tempStrs[0]);
        int teamId = int.Parse(tempStrs[1]);
        int boxIndex = int.Parse(tempStrs[2]);

        int accurateIndex = GetGidByBoxIndexAndTeamId(boxIndex, teamId);
        GameObject obj = GetGameObjectByIndex(accurateIndex);

        if (obj != null)
        {
            NvPlayerBattle playerBattle = obj.GetComponent<NvPlayerBattle>();
            if (playerBattle != null)
            {
                playerBattle.DeleteBuffUpdateListener(uuid, eve);
            }
        }
        else
        {
            Utility.DebugLogError("Check it!!! Didn't find the player! uuid:" + uuid);
        }

    }


    //--------------------
    private void SetPlayerBattleSkilles()
    {
        // Skill queues are filled only when round data exists and side p1 has at least one actor;
        // side p2 is added only if present.
        if (m_FightRound != null && m_FightRound.round != null && m_FightRound.round.Round != null && m_FightRound.p1 != null && m_FightRound.p1.Count > 0) {
            foreach (FightActorBase actor in m_FightRound.p1.Values) {
                SetOneBattlePlayerSkill(actor);
            }
            if (m_FightRound.p2 != null)
            foreach (FightActorBase actor in m_FightRound.p2.Values) {
                SetOneBattlePlayerSkill(actor);
            }
        }


    }

    /// <summary>
    /// Craft keys "1_id", "2_id" and "3_id" fill skill queue slots 0, 1 and 2 for the actor's
    /// signed box index; a missing key leaves that slot untouched.
    /// </summary>
    private void SetOneBattlePlayerSkill(FightActorBase actor)
    {
        for (int i = 0; i < 3; i++)
        {
            string skillid = (i + 1).ToString() + "_id";
            if (actor.craft_list.ContainsKey(skillid))
            {
                int accurateBoxIndex = GetGidByBoxIndexAndTeamId(actor.position, actor.side);
                int skill = actor.craft_list[skillid];
                m_FightView.SetSkillForSkillQueue(i, accurateBoxIndex, skill);
            }
        }
    }

    /// <summary>
    /// Every current team slot starts as not dead. Then every actor or defender in any round whose
    /// battle status has key "-1" equal to 1 is marked dead at its signed index.
    /// </summary>
    private void SetCharactorsIsDeadEndMap()
    {

        foreach (var kp in m_MyTeam)
        {
            m_IsDeadMap[kp.Key] = false;
        }
        foreach (var kp in m_OtherTeam)
        {
            m_IsDeadMap[kp.Key] = false;
        }

        //判断这场战斗是不是有人中途死亡了，位置为多少
        if (m_FightRound != null && m_FightRound.round != null && m_FightRound.round.Round != null)
        {
            foreach (FightRoundBase round in m_FightRound.round.Round)
            {
                if (round.action != null)
                {
                    foreach (ActionClassBase action in round.action)
                    {
                        if (action != null && action.actor != null && action.actor.battle_status.ContainsKey("-1") && action.actor.battle_status["-1"] == 1)
                        {
                            // Side 1 keeps the position positive and any other side negates it;
                            // position 4 on side 2 gives key -4.
                            int accBoxIndex = action.actor.position * (action.actor.side == 1 ? 1 : -1);
                            m_IsDeadMap[accBoxIndex] = true;
                        }

                        if (action != null && action.others != null)
                        {
                            foreach (DefendersClassBase others in action.others)
                            {
                                if (others != null && others.battle_status.ContainsKey("-1") && others.battle_status["-1"] == 1)
                                {
                                    int accBoxIndex = others.position * (others.side == 1 ? 1 : -1);
                                    m_IsDeadMap[accBoxIndex] = true;
                                }
                            }

                        }

                    }
                }
            }
        }
        else
        {
            // Without round data the map keeps only the not-dead entries from the team maps.
            Utility.DebugLogError(" Check it! SetCharactorsIsDeadEndMap m_FightRound.round! maybe have null");
        }
    }

}
