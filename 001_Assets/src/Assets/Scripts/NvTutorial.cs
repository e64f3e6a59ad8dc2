/*
 * Runs a scripted tutorial as a state machine over mTutorialStep (the stage) and mSubStep (the
 * position within it). UI code reports events to the public handlers (missions, dialogs opening or
 * closing, tab and button clicks), and each acts only when stage, sub-step and event name match,
 * toggling mStepTree overlays and aiming NvTutorialMessage colliders at scene objects. Handlers
 * that set mStatus to E_READY_OVER leave the follow-up to Update, which runs onSceneLoaded once on
 * the next frame. PlayerPrefs hold the last overlay number, a per-mission marker and flags that
 * gate the craft and quest buttons. Static NvTutorialManager flags switch everything off at
 * mTutorialEndLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour, so Unity calls Update every frame and StartCoroutine can run the stage-one
/// setup. All state lives in this instance, in PlayerPrefs and in the static flags on
/// NvTutorialManager.
/// </summary>
public class NvTutorial : MonoBehaviour
{
    /// <summary>
    /// Maturity and coin thresholds of 100. The gates for missions 400011, 400015 and 400019 in
    /// TutorialAcceptMissionChk compare against the same value, 100.
    /// </summary>
    private const int mMaturityAtLeast = 100;
    private const int mCoinAtLeast = 100;
    /// <summary>
    /// Overlay nodes addressed by fixed index, 0 to 88 with the default 89 slots. Every slot must
    /// be assigned, since CloseAll and _init call into all of them. Slots 48 to 53 form a finishing
    /// chain that several stages reuse: 48 appears when a stage's main action is done, 49 after its
    /// UI closes, 50 when QuestDlg opens, 51 on the next active UI, 52 after TutorialTaskFinished
    /// and 53 after TutorialFinishTaskBt.
    /// </summary>
    public GameObject[] mStepTree = new GameObject[89];
    /// <summary>
    /// Position within the current stage. Values do not run in order: forming goes 6, 7, 88, 200,
    /// 9, 30, and the finishing chain reuses 33 to 38 in several stages. Values from 6000 up belong
    /// to the building stage's access sequence. Assigning mLeaveCurTutorial parks the stage where
    /// no case matches.
    /// </summary>
    public int mSubStep;
    /// <summary>
    /// While true, the UI event handlers return without acting, TutorialTabButtonEnableChk answers
    /// false and TutorialBuildingIdChk leaves TUTORIAL_LOADED false. Within this class it is only
    /// ever cleared, by the mission handlers that start a stage.
    /// </summary>
    public bool mTutorialLock;
    /// <summary>
    /// Nodes that _init switches on recursively before it hides the step overlays.
    /// </summary>
    public GameObject[] m_EnableNodeList;
    /// <summary>
    /// Found by scene path the first time TutorialEnableBtn or TutorialChkInsideOnCloseDlg needs
    /// it, then reused to enable building buttons.
    /// </summary>
    private NvMainMenuSceneUIView mMainMenuView;
    private SceneManager mSceneMgr;
    /// <summary>
    /// Parking value for mSubStep. With the default 10000 no sub-step case in this class matches,
    /// so once a close handler assigns it, the stage ignores further events until a mission handler
    /// sets a fresh sub-step.
    /// </summary>
    public int mLeaveCurTutorial = 10000;
    /// <summary>
    /// Turned on together with the loading indicator when stage one hands over to the building
    /// stage. Turned off again when ConstructionDlg reports at building sub-steps 0, 23 or 6000;
    /// _init starts it off.
    /// </summary>
    public BoxCollider mCollider;
    /// <summary>
    /// Current stage. STEP_0_NULL means no stage is running, which TutorialStepRecordChk requires
    /// before it may restart stage one.
    /// </summary>
    private E_TUTORIAL_STEP mTutorialStep;
    /// <summary>
    /// Link nodes under the two tutorial roots; _init multiplies their scale by the screen ratio.
    /// </summary>
    private GameObject Root1;
    private GameObject Root2;
    /// <summary>
    /// Cached player, read through CurrentPlayer, which fills it on first use.
    /// </summary>
    private NvPlayer mPlayer;
    /// <summary>
    /// Shows and hides the loading indicator around the handover from stage one to stage two. Only
    /// loadDefault sets it, so loadDefault must have run before that handover.
    /// </summary>
    private NvCommonUIManager mCommonMgr;
    /// <summary>
    /// Frame-driven status; Update acts only on E_READY_OVER.
    /// </summary>
    private E_STATUS mStatus;
    public int mFinishQuest4Chk = -1;
    /// <summary>
    /// Per-stage gates, cleared by _init. TutorialAcceptMissionChk sets index 2 for equip, 3 for
    /// forming and 5 for several later stages. TutorialChkInsideOnCloseDlg reads indexes 2, 4, 5
    /// and 6 before it shows a stage's first pointer.
    /// </summary>
    private bool[] mMissionLock = new bool[7];

    /// <summary>
    /// Exposes mTutorialStep. The setter writes only when the value changes, which ends the same
    /// way as a plain assignment.
    /// </summary>
    public E_TUTORIAL_STEP mStep
    {
        get
        {
            return this.mTutorialStep;
        }
        set
        {
            if (this.mTutorialStep != value)
            {
                this.mTutorialStep = value;
            }
        }
    }

    /// <summary>
    /// Fetches the player from NvPlayerManager only when nothing is cached. After that the cached
    /// object is reused until loadDefault replaces it, so a player switch is not seen here before
    /// loadDefault runs.
    /// </summary>
    public NvPlayer CurrentPlayer
    {
        get
        {
            if (this.mPlayer == null)
            {
                this.mPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            }
            return this.mPlayer;
        }
    }

    /// <summary>
    /// Puts the component in E_READY, a state Update ignores, so onSceneLoaded is held back until
    /// OnWaitFinished.
    /// </summary>
    public void OnNeedWait()
    {
        this.mStatus = E_STATUS.E_READY;
    }

    /// <summary>
    /// Refreshes the player and manager references first, then sets E_READY_OVER, so the
    /// onSceneLoaded call on the next Update works with the fresh references.
    /// </summary>
    public void OnWaitFinished()
    {
        this.loadDefault();
        this.mStatus = E_STATUS.E_READY_OVER;
    }

    /// <summary>
    /// Deferred dispatcher: any handler that sets E_READY_OVER gets onSceneLoaded run here on the
    /// following frame instead of inside its own call.
    /// </summary>
    private void Update()
    {
        switch (this.mStatus)
        {
            case E_STATUS.E_READY_OVER:
                if (NvTutorialManager.DEBUG_FLAG)
                {
                    Utility.DebugLog("########    E_READY_OVER", null, false);
                }
                // Runs once and then drops to E_IDOL, so the stage overlay is not rebuilt every
                // frame. onSceneLoaded does not read the name argument.
                this.onSceneLoaded(string.Empty);
                this.mStatus = E_STATUS.E_IDOL;
                break;
        }
    }

    /// <summary>
    /// Ends the current stage without touching mSubStep or any overlay. The old sub-step stays
    /// until a mission handler overwrites it.
    /// </summary>
    public void TutorialClear()
    {
        this.mTutorialStep = E_TUTORIAL_STEP.STEP_0_NULL;
    }

    /// <summary>
    /// Re-reads the player and looks up the common UI and scene managers by their singleton names.
    /// A failed "as" cast leaves the field null.
    /// </summary>
    public void loadDefault()
    {
        this.mPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        this.mCommonMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        this.mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
    }

    /// <summary>
    /// Deactivates every overlay node and its children. Callers use it before a stage starts so
    /// that no pointer from an earlier sub-step stays visible.
    /// </summary>
    public void CloseAll()
    {
        for (int i = 0; i < this.mStepTree.Length; i++)
        {
            this.mStepTree[i].SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Prepares the component: enables the configured nodes, clears all mission gates, scales the
    /// two tutorial roots to the screen and hides every overlay. The status becomes E_INIT, which
    /// Update ignores.
    /// </summary>
    public void _init()
    {
        this.mStatus = E_STATUS.E_INIT;
        for (int j = 0; j < this.m_EnableNodeList.Length; j++)
        {
            this.m_EnableNodeList[j].SetActiveRecursively(true);
        }
        // Clears the gates, so any stage gated by mMissionLock waits until
        // TutorialAcceptMissionChk opens it again.
        for (int j = 0; j < this.mMissionLock.Length; j++)
        {
            this.mMissionLock[j] = false;
        }
        // GameObject.Find returns only active objects, so both Link nodes must exist and be active
        // at this point, or the transform reads below throw.
        string str = "TutorialBase/TutorialRoot/Camera/Link";
        string str2 = "TutorialBase/TutorialRoot_System/Camera/Link";
        this.Root1 = GameObject.Find(str);
        this.Root2 = GameObject.Find(str2);
        Vector3 vector = Vector3.one;
        Vector3 vector2 = Vector3.one;
        // Multiplies the current scale by the screen ratio per axis, so the result compounds with
        // whatever scale is already set. A root at 1 with a ratio of 1.5 becomes 1.5, and a second
        // _init would make it 2.25.
        vector = new Vector3(this.Root1.transform.localScale.x * Utility.GetScreenRatio().x, this.Root1.transform.localScale.y * Utility.GetScreenRatio().y, this.Root1.transform.localScale.z * Utility.GetScreenRatio().z);
        vector2 = new Vector3(this.Root2.transform.localScale.x * Utility.GetScreenRatio().x, this.Root2.transform.localScale.y * Utility.GetScreenRatio().y, this.Root2.transform.localScale.z * Utility.GetScreenRatio().z);
        this.Root1.transform.localScale = vector;
        this.Root2.transform.localScale = vector2;
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog("#####@@@@@#####   scale : " + Utility.GetScreenRatio(), null, false);
        }
        // The helper collider starts off; only the handover from stage one to the building stage
        // turns it on.
        this.mCollider.enabled = false;
        // Hides every overlay last, so the tutorial begins with nothing visible until a mission or
        // scene event shows the first node.
        for (int i = 0; i < this.mStepTree.Length; i++)
        {
            this.mStepTree[i].SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Handles a mission becoming available. Mission 400001 restarts the first stage for a level-1
    /// player, and 400002 starts the building stage at sub-step 200; both leave the overlay to
    /// onSceneLoaded. Afterwards, whatever the mission, a forming stage at sub-step 7 or 25, or a
    /// lineage stage at sub-step 4, is cleared back to STEP_0_NULL.
    /// </summary>
    public void TutorialAvailMissionChk(int mission_num)
    {
        // Logged before the tutorial flag check, so it appears even when the tutorial is off.
        Utility.DebugLogWarning("TutorialAvailMissionChk" + mission_num, null, false);
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        switch (mission_num)
        {
            case 400001:
                // Only a level-1 player restarts the first stage; at any other level this mission
                // changes nothing in the first switch.
                if (this.CurrentPlayer.level == 1)
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_1_MISSION;
                    this.mSubStep = 0;
                    // Resets the craft, quest, lock and jump flags to 0. TutorialButtonEnable then
                    // reports the craft buttons as denied until the stage unlocks them again.
                    PlayerPrefs.SetInt("NV_PLAYER_CRAFT_SELL_ENABLE", 0);
                    PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 0);
                    PlayerPrefs.SetInt("NV_PLAYER_QUEST_ENABLE", 0);
                    PlayerPrefs.SetInt("NV_PLAYER_CRAFT_LOCK", 0);
                    PlayerPrefs.SetInt("NV_PLAYER_JUMP_CRAFT_BUILD", 0);
                    // Order matters. The status makes the next Update call onSceneLoaded, which
                    // starts WaitForFindMainMenuSceneView for sub-step 0. CloseAll clears old
                    // overlays first. ActiveTutorialScene may still end the tutorial if the level
                    // has reached mTutorialEndLevel, and then onSceneLoaded takes its tutorial-off
                    // branch.
                    this.mStatus = E_STATUS.E_READY_OVER;
                    this.CloseAll();
                    this.ActiveTutorialScene();
                }
                break;

            case 400002:
                // Starts the building stage at sub-step 200. On the next frame onSceneLoaded shows
                // node 22, aims it at the master house and moves the sub-step to 20.
                this.mTutorialLock = false;
                this.mTutorialStep = E_TUTORIAL_STEP.STEP_2_BUILDING;
                this.mSubStep = 200;
                this.mStatus = E_STATUS.E_READY_OVER;
                this.CloseAll();
                this.ActiveTutorialScene();
                break;
        }
        // Runs after the mission switch for every mission id, so a stage left at one of these
        // sub-steps is cleared even when the reported mission is unrelated.
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_4_FORMING:
                // 0x19 is sub-step 25. TutorialChkInside sets both 7 and 25 on a RecruitUI report
                // in forming.
                if ((this.mSubStep == 7) || (this.mSubStep == 0x19))
                {
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_0_NULL;
                    this.mSubStep = 0;
                }
                break;

            // TutorialChkInside sets sub-step 4 on a RecruitUI report in the lineage stage.
            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                if (this.mSubStep == 4)
                {
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_0_NULL;
                    this.mSubStep = 0;
                }
                break;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "########    TutorialAvailMissionChk mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep }), null, false);
        }
    }

    /// <summary>
    /// Handles the state of the first mission, 400001, written here as 0x61a81. Status 0, while no
    /// stage runs or while stage one is at sub-step 13 or 14, rewinds stage one to sub-step 7.
    /// Status 1 moves it to sub-step 13 from any state. Other mission ids or statuses only reach
    /// the debug log.
    /// </summary>
    public void TutorialCurrentMissionChk(int mission_num, int mission_status)
    {
        Utility.DebugLogWarning("TutorialCurrentMissionChk" + mission_num + "status" + mission_status, null, false);
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (mission_status == 0)
        {
            int num = mission_num;
            // 0x61a81 equals 400001, the same id that TutorialAvailMissionChk handles as a decimal
            // literal.
            if ((num == 0x61a81) && ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_0_NULL) || ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_1_MISSION) && ((this.mSubStep == 13) || (this.mSubStep == 14)))))
            {
                // Writes 0 as the mission marker. A later TutorialAcceptMissionChk then finds no
                // stale marker, since no guarded mission uses 0.
                this.TutorialStepStore(0, true);
                this.mTutorialStep = E_TUTORIAL_STEP.STEP_1_MISSION;
                // Sub-step 7 makes onSceneLoaded show node 5, record 15 and aim the node at the
                // main menu view on the next frame. The lock is not cleared on this path.
                this.mSubStep = 7;
                this.mStatus = E_STATUS.E_READY_OVER;
                this.CloseAll();
                this.ActiveTutorialScene();
            }
        }
        else if (mission_status == 1)
        {
            int num2 = mission_num;
            if (num2 == 0x61a81)
            {
                this.TutorialStepStore(0, true);
                this.mTutorialLock = false;
                this.mTutorialStep = E_TUTORIAL_STEP.STEP_1_MISSION;
                // Sub-step 13 makes onSceneLoaded show node 9 aimed at the master house, record 19
                // and move on to 14. The lock is cleared here so the later UI events are handled.
                this.mSubStep = 13;
                this.mStatus = E_STATUS.E_READY_OVER;
                this.CloseAll();
                this.ActiveTutorialScene();
            }
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "########    TutorialCurrentMissionChk mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep, " | status : ", mission_status }), null, false);
        }
    }

    /// <summary>
    /// Starts a stage when a mission is accepted. Each case follows one pattern: read the single
    /// mission marker with TutorialStepStore(marker, false); only if it differs, set the stage and
    /// sub-step, clear the lock, open any gate and then store the marker. Because only one marker
    /// is kept, a repeat of the same mission is ignored only until another marker is written. Ids
    /// without a case fall through to a level check that starts the arena or animal stage.
    /// </summary>
    public void TutorialAcceptMissionChk(int mission_num)
    {
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLogWarning(string.Concat(new object[] { "######## TutorialFinishMissionChk   mission_num : ", mission_num, " | conf_main_quest : ", this.CurrentPlayer.main_quest_id, " | TUTORIAL_STEP : ", PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP") }), null, false);
        }
        switch (mission_num)
        {
            // Crafting from sub-step 0, marker 0x23b (571). TutorialChkInsideOnCloseDlg then shows
            // the first craft pointer when building 600001 or 600007 closes.
            case 400005:
                if (!this.TutorialStepStore(0x23b, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_5_CRAFT;
                    this.mSubStep = 0;
                    this.TutorialStepStore(0x23b, true);
                }
                return;

            // Upgrade half of crafting, starting at sub-step 16 (0x10), marker 0x13ed (5101). The
            // close-dialog handler then shows node 44 and enables craft upgrades.
            case 400008:
                if (!this.TutorialStepStore(0x13ed, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_5_CRAFT;
                    this.mSubStep = 0x10;
                    this.TutorialStepStore(0x13ed, true);
                }
                return;

            // Forming stage, once the player's maturity is at least 100; marker 0x1cb (459). It
            // also opens gate 3 and sets TUTORIAL_MAINHOUSE_CLOSED false, which onSceneLoaded sets
            // back to true.
            case 400011:
            {
                // Reads the player straight from the manager instead of the cached CurrentPlayer,
                // so a replaced player is seen here even before loadDefault runs.
                NvPlayer currentPlayer = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer;
                if ((currentPlayer.maturity >= 100) && !this.TutorialStepStore(0x1cb, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_4_FORMING;
                    this.mSubStep = 0;
                    this.mMissionLock[3] = true;
                    NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = false;
                    this.TutorialStepStore(0x1cb, true);
                }
                return;
            }
            // Lineage stage, gated the same way on maturity 100, marker 661, gate 5. With 99
            // maturity the && stops before the marker check, so nothing is stored and a later
            // acceptance can still start it.
            case 400015:
            {
                NvPlayer player2 = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer;
                if ((player2.maturity >= 100) && !this.TutorialStepStore(661, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_6_LINEAGE;
                    this.mSubStep = 0;
                    this.mMissionLock[5] = true;
                    NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = false;
                    this.TutorialStepStore(661, true);
                }
                return;
            }
            // STEP_PREVENTHELP, marker 0x1771 (6001). It shares the finishing chain with
            // STEP_KILLCAPTAIN, and the close-dialog handler starts it straight at node 49.
            case 400016:
                if (!this.TutorialStepStore(0x1771, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_PREVENTHELP;
                    this.mSubStep = 0;
                    this.mMissionLock[5] = true;
                    this.TutorialStepStore(0x1771, true);
                }
                return;

            // Equip stage, marker 0x14b (331). Gate 2 lets the close-dialog handler show node 23.
            case 400017:
                if (!this.TutorialStepStore(0x14b, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_3_EQUIP;
                    this.mSubStep = 0;
                    this.mMissionLock[2] = true;
                    this.TutorialStepStore(0x14b, true);
                }
                return;

            // STEP_KILLCAPTAIN, marker 0x1b59 (7001), gate 5.
            case 400018:
                if (!this.TutorialStepStore(0x1b59, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_KILLCAPTAIN;
                    this.mSubStep = 0;
                    this.mMissionLock[5] = true;
                    this.TutorialStepStore(0x1b59, true);
                }
                return;

            // Second forming pass at sub-step 11 once coins reach 100, marker 499; the
            // close-dialog handler then shows node 31 and moves to 12. With 99 coins the stage is
            // unchanged and nothing is stored, so the next acceptance with 100 coins still starts
            // it.
            case 400019:
            {
                NvPlayer player3 = (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer;
                if ((player3.mCoin >= 100) && !this.TutorialStepStore(499, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_4_FORMING;
                    this.mSubStep = 11;
                    this.mMissionLock[3] = true;
                    this.TutorialStepStore(499, true);
                }
                return;
            }
            // Equipment strengthening stage, marker 5001, gate 5; the close-dialog handler then
            // shows node 78.
            case 400102:
                if (!this.TutorialStepStore(5001, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT;
                    this.mSubStep = 0;
                    this.mMissionLock[5] = true;
                    this.TutorialStepStore(5001, true);
                }
                return;

            // Patrol stage, marker 831. No gate is opened; the close-dialog handler starts it at
            // node 69.
            case 400064:
                if (!this.TutorialStepStore(831, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_8_PATROL;
                    this.mSubStep = 0;
                    this.TutorialStepStore(831, true);
                }
                return;

            // Treasure stage, marker 0x3fd (1021). The close-dialog handler shows node 76 and
            // enables the quest flag.
            case 400103:
                if (!this.TutorialStepStore(0x3fd, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_10_TREASURE;
                    this.mSubStep = 0;
                    this.TutorialStepStore(0x3fd, true);
                }
                return;

            // Daily mission stage, marker 0x399 (921). Its final QuestDlg report in
            // TutorialChkInside ends the tutorial.
            case 400104:
                if (!this.TutorialStepStore(0x399, false))
                {
                    this.mTutorialLock = false;
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_9_DAILYMISSION;
                    this.mSubStep = 0;
                    this.TutorialStepStore(0x399, true);
                }
                return;

            // Any other mission starts a level-based stage: levels 15 and 16 get the arena (marker
            // 9001), level 17 and up the animal stage (0x1f41, 8001). A level-16 player accepting
            // an unlisted mission gets the arena once; a second acceptance finds 9001 stored and
            // returns. Below level 15 nothing happens.
            default:
                if (this.CurrentPlayer.level >= 15 && this.CurrentPlayer.level < 17)
                {
                    if (!this.TutorialStepStore(9001, false))
                    {
                        this.mTutorialLock = false;
                        this.mTutorialStep = E_TUTORIAL_STEP.STEP_ARENA;
                        this.mSubStep = 0;
                        this.mMissionLock[5] = true;
                        this.TutorialStepStore(9001, true);
                    }
                    return;
                }
                if (this.CurrentPlayer.level >= 17)
                {
                    if (!this.TutorialStepStore(0x1f41, false))
                    {
                        this.mTutorialLock = false;
                        this.mTutorialStep = E_TUTORIAL_STEP.STEP_ANIMAL;
                        this.mSubStep = 0;
                        this.mMissionLock[5] = true;
                        this.TutorialStepStore(0x1f41, true);
                    }
                }
                return;
        }
    }

    /// <summary>
    /// Takes a mission number and does nothing.
    /// </summary>
    public void TutorialFinishMissionChk(int mission_num)
    {
    }

    /// <summary>
    /// Reacts to a tutorial message being closed by hiding the node for the current stage and
    /// sub-step, sometimes showing the next one and recording it. It leaves mSubStep as it is; the
    /// advance comes from the next UI event.
    /// </summary>
    public void TutorialCloseMsg()
    {
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (this.mTutorialLock)
        {
            return;
        }
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_1_MISSION:
                switch (this.mSubStep)
                {
                    // Swaps the opening summary (node 0) for node 1, whose collider the setup
                    // coroutine aimed at the master house, and records 11. The sub-step stays 0.
                    case 0:
                        this.mStepTree[0].SetActiveRecursively(false);
                        this.mStepTree[1].SetActiveRecursively(true);
                        this.TutorialStepChk(11, true);
                        break;

                    // Sub-steps 2, 9 and 15 only hide nodes 1, 5 and 9; TutorialChkInside moves
                    // each of them on when the matching dialog reports.
                    case 2:
                        this.mStepTree[1].SetActiveRecursively(false);
                        break;

                    case 9:
                        this.mStepTree[5].SetActiveRecursively(false);
                        break;

                    case 15:
                        this.mStepTree[9].SetActiveRecursively(false);
                        break;
                }
                break;

            // Building stage: closing hides node 15 at sub-step 6, and at sub-step 9 hides node
            // 21, which TutorialGatherWarter showed.
            case E_TUTORIAL_STEP.STEP_2_BUILDING:
                switch (this.mSubStep)
                {
                    case 6:
                        this.mStepTree[15].SetActiveRecursively(false);
                        break;

                    case 9:
                        this.mStepTree[0x15].SetActiveRecursively(false);
                        break;
                }
                break;

            case E_TUTORIAL_STEP.STEP_3_EQUIP:
                if (this.mSubStep != 5)
                {
                    break;
                }
                this.mStepTree[0x17].SetActiveRecursively(false);
                break;

            // Forming at 5 shows node 28 and records 0x2b (43), the same target that
            // TutorialChkInside reaches at 5 on FormingTab. Here node 26 is hidden instead, and
            // the sub-step stays 5.
            case E_TUTORIAL_STEP.STEP_4_FORMING:
                if (this.mSubStep != 5)
                {
                    break;
                }
                this.mStepTree[0x1a].SetActiveRecursively(false);
                this.mStepTree[0x1c].SetActiveRecursively(true);
                this.TutorialStepChk(0x2b, true);
                break;

            // Crafting: closing hides node 37 at sub-step 5 or node 41 at 11.
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                switch (this.mSubStep)
                {
                    case 5:
                        this.mStepTree[0x25].SetActiveRecursively(false);
                        break;

                    case 11:
                        this.mStepTree[0x29].SetActiveRecursively(false);
                        break;
                }
                break;

            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                if (this.mSubStep != 2)
                {
                    break;
                }
                this.mStepTree[0x36].SetActiveRecursively(false);
                break;

            // Fight: closing hides node 62 at 2, node 66 at 6 and node 67 at 8.
            case E_TUTORIAL_STEP.STEP_7_FIGHT:
                switch (this.mSubStep)
                {
                    case 2:
                        this.mStepTree[0x3e].SetActiveRecursively(false);
                        break;

                    case 6:
                        this.mStepTree[0x42].SetActiveRecursively(false);
                        break;

                    case 8:
                        this.mStepTree[0x43].SetActiveRecursively(false);
                        break;
                }
                break;

            // Arena and animal hide their first pointers, nodes 87 and 83, at sub-step 2.
            case E_TUTORIAL_STEP.STEP_ARENA:
                if (this.mSubStep != 2)
                {
                    break;
                }
                this.mStepTree[0x57].SetActiveRecursively(false);
                break;

            case E_TUTORIAL_STEP.STEP_ANIMAL:
                if (this.mSubStep != 2)
                {
                    break;
                }
                this.mStepTree[0x53].SetActiveRecursively(false);
                break;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "######## TutorialCloseMsg   mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep }), null, false);
        }
    }

    /// <summary>
    /// Enables building buttons by level: 4 from level 1, 1 from 3, 2 from 5, 0 from 8 and 3 from
    /// 10. The checks are independent, so a level-9 player gets 4, 1, 2 and 0 but not 3. This
    /// method only enables buttons.
    /// </summary>
    public void TutorialEnableBtn()
    {
        // Found by path once. The main menu view must already exist, or GetComponent is called on
        // null.
        if (this.mMainMenuView == null)
        {
            GameObject obj2 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
            this.mMainMenuView = obj2.GetComponent<NvMainMenuSceneUIView>();
        }
        if (this.CurrentPlayer.level >= 1)
        {
            this.mMainMenuView.EnableBuildingRelatedBtn(4);
        }
        if (this.CurrentPlayer.level >= 3)
        {
            this.mMainMenuView.EnableBuildingRelatedBtn(1);
        }
        if (this.CurrentPlayer.level >= 5)
        {
            this.mMainMenuView.EnableBuildingRelatedBtn(2);
        }
        if (this.CurrentPlayer.level >= 10)
        {
            this.mMainMenuView.EnableBuildingRelatedBtn(3);
        }
        if (this.CurrentPlayer.level >= 8)
        {
            this.mMainMenuView.EnableBuildingRelatedBtn(0);
        }
    }

    /// <summary>
    /// Called with a building id. It first marks the tutorial as not loaded and ends the tutorial
    /// if the player has reached mTutorialEndLevel. Otherwise it enables buttons by level and,
    /// unless locked, reacts to buildings 600007 and 600005. TUTORIAL_LOADED ends true in every
    /// branch except the locked one, where it stays false.
    /// </summary>
    public void TutorialBuildingIdChk(int building_id)
    {
        Utility.DebugLogError("TutorialBuildingIdChk" + building_id, null, false);
        NvTutorialManager.TUTORIAL_LOADED = false;
        if (this.CurrentPlayer.level >= NvTutorialManager.mTutorialEndLevel)
        {
            NvTutorialManager.TUTORIAL_FLAG = false;
            NvTutorialManager.TUTORIAL_LOADED = true;
            this.UnLockRecord();
        }
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            NvTutorialManager.TUTORIAL_LOADED = true;
        }
        else
        {
            this.TutorialEnableBtn();
            // A locked tutorial still gets the level-based buttons above but skips everything
            // below.
            if (!this.mTutorialLock)
            {
                NvTutorialManager.TUTORIAL_LOADED = true;
                if (building_id == 600007)
                {
                    // Building 600007 at building sub-step 7 swaps node 16 for 17 and points the
                    // tutorial message at the STEP_2_6 path at spawn point 6's collider. The
                    // sub-step stays 7.
                    if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING) && (this.mSubStep == 7))
                    {
                        this.mStepTree[0x10].SetActiveRecursively(false);
                        this.mStepTree[0x11].SetActiveRecursively(true);
                        GameObject obj2 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_6_CLICK_BUILD/Collider1");
                        GameObject target = GameObject.Find("Main Scene/SpawnRoot/SpawnPoint6/Collider");
                        NvTutorialMessage message = obj2.GetComponent<NvTutorialMessage>();
                        message.target = target;
                    }
                    // Button 4 is enabled for 600007 at any stage, matching the level-1 rule in
                    // TutorialEnableBtn.
                    this.mMainMenuView.EnableBuildingRelatedBtn(4);
                }
                if (building_id == 600005)
                {
                    // Building 600005 enables button 2 when the forming flag is stored or the
                    // level is 6 or more. TutorialEnableBtn already covers levels 5 and up, so
                    // below level 5 only the stored flag enables it here.
                    int level = NvPlayerManager.getInstance().CurrentPlayer.level;
                    if (NvPlayerManager.getInstance().CurrentPlayer.checkLocalFileStatus("NV_PLAYER_FORMING_OPENED", false) || (level >= 6))
                    {
                        this.mMainMenuView.EnableBuildingRelatedBtn(2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts to a UI becoming active, named by ui_name. In most stages a matching name at the
    /// right sub-step swaps one overlay for the next and records its number. Some cases instead set
    /// E_READY_OVER so that onSceneLoaded shows the next overlay on the following frame. Several
    /// stages treat sub-step 34 (0x22) as a step of the finishing chain that any name advances.
    /// </summary>
    public void TutorialChkActive(string ui_name)
    {
        Utility.DebugLogWarning("TutorialChkActive" + ui_name, null, false);
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (this.mTutorialLock)
        {
            return;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "########  TutorialChkActive | UI : ", ui_name, " |  mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep }), null, false);
        }
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_1_MISSION:
                // Stage one: AreaUI at sub-step 11 shows node 7 and records 0x11 (17). Sub-step 12
                // then waits for FightCtrl in TutorialChkInside.
                if ((ui_name == "AreaUI") && (this.mSubStep == 11))
                {
                    this.mStepTree[7].SetActiveRecursively(true);
                    this.TutorialStepChk(0x11, true);
                    this.mSubStep = 12;
                }
                break;

            case E_TUTORIAL_STEP.STEP_2_BUILDING:
                // Building stage on the mission-400002 path: BuildingUI at 21 hides node 22,
                // records 21 and moves to 22, where ConstructionDlg takes over in
                // TutorialChkInside.
                if (this.mSubStep == 0x15)
                {
                    if (ui_name == "BuildingUI")
                    {
                        this.mStepTree[0x16].SetActiveRecursively(false);
                        this.TutorialStepChk(0x15, true);
                        this.mSubStep = 0x16;
                    }
                    return;
                }
                break;

            case E_TUTORIAL_STEP.STEP_3_EQUIP:
                // Equip: EquipUI at 2 swaps node 23 for 24 with the equip_nor arrow texture and
                // records 32. EquipUI at 4 swaps 24 for 25 and records 33, leaving the stage at 5,
                // where TutorialChkInside waits for EquipUI again.
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "EquipUI")
                        {
                            this.mSubStep = 3;
                            this.mStepTree[0x17].SetActiveRecursively(false);
                            this.mStepTree[0x18].SetActiveRecursively(true);
                            GameObject obj3 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_3_EQUIP/STEP_3_2_EQUIP_SUMMARY/Arrow/Texture");
                            CommonUITexture texture = obj3.GetComponent<CommonUITexture>();
                            texture.ChangeTutorialTexture("equip_nor");
                            this.TutorialStepChk(0x20, true);
                        }
                        return;

                    case 4:
                        if (ui_name == "EquipUI")
                        {
                            this.mSubStep = 5;
                            this.mStepTree[0x18].SetActiveRecursively(false);
                            this.mStepTree[0x19].SetActiveRecursively(true);
                            this.TutorialStepChk(0x21, true);
                        }
                        return;

                    // Sub-step 34 advances on any UI name: node 50 gives way to 51 and the
                    // sub-step becomes 35, where TutorialCloseMsg2 takes over. The same case
                    // appears in forming, crafting, lineage and the two mission-only stages.
                    case 0x22:
                        this.mStepTree[50].SetActiveRecursively(false);
                        this.mStepTree[0x33].SetActiveRecursively(true);
                        this.mSubStep = 0x23;
                        break;
                }
                break;

            // Forming: RecruitUI at 2, 13, 21 and 31 defers to onSceneLoaded with new sub-steps 3,
            // 14, 8 and 26, while at 4 and 15 it swaps overlays directly. For example, RecruitUI
            // at 2 sets 3, and on the next frame onSceneLoaded shows node 27 with the recruit_nor
            // texture and records 42.
            case E_TUTORIAL_STEP.STEP_4_FORMING:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 3;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        break;

                    case 4:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 6;
                            this.mStepTree[0x1b].SetActiveRecursively(false);
                            this.mStepTree[0x1c].SetActiveRecursively(true);
                            this.TutorialStepChk(0x2b, true);
                        }
                        return;

                    case 13:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 14;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 15:
                        if (ui_name == "RecruitUI")
                        {
                            this.mStepTree[0x21].SetActiveRecursively(false);
                            this.mStepTree[0x22].SetActiveRecursively(true);
                            this.TutorialStepChk(0x31, true);
                            this.mSubStep = 0x10;
                        }
                        return;

                    case 21:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 8;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 31:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 26;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 0x10:
                        // FormingUI at 16 swaps node 34 for 30, records 499 and jumps to 300.
                        // TutorialChkInside then turns 300 into 200 and 200 into 9 on later
                        // FormingUI reports. The gameObject test ties the swap to node 34 still
                        // existing.
                        if ((ui_name == "FormingUI") && (this.mStepTree[0x22].gameObject != null))
                        {
                            this.mStepTree[0x22].SetActiveRecursively(false);
                            this.mStepTree[30].SetActiveRecursively(true);
                            this.TutorialStepChk(499, true);
                            this.mSubStep = 300;
                        }
                        break;

                    case 0x22:
                        this.mStepTree[50].SetActiveRecursively(false);
                        this.mStepTree[0x33].SetActiveRecursively(true);
                        this.mSubStep = 0x23;
                        break;
                }
                break;

            // Crafting: CompoundUI at 6 and 8 moves through nodes 38, 39 and 40, recording 53 and
            // 54; NinjutsuUI at 11, 13, 18 and 31 handles the craft screens. At 11 and 18 the swap
            // is skipped when 999 is the last record, but the step number is recorded either way,
            // which replaces that 999 for the next check.
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                switch (this.mSubStep)
                {
                    case 6:
                        if (ui_name == "CompoundUI")
                        {
                            this.mSubStep = 7;
                            this.mStepTree[0x26].SetActiveRecursively(false);
                            this.mStepTree[0x27].SetActiveRecursively(true);
                            GameObject obj5 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_3_COMPOUND_SUMMARY/Arrow/Texture");
                            CommonUITexture texture3 = obj5.GetComponent<CommonUITexture>();
                            texture3.ChangeTutorialTexture("craft_com");
                            this.TutorialStepChk(0x35, true);
                        }
                        break;

                    case 8:
                        if (ui_name == "CompoundUI")
                        {
                            this.mSubStep = 9;
                            this.mStepTree[0x27].SetActiveRecursively(false);
                            this.mStepTree[40].SetActiveRecursively(true);
                            this.TutorialStepChk(0x36, true);
                        }
                        break;

                    case 11:
                        if (ui_name == "NinjutsuUI")
                        {
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mSubStep = 12;
                                this.mStepTree[0x29].SetActiveRecursively(false);
                                this.mStepTree[0x2a].SetActiveRecursively(true);
                                GameObject obj6 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_6_CRAFT_SUMMARY/Arrow/Texture");
                                CommonUITexture texture4 = obj6.GetComponent<CommonUITexture>();
                                texture4.ChangeTutorialTexture("craft_nin");
                            }
                            this.TutorialStepChk(0x38, true);
                        }
                        break;

                    case 13:
                        if (ui_name == "NinjutsuUI")
                        {
                            this.mSubStep = 14;
                            this.mStepTree[0x2a].SetActiveRecursively(false);
                            this.mStepTree[0x2b].SetActiveRecursively(true);
                            this.TutorialStepChk(0x39, true);
                        }
                        break;

                    case 0x12:
                        if (ui_name == "NinjutsuUI")
                        {
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mSubStep = 0x13;
                                this.mStepTree[0x2c].SetActiveRecursively(false);
                                // Shows the next pointer, node 45, only when the bag proxy holds
                                // at least one non-null craft entry. With an empty or missing bag
                                // the sub-step still moves to 19, and the upgrade and sell flags
                                // are still set to 1.
                                NvCharaListDataProxy proxy = NvPlayerManager.getInstance().CurrentPlayer.GetProxy(4) as NvCharaListDataProxy;
                                if (proxy != null)
                                {
                                    NvPlayerData.NvCraftAttrData[] craftInBag = proxy.CraftInBag;
                                    if (craftInBag != null)
                                    {
                                        for (int i = 0; i < craftInBag.Length; i++)
                                        {
                                            if (craftInBag[i] != null)
                                            {
                                                this.mStepTree[0x2d].SetActiveRecursively(true);
                                                break;
                                            }
                                        }
                                    }
                                }
                                PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 1);
                                PlayerPrefs.SetInt("NV_PLAYER_CRAFT_SELL_ENABLE", 1);
                            }
                            this.TutorialStepChk(0x3b, true);
                        }
                        break;

                    case 0x1f:
                        if (ui_name == "NinjutsuUI")
                        {
                            this.mStepTree[0x2f].SetActiveRecursively(false);
                            this.mStepTree[0x2b].SetActiveRecursively(true);
                            this.mSubStep = 0x20;
                            this.TutorialStepChk(0x39, true);
                        }
                        break;

                    case 0x22:
                        this.mStepTree[50].SetActiveRecursively(false);
                        this.mStepTree[0x33].SetActiveRecursively(true);
                        this.mSubStep = 0x23;
                        break;

                    // Second finishing chain for crafting: sub-step 42 moves to 43, and
                    // TutorialCloseMsg2 and TutorialTaskFinished later take it to 44 and 45.
                    case 0x2a:
                        this.mStepTree[50].SetActiveRecursively(false);
                        this.mStepTree[0x33].SetActiveRecursively(true);
                        this.mSubStep = 0x2b;
                        break;
                }
                break;

            // Lineage: RecruitUI at 2 and 16 defers to onSceneLoaded with 3 and 5, and LineageUI
            // at 55 and 7 walks nodes 56, 57 and 58, recording 64 and 65. For example, LineageUI
            // at 55 with node 56 present sets 6, swaps to node 57 with the lineage_nor texture and
            // records 0x40 (64).
            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 3;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 0x37:
                        if (ui_name == "LineageUI")
                        {
                            // If node 56 is gone, the sub-step stays 55, but 64 is still recorded.
                            if (this.mStepTree[0x38].gameObject != null)
                            {
                                this.mSubStep = 6;
                                this.mStepTree[0x38].SetActiveRecursively(false);
                                this.mStepTree[0x39].SetActiveRecursively(true);
                                GameObject obj7 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_6_LINEAGE/STEP_6_4_LINEAGE_SUMMARY/Arrow/Texture");
                                CommonUITexture texture5 = obj7.GetComponent<CommonUITexture>();
                                texture5.ChangeTutorialTexture("lineage_nor");
                            }
                            this.TutorialStepChk(0x40, true);
                        }
                        break;

                    case 7:
                        if (ui_name == "LineageUI")
                        {
                            if (this.mStepTree[0x39].gameObject != null)
                            {
                                this.mSubStep = 8;
                                this.mStepTree[0x39].SetActiveRecursively(false);
                                this.mStepTree[0x3a].SetActiveRecursively(true);
                            }
                            this.TutorialStepChk(0x41, true);
                        }
                        break;

                    case 0x10:
                        if (ui_name == "RecruitUI")
                        {
                            this.mSubStep = 5;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 0x22:
                        this.mStepTree[50].SetActiveRecursively(false);
                        this.mStepTree[0x33].SetActiveRecursively(true);
                        this.mSubStep = 0x23;
                        break;
                }
                break;

            // Fight: DailyChallenge at 2 and 4 defers with 20 and 22, which onSceneLoaded shows as
            // nodes 63 and 65. FriendUI at 8 sets 9 but sets the status to E_IDOL, so no
            // onSceneLoaded follows from this call; ActiveTutorialScene only updates the tutorial
            // flags.
            case E_TUTORIAL_STEP.STEP_7_FIGHT:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "DailyChallenge")
                        {
                            this.mSubStep = 20;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 4:
                        if (ui_name == "DailyChallenge")
                        {
                            this.mSubStep = 0x16;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 8:
                        if (ui_name == "FriendUI")
                        {
                            this.mSubStep = 9;
                            this.mStatus = E_STATUS.E_IDOL;
                            this.ActiveTutorialScene();
                        }
                        return;
                }
                break;

            // Patrol: MapUI at 2 defers with 3, and onSceneLoaded then shows node 70. AreaUI at 4
            // defers with 5 unless 999 is the last record.
            case E_TUTORIAL_STEP.STEP_8_PATROL:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "MapUI")
                        {
                            this.mSubStep = 3;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 4:
                        if ((ui_name == "AreaUI") && !this.TutorialStepChk(999, false))
                        {
                            this.mSubStep = 5;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;
                }
                break;

            // Treasure: DailyChallenge at 2 defers with 3. onSceneLoaded then shows node 77 and
            // moves to 4, where TutorialChkTabButton waits for tab 2.
            case E_TUTORIAL_STEP.STEP_10_TREASURE:
                if (this.mSubStep != 2)
                {
                    break;
                }
                if (ui_name == "DailyChallenge")
                {
                    this.mSubStep = 3;
                    this.mStatus = E_STATUS.E_READY_OVER;
                    this.ActiveTutorialScene();
                }
                return;

            // The two mission-only stages share the sub-step-34 step of the finishing chain.
            case E_TUTORIAL_STEP.STEP_PREVENTHELP:
            case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                if (this.mSubStep != 0x22)
                {
                    break;
                }
                this.mStepTree[50].SetActiveRecursively(false);
                this.mStepTree[0x33].SetActiveRecursively(true);
                this.mSubStep = 0x23;
                break;

            // Any EquipUI report hides node 78 and sets sub-step 2, whatever the current sub-step,
            // so a report later in the sequence rewinds it to 2. TutorialChkInside then shows node
            // 79 at 2.
            case E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT:
                if (ui_name == "EquipUI")
                {
                    this.mStepTree[0x4e].SetActiveRecursively(false);
                    this.mSubStep = 2;
                }
                return;

            // Animal: RecruitUI at 2 swaps node 83 for 84 and keeps sub-step 2. FormingUI at 2
            // then swaps 84 for 85 and moves to 3, where TutorialAnimalTab continues. Other names
            // or sub-steps do nothing.
            case E_TUTORIAL_STEP.STEP_ANIMAL:
                if (!(ui_name == "RecruitUI") || (this.mSubStep != 2))
                {
                    if (ui_name == "FormingUI")
                    {
                        switch (this.mSubStep)
                        {
                            case 2:
                                this.mStepTree[0x54].SetActiveRecursively(false);
                                this.mStepTree[0x55].SetActiveRecursively(true);
                                this.mSubStep = 3;
                                break;
                        }
                    }
                    break;
                }
                this.mStepTree[0x53].SetActiveRecursively(false);
                this.mStepTree[0x54].SetActiveRecursively(true);
                this.mSubStep = 2;
                break;

            // Arena: DailyChallenge at 2 shows node 88 and moves to 3, where tab 1 in
            // TutorialChkTabButton hides it.
            case E_TUTORIAL_STEP.STEP_ARENA:
                if ((ui_name == "DailyChallenge") && (this.mSubStep == 2))
                {
                    this.mStepTree[0x58].SetActiveRecursively(true);
                    this.mSubStep = 3;
                }
                break;
        }
    }

    /// <summary>
    /// Reacts to UI inside a building or dialog, named by ui_name. Once past the flag and lock
    /// checks, ConstructionDlg hides node 52, and then a per-stage switch advances sub-steps much
    /// as TutorialChkActive does, recording each overlay with TutorialStepChk. Stage one and the
    /// building stage walk long ConstructionDlg sequences, and stage one ends here by handing over
    /// to the building stage.
    /// </summary>
    public void TutorialChkInside(string ui_name)
    {
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (this.mTutorialLock)
        {
            return;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "########  TutorialChkInside | UI : ", ui_name, " |  mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep }), null, false);
        }
        // Placed before the switch so that node 52, shown by TutorialTaskFinished, disappears at
        // any stage once the construction dialog reports.
        if (ui_name == "ConstructionDlg")
        {
            this.mStepTree[0x34].SetActiveRecursively(false);
        }
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_1_MISSION:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "ConstructionDlg")
                        {
                            // Reads the first quest entry's local position to line the arrow up
                            // with it; the entry must exist, or the position read fails.
                            GameObject obj2 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/ConstructionUI/Panel/Root/QuestFrame/Quest1");
                            Vector3 localPosition = obj2.transform.localPosition;
                            this.mStepTree[2].SetActiveRecursively(true);
                            this.TutorialStepChk(12, true);
                            // FindChild searches node 2's transform for its child named Arrow.
                            Transform transform = this.mStepTree[2].transform.FindChild("Arrow");
                            // num cancels in the next line: x = quest.x + (arrow.x - quest.x) +
                            // 180 = arrow.x + 180, y = quest.y - 15, z = 0. An arrow at x 100 with
                            // the quest at (40, 200) ends at (280, 185, 0).
                            float num = transform.localPosition.x - localPosition.x;
                            Vector3 vector2 = new Vector3((localPosition.x + num) + 180f, localPosition.y - 15f, 0f);
                            transform.localPosition = vector2;
                            this.mSubStep = 3;
                        }
                        break;

                    // Each ConstructionDlg report from 3 to 5 moves one sub-step and records the
                    // node it shows or hides: 13 for node 3, 0x83 (131) when node 3 is hidden, 14
                    // for node 4.
                    case 3:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[2].SetActiveRecursively(false);
                            this.mStepTree[3].SetActiveRecursively(true);
                            this.TutorialStepChk(13, true);
                            this.mSubStep = 4;
                        }
                        break;

                    case 4:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[3].SetActiveRecursively(false);
                            // Hides node 3 and records 131 without showing a new node; the next
                            // report at 5 shows node 4.
                            this.TutorialStepChk(0x83, true);
                            this.mSubStep = 5;
                        }
                        break;

                    case 5:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[4].SetActiveRecursively(true);
                            this.TutorialStepChk(14, true);
                            this.mSubStep = 6;
                        }
                        break;

                    // Sub-step 6 only moves to 7. TutorialChkInsideOnCloseDlg then shows node 5
                    // when building 600001 or 600007 closes, and does the same at 6 if node 4 is
                    // still active.
                    case 6:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mSubStep = 7;
                        }
                        return;

                    // QuestDlg at 9 shows node 6 and records 0x10 (16), the same number the
                    // finishing chain records when node 50 appears.
                    case 9:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[6].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 10;
                        }
                        break;

                    // QuestDlg at 10 hides node 6 and defers with 11. onSceneLoaded has no case
                    // for 11, so the next change comes from TutorialChkActive on AreaUI.
                    case 10:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[6].SetActiveRecursively(false);
                            this.mSubStep = 11;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    // FightCtrl at 12 defers; onSceneLoaded then hides node 7, records 171 and
                    // moves to 13. TutorialReturnForMission1 and TutorialCloseMsg2 make the same
                    // move directly.
                    case 12:
                        if (ui_name == "FightCtrl")
                        {
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    // Second ConstructionDlg run of stage one: 15 shows node 10 (record 110), 16
                    // swaps to node 11 (record 0x6f, 111), and 17 hands over to the building
                    // stage.
                    case 15:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[10].SetActiveRecursively(true);
                            this.TutorialStepChk(110, true);
                            this.mSubStep = 0x10;
                        }
                        break;

                    case 0x10:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[10].SetActiveRecursively(false);
                            this.mStepTree[11].SetActiveRecursively(true);
                            this.TutorialStepChk(0x6f, true);
                            this.mSubStep = 0x11;
                        }
                        break;

                    // Last ConstructionDlg report of stage one. It hands over to the building
                    // stage at sub-step 0, showing the loading indicator and enabling mCollider;
                    // the next ConstructionDlg report at building sub-step 0 turns both off.
                    // mCommonMgr must have been set by loadDefault.
                    case 0x11:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[11].SetActiveRecursively(false);
                            this.mTutorialStep = E_TUTORIAL_STEP.STEP_2_BUILDING;
                            this.mCommonMgr.ShowLoadingIndicator(true, false);
                            this.mCollider.enabled = true;
                            this.TutorialStepChk(0x15, true);
                            this.mSubStep = 0;
                        }
                        break;
                }
                break;

            // Building stage: ConstructionDlg reports step through 0, 50, 1, 2, 3 and 4, showing
            // node 13, hiding it, then showing node 14 (record 23); closing the building then
            // moves on to node 15. BuildingList at 6 shows node 16. Sub-steps 22 and 23 are the
            // mission-400002 path, which rejoins at 1.
            case E_TUTORIAL_STEP.STEP_2_BUILDING:
                switch (this.mSubStep)
                {
                    // Sub-steps 0 and 23 (0x17) both swap node 12 for 13, hide the loading
                    // indicator, disable mCollider and record 0x16 (22). 0 goes on to 50, while 23
                    // goes straight to 1.
                    case 0:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[12].SetActiveRecursively(false);
                            this.mStepTree[13].SetActiveRecursively(true);
                            this.mCommonMgr.ShowLoadingIndicator(false, false);
                            this.mCollider.enabled = false;
                            this.TutorialStepChk(0x16, true);
                            this.mSubStep = 50;
                        }
                        break;

                    case 50:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mSubStep = 1;
                        }
                        return;

                    case 1:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[13].SetActiveRecursively(false);
                            this.mSubStep = 2;
                        }
                        return;

                    case 2:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[14].SetActiveRecursively(true);
                            this.TutorialStepChk(0x17, true);
                            this.mSubStep = 3;
                        }
                        return;

                    case 3:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mSubStep = 4;
                        }
                        return;

                    // BuildingList at 6 shows node 16 and records 0x19 (25). TutorialBuildingIdChk
                    // later swaps it for node 17 when building 600007 reports at 7;
                    // TutorialSignClose and TutorialExitBuilding hide it.
                    case 6:
                        if (ui_name == "BuildingList")
                        {
                            this.mStepTree[0x10].SetActiveRecursively(true);
                            this.TutorialStepChk(0x19, true);
                            this.mSubStep = 7;
                        }
                        return;

                    case 9:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mSubStep = 10;
                        }
                        return;

                    case 0x16:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mSubStep = 0x17;
                        }
                        return;

                    case 0x17:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[12].SetActiveRecursively(false);
                            this.mStepTree[13].SetActiveRecursively(true);
                            this.mCommonMgr.ShowLoadingIndicator(false, false);
                            this.mCollider.enabled = false;
                            this.TutorialStepChk(0x16, true);
                            this.mSubStep = 1;
                        }
                        break;

                    // 6000 starts the access sequence: node 17 gives way to 18 and the sub-step
                    // becomes 6100. TutorialAccessClose, TutorialAccessCreate and
                    // TutorialGatherWarter then walk 6100, 6200, 6300 and back to 9.
                    case 6000:
                        if (ui_name == "ConstructionDlg")
                        {
                            this.mStepTree[0x11].SetActiveRecursively(false);
                            this.mStepTree[0x12].SetActiveRecursively(true);
                            this.mCommonMgr.ShowLoadingIndicator(false, false);
                            this.mCollider.enabled = false;
                            this.TutorialStepChk(0x16, true);
                            this.mSubStep = 6100;
                        }
                        break;
                }
                break;

            // Equip: EquipUI at 5 swaps node 25 for the shared node 48, records 0x14b (331) and
            // moves to 6. The EquipCraft sign close then shows node 49 and sets 33, and QuestDlg
            // at 33 shows node 50 and sets 34.
            case E_TUTORIAL_STEP.STEP_3_EQUIP:
                switch (this.mSubStep)
                {
                    case 5:
                        if (ui_name == "EquipUI")
                        {
                            this.mStepTree[0x19].SetActiveRecursively(false);
                            this.mStepTree[0x30].SetActiveRecursively(true);
                            this.TutorialStepChk(0x14b, true);
                            this.mSubStep = 6;
                        }
                        break;

                    // Sub-step 7 advances on any UI name.
                    case 7:
                        this.mSubStep = 8;
                        break;

                    case 0x21:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x31].SetActiveRecursively(false);
                            this.mStepTree[50].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 0x22;
                        }
                        break;
                }
                break;

            // Forming in-building reports: any name at 4 hides node 26 and sets 5, and FormingTab
            // at 5 shows node 28. RecruitUI at 6 and 7, then FormingUI at 88, 200 and 9, walk on
            // to the shared node 48 with sub-step 30. 200 and 300 are waypoints with no overlay:
            // successive FormingUI reports turn 300 into 200 and 200 into 9.
            case E_TUTORIAL_STEP.STEP_4_FORMING:
                switch (this.mSubStep)
                {
                    case 4:
                        this.mStepTree[0x1a].SetActiveRecursively(false);
                        this.mSubStep = 5;
                        break;

                    case 5:
                        if (ui_name == "FormingTab")
                        {
                            this.mStepTree[0x1c].SetActiveRecursively(true);
                            this.TutorialStepChk(0x2b, true);
                            this.mSubStep = 6;
                        }
                        break;

                    // RecruitUI at 6 with node 28 present hides it, records 431 and sets 7. The
                    // next RecruitUI report shows node 29 and sets 88 (0x58).
                    case 6:
                        if ((ui_name == "RecruitUI") && (this.mStepTree[0x1c].gameObject != null))
                        {
                            this.mStepTree[0x1c].SetActiveRecursively(false);
                            this.TutorialStepChk(431, true);
                            this.mSubStep = 7;
                        }
                        break;

                    case 7:
                        if (ui_name == "RecruitUI")
                        {
                            this.mStepTree[0x1d].SetActiveRecursively(true);
                            this.TutorialStepChk(0x2c, true);
                            this.mSubStep = 0x58;
                        }
                        break;

                    // 0x58 is 88. TutorialSafeChk can rewind this sub-step to 6 when called with
                    // true.
                    case 0x58:
                        if ((ui_name == "FormingUI") && (this.mStepTree[0x1d].gameObject != null))
                        {
                            this.mStepTree[0x1d].SetActiveRecursively(false);
                            this.mStepTree[30].SetActiveRecursively(true);
                            this.TutorialStepChk(0x2d, true);
                            this.mSubStep = 200;
                        }
                        break;

                    case 200:
                        if (ui_name == "FormingUI")
                        {
                            this.mSubStep = 9;
                        }
                        return;

                    case 300:
                        if (ui_name == "FormingUI")
                        {
                            this.mSubStep = 200;
                        }
                        return;

                    // Hides node 30, shows the shared node 48, records 0x1cb (459) and parks at 30
                    // until the FormingUI sign close shows node 49.
                    case 9:
                        if ((ui_name == "FormingUI") && (this.mStepTree[30].gameObject != null))
                        {
                            this.mStepTree[30].SetActiveRecursively(false);
                            this.mStepTree[0x30].SetActiveRecursively(true);
                            this.TutorialStepChk(0x1cb, true);
                            this.mSubStep = 30;
                        }
                        break;

                    // onSceneLoaded sets sub-step 144 at 14. RecruitUI here hides node 32, records
                    // 0x1d7 (471) and moves to 25.
                    case 144:
                        if ((ui_name == "RecruitUI") && (this.mStepTree[0x20].gameObject != null))
                        {
                            this.mStepTree[0x20].SetActiveRecursively(false);
                            this.TutorialStepChk(0x1d7, true);
                            this.mSubStep = 0x19;
                        }
                        break;

                    // RecruitUI at 25 shows node 33 with the recruit_info texture, records 0x30
                    // (48) and sets 26. onSceneLoaded repeats the same display for 26 without
                    // advancing.
                    case 0x19:
                        if (ui_name == "RecruitUI")
                        {
                            this.mStepTree[0x21].SetActiveRecursively(true);
                            GameObject obj3 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_8_RECRUIT_INFO_SUMMARY/Arrow/Texture");
                            CommonUITexture texture = obj3.GetComponent<CommonUITexture>();
                            texture.ChangeTutorialTexture("recruit_info");
                            this.TutorialStepChk(0x30, true);
                            this.mSubStep = 0x1a;
                        }
                        break;

                    // QuestDlg at 33 starts the finishing chain for forming.
                    case 0x21:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x31].SetActiveRecursively(false);
                            this.mStepTree[50].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 0x22;
                        }
                        break;
                }
                break;

            // Crafting in-building reports: any name at 3 gives 4, and NinjutsuUI at 4 shows node
            // 38 (record 52). CompoundUI at 9 and 10 leads to node 41. NinjutsuUI at 14 shows the
            // shared node 48 and sets craft lock 1. The select and strengthen screens at 19 and 20
            // finish the upgrade half with craft lock 2.
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                switch (this.mSubStep)
                {
                    case 3:
                        this.mSubStep = 4;
                        break;

                    case 4:
                        if (ui_name == "NinjutsuUI")
                        {
                            this.mStepTree[0x26].SetActiveRecursively(true);
                            this.TutorialStepChk(0x34, true);
                            this.mSubStep = 6;
                        }
                        break;

                    case 6:
                        if (ui_name == "NinjutsuUI")
                        {
                            this.mStepTree[0x26].SetActiveRecursively(false);
                            this.mSubStep = 7;
                        }
                        return;

                    // Unless 999 is the last record, hides node 40 and moves to 10. 0x21d (541) is
                    // recorded in both cases.
                    case 9:
                        if (ui_name == "CompoundUI")
                        {
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[40].SetActiveRecursively(false);
                                this.mSubStep = 10;
                            }
                            this.TutorialStepChk(0x21d, true);
                        }
                        break;

                    case 10:
                        if (ui_name == "CompoundUI")
                        {
                            this.mStepTree[0x29].SetActiveRecursively(true);
                            this.TutorialStepChk(0x37, true);
                            this.mSubStep = 11;
                        }
                        break;

                    // NinjutsuUI at 14 ends the first crafting half: node 43 off, shared node 48
                    // on, craft lock 1, record 0x23b (571), and sub-step 15 for the EquipCraft
                    // sign close.
                    case 14:
                        if (ui_name == "NinjutsuUI")
                        {
                            Utility.DebugLogWarning("STEP_5_7_CRAFT_GUIDE", null, false);
                            this.mStepTree[0x2b].SetActiveRecursively(false);
                            this.mStepTree[0x30].SetActiveRecursively(true);
                            PlayerPrefs.SetInt("NV_PLAYER_CRAFT_LOCK", 1);
                            this.TutorialStepChk(0x23b, true);
                            this.mSubStep = 15;
                        }
                        break;

                    // Select, then strengthen: 19 swaps node 45 for 46 (record 510), and 20 hides
                    // 46, sets craft lock 2, records 0x13ed (5101) and sets 21 for
                    // TutorialStrength().
                    case 0x13:
                        if (ui_name == "NinjutsuUI_Select")
                        {
                            this.mStepTree[0x2d].SetActiveRecursively(false);
                            this.mStepTree[0x2e].SetActiveRecursively(true);
                            this.TutorialStepChk(510, true);
                            this.mSubStep = 20;
                        }
                        break;

                    case 20:
                        if (ui_name == "NinjutsuUI_Strengthen")
                        {
                            this.mStepTree[0x2e].SetActiveRecursively(false);
                            PlayerPrefs.SetInt("NV_PLAYER_CRAFT_LOCK", 2);
                            this.TutorialStepChk(0x13ed, true);
                            this.mSubStep = 0x15;
                        }
                        break;

                    // 0x20 is 32, reached from TutorialChkActive at 31. NinjutsuUI sends it back
                    // to 14 without changing any overlay.
                    case 0x20:
                        if (ui_name == "NinjutsuUI")
                        {
                            this.mSubStep = 14;
                        }
                        return;

                    // QuestDlg at 33 and at 41 both hand node 49 over to 50 and record 16, but
                    // they continue different chains: 34 for the first crafting half, 42 for the
                    // upgrade half.
                    case 0x21:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x31].SetActiveRecursively(false);
                            this.mStepTree[50].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 0x22;
                        }
                        break;

                    case 0x29:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x31].SetActiveRecursively(false);
                            this.mStepTree[50].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 0x2a;
                        }
                        break;
                }
                break;

            // Lineage in-building reports: any name at 0 gives 1, ready for the close-dialog
            // pointer, and FormingTab at 2 defers with 3. RecruitUI at 33 and 4 leads to node 56
            // at 55. LineageUI1 and LineageUI2 at 8 and 9 reach node 61 at 70, where
            // TutorialInherit continues.
            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                switch (this.mSubStep)
                {
                    case 0:
                        this.mSubStep = 1;
                        break;

                    case 2:
                        if (ui_name == "FormingTab")
                        {
                            this.mSubStep = 3;
                            this.mStatus = E_STATUS.E_READY_OVER;
                            this.ActiveTutorialScene();
                        }
                        return;

                    case 0x21:
                        if ((ui_name == "RecruitUI") && (this.mStepTree[0x37].gameObject != null))
                        {
                            this.mStepTree[0x37].SetActiveRecursively(false);
                            this.TutorialStepChk(0x26d, true);
                            this.mSubStep = 4;
                        }
                        break;

                    case 4:
                        if (ui_name == "RecruitUI")
                        {
                            this.mStepTree[0x38].SetActiveRecursively(true);
                            this.TutorialStepChk(63, true);
                            this.mSubStep = 0x37;
                        }
                        break;

                    // LineageUI1 at 8 and LineageUI2 at 9 each need their current node to exist.
                    // Sub-step 9 records 661, the same value the mission marker for lineage uses
                    // under a different key.
                    case 8:
                        if ((ui_name == "LineageUI1") && (this.mStepTree[0x3a].gameObject != null))
                        {
                            this.mStepTree[0x3a].SetActiveRecursively(false);
                            this.mStepTree[0x3b].SetActiveRecursively(true);
                            this.TutorialStepChk(66, true);
                            this.mSubStep = 9;
                        }
                        break;

                    case 9:
                        if ((ui_name == "LineageUI2") && (this.mStepTree[0x3b].gameObject != null))
                        {
                            this.mStepTree[0x3b].SetActiveRecursively(false);
                            this.mStepTree[0x3d].SetActiveRecursively(true);
                            this.TutorialStepChk(661, true);
                            this.mSubStep = 70;
                        }
                        break;

                    // 0x3c is 60, set by the FormingUI sign close after lineage reaches 30.
                    case 0x3c:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x31].SetActiveRecursively(false);
                            this.mStepTree[50].SetActiveRecursively(true);
                            this.TutorialStepChk(0x10, true);
                            this.mSubStep = 0x22;
                        }
                        break;
                }
                break;

            // Fight: ApplyFriend at 3 hides node 64 and sets 4. Friend at 6 shows node 67 aimed at
            // the main menu view, records 74 and sets 7.
            case E_TUTORIAL_STEP.STEP_7_FIGHT:
                switch (this.mSubStep)
                {
                    case 3:
                        if (ui_name == "ApplyFriend")
                        {
                            this.mStepTree[0x40].SetActiveRecursively(false);
                            this.mSubStep = 4;
                        }
                        break;

                    case 6:
                        if (ui_name == "Friend")
                        {
                            this.mStepTree[0x43].SetActiveRecursively(true);
                            this.TutorialStepChk(74, true);
                            GameObject obj4 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_7_FIGHT/STEP_7_4_TO_FRIEND_LIST/Collider1");
                            GameObject obj5 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message3 = obj4.GetComponent<NvTutorialMessage>();
                            message3.target = obj5;
                            this.mSubStep = 7;
                        }
                        break;
                }
                break;

            // Patrol: AreaUI at 6 swaps node 71 for 72, enables the quest flag, records 831 and
            // sets 7, where TutorialPatrol waits for "start". TutorialCloseMsg2 makes the same
            // move at 6 but does not show node 72.
            case E_TUTORIAL_STEP.STEP_8_PATROL:
                if ((this.mSubStep == 6) && (ui_name == "AreaUI"))
                {
                    this.mStepTree[0x47].SetActiveRecursively(false);
                    this.mStepTree[0x48].SetActiveRecursively(true);
                    PlayerPrefs.SetInt("NV_PLAYER_QUEST_ENABLE", 1);
                    this.TutorialStepChk(831, true);
                    this.mSubStep = 7;
                }
                break;

            // Daily mission: QuestDlg at 2 swaps node 74 for 75 and records 92. QuestDlg at 3
            // hides 75, records 921 and ends the tutorial by clearing TUTORIAL_FLAG and unlocking
            // every gated feature. TutorialSignSingleClose can finish the same way.
            case E_TUTORIAL_STEP.STEP_9_DAILYMISSION:
                switch (this.mSubStep)
                {
                    case 2:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x4a].SetActiveRecursively(false);
                            this.mStepTree[0x4b].SetActiveRecursively(true);
                            this.TutorialStepChk(92, true);
                            this.mSubStep = 3;
                        }
                        return;

                    case 3:
                        if (ui_name == "QuestDlg")
                        {
                            this.mStepTree[0x4b].SetActiveRecursively(false);
                            this.TutorialStepChk(0x399, true);
                            this.mSubStep = 4;
                            NvTutorialManager.TUTORIAL_FLAG = false;
                            this.UnLockRecord();
                        }
                        return;
                }
                break;

            // Mission-only stages: QuestDlg at 33, which the close-dialog handler set, hands node
            // 49 over to 50 and sets 34.
            case E_TUTORIAL_STEP.STEP_PREVENTHELP:
            case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                if (this.mSubStep != 0x21)
                {
                    break;
                }
                if (ui_name == "QuestDlg")
                {
                    this.mStepTree[0x31].SetActiveRecursively(false);
                    this.mStepTree[50].SetActiveRecursively(true);
                    this.TutorialStepChk(0x10, true);
                    this.mSubStep = 0x22;
                }
                return;

            // Strengthen: EquipUI at 2 shows node 79 and sets 3, where TutorialStrength(subStep)
            // takes over.
            case E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT:
                if (ui_name == "EquipUI")
                {
                    if (this.mSubStep == 2)
                    {
                        this.mStepTree[0x4f].SetActiveRecursively(true);
                        this.mSubStep = 3;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Handles a tab click by index. Crafting at 12 with tab 1 hides node 38 and sets 13. Treasure
    /// at 4 with tab 2 hides node 77, records 1021 and sets 5. Arena at 3 with tab 1 hides node 88
    /// and sets 4. Any other combination does nothing.
    /// </summary>
    public void TutorialChkTabButton(int index)
    {
        Utility.DebugLogWarning("TutorialChkTabButtonMMMMMMMMMMMMMMMMM" + index, null, false);
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return;
        }
        if (this.mTutorialLock)
        {
            return;
        }
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog(string.Concat(new object[] { "########  TutorialChkTabButton  mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep }), null, false);
        }
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                if (this.mSubStep != 12)
                {
                    break;
                }
                if (index == 1)
                {
                    this.mStepTree[0x26].SetActiveRecursively(false);
                    this.mSubStep = 13;
                }
                break;

            case E_TUTORIAL_STEP.STEP_10_TREASURE:
                if (this.mSubStep != 4)
                {
                    break;
                }
                if (index == 2)
                {
                    this.mStepTree[0x4d].SetActiveRecursively(false);
                    this.TutorialStepChk(0x3fd, true);
                    this.mSubStep = 5;
                }
                break;

            case E_TUTORIAL_STEP.STEP_ARENA:
                if (this.mSubStep != 3)
                {
                    break;
                }
                if (index == 1)
                {
                    this.mStepTree[0x58].SetActiveRecursively(false);
                    this.mSubStep = 4;
                }
                break;
        }
    }

    /// <summary>
    /// Handles a building dialog closing, enabling buttons by level first on every call. If the
    /// tutorial is off or locked, or the building is anything other than 600001 or 600007, it only
    /// sets TUTORIAL_MAINHOUSE_CLOSED. Otherwise it shows the current stage's first pointer,
    /// usually aiming its collider at the main menu view and changing the portrait texture.
    /// </summary>
    public void TutorialChkInsideOnCloseDlg(int building_id)
    {
        Utility.DebugLogWarning("TutorialChkInsideOnCloseDlg" + building_id, null, false);
        this.TutorialEnableBtn();
        if (!NvTutorialManager.TUTORIAL_FLAG || this.mTutorialLock)
        {
            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
        }
        else
        {
            if (NvTutorialManager.DEBUG_FLAG)
            {
                Utility.DebugLog(string.Concat(new object[] { "########  TutorialChkInsideOnCloseDlg  mTutorialStep : ", this.mTutorialStep, " | mSubStep : ", this.mSubStep, " | building_id : ", building_id }), null, false);
            }
            // Only these two building ids can advance a stage here.
            if ((building_id != 600001) && (building_id != 600007))
            {
                NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
            }
            else
            {
                if (this.mMainMenuView == null)
                {
                    GameObject obj2 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                    this.mMainMenuView = obj2.GetComponent<NvMainMenuSceneUIView>();
                }
                switch (this.mTutorialStep)
                {
                    case E_TUTORIAL_STEP.STEP_1_MISSION:
                        switch (this.mSubStep)
                        {
                            case 6:
                                // At 6 the advance needs node 4 itself to be active; at 7, which
                                // ConstructionDlg set, it happens unconditionally.
                                if (this.mStepTree[4].active)
                                {
                                    this.mStepTree[4].SetActiveRecursively(false);
                                    this.mStepTree[5].SetActiveRecursively(true);
                                    this.TutorialStepChk(15, true);
                                    this.mSubStep = 8;
                                }
                                break;

                            case 7:
                                this.mStepTree[4].SetActiveRecursively(false);
                                this.mStepTree[5].SetActiveRecursively(true);
                                this.TutorialStepChk(15, true);
                                this.mSubStep = 8;
                                break;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_2_BUILDING:
                        switch (this.mSubStep)
                        {
                            case 3:
                                // Sub-step 3 advances only while 0x17 (23), written when node 14
                                // appeared, is still the last record; a sign close that wrote 999
                                // in between blocks it. Sub-step 4 makes the same change
                                // unconditionally.
                                if (this.TutorialStepChk(0x17, false))
                                {
                                    this.mStepTree[14].SetActiveRecursively(false);
                                    this.mStepTree[15].SetActiveRecursively(true);
                                    GameObject obj3 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_4_BUILD_MINE/Collider1");
                                    GameObject obj4 = GameObject.Find("Main Scene/SpawnRoot/SpawnPoint6/Collider");
                                    NvTutorialMessage message = obj3.GetComponent<NvTutorialMessage>();
                                    message.target = obj4;
                                    this.TutorialStepChk(0x18, true);
                                    this.mSubStep = 5;
                                }
                                break;

                            case 4:
                            {
                                this.mStepTree[14].SetActiveRecursively(false);
                                this.mStepTree[15].SetActiveRecursively(true);
                                GameObject obj5 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_4_BUILD_MINE/Collider1");
                                GameObject obj6 = GameObject.Find("Main Scene/SpawnRoot/SpawnPoint6/Collider");
                                NvTutorialMessage message2 = obj5.GetComponent<NvTutorialMessage>();
                                message2.target = obj6;
                                this.TutorialStepChk(0x18, true);
                                this.mSubStep = 5;
                                break;
                            }
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_3_EQUIP:
                        // The equip pointer waits for gate 2, which mission 400017 opens.
                        if ((this.mSubStep == 0) && this.mMissionLock[2])
                        {
                            this.mStepTree[0x17].SetActiveRecursively(true);
                            this.TutorialStepChk(0x1f, true);
                            GameObject obj7 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_3_EQUIP/STEP_3_1_TO_EQUIP/Collider1");
                            GameObject obj8 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message3 = obj7.GetComponent<NvTutorialMessage>();
                            message3.target = obj8;
                            GameObject obj9 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_3_EQUIP/STEP_3_1_TO_EQUIP/Texture");
                            CommonUITexture texture = obj9.GetComponent<CommonUITexture>();
                            texture.ChangePortraitTexture("man2");
                            this.mSubStep = 1;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_4_FORMING:
                        switch (this.mSubStep)
                        {
                            // Forming starts at 0 (mission 400011) or 11 (mission 400019). Both
                            // enable building button 2 and aim the pointer at the main menu view,
                            // showing node 26 with record 41, or node 31 with record 46.
                            case 0:
                            {
                                this.mStepTree[0x1a].SetActiveRecursively(true);
                                this.TutorialStepChk(0x29, true);
                                GameObject target = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_1_TO_BAR/Collider1");
                                GameObject obj11 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                                NvMainMenuSceneUIView view = obj11.GetComponent<NvMainMenuSceneUIView>();
                                view.EnableBuildingRelatedBtn(2);
                                NvTutorialMessage message4 = target.GetComponent<NvTutorialMessage>();
                                message4.target = obj11;
                                GameObject obj12 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_1_TO_BAR/Texture");
                                CommonUITexture texture2 = obj12.GetComponent<CommonUITexture>();
                                texture2.ChangePortraitTexture("woman3");
                                this.mSubStep = 1;
                                break;
                            }
                            case 11:
                            {
                                this.mStepTree[0x1f].SetActiveRecursively(true);
                                this.TutorialStepChk(0x2e, true);
                                GameObject obj13 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_6_TO_BAR/Collider1");
                                GameObject obj14 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                                NvMainMenuSceneUIView view2 = obj14.GetComponent<NvMainMenuSceneUIView>();
                                view2.EnableBuildingRelatedBtn(2);
                                NvTutorialMessage message5 = obj13.GetComponent<NvTutorialMessage>();
                                message5.target = obj14;
                                GameObject obj15 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_6_TO_BAR/Texture");
                                CommonUITexture texture3 = obj15.GetComponent<CommonUITexture>();
                                texture3.ChangePortraitTexture("woman3");
                                this.mSubStep = 12;
                                break;
                            }
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_5_CRAFT:
                        switch (this.mSubStep)
                        {
                            // Crafting's first half sets sub-step 4 before node 37 appears, so the
                            // next step is NinjutsuUI in TutorialChkInside at 4.
                            case 0:
                            {
                                this.mSubStep = 4;
                                this.mStepTree[0x25].SetActiveRecursively(true);
                                this.TutorialStepChk(0x33, true);
                                GameObject obj16 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_1_TO_CRAFT/Collider1");
                                GameObject obj17 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                                NvTutorialMessage message6 = obj16.GetComponent<NvTutorialMessage>();
                                message6.target = obj17;
                                GameObject obj18 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_1_TO_CRAFT/Texture");
                                CommonUITexture texture4 = obj18.GetComponent<CommonUITexture>();
                                texture4.ChangePortraitTexture("man1");
                                break;
                            }
                            // Crafting at 10 waits for gate 4.
                            case 10:
                                if (this.mMissionLock[4])
                                {
                                    this.mStepTree[0x29].SetActiveRecursively(true);
                                    this.TutorialStepChk(0x37, true);
                                    GameObject obj19 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_5_TO_CRAFT/Collider1");
                                    GameObject obj20 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                                    NvTutorialMessage message7 = obj19.GetComponent<NvTutorialMessage>();
                                    message7.target = obj20;
                                    this.mSubStep = 11;
                                }
                                break;

                            // Upgrade half (mission 400008): node 44, record 58, and the craft
                            // upgrade flag is set to 1 here.
                            case 0x10:
                            {
                                this.mSubStep = 0x11;
                                this.mStepTree[0x2c].SetActiveRecursively(true);
                                this.TutorialStepChk(0x3a, true);
                                GameObject obj21 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_8_TO_CRAFT/Collider1");
                                GameObject obj22 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                                NvTutorialMessage message8 = obj21.GetComponent<NvTutorialMessage>();
                                message8.target = obj22;
                                GameObject obj23 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_5_CRAFT/STEP_5_8_TO_CRAFT/Texture");
                                CommonUITexture texture5 = obj23.GetComponent<CommonUITexture>();
                                texture5.ChangePortraitTexture("man1");
                                PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 1);
                                break;
                            }
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                        // The lineage pointer needs sub-step 1, set by TutorialChkInside at 0, and
                        // gate 5.
                        if ((this.mSubStep == 1) && this.mMissionLock[5])
                        {
                            this.mStepTree[0x36].SetActiveRecursively(true);
                            this.TutorialStepChk(0x3d, true);
                            GameObject obj24 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_6_LINEAGE/STEP_6_1_TO_BAR/Collider1");
                            GameObject obj25 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message9 = obj24.GetComponent<NvTutorialMessage>();
                            message9.target = obj25;
                            GameObject obj26 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_6_LINEAGE/STEP_6_1_TO_BAR/Texture");
                            CommonUITexture texture6 = obj26.GetComponent<CommonUITexture>();
                            texture6.ChangePortraitTexture("woman3");
                            this.mSubStep = 2;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_7_FIGHT:
                        // Fight waits for gate 6. It enables building button 3 and calls
                        // checkLocalFileStatus with the arena key and true, ignoring the result.
                        if ((this.mSubStep == 0) && this.mMissionLock[6])
                        {
                            this.mMainMenuView.EnableBuildingRelatedBtn(3);
                            this.CurrentPlayer.checkLocalFileStatus("NV_PLAYER_ARENA_OPENED", true);
                            this.mStepTree[0x3e].SetActiveRecursively(true);
                            this.TutorialStepChk(0x47, true);
                            GameObject obj27 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_7_FIGHT/STEP_7_1_TO_ARENA/Collider1");
                            GameObject obj28 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message10 = obj27.GetComponent<NvTutorialMessage>();
                            message10.target = obj28;
                            GameObject obj29 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_7_FIGHT/STEP_7_1_TO_ARENA/Texture");
                            CommonUITexture texture7 = obj29.GetComponent<CommonUITexture>();
                            texture7.ChangePortraitTexture("man3");
                            this.mSubStep = 1;
                        }
                        break;

                    // Patrol shows node 69, records 0x51 (81) and sets 1.
                    case E_TUTORIAL_STEP.STEP_8_PATROL:
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x45].SetActiveRecursively(true);
                            this.TutorialStepChk(0x51, true);
                            GameObject obj30 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_8_PATROL/STEP_8_1_TO_WORLD/Collider1");
                            GameObject obj31 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message11 = obj30.GetComponent<NvTutorialMessage>();
                            message11.target = obj31;
                            GameObject obj32 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_8_PATROL/STEP_8_1_TO_WORLD/Texture");
                            CommonUITexture texture8 = obj32.GetComponent<CommonUITexture>();
                            texture8.ChangePortraitTexture("woman1");
                            this.mSubStep = 1;
                        }
                        break;

                    // Daily mission shows node 74, records 91 and sets 1; QuestDlg at 2 continues
                    // in TutorialChkInside.
                    case E_TUTORIAL_STEP.STEP_9_DAILYMISSION:
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x4a].SetActiveRecursively(true);
                            this.TutorialStepChk(91, true);
                            GameObject obj33 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_9_DAILYMISSION/STEP_9_1_TO_MISSION/Texture");
                            CommonUITexture texture9 = obj33.GetComponent<CommonUITexture>();
                            texture9.ChangePortraitTexture("woman1");
                            GameObject obj34 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_9_DAILYMISSION/STEP_9_1_TO_MISSION/Collider1");
                            GameObject obj35 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message12 = obj34.GetComponent<NvTutorialMessage>();
                            message12.target = obj35;
                            this.mSubStep = 1;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_10_TREASURE:
                        // Treasure shows node 76, enables the quest flag, records 101 and sets 1.
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x4c].SetActiveRecursively(true);
                            PlayerPrefs.SetInt("NV_PLAYER_QUEST_ENABLE", 1);
                            this.TutorialStepChk(101, true);
                            GameObject obj36 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_10_TREASURE/STEP_10_1_TO_CHALLENGE/Texture");
                            CommonUITexture texture10 = obj36.GetComponent<CommonUITexture>();
                            texture10.ChangePortraitTexture("man3");
                            GameObject obj37 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_10_TREASURE/STEP_10_1_TO_CHALLENGE/Collider1");
                            GameObject obj38 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message13 = obj37.GetComponent<NvTutorialMessage>();
                            message13.target = obj38;
                            this.mSubStep = 1;
                        }
                        break;

                    // The mission-only stages skip straight to node 49 and sub-step 33.
                    case E_TUTORIAL_STEP.STEP_PREVENTHELP:
                    case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x31].SetActiveRecursively(true);
                            this.mSubStep = 0x21;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT:
                        // Strengthen shows node 78 without recording a step number.
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x4e].SetActiveRecursively(true);
                            GameObject obj39 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_11_STRENGTHEQUIPMENT/STEP_11_1_CLICK_EQUIPMENT/Texture");
                            CommonUITexture texture11 = obj39.GetComponent<CommonUITexture>();
                            texture11.ChangePortraitTexture("man2");
                            this.mSubStep = 1;
                        }
                        break;

                    // Arena (node 87) and animal (node 83) each show their first pointer and set 1
                    // without recording a step number.
                    case E_TUTORIAL_STEP.STEP_ARENA:
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x57].SetActiveRecursively(true);
                            GameObject obj40 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_13_ARENA/STEP_13_1_CLICK_ARENA/Collider1");
                            GameObject obj41 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message14 = obj40.GetComponent<NvTutorialMessage>();
                            message14.target = obj41;
                            GameObject obj42 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_13_ARENA/STEP_13_1_CLICK_ARENA/Texture");
                            CommonUITexture texture12 = obj42.GetComponent<CommonUITexture>();
                            texture12.ChangePortraitTexture("man3");
                            this.mSubStep = 1;
                        }
                        break;

                    case E_TUTORIAL_STEP.STEP_ANIMAL:
                        if (this.mSubStep == 0)
                        {
                            this.mStepTree[0x53].SetActiveRecursively(true);
                            GameObject obj43 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_12_Animal/STEP_12_1_CLICK_TEAM/Collider1");
                            GameObject obj44 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message15 = obj43.GetComponent<NvTutorialMessage>();
                            message15.target = obj44;
                            GameObject obj45 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_12_Animal/STEP_12_1_CLICK_TEAM/Texture");
                            CommonUITexture texture13 = obj45.GetComponent<CommonUITexture>();
                            texture13.ChangePortraitTexture("woman3");
                            this.mSubStep = 1;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Moves the main camera's parent to a fixed position; with no parent, nothing moves.
    /// TutorialTaskFinished calls it before node 52 appears.
    /// </summary>
    private void CameraToInit()
    {
        Transform parent = Camera.mainCamera.transform.parent;
        if (parent != null)
        {
            parent.localPosition = new Vector3(-27.2f, 10.60013f, -72.29f);
        }
    }

    /// <summary>
    /// Closes patrol overlays 72, 70, 71 and 48 and parks the sub-step, but only while patrol is
    /// the current stage.
    /// </summary>
    public void ClosePatrolTutorial()
    {
        if (this.mStep == E_TUTORIAL_STEP.STEP_8_PATROL)
        {
            this.mStepTree[0x48].SetActiveRecursively(false);
            this.mStepTree[70].SetActiveRecursively(false);
            this.mStepTree[0x47].SetActiveRecursively(false);
            this.mStepTree[0x30].SetActiveRecursively(false);
            // Parking stops later handlers from matching any patrol sub-step.
            this.mSubStep = this.mLeaveCurTutorial;
        }
    }

    /// <summary>
    /// Closes animal overlays 85, 84, 86 and 48 and parks the sub-step, but only while the animal
    /// stage is current.
    /// </summary>
    public void CloseAnimalTutorial()
    {
        if (this.mStep == E_TUTORIAL_STEP.STEP_ANIMAL)
        {
            this.mStepTree[0x55].SetActiveRecursively(false);
            this.mStepTree[0x54].SetActiveRecursively(false);
            this.mStepTree[0x56].SetActiveRecursively(false);
            this.mStepTree[0x30].SetActiveRecursively(false);
            this.mSubStep = this.mLeaveCurTutorial;
        }
    }

    /// <summary>
    /// True only when the tutorial is on, unlocked and in stage one, at any sub-step.
    /// </summary>
    public bool TutorialChkinFightCtrl()
    {
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return false;
        }
        if (this.mTutorialLock)
        {
            return false;
        }
        return (this.mTutorialStep == E_TUTORIAL_STEP.STEP_1_MISSION);
    }

    /// <summary>
    /// True only when checkLocalFileStatus(name, false) returns false, the tutorial is unlocked and
    /// TUTORIAL_FLAG is set; if any of these fails, the result is false.
    /// </summary>
    public bool TutorialTabButtonEnableChk(string name)
    {
        bool flag = false;
        if (this.CurrentPlayer.checkLocalFileStatus(name, false))
        {
            flag = false;
        }
        else
        {
            flag = true;
        }
        if (this.mTutorialLock)
        {
            flag = false;
        }
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// Reads or writes the single mission marker under TUTORIAL_STEP_MISSION. With isSet false it
    /// returns whether the stored value equals step_num; if the key is missing, it stores 0 and
    /// returns false, even when step_num is 0. With isSet true it stores step_num, saves and
    /// returns false.
    /// </summary>
    public bool TutorialStepStore(int step_num, bool isSet)
    {
        bool flag = false;
        if (!isSet)
        {
            if (PlayerPrefs.HasKey("TUTORIAL_STEP_MISSION"))
            {
                if (PlayerPrefs.GetInt("TUTORIAL_STEP_MISSION") == step_num)
                {
                    flag = true;
                    return flag;
                }
                flag = false;
                return flag;
            }
            // Creating the key with 0 means the next read finds it, and saving right away keeps it
            // across restarts.
            PlayerPrefs.SetInt("TUTORIAL_STEP_MISSION", 0);
            PlayerPrefs.Save();
            return flag;
        }
        if (isSet)
        {
            PlayerPrefs.SetInt("TUTORIAL_STEP_MISSION", step_num);
            PlayerPrefs.Save();
        }
        return flag;
    }

    /// <summary>
    /// Same read-or-write scheme as TutorialStepStore, for NV_PLAYER_TUTORIAL_STEP, the number of
    /// the last overlay shown. Each write replaces the previous value, so a check for 999, which
    /// TutorialSignClose writes, is true only if no overlay was recorded after the sign closed.
    /// Recording 56, closing a sign (999) and then checking TutorialStepChk(999, false) gives true;
    /// recording 57 makes it false again.
    /// </summary>
    public bool TutorialStepChk(int step_num, bool isSet)
    {
        bool flag = false;
        if (NvTutorialManager.DEBUG_FLAG && isSet)
        {
            Utility.DebugLogWarning("@@@@@@#####     TUTORIAL_STEP : " + PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP"), null, false);
        }
        if (!isSet)
        {
            if (PlayerPrefs.HasKey("NV_PLAYER_TUTORIAL_STEP"))
            {
                if (PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP") == step_num)
                {
                    flag = true;
                    return flag;
                }
                flag = false;
                return flag;
            }
            PlayerPrefs.SetInt("NV_PLAYER_TUTORIAL_STEP", 0);
            PlayerPrefs.Save();
            return flag;
        }
        if (isSet)
        {
            PlayerPrefs.SetInt("NV_PLAYER_TUTORIAL_STEP", step_num);
            PlayerPrefs.Save();
        }
        return flag;
    }

    /// <summary>
    /// Decides at scene load whether stage one must restart, but only when no stage is active.
    /// Players at main quest 400005 (0x61a85) or above get craft sell and upgrade unlocked. Then,
    /// for any main quest other than 0 and 400001, a recorded overlay number of 10 to 13 restarts
    /// stage one at sub-step 0.
    /// </summary>
    public void TutorialStepRecordChk()
    {
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_0_NULL)
        {
            if (NvTutorialManager.DEBUG_FLAG)
            {
                Utility.DebugLogWarning("#####    tutorial step : " + PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP") + " | conf_main_quest : " + this.CurrentPlayer.main_quest_id, null, false);
            }
            // num starts as the recorded overlay number, which GetInt returns as 0 when the key is
            // missing.
            int num = PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP");
            if (this.CurrentPlayer.main_quest_id >= 0x61a85)
            {
                PlayerPrefs.SetInt("NV_PLAYER_CRAFT_SELL_ENABLE", 1);
                PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 1);
            }
            // 0 and 400001 are excluded, so a player with no main quest or on the first one is not
            // restarted here.
            if ((this.CurrentPlayer.main_quest_id != 0) && (this.CurrentPlayer.main_quest_id != 0x61a81))
            {
                // For each main quest, a recorded number from the matching stage is replaced by
                // another number. The ranges line up with what each stage records, for example
                // 400005 with crafting's 50 to 57 and 571, and 400020 with patrol's 81 to 83 and
                // 831. The replacement stays in num and is not written back.
                switch (this.CurrentPlayer.main_quest_id)
                {
                    case 400002:
                        if ((num >= 21) && (num <= 26))
                        {
                            num = 50;
                        }
                        break;

                    case 400005:
                        if (((num >= 50) && (num <= 57)) || (num == 571))
                        {
                            num = 58;
                        }
                        break;

                    case 400008:
                        if ((num == 58) || (num == 59) || (num == 510) || (num == 5101))
                        {
                            num = 41;
                        }
                        break;

                    case 400011:
                        if (((num >= 41) && (num <= 45)) || (num == 451))
                        {
                            num = 61;
                        }
                        break;

                    case 400016:
                        if (((num >= 61) && (num <= 66)) || (num == 661))
                        {
                            num = 31;
                        }
                        break;

                    case 400018:
                        if (((num >= 31) && (num <= 33)) || (num == 331))
                        {
                            num = 46;
                        }
                        break;

                    case 400019:
                        if (((num >= 46) && (num <= 49)) || ((num >= 490) && (num <= 499)))
                        {
                            num = 81;
                        }
                        break;

                    case 400020:
                        if (((num >= 81) && (num <= 83)) || (num == 831))
                        {
                            num = 101;
                        }
                        break;

                    case 400102:
                        if ((num == 101) || (num == 102) || (num == 1021))
                        {
                            num = 91;
                        }
                        break;
                }
                // Main quest 400002 with a recorded 12 falls outside 21 to 26, stays 12 and
                // restarts stage one; a recorded 22 becomes 50 and does not.
                if ((num >= 10) && (num <= 13))
                {
                    this.mTutorialStep = E_TUTORIAL_STEP.STEP_1_MISSION;
                    this.mSubStep = 0;
                }
            }
        }
    }

    /// <summary>
    /// Clears TUTORIAL_LOADED, ends the tutorial and unlocks features if the level has reached
    /// mTutorialEndLevel, then sets TUTORIAL_LOADED true in both branches. Callers set mStatus
    /// first, so the overlay work happens in onSceneLoaded on the next Update.
    /// </summary>
    public void ActiveTutorialScene()
    {
        if (NvTutorialManager.DEBUG_FLAG)
        {
            Utility.DebugLog("########    ActiveTutorialScene", null, false);
        }
        NvTutorialManager.TUTORIAL_LOADED = false;
        if (this.CurrentPlayer.level >= NvTutorialManager.mTutorialEndLevel)
        {
            NvTutorialManager.TUTORIAL_FLAG = false;
            this.UnLockRecord();
        }
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            NvTutorialManager.TUTORIAL_LOADED = true;
        }
        else
        {
            NvTutorialManager.TUTORIAL_LOADED = true;
        }
    }

    /// <summary>
    /// Lighter version of the tail of onSceneLoaded: with the tutorial on, it marks the main house
    /// closed and the tutorial loaded without touching any stage.
    /// </summary>
    private void onSceneLoadedLite(string name)
    {
        if (NvTutorialManager.TUTORIAL_FLAG)
        {
            if (!NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED)
            {
                NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
            }
            NvTutorialManager.TUTORIAL_LOADED = true;
        }
    }

    /// <summary>
    /// Polls every 0.03 s until the main menu view exists, then builds stage one's opening: node 0
    /// with the woman1 portrait aimed at the main menu view, and record 10. Nodes 1 and 5 are
    /// switched on only long enough to find and aim their colliders, because GameObject.Find skips
    /// inactive objects, and are then switched off.
    /// </summary>
    private IEnumerator WaitForFindMainMenuSceneView()
    {
        // Yielding keeps the frame loop running while the UI loads; if the view never appears, the
        // coroutine keeps polling.
        while (GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView") == null)
        {
            yield return new WaitForSeconds(0.03f);
        }
        this.CloseAll();
        GameObject MainMenuObj = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
        this.mStepTree[0].SetActiveRecursively(true);
        GameObject obj = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_0_SUMMARY/Arrow/Texture");
        CommonUITexture texture = obj.GetComponent<CommonUITexture>();
        texture.ChangePortraitTexture("woman1");
        GameObject SignTarget = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_0_SUMMARY/Collider1");
        NvTutorialMessage SignMsg = SignTarget.GetComponent<NvTutorialMessage>();
        SignMsg.target = MainMenuObj;
        // Records 10, one of the numbers from 10 to 13 that TutorialStepRecordChk treats as an
        // unfinished stage one.
        this.TutorialStepChk(10, true);
        this.mStepTree[1].SetActiveRecursively(true);
        GameObject MasterHouseTarget = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_1_TO_MAINHOUSE/Collider1");
        GameObject MasterHouseNvStructure = GameObject.Find("Main Scene/SpawnRoot/MasterHouse/Collider");
        NvTutorialMessage MasterHouseMsg = MasterHouseTarget.GetComponent<NvTutorialMessage>();
        MasterHouseMsg.target = MasterHouseNvStructure;
        this.mStepTree[1].SetActiveRecursively(false);
        this.mStepTree[5].SetActiveRecursively(true);
        GameObject MissionMenuTarget = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_5_TO_MISSION/Collider1");
        NvTutorialMessage MissionMenuMsg = MissionMenuTarget.GetComponent<NvTutorialMessage>();
        MissionMenuMsg.target = MainMenuObj;
        this.mStepTree[5].SetActiveRecursively(false);
    }

    /// <summary>
    /// Runs from Update one frame after a handler sets E_READY_OVER. At mTutorialEndLevel it ends
    /// the tutorial. Otherwise it lets TutorialStepRecordChk restore stage one if needed, shows the
    /// overlay for the current stage and sub-step, and finally marks the main house closed and the
    /// tutorial loaded.
    /// </summary>
    private void onSceneLoaded(string name)
    {
        if (this.CurrentPlayer.level >= NvTutorialManager.mTutorialEndLevel)
        {
            NvTutorialManager.TUTORIAL_FLAG = false;
            this.UnLockRecord();
        }
        // With the tutorial off, only the main house flag is set; TUTORIAL_LOADED keeps its value.
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
        }
        else
        {
            // Runs before the switch, so a stage one restored to sub-step 0 is handled in this
            // same call.
            this.TutorialStepRecordChk();
            switch (this.mTutorialStep)
            {
                case E_TUTORIAL_STEP.STEP_1_MISSION:
                    if (this.mSubStep == 0)
                    {
                        // Sub-step 0 waits in a coroutine because the main menu view may not exist
                        // yet.
                        base.StartCoroutine(this.WaitForFindMainMenuSceneView());
                    }
                    else if (this.mSubStep == 7)
                    {
                        // Sub-step 7, set by TutorialCurrentMissionChk, shows node 5 aimed at the
                        // main menu view and records 15. The sub-step stays 7 for
                        // TutorialChkInsideOnCloseDlg.
                        this.mStepTree[5].SetActiveRecursively(true);
                        this.TutorialStepChk(15, true);
                        GameObject obj2 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_5_TO_MISSION/Collider1");
                        GameObject obj3 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                        NvTutorialMessage message = obj2.GetComponent<NvTutorialMessage>();
                        message.target = obj3;
                    }
                    else if (this.mSubStep == 12)
                    {
                        // Same move as TutorialReturnForMission1.
                        this.mStepTree[7].SetActiveRecursively(false);
                        this.TutorialStepChk(171, true);
                        this.mSubStep = 13;
                    }
                    else if (this.mSubStep == 13)
                    {
                        // Shows node 9 aimed at the master house, records 0x13 (19) and sets 14.
                        // Nodes 15 and 21 are switched on and off only to aim their colliders
                        // ahead of the building stage.
                        this.mStepTree[9].SetActiveRecursively(true);
                        this.TutorialStepChk(0x13, true);
                        GameObject obj4 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_1_MISSION/STEP_1_9_SUBMIT_MISSION/Collider1");
                        GameObject obj5 = GameObject.Find("Main Scene/SpawnRoot/MasterHouse/Collider");
                        NvTutorialMessage message2 = obj4.GetComponent<NvTutorialMessage>();
                        message2.target = obj5;
                        this.mSubStep = 14;
                        this.mStepTree[15].SetActiveRecursively(true);
                        GameObject obj6 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_4_BUILD_MINE/Collider1");
                        GameObject obj7 = GameObject.Find("Main Scene/SpawnRoot/SpawnPoint6/Collider");
                        NvTutorialMessage message3 = obj6.GetComponent<NvTutorialMessage>();
                        message3.target = obj7;
                        this.mStepTree[15].SetActiveRecursively(false);
                        this.mStepTree[0x15].SetActiveRecursively(true);
                        GameObject obj8 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_10_TO_ITEM_SCENE/Collider1");
                        GameObject obj9 = GameObject.Find("Main Scene/SpawnRoot/MasterHouse/Collider");
                        NvTutorialMessage message4 = obj8.GetComponent<NvTutorialMessage>();
                        message4.target = obj9;
                        this.mStepTree[0x15].SetActiveRecursively(false);
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_2_BUILDING:
                    // Mission-400002 path: node 22 is aimed at the master house and the sub-step
                    // becomes 0x14 (20). The stage assignment writes the value it already has.
                    if (this.mSubStep == 200)
                    {
                        this.mStepTree[0x16].SetActiveRecursively(true);
                        GameObject obj10 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_2_BUILDING/STEP_2_E_11_TO_MAINHOUSE/Collider1");
                        GameObject obj11 = GameObject.Find("Main Scene/SpawnRoot/MasterHouse/Collider");
                        NvTutorialMessage message5 = obj10.GetComponent<NvTutorialMessage>();
                        message5.target = obj11;
                        this.mTutorialStep = E_TUTORIAL_STEP.STEP_2_BUILDING;
                        this.mSubStep = 0x14;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_4_FORMING:
                    switch (this.mSubStep)
                    {
                        // Shows node 27 with the recruit_nor texture and records 0x2a (42); the
                        // sub-step is left at 3.
                        case 3:
                        {
                            this.mStepTree[0x1b].SetActiveRecursively(true);
                            GameObject obj12 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_2_RECRUIT_NOR_SUMMARY/Arrow/Texture");
                            CommonUITexture texture = obj12.GetComponent<CommonUITexture>();
                            texture.ChangeTutorialTexture("recruit_nor");
                            this.TutorialStepChk(0x2a, true);
                            break;
                        }
                        // Unless 999 is the last record, node 32 appears and the sub-step becomes
                        // 144. 0x2f (47) is recorded either way, so a repeated load at 14 then
                        // passes the 999 test and shows the node.
                        case 14:
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[0x20].SetActiveRecursively(true);
                                this.mSubStep = 144;
                            }
                            this.TutorialStepChk(0x2f, true);
                            break;

                        // Same pattern as 14: node 29 and sub-step 88 unless 999 is the last
                        // record, with 0x2c (44) recorded either way.
                        case 8:
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[0x1d].SetActiveRecursively(true);
                                this.mSubStep = 0x58;
                            }
                            this.TutorialStepChk(0x2c, true);
                            break;

                        // Repeats the display that TutorialChkInside shows at 25, without changing
                        // the sub-step.
                        case 0x1a:
                        {
                            this.mStepTree[0x21].SetActiveRecursively(true);
                            GameObject obj13 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_4_FORMING/STEP_4_8_RECRUIT_INFO_SUMMARY/Arrow/Texture");
                            CommonUITexture texture2 = obj13.GetComponent<CommonUITexture>();
                            texture2.ChangeTutorialTexture("recruit_info");
                            this.TutorialStepChk(0x30, true);
                            break;
                        }
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                    switch (this.mSubStep)
                    {
                        // Lineage 3 and 5 follow the 999 pattern: node 55 with sub-step 33, or
                        // node 56 with 55, recording 0x3e (62) or 63.
                        case 3:
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[0x37].SetActiveRecursively(true);
                                this.mSubStep = 0x21;
                            }
                            this.TutorialStepChk(0x3e, true);
                            break;

                        case 5:
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[0x38].SetActiveRecursively(true);
                                this.mSubStep = 0x37;
                            }
                            this.TutorialStepChk(63, true);
                            break;
                    }
                    break;

                // Each fight sub-step here shows one node, records it and moves on: 20 to 21 (node
                // 63), 21 to 3 (node 64), 22 to 23 (node 65), 23 to 5 (node 66) and 9 to 10 (node
                // 68); 0 just becomes 1.
                case E_TUTORIAL_STEP.STEP_7_FIGHT:
                    switch (this.mSubStep)
                    {
                        case 0:
                            this.mSubStep = 1;
                            break;

                        case 0x15:
                            this.mStepTree[0x40].SetActiveRecursively(true);
                            this.TutorialStepChk(0x48, true);
                            this.mSubStep = 3;
                            break;

                        case 0x17:
                            this.mStepTree[0x42].SetActiveRecursively(true);
                            this.TutorialStepChk(0x49, true);
                            GameObject obj14 = GameObject.Find("TutorialRoot/Camera/Link/Anchor/Panel/STEP_7_FIGHT/STEP_7_3_TO_MENU/Collider1");
                            GameObject obj15 = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            NvTutorialMessage message6 = obj14.GetComponent<NvTutorialMessage>();
                            message6.target = obj15;
                            this.mSubStep = 5;
                            break;

                        case 9:
                            this.mStepTree[0x44].SetActiveRecursively(true);
                            this.TutorialStepChk(0x4b, true);
                            this.mSubStep = 10;
                            break;

                        case 20:
                            this.mStepTree[0x3f].SetActiveRecursively(true);
                            this.TutorialStepChk(721, true);
                            this.mSubStep = 0x15;
                            break;

                        case 0x16:
                            this.mStepTree[0x41].SetActiveRecursively(true);
                            this.TutorialStepChk(731, true);
                            this.mSubStep = 0x17;
                            break;
                    }
                    break;

                // Patrol: 3 shows node 70, records 82 and sets 4; 5 shows node 71 and sets 6
                // unless 999 is the last record, recording 83 either way.
                case E_TUTORIAL_STEP.STEP_8_PATROL:
                    switch (this.mSubStep)
                    {
                        case 3:
                            this.mStepTree[0x46].SetActiveRecursively(true);
                            this.TutorialStepChk(0x52, true);
                            this.mSubStep = 4;
                            break;

                        case 5:
                            if (!this.TutorialStepChk(999, false))
                            {
                                this.mStepTree[0x47].SetActiveRecursively(true);
                                this.mSubStep = 6;
                            }
                            this.TutorialStepChk(0x53, true);
                            break;
                    }
                    break;

                // Treasure at 3 shows node 77, records 102 and sets 4.
                case E_TUTORIAL_STEP.STEP_10_TREASURE:
                    if (this.mSubStep != 3)
                    {
                        break;
                    }
                    this.mStepTree[0x4d].SetActiveRecursively(true);
                    this.TutorialStepChk(102, true);
                    this.mSubStep = 4;
                    break;
            }
            // Set after the stage work for every stage, including stages with no case above.
            if (!NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED)
            {
                NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
            }
            NvTutorialManager.TUTORIAL_LOADED = true;
        }
    }

    /// <summary>
    /// Tells UI code whether a feature button may be used. With the tutorial off, or once the level
    /// reaches mTutorialEndLevel, every name is allowed. Otherwise CRAFT_SELL and CRAFT_UPGRADE
    /// follow their stored flags, where 1 allows and 0 denies, and every other name, QUEST
    /// included, is denied.
    /// </summary>
    public bool TutorialButtonEnable(string name)
    {
        if (this.CurrentPlayer.level >= NvTutorialManager.mTutorialEndLevel)
        {
            NvTutorialManager.TUTORIAL_FLAG = false;
            this.UnLockRecord();
        }
        if (!NvTutorialManager.TUTORIAL_FLAG)
        {
            return true;
        }
        bool flag = false;
        // A key holding a value other than 0 or 1, or no key at all, falls through to the false
        // return.
        if (name == "CRAFT_SELL")
        {
            if (PlayerPrefs.HasKey("NV_PLAYER_CRAFT_SELL_ENABLE"))
            {
                if (PlayerPrefs.GetInt("NV_PLAYER_CRAFT_SELL_ENABLE") == 0)
                {
                    return false;
                }
                if (PlayerPrefs.GetInt("NV_PLAYER_CRAFT_SELL_ENABLE") == 1)
                {
                    return true;
                }
            }
            return flag;
        }
        if (name == "CRAFT_UPGRADE")
        {
            if (PlayerPrefs.HasKey("NV_PLAYER_CRAFT_UPGRADE_ENABLE"))
            {
                if (PlayerPrefs.GetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE") == 0)
                {
                    return false;
                }
                if (PlayerPrefs.GetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE") == 1)
                {
                    return true;
                }
            }
            return flag;
        }
        if ((name == "QUEST") && (this.CurrentPlayer.level < NvTutorialManager.mTutorialEndLevel))
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// Sets all four gated features to their unlocked value, 1. The craft lock gets 1 as well, the
    /// same value crafting writes at sub-step 14.
    /// </summary>
    private void UnLockRecord()
    {
        PlayerPrefs.SetInt("NV_PLAYER_CRAFT_SELL_ENABLE", 1);
        PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 1);
        PlayerPrefs.SetInt("NV_PLAYER_QUEST_ENABLE", 1);
        PlayerPrefs.SetInt("NV_PLAYER_CRAFT_LOCK", 1);
    }

    /// <summary>
    /// In forming at sub-step 88, a true flag rewinds to sub-step 6: node 29 off, node 28 on, 43
    /// recorded. A false flag or any other state does nothing.
    /// </summary>
    public void TutorialSafeChk(bool flag)
    {
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_4_FORMING)
        {
            if (this.mSubStep == 0x58)
            {
                if (flag)
                {
                    this.mStepTree[0x1d].SetActiveRecursively(false);
                    this.mStepTree[0x1c].SetActiveRecursively(true);
                    this.TutorialStepChk(0x2b, true);
                    this.mSubStep = 6;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Handles the quest UI closing by hiding node 50. If 92 is the last record and the sub-step is
    /// 3, the daily mission stage finishes and the tutorial ends as in TutorialChkInside. In any
    /// other state the current stage is parked.
    /// </summary>
    public void TutorialSignSingleClose(string ui_name)
    {
        if (NvTutorialManager.TUTORIAL_FLAG && ui_name == "QuestUI")
        {
            this.mStepTree[50].SetActiveRecursively(false);
            if (this.TutorialStepChk(92, false) && (this.mSubStep == 3))
            {
                this.mStepTree[0x4b].SetActiveRecursively(false);
                this.TutorialStepChk(0x399, true);
                this.mSubStep = 4;
                NvTutorialManager.TUTORIAL_FLAG = false;
                this.UnLockRecord();
            }
            else
            {
                this.mSubStep = this.mLeaveCurTutorial;
            }
        }
    }

    /// <summary>
    /// Handles a tutorial sign closing for a named UI. It hides that UI's overlay nodes, skipping
    /// unassigned or destroyed slots, and in a few stage states moves on to node 49. Afterwards
    /// crafting at sub-steps 6 to 14 sets the jump flag, and 999 is recorded last so that
    /// TutorialStepChk(999, false) can tell a sign was closed.
    /// </summary>
    public void TutorialSignClose(string ui_name)
    {
        Utility.DebugLogWarning("TutorialSignCloseMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM" + ui_name, null, false);
        if (NvTutorialManager.TUTORIAL_FLAG)
        {
            switch (ui_name)
            {
                // BuildingList hides node 16; the two tests skip a slot that is unassigned or
                // destroyed, since Unity compares destroyed objects equal to null.
                case "BuildingList":
                    if ((this.mStepTree[0x10] != null) && (this.mStepTree[0x10].gameObject != null))
                    {
                        this.mStepTree[0x10].SetActiveRecursively(false);
                    }
                    break;

                case "EquipCraft":
                    if ((this.mStepTree[0x26] != null) && (this.mStepTree[0x26].gameObject != null))
                    {
                        this.mStepTree[0x26].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[40] != null) && (this.mStepTree[40].gameObject != null))
                    {
                        this.mStepTree[40].SetActiveRecursively(false);
                    }
                    // The test is on node 41, but node 48 is hidden too. Crafting at 15 or 40 then
                    // shows node 49 and sets 33 or 41.
                    if ((this.mStepTree[0x29] != null) && (this.mStepTree[0x29].gameObject != null))
                    {
                        this.mStepTree[0x30].SetActiveRecursively(false);
                        this.mStepTree[0x29].SetActiveRecursively(false);
                        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_5_CRAFT)
                        {
                            switch (this.mSubStep)
                            {
                                case 15:
                                    this.mStepTree[0x31].SetActiveRecursively(true);
                                    this.mSubStep = 0x21;
                                    break;

                                case 40:
                                    this.mStepTree[0x31].SetActiveRecursively(true);
                                    this.mSubStep = 0x29;
                                    break;
                            }
                        }
                    }
                    if ((this.mStepTree[0x2b] != null) && (this.mStepTree[0x2b].gameObject != null))
                    {
                        this.mStepTree[0x2b].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x2d] != null) && (this.mStepTree[0x2d].gameObject != null))
                    {
                        this.mStepTree[0x2d].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x2e] != null) && (this.mStepTree[0x2e].gameObject != null))
                    {
                        this.mStepTree[0x2e].SetActiveRecursively(false);
                    }
                    // Hides node 25; if equip is at 6, the chain moves on to node 49 and sub-step
                    // 33.
                    if ((this.mStepTree[0x19] != null) && (this.mStepTree[0x19].gameObject != null))
                    {
                        this.mStepTree[0x19].SetActiveRecursively(false);
                        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_3_EQUIP) && (this.mSubStep == 6))
                        {
                            this.mStepTree[0x31].SetActiveRecursively(true);
                            this.mSubStep = 0x21;
                        }
                    }
                    // Reads the recorded number before the 999 at the end overwrites it. 51 to 57
                    // are the numbers crafting records up to sub-step 14.
                    if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_5_CRAFT) && ((PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP") >= 0x33) && (PlayerPrefs.GetInt("NV_PLAYER_TUTORIAL_STEP") <= 0x39)))
                    {
                        PlayerPrefs.SetInt("NV_PLAYER_CRAFT_UPGRADE_ENABLE", 1);
                        PlayerPrefs.SetInt("NV_PLAYER_CRAFT_SELL_ENABLE", 1);
                    }
                    break;

                case "FormingUI":
                    if ((this.mStepTree[0x1c] != null) && (this.mStepTree[0x1c].gameObject != null))
                    {
                        this.mStepTree[0x1c].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x1d] != null) && (this.mStepTree[0x1d].gameObject != null))
                    {
                        this.mStepTree[0x1d].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[30] != null) && (this.mStepTree[30].gameObject != null))
                    {
                        this.mStepTree[30].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x37] != null) && (this.mStepTree[0x37].gameObject != null))
                    {
                        this.mStepTree[0x37].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x38] != null) && (this.mStepTree[0x38].gameObject != null))
                    {
                        this.mStepTree[0x38].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x3a] != null) && (this.mStepTree[0x3a].gameObject != null))
                    {
                        this.mStepTree[0x3a].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x3b] != null) && (this.mStepTree[0x3b].gameObject != null))
                    {
                        this.mStepTree[0x3b].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x20] != null) && (this.mStepTree[0x20].gameObject != null))
                    {
                        this.mStepTree[0x20].SetActiveRecursively(false);
                    }
                    if ((this.mStepTree[0x22] != null) && (this.mStepTree[0x22].gameObject != null))
                    {
                        this.mStepTree[0x22].SetActiveRecursively(false);
                    }
                    // Hiding node 48 leads on to node 49, with sub-step 33 in forming at 30 or
                    // sub-step 60 in lineage at 30.
                    if ((this.mStepTree[0x30] != null) && (this.mStepTree[0x30].gameObject != null))
                    {
                        this.mStepTree[0x30].SetActiveRecursively(false);
                        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_4_FORMING)
                        {
                            if (this.mSubStep == 0x1e)
                            {
                                this.mStepTree[0x31].SetActiveRecursively(true);
                                this.mSubStep = 0x21;
                            }
                        }
                        else if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_6_LINEAGE)
                        {
                            if (this.mSubStep == 30)
                            {
                                this.mStepTree[0x31].SetActiveRecursively(true);
                                this.mSubStep = 60;
                            }
                        }
                    }
                    break;

                // BigMapUI hides node 70, and ChallengeUI below hides node 77.
                case "BigMapUI":
                    if ((this.mStepTree[70] != null) && (this.mStepTree[70].gameObject != null))
                    {
                        this.mStepTree[70].SetActiveRecursively(false);
                    }
                    break;

                case "ChallengeUI":
                    if ((this.mStepTree[0x4d] != null) && (this.mStepTree[0x4d].gameObject != null))
                    {
                        this.mStepTree[0x4d].SetActiveRecursively(false);
                    }
                    break;
            }
            // Crafting between 6 and 14 inclusive sets the jump flag; TutorialSetJumpCraftBuild
            // sets the same flag when 53 is the last record.
            if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_5_CRAFT) && ((this.mSubStep >= 6) && (this.mSubStep <= 14)))
            {
                PlayerPrefs.SetInt("NV_PLAYER_JUMP_CRAFT_BUILD", 1);
            }
            // Written after every branch, including UI names with no case.
            this.TutorialStepChk(999, true);
        }
    }

    /// <summary>
    /// Sets the jump flag when crafting is the current stage and 0x35 (53), recorded when node 39
    /// appears, is still the last record.
    /// </summary>
    public void TutorialSetJumpCraftBuild()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_5_CRAFT) && this.TutorialStepChk(0x35, false))
        {
            PlayerPrefs.SetInt("NV_PLAYER_JUMP_CRAFT_BUILD", 1);
        }
    }

    /// <summary>
    /// Handles a second kind of message close. Node 48 is hidden first on every call, even with the
    /// tutorial off. Stage one at 12 then moves to 13 as in TutorialReturnForMission1, patrol hides
    /// node 70 at 4 and moves from 6 to 7, and each stage at 35 hides node 51 and moves to 36;
    /// crafting also moves from 43 to 44.
    /// </summary>
    public void TutorialCloseMsg2()
    {
        Utility.DebugLogWarning(string.Concat(new object[] { "KKKKKKKKKKKKKKKTutorialCloseMsg2", this.mStep, this.mTutorialStep, this.mSubStep }), null, false);
        this.mStepTree[0x30].SetActiveRecursively(false);
        if (NvTutorialManager.TUTORIAL_FLAG)
        {
            switch (this.mTutorialStep)
            {
                case E_TUTORIAL_STEP.STEP_1_MISSION:
                    if (this.mSubStep == 12)
                    {
                        this.mStepTree[7].SetActiveRecursively(false);
                        this.TutorialStepChk(171, true);
                        this.mSubStep = 13;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_8_PATROL:
                    if (this.mSubStep == 4)
                    {
                        this.mStepTree[70].SetActiveRecursively(false);
                    }
                    else if (this.mSubStep == 6)
                    {
                        this.mStepTree[0x47].SetActiveRecursively(false);
                        PlayerPrefs.SetInt("NV_PLAYER_QUEST_ENABLE", 1);
                        this.TutorialStepChk(831, true);
                        this.mSubStep = 7;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_5_CRAFT:
                    if (this.mSubStep == 0x23)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x24;
                    }
                    // Two separate ifs: a crafting sub-step of 35 becomes 36, which is not 43, so
                    // only one branch acts per call.
                    if (this.mSubStep == 0x2b)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x2c;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_4_FORMING:
                    if (this.mSubStep == 0x23)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x24;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                    if (this.mSubStep == 0x23)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x24;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_PREVENTHELP:
                case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                    if (this.mSubStep == 0x23)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x24;
                    }
                    break;

                case E_TUTORIAL_STEP.STEP_3_EQUIP:
                    if (this.mSubStep == 0x23)
                    {
                        this.mStepTree[0x33].SetActiveRecursively(false);
                        this.mSubStep = 0x24;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Access sequence at 6200 (0x1838): node 19 gives way to 20, the cancel button's collider is
    /// switched back on if found, and the sub-step becomes 6300.
    /// </summary>
    public void TutorialAccessCreate()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING) && (this.mSubStep == 0x1838))
        {
            this.mStepTree[0x13].SetActiveRecursively(false);
            this.mStepTree[0x14].SetActiveRecursively(true);
            GameObject obj2 = GameObject.Find("ChargeUI_Root/Camera/Anchor/BuyHarvest/HarvestBuyPanel/CancelBtn");
            if (obj2 != null)
            {
                // Looked up by path each time; the null check skips the collider when the buy
                // panel is not in the scene.
                obj2.collider.enabled = true;
            }
            this.mSubStep = 6300;
        }
    }

    /// <summary>
    /// At 6100, node 18 gives way to 19, the cancel button's collider is switched off if found, and
    /// the sub-step becomes 6200 for TutorialAccessCreate.
    /// </summary>
    public void TutorialAccessClose()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING) && (this.mSubStep == 6100))
        {
            this.mStepTree[0x12].SetActiveRecursively(false);
            this.mStepTree[0x13].SetActiveRecursively(true);
            GameObject obj2 = GameObject.Find("ChargeUI_Root/Camera/Anchor/BuyHarvest/HarvestBuyPanel/CancelBtn");
            if (obj2 != null)
            {
                obj2.collider.enabled = false;
            }
            this.mSubStep = 0x1838;
        }
    }

    /// <summary>
    /// At 6300, node 20 gives way to 21 and the sub-step becomes 9, where TutorialCloseMsg hides
    /// node 21 and ConstructionDlg moves on to 10.
    /// </summary>
    public void TutorialGatherWarter()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING) && (this.mSubStep == 6300))
        {
            this.mStepTree[0x14].SetActiveRecursively(false);
            this.mStepTree[0x15].SetActiveRecursively(true);
            this.mSubStep = 9;
        }
    }

    /// <summary>
    /// Crafting at 21, set when the strengthen screen reported, shows node 48 and sets 40. The
    /// EquipCraft sign close then leads to the upgrade half's node 49.
    /// </summary>
    public void TutorialStrength()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_5_CRAFT) && (this.mSubStep == 21))
        {
            this.mStepTree[0x30].SetActiveRecursively(true);
            this.mSubStep = 40;
        }
    }

    /// <summary>
    /// Patrol run events named "start", "end" and "out". Nodes 72, 70, 71 and 48 are hidden first
    /// on every call, whatever the stage. Then 7 with "start" goes back to 6, 6 with "end" shows
    /// node 73 and sets 8, and 8 with "out" swaps node 73 for 48 and sets 9 for
    /// TutorialTaskFinished.
    /// </summary>
    public void TutorialPatrol(string name)
    {
        this.mStepTree[0x48].SetActiveRecursively(false);
        this.mStepTree[70].SetActiveRecursively(false);
        this.mStepTree[0x47].SetActiveRecursively(false);
        this.mStepTree[0x30].SetActiveRecursively(false);
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_8_PATROL)
        {
            switch (this.mSubStep)
            {
                case 7:
                    if (name == "start")
                    {
                        this.mStepTree[0x48].SetActiveRecursively(false);
                        this.mSubStep = 6;
                    }
                    return;

                case 6:
                    if (name == "end")
                    {
                        this.mStepTree[0x49].SetActiveRecursively(true);
                        this.mSubStep = 8;
                    }
                    return;

                case 8:
                    if (name == "out")
                    {
                        this.mStepTree[0x49].SetActiveRecursively(false);
                        this.mStepTree[0x30].SetActiveRecursively(true);
                        this.mSubStep = 9;
                    }
                    return;
            }
        }
    }

    /// <summary>
    /// Animal at 3 swaps node 85 for 86 and sets 4, where TutorialAnimalOK continues.
    /// </summary>
    public void TutorialAnimalTab()
    {
        Utility.DebugLogWarning("MMMMMMMMMMMMMMMMMMMMMTutorialAnimalTab", null, false);
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_ANIMAL) && (this.mSubStep == 3))
        {
            this.mStepTree[0x55].SetActiveRecursively(false);
            this.mStepTree[0x56].SetActiveRecursively(true);
            this.mSubStep = 4;
        }
    }

    /// <summary>
    /// Animal at 4 swaps node 86 for the shared node 48 and sets 5.
    /// </summary>
    public void TutorialAnimalOK()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_ANIMAL) && (this.mSubStep == 4))
        {
            this.mStepTree[0x56].SetActiveRecursively(false);
            this.mStepTree[0x30].SetActiveRecursively(true);
            this.mSubStep = 5;
        }
    }

    /// <summary>
    /// Hides node 80 during the strengthen stage but keeps the sub-step, unlike
    /// TutorialCancleStrength.
    /// </summary>
    public void TutorialCancleStrengthBt()
    {
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT)
        {
            this.mStepTree[80].SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Hides nodes 79 to 82 and parks the stage. The comparison with mLeaveCurTutorial makes a
    /// second call do nothing.
    /// </summary>
    public void TutorialCancleStrength()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT) && (this.mSubStep != this.mLeaveCurTutorial))
        {
            this.mStepTree[0x4f].SetActiveRecursively(false);
            this.mStepTree[80].SetActiveRecursively(false);
            this.mStepTree[0x51].SetActiveRecursively(false);
            this.mStepTree[0x52].SetActiveRecursively(false);
            this.mSubStep = this.mLeaveCurTutorial;
        }
    }

    /// <summary>
    /// Walks the strengthen sequence by sub-step event: 3 with CLICK_STRENGTHEN shows node 80, 4
    /// with CLICK_OK shows 81, 5 with CLOSE_STR shows 82, and 6 with STEP_5_12_CLOSE_UI shows the
    /// shared node 48 and sets 7. Nodes 79 to 82 are hidden first on every call, so a non-matching
    /// event leaves none of them visible.
    /// </summary>
    public void TutorialStrength(E_TUTORIAL_SUB_STEP subStep)
    {
        this.mStepTree[0x4f].SetActiveRecursively(false);
        this.mStepTree[80].SetActiveRecursively(false);
        this.mStepTree[0x51].SetActiveRecursively(false);
        this.mStepTree[0x52].SetActiveRecursively(false);
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT)
        {
            switch (this.mSubStep)
            {
                case 3:
                    if (subStep == E_TUTORIAL_SUB_STEP.STEP_11_3_CLICK_STRENGTHEN)
                    {
                        this.mStepTree[0x4f].SetActiveRecursively(false);
                        this.mStepTree[80].SetActiveRecursively(true);
                        this.mSubStep = 4;
                    }
                    break;

                case 4:
                    if (subStep == E_TUTORIAL_SUB_STEP.STEP_11_4_CLICK_OK)
                    {
                        this.mStepTree[80].SetActiveRecursively(false);
                        this.mStepTree[0x51].SetActiveRecursively(true);
                        this.mSubStep = 5;
                    }
                    break;

                case 5:
                    if (subStep == E_TUTORIAL_SUB_STEP.STEP_11_5_CLOSE_STR)
                    {
                        this.mStepTree[0x51].SetActiveRecursively(false);
                        this.mStepTree[0x52].SetActiveRecursively(true);
                        this.mSubStep = 6;
                    }
                    break;

                case 6:
                    if (subStep == E_TUTORIAL_SUB_STEP.STEP_5_12_CLOSE_UI)
                    {
                        this.mStepTree[0x52].SetActiveRecursively(false);
                        this.mStepTree[0x30].SetActiveRecursively(true);
                        this.mSubStep = 7;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Lineage at 70 hides node 61 and sets 71 (0x47) for TutorialCloseInherit.
    /// </summary>
    public void TutorialInherit()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_6_LINEAGE) && (this.mSubStep == 70))
        {
            this.mStepTree[0x3d].SetActiveRecursively(false);
            this.mSubStep = 0x47;
        }
    }

    /// <summary>
    /// Lineage at 71 shows node 48 and sets 30, where the FormingUI sign close shows node 49.
    /// </summary>
    public void TutorialCloseInherit()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_6_LINEAGE) && (this.mSubStep == 0x47))
        {
            this.mStepTree[0x30].SetActiveRecursively(true);
            this.mSubStep = 30;
        }
    }

    /// <summary>
    /// Stage one at 12 hides node 7, records 171 and sets 13, the same move onSceneLoaded and
    /// TutorialCloseMsg2 make.
    /// </summary>
    public void TutorialReturnForMission1()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_1_MISSION) && (this.mSubStep == 12))
        {
            this.mStepTree[7].SetActiveRecursively(false);
            this.TutorialStepChk(171, true);
            this.mSubStep = 13;
        }
    }

    /// <summary>
    /// Called when a task finishes. Each stage waiting at 36 (patrol at 9, and crafting also at 44)
    /// resets the camera, shows node 52 and sets 37, or 45 for crafting's second chain.
    /// </summary>
    public void TutorialTaskFinished()
    {
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_3_EQUIP:
                if (this.mSubStep == 0x24)
                {
                    // The camera goes back to its fixed position before node 52 appears.
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                return;

            case E_TUTORIAL_STEP.STEP_4_FORMING:
                if (this.mSubStep == 0x24)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                return;

            case E_TUTORIAL_STEP.STEP_8_PATROL:
                if (this.mSubStep == 9)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                return;

            case E_TUTORIAL_STEP.STEP_PREVENTHELP:
            case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                if (this.mSubStep == 0x24)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                return;

            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                if (this.mSubStep == 0x24)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                return;

            // Crafting has two finishing chains: 36 leads to 37 for the first half, and 44 to 45
            // for the upgrade half.
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                if (this.mSubStep == 0x24)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x25;
                }
                else if (this.mSubStep == 0x2c)
                {
                    this.CameraToInit();
                    this.mStepTree[0x34].SetActiveRecursively(true);
                    this.mSubStep = 0x2d;
                }
                break;
        }
    }

    /// <summary>
    /// At 6100, hides node 18 without changing the sub-step.
    /// </summary>
    public void TutorialCloseAccessBt()
    {
        if ((this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING) && (this.mSubStep == 6100))
        {
            this.mStepTree[0x12].SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Hides node 53 whatever the stage.
    /// </summary>
    public void TutorialClickFinishTask()
    {
        this.mStepTree[0x35].SetActiveRecursively(false);
    }

    /// <summary>
    /// Stages at 37 show node 53 and set 38. Crafting's second chain ends at 45, which does not
    /// match here.
    /// </summary>
    public void TutorialFinishTaskBt()
    {
        switch (this.mTutorialStep)
        {
            case E_TUTORIAL_STEP.STEP_3_EQUIP:
            case E_TUTORIAL_STEP.STEP_4_FORMING:
            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
            case E_TUTORIAL_STEP.STEP_8_PATROL:
            case E_TUTORIAL_STEP.STEP_PREVENTHELP:
            case E_TUTORIAL_STEP.STEP_KILLCAPTAIN:
                // These six stages and crafting below share sub-steps 37 (0x25) and 38 (0x26).
                if (this.mSubStep == 0x25)
                {
                    this.mStepTree[0x35].SetActiveRecursively(true);
                    this.mSubStep = 0x26;
                }
                return;

            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                if (this.mSubStep != 0x25)
                {
                    break;
                }
                this.mStepTree[0x35].SetActiveRecursively(true);
                this.mSubStep = 0x26;
                break;
        }
    }

    /// <summary>
    /// Leaving a building during the building stage parks it and hides node 16.
    /// </summary>
    public void TutorialExitBuilding()
    {
        if (this.mTutorialStep == E_TUTORIAL_STEP.STEP_2_BUILDING)
        {
            // Parked first, so later building-stage events no longer match.
            this.mSubStep = this.mLeaveCurTutorial;
            this.mStepTree[0x10].SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Progress of the deferred load: _init sets E_INIT, OnNeedWait sets E_READY, OnWaitFinished
    /// and many handlers set E_READY_OVER, and Update moves E_READY_OVER to E_IDOL after running
    /// onSceneLoaded.
    /// </summary>
    private enum E_STATUS
    {
        E_INIT,
        E_LOADING,
        E_LOADED,
        E_READY,
        E_READY_OVER,
        E_IDOL,
        _E_NUM
    }
}
