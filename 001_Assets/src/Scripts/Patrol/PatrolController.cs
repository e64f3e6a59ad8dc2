/*
 * Runs the patrol panel as a four-state flow. From E_SELECT, the start button sends message 50003
 * with the area id and the chosen round count. ProcessData then starts the countdown in the shared
 * PatrolModel. Update watches the model's flags to fill the gauge; when mbFinish is set, it
 * switches to E_RESULT and fills the PatrolResult view. The continue button returns to E_SELECT.
 * Three content objects are swapped so one view shows per state, and the single button is rewired
 * between OnBegin and OnContinue or hidden. UpdateInfoPatrolUI caches the quest fields that
 * UpdateInfoPatrolData uses after a full run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolController : ControllerBase {
	public enum E_STATE {
		E_SELECT = 0,
		E_NETWORK,
		E_PATROL,
		E_RESULT,
	};

	/// <summary>
	/// Moves E_SELECT to E_NETWORK in OnBegin, to E_PATROL in ProcessData, to E_RESULT in Update,
	/// and back to E_SELECT in OnContinue; a failed reply or ErrorNtf returns E_NETWORK to
	/// E_SELECT.
	/// </summary>
	public E_STATE meState = E_STATE.E_SELECT;
	public NvAreaController mAreaController;									//エリアコントローラ

	public PatrolModel mModel;													//巡回モデル
	
	//リソース
	public UILabel mName;														//名前
	public UISlider mSlider;													//ゲージ
	public UILabel mPatrolLabel;												//巡回中
	public UILabel mPatrolTime;													//巡回時間
	public UILabel Patrol;
	public GameObject mContent1;												//コンテンツ１
	public GameObject mContent2;												//コンテンツ２
	public GameObject mContent3;												//コンテンツ３
	public GameObject mButton;													//ボタン
	public GameObject mBackObj;													//向こうのボタン
	public GameObject mMaskObj;													//マスクオブジェクト

	public UILabel mInfoNow;													//今回爬塔中
	public UILabel mInfoPatrolNum;												//あとどのぐらい

	public UILabel mRewardExp;													//経験値
	public UILabel mRewardGold;

	public UILabel mPatrolWaiting;
	
	/// <summary>
	/// Set by OnBack so a second tap during the exit tween does nothing; EnterIn clears it for the
	/// next opening.
	/// </summary>
	private bool mbBack = false;												//二重処理防止用

	//爬塔情報
	private int Quest_Monster_Amount;
	/// <summary>
	/// Filled by UpdateInfoPatrolUI from the player's first quest target and read later by
	/// UpdateInfoPatrolData; Area_Monster_Num is the count found for that target in the area's
	/// monster table and is multiplied by the rounds run.
	/// </summary>
	private int Quest_Monster_Num;
	private int Area_Monster_Num;
	/// <summary>
	/// Frame counter for the waiting-text cycle in LateUpdate, not a duration of the patrol.
	/// </summary>
	private int Patrol_Time = 0;
	private int Quest_Monster_ID = -1;

	private void Awake() {
	}

	void Start () {
		Patrol.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Patrol");
		meState = E_STATE.E_SELECT;
		addModel(mModel);
		// ProcessData receives the replies to the 50003 request that RequestPatrol sends.
		registerDataObserver(50003u, ProcessData);
		ChangeButton(true, true);
	}

	/// <summary>
	/// Reopening the panel returns it to the selection view and the start button, whatever state it
	/// was left in.
	/// </summary>
	private void OnEnable () {
		meState = E_STATE.E_SELECT;
		mContent1.SetActiveRecursively(true);
		mContent2.SetActiveRecursively(false);
		mContent3.SetActiveRecursively(false);
		ChangeButton(true, true);
	}

	void LateUpdate () {
		// Post-increment makes iTime cycle 0..59 frame by frame; frames 1, 21 and 41 of each cycle
		// swap in the three waiting texts, e.g. Patrol_Time 81 gives iTime 21 and the second text.
		int iTime = (Patrol_Time++) % 60;
		
		if (iTime == 1)
		{
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			mPatrolWaiting.text = lm.GetValue("PatrolWaiting1");
		}
		else if (iTime == 21)
		{
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			mPatrolWaiting.text = lm.GetValue("PatrolWaiting2");
		}
		else if (iTime == 41)
		{
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			mPatrolWaiting.text = lm.GetValue("PatrolWaiting3");
		}
	}

	void Update () {
		switch (meState) {
		case E_STATE.E_SELECT:
			break;
		case E_STATE.E_PATROL:
			// mbStart is set by the model's StartPatrol and cleared when the countdown ends; the
			// back button stays hidden while it is set.
			if(mModel.mbStart) {
				mBackObj.SetActiveRecursively(false);
				
				// Completed rounds over total: with miTimes 5 and miLeftTimes 3 the gauge reads
				// 0.4 and the label shows 2 of 5; StartPatrol only sets mbStart when miTimes is
				// above zero.
				mSlider.sliderValue = (float)(mModel.miTimes - mModel.miLeftTimes) / (float)mModel.miTimes;
				NvLocalizationManager LM = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				mPatrolLabel.text = LM.GetValue("PatrolCurrentTimeFirst") + (mModel.miTimes - mModel.miLeftTimes).ToString() + LM.GetValue("PatrolCurrentTimeSecond");
				mPatrolTime.text =  LM.GetValue("PatrolTotalTimeFirst") + mModel.miTimes.ToString() + LM.GetValue("PatrolTotalTimeSecond");
			}

			// The model raises mbFinish one tick after the last round; clearing it below keeps
			// this block from running again next frame.
			if(mModel.mbFinish) {
				mBackObj.SetActiveRecursively(true);

				meState = E_STATE.E_RESULT;
				(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_finish", false);

				// Clears the deferred effect flags that OnBegin raised before sending the request.
				NvPlayerManager.getInstance().PendingLevelupEffect = false;
				NvPlayerManager.getInstance().PendingQuestFinishEffect = false;
				NvPlayerManager.getInstance().m_PendingEvnetScore = false;

				mModel.mbFinish = false;

				// Restores the last round count if energy still covers it, so the next selection
				// starts from the same number.
				mModel.ResetTimes();

				mContent1.SetActiveRecursively(false);
				mContent2.SetActiveRecursively(true);
				mContent3.SetActiveRecursively(false);
				// Refresh reads mModel.mExploreModel, which ProcessData stored from the reply.
				mContent2.GetComponent<PatrolResult>().Refresh();

				// Shows the button as the continue button wired to OnContinue.
				ChangeButton(false, true);

				NvTutorial pNvTutorial = NvTutorialManager.getInstance().CurrentTutorial;
				if (pNvTutorial != null)
				{
					pNvTutorial.TutorialPatrol("end");
				}
			}
			break;
		case E_STATE.E_RESULT:
			// mbSuspend is set by PatrolSuspend when the server returned fewer rounds than
			// requested; the notice is shown once, after the result view opens.
			if(mModel.mbSuspend) {
				mModel.mbSuspend = false;
				NvCommonUIManager UIM = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
				NvLocalizationManager LM = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				UIM.showMessageBox(LM.GetValue("PatrolInvFull"), string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
			}
			break;
		}
	}

	#region ボタンの変化

	/// <summary>
	/// With bOn false, the button is hidden and its UIButtonMessage target cleared, so no handler
	/// fires. Otherwise, bBegin picks the start sprite with OnBegin, or the continue sprite with
	/// OnContinue.
	/// </summary>
	private void ChangeButton(bool bBegin, bool bOn) {
		if(!bOn) {
			mButton.SetActiveRecursively(false);
			mButton.GetComponent<UIButtonMessage>().functionName = string.Empty;
			return;
		}
		if(bBegin) {
			mButton.SetActiveRecursively(true);
			mButton.transform.Find("Background").GetComponent<UISprite>().spriteName = bOn ? "start_on" : "start_off";
			mButton.GetComponent<UIButtonMessage>().functionName = "OnBegin";
		}
		else {
			mButton.SetActiveRecursively(true);
			mButton.transform.Find("Background").GetComponent<UISprite>().spriteName = bOn ? "continue_on" : "continue_off";
			mButton.GetComponent<UIButtonMessage>().functionName = "OnContinue";
		}
	}

	#endregion

	#region メッセージフロー

	public void RequestPatrol() {
		string id = mModel.mId.ToString();
		Utility.DebugLog("The dungeon id is " + id);
		Utility.DebugLog("The round is " + mModel.miTimes.ToString());
		// The argument template for message 50003 is filled with the area id and requested rounds;
		// the reply comes back to ProcessData.
		NetworkUtils.NetworkArgument argument = NvNetworkHandler.getInstance().queryNetworkArgument(50003u);
		argument.modifyField("dungeon_id", id);
		argument.modifyField("round", mModel.miTimes.ToString());
		mModel.requestNetworkMessage(50003u, argument, null, true);
	}

	public void ProcessData(object _obj) {
		Utility.DebugLog("ProcessData from network.");
		// A successful reply is kept on the model for PatrolResult, and the player's base data is
		// updated from it.
		MsgBase rMsgManager = (MsgBase)_obj;
		if (rMsgManager.isSuccess)
		{
			MsgAutoExplore pPacket = _obj as MsgAutoExplore;
			mModel.mExploreModel = pPacket;
			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			player.SetBaseData(pPacket.owner);
			
			// Compares the returned round with the request. With 5 requested and 5 returned, a
			// full run starts and quest progress is updated. With 3 returned, a 3-round run is
			// flagged as suspended and quest progress is left as is.
			if(pPacket.round >= mModel.miTimes) 
			{
				PatrolSuccess();
				UpdateInfoPatrolData();
			}
			else 
			{
				PatrolSuspend(pPacket.round);
			}
		}
		else
		{
			// On failure, the panel returns to selection and the pending effect flags set by
			// OnBegin are cleared.
			meState = E_STATE.E_SELECT;

			NvPlayerManager.getInstance().PendingLevelupEffect = false;
			NvPlayerManager.getInstance().PendingQuestFinishEffect = false;
			NvPlayerManager.getInstance().m_PendingEvnetScore = false;
		}
	}

	/// エラー通知
	public void ErrorNtf() {
		// Reached through PatrolModel.OnMessageErrorImpl; only a pending request is cancelled, and
		// other states are left alone.
		if(meState == E_STATE.E_NETWORK) {
			meState = E_STATE.E_SELECT;
		}
	}
	#endregion

	#region アニメーション

	/// 入ります
	public void EnterIn()
	{
		// Opening scales the panel up over 0.5 s, resets the gauge and back guard, and fills name,
		// quest info and rewards from the area's current icon model.
		NvTutorial pNvTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		if (pNvTutorial != null)
		{
			pNvTutorial.TutorialPatrol("in");
		}

		mbBack = false;
		mSlider.sliderValue = 0.0f;
		TweenScale t = TweenScale.Begin(this.gameObject, 0.5f, Vector3.one);
		// When the tween ends it calls OnFinishEnterIn on this object, which destroys the tween
		// component.
		t.callWhenFinished = "OnFinishEnterIn";
		t.eventReceiver = this.gameObject;

		mName.text = mAreaController.mModel.mCurrentIconModel.mName; //名前
		UpdateInfoPatrolUI();

		mRewardExp.text = mAreaController.mModel.mCurrentIconModel.mRewardExp.ToString(); //経験値
		mRewardGold.text = mAreaController.mModel.mCurrentIconModel.mRewardGold.ToString();
		mMaskObj.SetActiveRecursively(true);
	}

	/// 出ていきます
	public void EnterOut()
	{
		NvTutorial pNvTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		if (pNvTutorial != null)
		{
			pNvTutorial.TutorialPatrol("out");
		}


		// Shrinks to 0.02 in x and y over 0.5 s; OnFinishEnterOut then deactivates the whole
		// panel.
		TweenScale t = TweenScale.Begin(this.gameObject, 0.5f, new Vector3(0.02f, 0.02f, 1f));
		t.callWhenFinished = "OnFinishEnterOut";
		t.eventReceiver = this.gameObject;
		mMaskObj.SetActiveRecursively(false);
	}

	/// <summary>
	/// Receives the tweener named in callWhenFinished and removes it once the scale-in is done.
	/// </summary>
	private void OnFinishEnterIn(UITweener twn)
	{
		Destroy(twn);
	}

	private void OnFinishEnterOut(UITweener twn)
	{
		this.gameObject.SetActiveRecursively(false);
		Destroy(twn);
	}

	#endregion

	#region ボタン

	private void OnBack(GameObject obj) {
		if(!mbBack) {
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);
			mbBack = true;
			EnterOut();
		}
	}

	private void OnBegin(GameObject obj) {
		
		NvTutorial pNvTutorial = NvTutorialManager.getInstance().CurrentTutorial;
		if (pNvTutorial != null)
		{
			pNvTutorial.TutorialPatrol("start");
		}

		// Needs at least one round and the selection state, so taps while a request is pending
		// send nothing; the tutorial hook above runs either way.
		if(mModel.miTimes > 0 && meState == E_STATE.E_SELECT) {
			// These flags are cleared again when the run finishes or the reply fails.
			NvPlayerManager.getInstance().PendingLevelupEffect = true;
			NvPlayerManager.getInstance().PendingQuestFinishEffect = true;
			NvPlayerManager.getInstance().m_PendingEvnetScore = true;

			RequestPatrol();
			meState = E_STATE.E_NETWORK;
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		}
	}

	/// <summary>
	/// Starts a run of the requested miTimes. The gauge gets miTimes + 1 steps so each round from 0
	/// to miTimes is a stop; 5 rounds give 6 steps. The button is hidden for the run.
	/// </summary>
	private void PatrolSuccess() {
		mModel.StartPatrol();
		meState = E_STATE.E_PATROL;
		mSlider.sliderValue = 0.0f;
		mSlider.numberOfSteps = mModel.miTimes + 1;
		mContent1.SetActiveRecursively(false);
		mContent2.SetActiveRecursively(false);
		mContent3.SetActiveRecursively(true);
		ChangeButton(true, false);
	}

	/// <summary>
	/// Works like PatrolSuccess, but the run length is the server's round, which also overwrites
	/// miTimes and miLastTimes; mbSuspend requests the notice shown in E_RESULT.
	/// </summary>
	private void PatrolSuspend(int iTime) {
		mModel.mbSuspend = true;
		mModel.StartPatrol(iTime);
		meState = E_STATE.E_PATROL;
		mSlider.sliderValue = 0.0f;
		mSlider.numberOfSteps = mModel.miTimes + 1;
		mContent1.SetActiveRecursively(false);
		mContent2.SetActiveRecursively(false);
		mContent3.SetActiveRecursively(true);
		ChangeButton(true, false);
	}

	private void OnContinue(GameObject obj) {
		// Any state other than selection resets to the selection view and recomputes the quest
		// info, since the finished run may have changed it.
		if(meState != E_STATE.E_SELECT) {
			meState = E_STATE.E_SELECT;
			mSlider.sliderValue = 0.0f;
			mContent1.SetActiveRecursively(true);
			mContent2.SetActiveRecursively(false);
			mContent3.SetActiveRecursively(false);
			ChangeButton(true, true);
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

			UpdateInfoPatrolUI();
		}
	}

	#endregion

	#region 爬塔情報
	/// <summary>
	/// 爬塔情報を更新する
	/// </summary>
	private void UpdateInfoPatrolData() {
		// Zero means the last UpdateInfoPatrolUI found no quest target in this area, so nothing is
		// added.
		if(Area_Monster_Num <= 0) {
			return;
		}
		// Adds the target monsters from every round, capped at the target: 5 done plus 3 per round
		// over 4 rounds gives 17, capped to 15 for a target of 15.
		Quest_Monster_Num += Area_Monster_Num * mModel.miTimes;

		if(Quest_Monster_Num > Quest_Monster_Amount) {
			Quest_Monster_Num = Quest_Monster_Amount;
		}

		NvPlayerManager PM = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
		NvPlayer player = PM.CurrentPlayer;
		player.UpdateQuestTargetNum(Quest_Monster_ID, Quest_Monster_Num);
	}

	/// <summary>
	/// 爬塔情報を更新する
	/// </summary>
	private void UpdateInfoPatrolUI() {
		NvPlayerManager PM = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
		NvPlayer player = PM.CurrentPlayer;
		// Reset first so a non-matching area leaves UpdateInfoPatrolData nothing to add.
		Area_Monster_Num = 0;
		if (player.m_QuestTarget.m_DungeonID == mAreaController.mModel.mCurrentIconModel.mId)
		{
			mInfoNow.text = player.m_QuestTarget.m_QuestName;
			// Only the first quest target item is examined; the break below ends the loop after
			// one pass whether or not the area lists that monster.
			foreach (KeyValuePair<int, QuestTargetItem> item in player.m_QuestTarget.m_DictItem) 
			{
				Quest_Monster_ID = item.Value.target_id;
				Area_Monster_Num = 0;
				// On a miss, TryGetValue writes 0 and mInfoPatrolNum keeps its previous text.
				if (mAreaController.mModel.mCurrentIconModel.mMonsterInfo.monsters.TryGetValue(Quest_Monster_ID.ToString(), out Area_Monster_Num))
				{
					Quest_Monster_Amount = item.Value.target_amount;
					Quest_Monster_Num = item.Value.target_num;

					if(Quest_Monster_Num >= Quest_Monster_Amount || Area_Monster_Num <= 0) 
					{
						mInfoPatrolNum.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("PatrolQuestComplete");
					}
					else 
					{
						// Ceiling of remaining monsters over monsters per round: target 10, 3
						// done, 3 per round gives 7 / 3 = 2 remainder 1, so 3 rounds.
						int iTimes = (Quest_Monster_Amount - Quest_Monster_Num) / Area_Monster_Num;
						int iRemain = (Quest_Monster_Amount - Quest_Monster_Num) % Area_Monster_Num;
						if(iRemain != 0) 
						{
							iTimes += 1;
						}
						
						string strInfo = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("PatrolQuestNeed");
						// XXX in the localized text is the placeholder for the round count.
						mInfoPatrolNum.text = strInfo.Replace("XXX", iTimes.ToString());
					}
				}

				break;
			}
		}
		else
		{
			mInfoNow.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("None");
			mInfoPatrolNum.text = string.Empty;
		}

	}
	#endregion
}
