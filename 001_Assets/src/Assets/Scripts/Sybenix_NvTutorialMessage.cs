/*
 * Reacts to a click on a tutorial prompt. The mStep and subStep set on the component select one
 * inner case. That case writes the next sub-step into the current tutorial's mSubStep, then
 * triggers the matching game action. The action is usually a message sent to a component on
 * target, opening the formation screen through its singleton controller, or adding the daily
 * challenge scene through ChangeToChallenga. Most cases then hide mTree so the prompt disappears.
 * The tutorial is read from NvTutorialManager on each click, so that manager must already have
 * loaded one. Step and sub-step pairs without a case do nothing.
 */
using UnityEngine;

public class NvTutorialMessage : MonoBehaviour
{
    /// <summary>
    /// Selects the outer case of OnClick; subStep then selects the inner case.
    /// </summary>
    public E_TUTORIAL_STEP mStep;
    /// <summary>
    /// Not always followed by subStep + 1. For example, 6 leads to 6000, 8 to 60, and 26 back to
    /// 15.
    /// </summary>
    public int subStep;
    /// <summary>
    /// Deactivated with all its children after most handled clicks, which removes the prompt from
    /// view.
    /// </summary>
    public GameObject mTree;

    /// <summary>
    /// Object that receives the message for the step. Many cases return early when it is null,
    /// before mSubStep changes.
    /// </summary>
    public GameObject target;
    private NvTutorial mTutorial;
    void OnClick()
    {
        // Only logs a warning and carries on, so cases that never use target still run.
        if(target == null)
        {
            Utility.DebugLogWarning("NvTutorialMessage: the target is null, mStep = " + mStep + ", subStep = " + subStep, null, false);
        }

        // Fetched again on every click instead of being cached, so a tutorial replaced after a
        // reset is picked up.
        mTutorial = NvTutorialManager.getInstance().CurrentTutorial;
        switch (mStep)
        {
            case E_TUTORIAL_STEP.STEP_1_MISSION:
                switch (subStep)
                {
                    case -1://  게임 시작화면. 
                        {
                            // Returning here leaves mSubStep and mTree as they were, so the prompt
                            // stays visible and can be clicked again.
                            if (target == null)
                            {
                                return;
                            }
                            // mSubStep is written before the message is sent. SendMessage runs the
                            // receiver at once, so a receiver that reads the tutorial already sees
                            // sub-step 0.
                            mTutorial.mSubStep = 0;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            // DontRequireReceiver means no error is logged when the object has no
                            // PressMenuButton method. The string argument selects the menu entry.
                            s1.SendMessage("PressMenuButton", "toMasterHouse", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 1:// 메인 화면 성 지붕(마스터 하우스) 클릭. MasterHouseBillboardButton  > NvInteractBillboardButton > NvStructure(MasterHouseStructure) > BullboardButton
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances from sub-step 1 to 2, then asks the structure on target to
                            // interact.
                            mTutorial.mSubStep = 2;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 8:// 마스터 하우스 Quest Tab Intro
                        {
                            // Unlike the neighbouring cases, this one has no null check on target
                            // before using it.
                            mTutorial.mSubStep = 9;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("enterQuestLog", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 14:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 14 to 15 through the same structure interaction as sub-step
                            // 1.
                            mTutorial.mSubStep = 15;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_2_BUILDING:
                switch (subStep)
                {
                    case 5:// 사원 클릭. TempleBillboardButton  > NvInteractBillboardButton > NvStructure(TempleStructure)
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 5 to 6, so the next click on this prompt type lands in the
                            // case below.
                            mTutorial.mSubStep = 6;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 6:// 사원 에서 테미를 고른다.
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Jumps from 6 to 6000 rather than 7. The next sub-step is set per
                            // case, not by counting.
                            mTutorial.mSubStep = 6000;
                            NvStructure s2 = target.GetComponent<NvStructure>();
                            s2.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 7:// 테미를 레벨업 시킨다.
                        {
                            GameObject go;
                            // Finds the button by its full hierarchy path. If the object is
                            // missing, no click is forwarded, but mSubStep still becomes 6300 and
                            // the prompt is hidden.
                            go = GameObject.Find("Main Scene/SpawnRoot/SpawnPoint6/Hitbox/Panel/BillboardButton/UIButton");
                            if (go != null)
                            {
                                NvUIButton button;
                                button = go.GetComponent<NvUIButton>();
                                // Forwards the click to the button's own OnClick handler. Without
                                // options, SendMessage requires a receiver.
                                button.SendMessage("OnClick");
                            }
                            mTutorial.mSubStep = 6300;
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 8://  메인화면에서 도박장 핀 터치.
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Moves from 8 to 60, skipping the values in between.
                            mTutorial.mSubStep = 60;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 12:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 12 to 13 through the structure interaction.
                            mTutorial.mSubStep = 13;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 20:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            mTutorial.mSubStep = 21;
                            NvStructure s1 = target.GetComponent<NvStructure>();
                            s1.SendMessage("DoInteractNoStuck", SendMessageOptions.DontRequireReceiver);

                            // Called after the interaction message, with the name of the UI used
                            // for this step.
                            mTutorial.TutorialChkActive("BuildingUI");

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_3_EQUIP:
                switch (subStep)
                {
                    case 1:// 메인 화면 하단 텐트(무기,장비) TentBillboardButton  > NvInteractBillboardButton > NvMainMenuSceneUIView
                        {
                            if (target == null)
                            {
                                return;
                            }
                            mTutorial.mSubStep = 2;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("PressMenuButton", "equip", SendMessageOptions.DontRequireReceiver);
                            // Runs after the equip menu message, so the check follows the menu
                            // change.
                            mTutorial.TutorialChkActive("EquipUI");

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 3:// 인법 장착 화살표표시
                        {
                            // Sends no message. It only advances 3 to 4, checks the equip UI and
                            // hides the prompt.
                            mTutorial.mSubStep = 4;
                            mTutorial.TutorialChkActive("EquipUI");
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_4_FORMING:
                switch (subStep)
                {
                    //  메인 화면 포메이션 탭 클릭
                    case 1:
                        {
                            mTutorial.mSubStep = 2;
                            // target is not used here; the formation screen opens through its
                            // singleton controller.
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);

                            // Set after opening the formation screen. Each formation-opening case
                            // in this method does the same.
                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 3:// 포메이션 화면 스카우트(임대)
                        {
                            // Advances 3 to 4 and hides the prompt before checking the recruit UI,
                            // the reverse of the usual order.
                            mTutorial.mSubStep = 4;
                            mTree.SetActiveRecursively(false);
                            mTutorial.TutorialChkActive("RecruitUI");
                        }
                        break;
                    case 12:// 포메이션에서 아무나 클릭
                        {
                            mTutorial.mSubStep = 13;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);
                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 20:// 메인 화면 포메이션 탭 클릭
                        {
                            mTutorial.mSubStep = 21;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);

                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 26:// 포메이션 화면 스카우트(임대)
                        {
                            // Sends the tutorial back to sub-step 15 instead of moving forward to
                            // 27.
                            mTutorial.mSubStep = 15;
                            mTree.SetActiveRecursively(false);
                            mTutorial.TutorialChkActive("RecruitUI");
                        }
                        break;
                    case 30:
                        {
                            // Same formation-opening sequence as sub-steps 1, 12 and 20, advancing
                            // 30 to 31.
                            mTutorial.mSubStep = 31;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);
                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_5_CRAFT:
                switch (subStep)
                {
                    case 3:// CraftTabButton  > NvMainMenuSceneUIView
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 3 to 4 and opens the craft menu through the main menu view
                            // on target.
                            mTutorial.mSubStep = 4;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("PressMenuButton", "craft", SendMessageOptions.DontRequireReceiver);

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 7://강화 지시화살표
                        {
                            // No message is sent. It advances 7 to 8, hides the prompt and checks
                            // the compound UI.
                            mTutorial.mSubStep = 8;

                            mTree.SetActiveRecursively(false);

                            mTutorial.TutorialChkActive("CompoundUI");
                        }
                        break;
                    case 12://강화시킬 녀석 선택
                        {
                            // Same pattern as sub-step 7, advancing 12 to 13 with the ninjutsu UI.
                            mTutorial.mSubStep = 13;

                            mTree.SetActiveRecursively(false);

                            mTutorial.TutorialChkActive("NinjutsuUI");
                        }
                        break;
                    case 17:// CraftTabButton  > NvMainMenuSceneUIView
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Same craft-menu action as sub-step 3, advancing 17 to 18.
                            mTutorial.mSubStep = 18;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("PressMenuButton", "craft", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 30:// CraftTabButton  > NvMainMenuSceneUIView
                        {
                            if (target == null)
                            {
                                return;
                            }

                            // Like sub-step 17, but it also checks the ninjutsu UI after hiding
                            // the prompt.
                            mTutorial.mSubStep = 31;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("PressMenuButton", "craft", SendMessageOptions.DontRequireReceiver);

                            mTree.SetActiveRecursively(false);
                            mTutorial.TutorialChkActive("NinjutsuUI");
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_6_LINEAGE:
                switch (subStep)
                {
                    case 1: // 메인 화면 포메이션 탭 클릭
                        {
                            // Same formation-opening sequence as in the forming step, advancing 1
                            // to 2.
                            mTutorial.mSubStep = 2;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);
                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 6: // 포메이션 화면 계통능력 이미지 클릭
                        {
                            // Advances 6 to 7 and checks the lineage UI. No game action is sent.
                            mTutorial.mSubStep = 7;
                            mTree.SetActiveRecursively(false);
                            mTutorial.TutorialChkActive("LineageUI");
                        }
                        break;
                    case 15:// 메인 화면 포메이션 탭 클릭(하부오른쪽)
                        {
                            // Repeats the formation-opening sequence, advancing 15 to 16.
                            mTutorial.mSubStep = 16;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);
                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_7_FIGHT:
                switch (subStep)
                {
                    case 1:
                        {
                            // The sub-step is advanced before ChangeToChallenga starts the scene
                            // load, and the scene callback runs later.
                            mTutorial.mSubStep = 2;

                            ChangeToChallenga();

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 5:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            mTutorial.mSubStep = 6;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            // Advances 5 to 6 and opens the entry named "menu" through the main
                            // menu view.
                            s1.SendMessage("PressMenuButton", "menu", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 7:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            mTutorial.mSubStep = 8;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            // Advances 7 to 8 and opens the entry named "friend".
                            s1.SendMessage("PressMenuButton", "friend", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                    case 9:
                        {
                            // Only advances 9 to 10 and hides the prompt.
                            mTutorial.mSubStep = 10;
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_8_PATROL: // 순찰
                switch (subStep)
                {
                    case 1:     // 메인 화면 월드 클릭 > NvMainMenuSceneUIView
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 1 to 2 and opens the entry named "world" through the main
                            // menu view on target.
                            mTutorial.mSubStep = 2;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("PressMenuButton", "world", SendMessageOptions.DontRequireReceiver);

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_9_DAILYMISSION: // 일일임무
                switch (subStep)
                {
                    case 1:
                        {
                            if (target == null)
                            {
                                return;
                            }
                            // Advances 1 to 2 and sends enterQuestLog, like sub-step 8 of the
                            // first step, but it checks target first.
                            mTutorial.mSubStep = 2;
                            NvMainMenuSceneUIView s1 = target.GetComponent<NvMainMenuSceneUIView>();
                            s1.SendMessage("enterQuestLog", SendMessageOptions.DontRequireReceiver);
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_10_TREASURE: // 보물사냥
                switch (subStep)
                {
                    case 1:
                        {
                            // Same daily challenge scene load as the fight step, advancing 1 to 2.
                            mTutorial.mSubStep = 2;
                            ChangeToChallenga();
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_STRENGTHEQUIPMENT: // 장비강화
                switch (subStep)
                {
                    case 1:// 메인 화면 무기 클릭 > NvMainMenuSceneUIView
                        {
                            GameObject go;
                            NvMainMenuSceneUIView script;
                            // Ignores target and finds the main menu view by its full path. Unlike
                            // the other cases, neither mSubStep nor mTree is changed here.
                            go = GameObject.Find("GameUICamera/GameUILayout Camera/Link/MainMenuSceneView");
                            script = go.GetComponent<NvMainMenuSceneUIView>();
                            script.SendMessage("PressMenuButton", "equip", SendMessageOptions.DontRequireReceiver);

                            mTutorial.TutorialChkActive("EquipUI");
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_ARENA: // 청룡기
                switch (subStep)
                {
                    case 1:
                        {
                            // Same daily challenge sequence as the fight and treasure steps.
                            mTutorial.mSubStep = 2;
                            ChangeToChallenga();
                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            case E_TUTORIAL_STEP.STEP_ANIMAL: // 애니멀슈트
                switch (subStep)
                {
                    //  메인 화면 포메이션 탭 클릭
                    case 1:
                        {
                            // Same formation-opening sequence as the forming step, advancing 1 to
                            // 2.
                            mTutorial.mSubStep = 2;
                            FormingSceneSingltonControler s1 = Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler;
                            s1.Open(false, null, null);

                            NvTutorialManager.TUTORIAL_MAINHOUSE_CLOSED = true;

                            mTree.SetActiveRecursively(false);
                        }
                        break;
                }
                break;
            // No inner switch, so every subStep value takes this path.
            case E_TUTORIAL_STEP.STEP_APPLY_TASK: // 특성
                {
                    GameObject go;
                    // Finds the master house button by its full path. If it is missing, only the
                    // prompt is hidden.
                    go = GameObject.Find("Main Scene/SpawnRoot/MasterHouse/Hitbox/Panel/BillboardButton/UIButton");
                    if (go != null)
                    {
                        NvUIButton button;
                        button = go.GetComponent<NvUIButton>();
                        button.SendMessage("OnClick");
                    }
                    // mSubStep is not changed by this step.
                    mTree.SetActiveRecursively(false);
                }
                break;
        }
    }

    /// <summary>
    /// Shows the loading indicator, then adds "Scene_DailyChallenge". The callback hides the
    /// indicator again and marks the TreasureHuntTab it finds as opened through an added scene.
    /// </summary>
    private void ChangeToChallenga()
    {
        NvCommonUIManager m_CommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        // This indicator stays up until the scene callback below hides it.
        m_CommonUIManager.ShowLoadingIndicator(true, true);

        ((SceneManager)Singlton.getInstance("SceneManager")).AddScene("Scene_DailyChallenge",
        (string scenename) =>
        {
           
            m_CommonUIManager.ShowLoadingIndicator(false, false);
            // Looked up only after the scene is added, because the tab comes from that scene.
            TreasureHuntTab m_TiamatTreasurHuntGUI = Object.FindObjectOfType(typeof(TreasureHuntTab)) as TreasureHuntTab;
            // Marks the tab as opened through an added scene, right after the scene has loaded.
            m_TiamatTreasurHuntGUI.m_IsAddSceneOpenType = true;                     
        },true);

    }
}
