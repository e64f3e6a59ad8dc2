/*
 * Drives a raid-boss area screen: it shows trigger progress, the PVE cost, remaining raid count
 * and the player's two energy values, and switches between normal, multi and union raid types.
 * Each tab click asks the raid controller's area model for area data, and the matching callback
 * stores it in m_AreaMsg, m_Percent and m_RemainNum and redraws labels, slider, background and
 * rank panels. A raid trigger locks the dialog, and its response starts a chain: a random delay, a
 * reward effect scene, the percent label, then one or two reward dialogs. Every Lock in that chain
 * is paired with an Unlock in a later callback or in OnMsgError. Separately, lazyUpdateImpl polls
 * the player's energy every ten real seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NvUIRaidAreaDlg : NvRaidDlgBase
{
	//-- sound
	private NvSoundController m_SoundCtr = null;

	//--
	private NvPlayerManager m_PlayerMgr = null;

	//--
	private NvRaidBossController m_RaidBossCtr = null;
	/// <summary>
	/// Filled only by the charge-scene continuations, which look up the controller with
	/// FindObjectOfType after the charge scene is loaded; it is separate from mChargeSceneCtrl,
	/// which the PVE purchase path uses.
	/// </summary>
	private ChargeSceneController m_ChargeSceneCtrl = null;

	//--
	private MsgRaidBossArea m_AreaMsg = null;
	/// <summary>
	/// Latest raid trigger response. Its case_type selects the reward effect scene and reward
	/// dialog, and its progress_reward is cleared once that dialog has been shown.
	/// </summary>
	private MsgTrigRaidBoss m_RaidMsg = null;
	/// <summary>
	/// Set to null before each boss list request and refilled by OnReceiveBossList, which passes it
	/// to the boss list dialog once that dialog exists.
	/// </summary>
	private MsgRaidBossList m_MsgBosslist = null;

	//--
	public Transform[] m_RaidPostionRangeTras = new Transform[2];
	/// <summary>
	/// Passed unchanged to every OpenRewardUI call below.
	/// </summary>
	public Transform[] m_RewardHeadPostionRangeTras = new Transform[2];
	public float m_HeadIconMoveSpeed = 100.0f;

	//--
	public CommonUITexture m_BackGroundTex;
	public UISlider m_Slider;
	public UILabel m_PercentLab;
	public UILabel m_RaidCostLab;
	public UILabel m_RaidRemainNum;
	public UISprite m_HeadIcon;
	public UILabel m_RiceNumLab;
	public UILabel m_HuoLiNumLab;

	//rank
	public GameObject m_PersonalRank;
	public GameObject m_UnionRank;
	public GameObject m_CurRank;
	public GameObject m_ExploreTime;

	/// <summary>
	/// Shown for the multi and union tabs, hidden for the normal tab.
	/// </summary>
	public GameObject m_BossListBt;

	public string m_RaidRewardViewName = string.Empty;

	/// <summary>
	/// Localized prefix loaded once in OnDlgCreate; ApplyPercent puts it before the number and the
	/// percent sign.
	/// </summary>
	private string m_PercentFinishedText = string.Empty;
	private string m_RaidNotEnoughPveText = string.Empty;

	/// <summary>
	/// The tab callbacks set these six sprites together, so only the chosen tab has both its
	/// background and title checked.
	/// </summary>
	public UISprite m_TabNormalBG;
	public UISprite m_TabMultiBG;
	public UISprite m_TabUnionBG;

	public UISprite m_TabUnionTitle;
	public UISprite m_TabNormalTitle;
	public UISprite m_TabMultiTitle;

	/// <summary>
	/// Progress from 0 upward as sent by the server: trigger_progress from area data,
	/// progress_after from a trigger. The slider shows it divided by 100.
	/// </summary>
	private int m_Percent = 0;
	/// <summary>
	/// Inserted into the localized remaining-count text. Only the normal tab and trigger responses
	/// update it.
	/// </summary>
	private int m_RemainNum = 0;

	/// <summary>
	/// Start at -1 so the first energy poll sees a difference and fills the labels.
	/// </summary>
	private int m_pveEnergy = -1;
	private int m_pvpEnergy = -1;

	//总控制
	private ChargeSceneController mChargeSceneCtrl = null;

	//冷却定时
	private float mfCooldownTicks = 0;
	/// <summary>
	/// mfRealtime stays 0 until the first lazyUpdateImpl tick seeds it, and mfDeltatime is the real
	/// time between ticks. The cooldown counts down from 10 seconds between energy polls.
	/// </summary>
	private float mfRealtime = 0;
	private float mfDeltatime = 0;

	/// <summary>
	/// PVE energy needed to trigger a raid. It reads 0 until the first area response arrives.
	/// </summary>
	private int m_RaidCost
	{
		get
		{
			if (m_AreaMsg == null)
			{
				return 0;
			}
			return m_AreaMsg.trigger_cost_pve;
		}
	}

	/// <summary>
	/// Caches the sound, localization and player singletons. The raid controller is located in the
	/// loaded scene, so it must already exist when the dialog is created. The charge controller may
	/// still be null here and is fetched again when a purchase is needed.
	/// </summary>
	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		m_SoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;

		NvLocalizationManager lcm = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
		m_PercentFinishedText = lcm.GetValue("RaidBossFinished");
		m_RaidNotEnoughPveText = lcm.GetValue("RaidBossPveNotEnough");

		m_PlayerMgr = (NvPlayerManager)Singlton.getInstance("NvPlayerManager");

		m_RaidBossCtr = (NvRaidBossController)NvRaidBossController.FindObjectOfType(typeof(NvRaidBossController));

		mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
	}

	public NvRaidBossController GetController()
	{
		return m_RaidBossCtr;
	}

	protected override void OnDlgInit()
	{
		Apply();
	}

	/// <summary>
	/// Runs on init and after every OnReceiveRaidArea. The dialog passes itself to the raid system,
	/// and afterwards the three rank panels are hidden; later tab responses show them per raid
	/// type.
	/// </summary>
	public void 	Apply()
	{
		ApplyAllRaidUI();

		NvRaidBossSystem system = (NvRaidBossSystem)Singlton.getInstance("NvRaidBossSystem");
		system.UpdateRaidModel(this);

		HideRankUI();
	}

	/// <summary>
	/// default hide rank
	/// </summary>
	void HideRankUI()
	{
		m_PersonalRank.SetActiveRecursively(false);

		m_UnionRank.SetActiveRecursively(false);

		m_CurRank.SetActiveRecursively(false);
	}

	/// <summary>
	/// Does nothing once an area message is cached, so only the first call reaches the model.
	/// </summary>
	private void RequestAreaMsg()
	{
		if (m_AreaMsg == null)
		{
			m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossArea(this, OnReceiveRaidArea);
		}
	}

	/// <summary>
	/// While the request is outstanding m_MsgBosslist stays null.
	/// </summary>
	private void RequestBossList()
	{
		m_MsgBosslist = null;
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossList(this, OnReceiveBossList);
	}

	private void ApplyAllRaidUI()
	{
	}

	/// <summary>
	/// Floors the bar at 0.01 so it never looks empty; for example 0 gives 0.01 and 45 gives 0.45.
	/// There is no upper clamp here, while TryToNotFinishScoreSliderMove clamps at 1.
	/// </summary>
	private void ApplySlider()
	{
		if (m_Slider != null)
		{
			m_Slider.sliderValue = Mathf.Max(0.01f,(float)m_Percent/100.0f);
		}
	}

	private void ApplyPercent()
	{
		m_PercentLab.text = NvGlobalFunc.TextColorBlack + m_PercentFinishedText + m_Percent.ToString() + "%";
	}

	/// <summary>
	/// The cost is drawn black when the player has enough energy and red otherwise; for example, a
	/// cost of 20 with 15 energy gives a red "20".
	/// </summary>
	private void ApplyCost()
	{
		bool result = IsHaveEnoughCost();
		m_RaidCostLab.text = (result?NvGlobalFunc.TextColorBlack:NvGlobalFunc.TextColorRed) + m_RaidCost.ToString();
	}

	/// <summary>
	/// String.Replace swaps every "X" in the localized template, so a remaining count of 3 fills
	/// each placeholder with "3".
	/// </summary>
	private void ApplyRemainNum()
	{
		NvLocalizationManager lcm = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
		string text = lcm.GetValue("RaidBossRemainNum");
		text = text.Replace("X",m_RemainNum.ToString());

		m_RaidRemainNum.text = text;
	}

	/// <summary>
	/// Writes both labels and stores the values that UpdatePlayerEnergy compares against next time.
	/// </summary>
	private void ApplyPlayerDate()
	{
		if (m_PlayerMgr != null && m_PlayerMgr.CurrentPlayer != null)
		{
			m_RiceNumLab.text = m_PlayerMgr.CurrentPlayer.energy.ToString();
			m_HuoLiNumLab.text = m_PlayerMgr.CurrentPlayer.energy_pvp.ToString();
			m_pveEnergy = m_PlayerMgr.CurrentPlayer.energy;
			m_pvpEnergy = m_PlayerMgr.CurrentPlayer.energy_pvp;
		}
	}

	/// <summary>
	/// Redraws only when either energy has changed since the last ApplyPlayerDate. It runs from the
	/// cooldown timer and as the callback of the energy purchase dialog.
	/// </summary>
	private void UpdatePlayerEnergy()
	{
		if (m_PlayerMgr != null && m_PlayerMgr.CurrentPlayer != null)
		{
			if (m_pveEnergy != m_PlayerMgr.CurrentPlayer.energy || m_pvpEnergy != m_PlayerMgr.CurrentPlayer.energy_pvp)
			{
				ApplyPlayerDate();
			}
		}
	}

	public void OnBossList()
	{
		Utility.DebugLog("==========>>>>>>>OnBossList " , null);
		m_SoundCtr.PlaySe("se_click",false);
		RequestBossList();
	}

	//国王召集
	private void OnRaidBoss()
	{
		// If the player cannot pay, the energy purchase dialog opens and no request is sent, so
		// the dialog stays unlocked.
		if(m_RaidCost > m_PlayerMgr.CurrentPlayer.energy)
		{
			//  提示
			NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.NOMAL_ENERGE,
				UpdatePlayerEnergy, null);
		}
		else
		{
			Utility.DebugLog("==========>>>>>>>OnRaidBoss " , null);
			m_SoundCtr.PlaySe("se_click",false); 
			// Starts the run animation, sends the trigger and locks the dialog. The lock is
			// released in _OnRewardAniFinish on success or in OnMsgError on failure.
			mSpriteAnim.PlayRun(true);
			m_RaidBossCtr.m_RaidAreaModel.RequestTrigRaidBoss(this, OnReceiveTrigRaidBoss);
			Lock();
		}
	}

	/// <summary>
	/// Callback of the error message box. Only result 1 continues to the PVE energy purchase; any
	/// other result does nothing.
	/// </summary>
	private void ChooseResult(int result,object userContext)
	{
		if (result == 1)
		{
			OnBtnAddPveEnergyClicked();
		}
	}

	/// <summary>
	/// goto pve energy purchase
	/// </summary>
	private void OnBtnAddPveEnergyClicked()
	{
		// Fetches the charge controller again. If it is still missing, a coroutine waits for it
		// instead of failing.
		if (mChargeSceneCtrl == null)
		{
			mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;

			if (mChargeSceneCtrl == null)
			{
				StartCoroutine("AsyncBuyPve");
				return;
			}
		}
		mChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE, UpdateEnergy);
	}

	/// <summary>
	/// Checks once per frame until the player manager exposes a charge controller, then opens the
	/// PVE purchase. It has no timeout.
	/// </summary>
	IEnumerator AsyncBuyPve()
	{
		while (mChargeSceneCtrl == null)
		{
			yield return null;
			mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		}

		mChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE, UpdateEnergy);
	}

	/// <summary>
	/// When no charge controller is in the scene, the dialog locks and loads ChargeScene, and the
	/// continuation unlocks it. Otherwise the continuation is called at once with an empty scene
	/// name, which it ignores.
	/// </summary>
	private void OnBtnAddPvpEnergyClicked()
	{
		Utility.DebugLog("==========>>>>>>> PVP OnBtnAddPvpEnergyClicked ", null);

		SceneManager sceneMgr = (SceneManager)Singlton.getInstance("SceneManager");
		ChargeSceneController charge = (ChargeSceneController)ChargeSceneController.FindObjectOfType(typeof(ChargeSceneController));

		if (charge == null)
		{
			Lock();
			sceneMgr.AddScene("ChargeScene", onLoadChargeSceneForPvP, true);
		}
		else
		{
			onLoadChargeSceneForPvP(string.Empty);
		}
	}

	/// <summary>
	/// Resets the shared raid type to NORMAL before leaving for the construction site scene.
	/// </summary>
	private void OnPressQuit()
	{
		Utility.DebugLog("==========>>>>>>>OnPressQuit " , null);
		m_SoundCtr.PlaySe("se_quit",false);
		NvRaidBossSystem system = (NvRaidBossSystem)Singlton.getInstance("NvRaidBossSystem");
		system.raidBossType = RaidBossType.NORMAL;

		SceneManager scenemgr = (SceneManager)Singlton.getInstance("SceneManager");
		scenemgr.ChangeScene("Scene - ConstructionSite",null);
	}
	
	/// <summary>
	/// Stores the area data and counters, releases the lock, then redraws through Apply.
	/// </summary>
	public void OnReceiveRaidArea(object mobj)
	{
		MsgRaidBossArea msg = mobj as MsgRaidBossArea;
		m_RemainNum = msg.remain_normal_rb_num;
		m_AreaMsg = msg;
		m_Percent = msg.trigger_progress;

		Unlock();

		Apply();
	}

	/// <summary>
	/// m_RaidMsg must be stored before PlayRaidAnim, because the coroutine reads its case_type. The
	/// slider is left alone here and moves only after the delay.
	/// </summary>
	public void OnReceiveTrigRaidBoss(object mobj)
	{
		MsgTrigRaidBoss msg = mobj as MsgTrigRaidBoss;
		m_RemainNum = msg.remain_normal_rb_num;

		m_Percent = msg.progress_after;
		m_RaidMsg = msg;

		PlayRaidAnim();

		ApplyCost();
		ApplyPlayerDate();
		ApplyRemainNum();
	}

	/// <summary>
	/// The list dialog is created asynchronously, so the message is handed over inside the creation
	/// callback, once GetBossList can return it.
	/// </summary>
	public void OnReceiveBossList(object mobj)
	{
		Unlock();
		m_MsgBosslist = mobj as MsgRaidBossList;

		m_RaidBossCtr.m_RaidAreaView.CreateBosslist(
			delegate(NvUIDialogBase dlg)
			{
				NvUIRaidBossListDlg bosslist = m_RaidBossCtr.m_RaidAreaView.GetBossList();
				bosslist.SetMsg(m_MsgBosslist);
				m_RaidBossCtr.m_RaidAreaView.OpenBossList(null);
			});
	}

	private void ApplyRewardShow(MsgTrigRaidBoss msg)
	{
	}
	
	private void PlayRaidAnim()
	{
        StartCoroutine("StopRaidAnim");
	}

    /// <summary>
    /// Waits a random 0.8 to 1.2 seconds, for example 0.95, before stopping the run animation and
    /// moving the slider. case_type is cast to REWORD_TYPE and indexes the eight-entry effect
    /// arrays, so it has to be 0 to 7.
    /// </summary>
    public IEnumerator StopRaidAnim()
    {
        float time = Random.Range(0.8f, 1.2f);
        yield return new WaitForSeconds(time);

        mSpriteAnim.PlayRun(false);
        ApplySlider();
        //
        _rewardAni((REWORD_TYPE)m_RaidMsg.case_type);
    }


	/// <summary>
	/// Tweens the bar from its current value to full over 0.2 seconds. iTween calls
	/// UpdateProgressbar and ApplyFinishScoreSlider by name, so renaming them breaks the tween.
	/// </summary>
	private void TryToFinishScoreSliderMove()
	{
		float from = m_Slider.sliderValue;
		float to = 1.0f;
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", from,    
			"to", to,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "UpdateProgressbar",
			"oncompletetarget",gameObject,
			"oncomplete", "ApplyFinishScoreSlider"
			));
	}

	private void ApplyFinishScoreSlider()
	{
		m_SoundCtr.PlaySe("se_finish",false);
		ApplySlider();
		OnProgressAnimationDone();
	}

	/// <summary>
	/// Same tween, but it ends at m_Percent / 100 capped at 1; for example 130 stops at 1.0. It
	/// finishes in OnProgressAnimationDone.
	/// </summary>
	private void TryToNotFinishScoreSliderMove()
	{
		float from = m_Slider.sliderValue;
		float to = Mathf.Min(1.0f, (float)m_Percent/100.0f);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", from,    
			"to", to,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "UpdateProgressbar",
			"oncompletetarget",gameObject,
			"oncomplete", "OnProgressAnimationDone"
			));
	}

	private void UpdateProgressbar(float val)
	{
		m_Slider.sliderValue = val;
	}

	/// <summary>
	/// Shared end of both slider paths: it refreshes the percent text, then opens the reward
	/// dialogs.
	/// </summary>
	private void OnProgressAnimationDone()
	{
		Utility.DebugLog("==========>>>>>>>OnPlusHuoli " , null);
		ApplyPercent();
		PlayUI();
	}

	/// <summary>
	/// Does nothing before any trigger response. Otherwise it locks and shows the progress reward
	/// first, as type 7 (REWORD_PROGRESS), when present, and then the case reward.
	/// </summary>
	private void PlayUI()
	{
		if (m_RaidMsg != null)
		{
			Lock();
			if (m_RaidMsg.progress_reward != null)
			{
				m_RaidBossCtr.m_RaidAreaView.OpenRewardUI(7, m_RewardHeadPostionRangeTras, OnProgressRewardUIOver);
			}
			else
			{
				m_RaidBossCtr.m_RaidAreaView.OpenRewardUI(m_RaidMsg.case_type, m_RewardHeadPostionRangeTras, OnPlayUIOver);
			}
		}
	}

	/// <summary>
	/// Unlocks, then clears progress_reward so a later PlayUI goes straight to the case reward. It
	/// removes its own callback and opens the case reward dialog, whose creation callback locks
	/// again; OnPlayUIOver then releases that lock.
	/// </summary>
	public void OnProgressRewardUIOver(NvRaidRewardBase basereward)
	{
		Unlock();
		m_RaidMsg.progress_reward = null;
		m_RaidBossCtr.m_RaidAreaView.RemoveRewardUICallback(1, OnProgressRewardUIOver);

		m_RaidBossCtr.m_RaidAreaView.OpenRewardUI(m_RaidMsg.case_type, m_RewardHeadPostionRangeTras, OnPlayUIOver, (dlg)=>{Lock();});
	}

	public void OnPlayUIOver(NvRaidRewardBase basereward)
	{
		Utility.DebugLog("@@@@@@==========>>>>>>>OnPlayUIOver " , null);
		m_RaidBossCtr.m_RaidAreaView.OnPlayUIOver(basereward);
		Unlock();
	}

	//--
	private bool IsHaveEnoughCost()
	{
		// Without a current player the cost counts as unaffordable.
		if (m_PlayerMgr != null && m_PlayerMgr.CurrentPlayer != null)
		{
			Utility.DebugLogWarning("======> m_RaidCost : " + m_RaidCost, null);
			return m_PlayerMgr.CurrentPlayer.energy >= m_RaidCost ? true : false;
		}

		return false;
	}

	private int GetPercent()
	{
		if (m_AreaMsg != null)
		{
			return m_AreaMsg.trigger_progress;
		}
		return 0;
	}

	/// <summary>
	/// Unlock balances the Lock taken before AddScene. The controller is searched for again because
	/// the newly loaded scene creates it.
	/// </summary>
	private void onLoadChargeSceneForPvP(string scenename)
	{
		Unlock();

		m_ChargeSceneCtrl = (ChargeSceneController)ChargeSceneController.FindObjectOfType(typeof(ChargeSceneController));

		m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, UpdateEnergy);
	}

	private void onLoadChargeSceneForPvE(string scenename)
	{
		Unlock();

		m_ChargeSceneCtrl = (ChargeSceneController)ChargeSceneController.FindObjectOfType(typeof(ChargeSceneController));

		m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE, UpdateEnergy);
	}

	/// <summary>
	/// Callback of the purchase dialogs. It refreshes the energy labels, the cost colour and the
	/// remaining text.
	/// </summary>
	private void UpdateEnergy()
	{
		ApplyPlayerDate();
		ApplyCost();
		ApplyRemainNum();
	}
	
	#region life circle
	// -*- Interface Implementation -*-
	protected override void lazyUpdateImpl()
	{
		// The first tick only stores the start time, and later ticks measure the gap.
		// realtimeSinceStartup is not affected by Time.timeScale.
		base.lazyUpdateImpl();
		
		if (mfRealtime < float.Epsilon)
		{
			mfRealtime = Time.realtimeSinceStartup;
		}
		else
		{
			float newtime = Time.realtimeSinceStartup;
			mfDeltatime = newtime - mfRealtime;
			mfRealtime = newtime;
		}
		
		//-- 检测CD
		if (mfCooldownTicks > float.Epsilon)
		{
			// Counts down by real elapsed time; for example 10 with gaps of 3, 4 and 4 seconds
			// gives 7, 3 and then -1.
			mfCooldownTicks -= mfDeltatime;
		}
		
		// Reaching zero resets the timer to 10 and polls energy. Because the timer starts at 0,
		// the first tick polls at once.
		if (mfCooldownTicks <= 0.0f)
		{
			mfCooldownTicks = 10.0f;
			//--update
			UpdatePlayerEnergy();
		}
	}
	
	protected void OnDlgClose()
	{
		base.OnDlgClose();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	#endregion

	//--
	private void ApplyBackground()
	{
		m_BackGroundTex.ChangeRaidAreaTexture(GetRandomBackGroud());
	}

	private void ApplyHeadIcon()
	{
		m_HeadIcon.spriteName = GetHeadIcon();
	}

	private string GetHeadIcon()
	{
		// The suffix is "_m" when gender is 0 and "_f" for any other value.
		string picname = Utility.School2IconSpriteName(m_PlayerMgr.CurrentPlayer.school) + (m_PlayerMgr.CurrentPlayer.gender==0?"_m":"_f");
		return picname;
	}

	private string GetRandomBackGroud()
	{
		return "map1";
	}

	#region msg
	/// <summary>
	/// Stops the run animation and restores the previous raid type for msgid 100001. A server
	/// MsgError opens a message box, and code 720033 also routes its OK through ChooseResult. With
	/// no message at all, a connection-failure box returns to the last scene. The lock is always
	/// released at the end.
	/// </summary>
	public virtual void OnMsgError(object userObj)
	{
		if(mSpriteAnim!=null){
			mSpriteAnim.PlayRun(false);
		}
		
		NvRaidBossModel.MsgErrorInstance result = userObj as NvRaidBossModel.MsgErrorInstance;
		uint msgid = result.msgid;
		
		NvRaidBossModel raidbossmodel = (NvRaidBossModel)NvRaidBossModel.FindObjectOfType(typeof(NvRaidBossModel));
		
		if(msgid==100001)//处理分配世界崩溃问题
		{
			m_RaidBossCtr.m_RaidAreaModel.curRaidBossType = m_RaidBossCtr.m_RaidAreaModel.lastRaidBossType;
		}
		NvCommonUIManager commonManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		
		if(result.msg != null){
			MsgBase errMsg = result.msg as MsgBase;
			
			MsgError msgError = errMsg as MsgError;
			if (msgError != null)
			{
				NvCommonUIManager.MessageDescriptor descriptor = new NvCommonUIManager.MessageDescriptor();
				descriptor.errorBase = msgError;
				descriptor.title = msgError.err.message.title;
				descriptor.details = msgError.err.message.message;
				
				if(msgError.err.code == 720033) // no raidboss time
				{
					commonManager.showMessageBox(descriptor.details,descriptor.title,
					                             NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,ChooseResult);
				}
				else{
					commonManager.showMessageBox(descriptor.details,descriptor.title,
					                             NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
				}
			}
			else{
				Utility.DebugLogError("=====>>>>  errMsg == null", null);
			}
		}else{
			NvLocalizationManager lcm =  Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			string text = lcm.GetValue("ConnectionFailed");
			
			commonManager.showMessageBox(text,string.Empty,
			                             NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
			                             delegate(int okResult, object userContext)
			                             {
			                             	raidbossmodel.ReturnLastSceneMsgError();
			                             });
		}
		
		Unlock();
	}
	#endregion

	#region 普通，联盟，多多人
	public void OnClickNormal()
	{
		// The old type is saved first so that OnMsgError can restore it if the request fails. The
		// union and multi handlers do the same.
		m_RaidBossCtr.m_RaidAreaModel.lastRaidBossType = m_RaidBossCtr.m_RaidAreaModel.curRaidBossType;
		m_RaidBossCtr.m_RaidAreaModel.curRaidBossType = RaidBossType.NORMAL;
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossArea(this, OnReceiveRaidAreaNormal);
	}

	public void OnClickMulti()
	{
		m_RaidBossCtr.m_RaidAreaModel.lastRaidBossType = m_RaidBossCtr.m_RaidAreaModel.curRaidBossType;
		m_RaidBossCtr.m_RaidAreaModel.curRaidBossType = RaidBossType.MULTI;
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossArea(this, OnReceiveRaidAreaMulti);
	}

	public void OnClickUnion()
	{
		m_RaidBossCtr.m_RaidAreaModel.lastRaidBossType = m_RaidBossCtr.m_RaidAreaModel.curRaidBossType;
		m_RaidBossCtr.m_RaidAreaModel.curRaidBossType = RaidBossType.UNION;
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossArea(this, OnReceiveRaidAreaUnion);
	}

	/// <summary>
	/// Only the normal response refreshes the remaining count and shows explore time. It hides all
	/// rank panels and the boss list button.
	/// </summary>
	public void OnReceiveRaidAreaNormal(object mobj)
	{
		NvRaidBossSystem system = (NvRaidBossSystem)Singlton.getInstance("NvRaidBossSystem");
		system.raidBossType = RaidBossType.NORMAL;
		mSpriteAnim.HideRole(false);
		MsgRaidBossArea msg = mobj as MsgRaidBossArea;
		m_AreaMsg = msg;
		m_Percent = m_AreaMsg.trigger_progress;
		m_RemainNum = m_AreaMsg.remain_normal_rb_num;
		ApplyPercent();
		ApplyCost();
		ApplyPlayerDate();
		ApplySlider();
		ApplyRemainNum();
		ChangeBG("senl");

		NvGlobalFunc.SetCheckSprite(m_TabNormalBG,true);
		NvGlobalFunc.SetCheckSprite(m_TabNormalTitle,true);

		NvGlobalFunc.SetCheckSprite(m_TabMultiBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabMultiTitle,false);

		NvGlobalFunc.SetCheckSprite(m_TabUnionBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabUnionTitle,false);

		m_PersonalRank.SetActiveRecursively(false);
		m_UnionRank.SetActiveRecursively(false);
		m_CurRank.SetActiveRecursively(false);
		
		m_ExploreTime.SetActiveRecursively(true);

		m_BossListBt.SetActiveRecursively(false);
	}

	/// <summary>
	/// The multi response shows only the current-rank panel and the boss list button. It leaves
	/// m_RemainNum unchanged.
	/// </summary>
	public void OnReceiveRaidAreaMulti(object mobj)
	{
		NvRaidBossSystem system = (NvRaidBossSystem)Singlton.getInstance("NvRaidBossSystem");
		system.raidBossType = RaidBossType.MULTI;
		mSpriteAnim.HideRole(false);
		MsgRaidBossArea msg = mobj as MsgRaidBossArea;
		m_AreaMsg = msg;
		m_Percent = m_AreaMsg.trigger_progress;
		ApplyPercent();
		ApplyCost();
		ApplyPlayerDate();
		ApplySlider();
		ChangeBG("mojie");
		NvGlobalFunc.SetCheckSprite(m_TabNormalBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabNormalTitle,false);

		NvGlobalFunc.SetCheckSprite(m_TabMultiBG,true);
		NvGlobalFunc.SetCheckSprite(m_TabMultiTitle,true);

		NvGlobalFunc.SetCheckSprite(m_TabUnionBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabUnionTitle,false);


		m_PersonalRank.SetActiveRecursively(false);
		m_UnionRank.SetActiveRecursively(false);
		m_CurRank.SetActiveRecursively(true);

		m_ExploreTime.SetActiveRecursively(false);

		m_BossListBt.SetActiveRecursively(true);
	}

	/// <summary>
	/// The union response shows the personal and union rank panels and the boss list button.
	/// </summary>
	public void OnReceiveRaidAreaUnion(object mobj)
	{
		NvRaidBossSystem system = (NvRaidBossSystem)Singlton.getInstance("NvRaidBossSystem");
		system.raidBossType = RaidBossType.UNION;
		mSpriteAnim.HideRole(false);
		MsgRaidBossArea msg = mobj as MsgRaidBossArea;
		m_AreaMsg = msg;
		m_Percent = m_AreaMsg.trigger_progress;
		ApplyPercent();
		ApplyCost();
		ApplyPlayerDate();
		ApplySlider();
		ChangeBG("huoshan");

		NvGlobalFunc.SetCheckSprite(m_TabNormalBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabNormalTitle,false);

		NvGlobalFunc.SetCheckSprite(m_TabMultiBG,false);
		NvGlobalFunc.SetCheckSprite(m_TabMultiTitle,false);

		NvGlobalFunc.SetCheckSprite(m_TabUnionBG,true);
		NvGlobalFunc.SetCheckSprite(m_TabUnionTitle,true);

		m_PersonalRank.SetActiveRecursively(true);
		m_UnionRank.SetActiveRecursively(true);
		m_CurRank.SetActiveRecursively(false);

		m_ExploreTime.SetActiveRecursively(false);

		m_BossListBt.SetActiveRecursively(true);
	}
	#endregion

	#region rank
	void OnUnionRank()
	{
		// All three rank buttons request page 1 with flag 1. Their responses share one
		// NvRaidBossUnionRank dialog and differ only in the RAIDBOSSRANK kind passed to it.
		RequestGuildRankList(1, 1);
	}
	
	void OnPersonalRank()
	{
		RequestGuildMemberRankList(1, 1);
	}
	
	void OnCurrentRank()
	{
		RequestPlayerRankList(1, 1);
	}

	public void RequestPlayerRankList(int page, int flag = 0)
	{
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossPlayerRank(this, page, flag, OnReceiveRankPlayerInfo);
	}

	public void RequestGuildRankList(int page, int flag = 0)
	{
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossGuildRank(this, page, flag, OnReceiveRankGuildInfo);
	}

	public void RequestGuildMemberRankList(int page, int flag = 0)
	{
		m_RaidBossCtr.m_RaidAreaModel.RequestRaidBossGuildMemberRank(this, page, flag, OnReceiveRankGuildMemberInfo);
	}

	/// <summary>
	/// Reuses the rank dialog if one exists; otherwise it creates one and fills it in the creation
	/// callback, which captures mobj.
	/// </summary>
	public void OnReceiveRankGuildInfo(object mobj)
	{
		Unlock();

		NvRaidBossUnionRank unionrank = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
		if (unionrank == null)
		{
			m_RaidBossCtr.m_RaidAreaView.CreateUnionRanklist(
				delegate(NvUIDialogBase dlg)
				{
					
					NvRaidBossUnionRank unionrank1 = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
					unionrank1.SetMsg(RAIDBOSSRANK.RAND_GUID,mobj,this);
					m_RaidBossCtr.m_RaidAreaView.OpenUnionRankList(null);
				});
		
		}else{
			unionrank.SetMsg(RAIDBOSSRANK.RAND_GUID,mobj,this);
		}
	}

	public void OnReceiveRankGuildMemberInfo(object mobj)
	{
		Unlock();
		
		NvRaidBossUnionRank unionrank = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
		if (unionrank == null)
		{
			m_RaidBossCtr.m_RaidAreaView.CreateUnionRanklist(
				delegate(NvUIDialogBase dlg)
				{
					NvRaidBossUnionRank unionrank1 = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
					unionrank1.SetMsg(RAIDBOSSRANK.RAND_GUID_MEMBER,mobj,this);
					m_RaidBossCtr.m_RaidAreaView.OpenUnionRankList(null);
				});
			
		}else{
			unionrank.SetMsg(RAIDBOSSRANK.RAND_GUID_MEMBER,mobj,this);
		}
	}

	public void OnReceiveRankPlayerInfo(object mobj)
	{
		Unlock();
		
		NvRaidBossUnionRank unionrank = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
		if (unionrank == null)
		{
			m_RaidBossCtr.m_RaidAreaView.CreateUnionRanklist(
				delegate(NvUIDialogBase dlg)
				{
					NvRaidBossUnionRank unionrank1 = m_RaidBossCtr.m_RaidAreaView.GetUnionRankList();
					unionrank1.SetMsg(RAIDBOSSRANK.RANK_PLAYER,mobj,this);
					m_RaidBossCtr.m_RaidAreaView.OpenUnionRankList(null);
				});
			
		}else{
			unionrank.SetMsg(RAIDBOSSRANK.RANK_PLAYER,mobj,this);
		}
	}
	#endregion

	public UITexture[] mBGAnimTexs;

	/// <summary>
	/// Loads the texture from "UI Prefabs/RaidBoss/" plus the name. Each call gives every entry in
	/// mBGAnimTexs a new soft-clip material carrying that texture.
	/// </summary>
	public void ChangeBG(string picname)
	{
		AssetBundleLoader loader = (AssetBundleLoader)Singlton.getInstance("AssetBundleLoader");

		loader.LoadSingleAsset("UI Prefabs/RaidBoss/" + picname, 
                             delegate(object obj, AssetLoadHandle args, bool isError)
		                     {
		                     	Texture texture = obj as Texture;
		                     	//
			                     if(mBGAnimTexs!=null){
													for(int i=0;i<mBGAnimTexs.Length;i++){
														mBGAnimTexs[i].material = new Material(Shader.Find("Unlit/Transparent Colored (SoftClip)"));
														mBGAnimTexs[i].material.mainTexture = texture;
													}
												}
		                     	//
		                     }, null);
	}

	public NvRaidBossSpriteAnim mSpriteAnim;


	/// <summary>
	/// Indexed by REWORD_TYPE values 0 to 7. An empty scene entry skips the effect, and an empty
	/// sound entry stays silent.
	/// </summary>
	public string[] mRewardEffectScene = new string[8];
	public string[] mRewardEffectSE = new string[8];
	
	/// <summary>
	/// With no scene for this type, it finishes at once; otherwise it adds the effect scene and
	/// continues in _afterRewardAniLoad.
	/// </summary>
	private void _rewardAni(REWORD_TYPE rewardtype)
	{
		string effectscene = mRewardEffectScene[(int)rewardtype];
		
		if(string.IsNullOrEmpty(effectscene)){
			_OnRewardAniFinish();
		}else{
			SceneManager scenemgr = ((SceneManager)Singlton.getInstance("SceneManager"));
			scenemgr.AddScene(effectscene, _afterRewardAniLoad, false);
		}
	}
	
	private void _afterRewardAniLoad(string name)
	{
		// Maps the loaded scene name back to an index from 1 to 5, or 0 when nothing matches. If
		// two entries share a name, the lower index wins.
		REWORD_TYPE rewardtype =
			(REWORD_TYPE)(name==mRewardEffectScene[1]?1:
			              name==mRewardEffectScene[2]?2:
			              name==mRewardEffectScene[3]?3:
			              name==mRewardEffectScene[4]?4:
			              name==mRewardEffectScene[5]?5:0);
		
		if(rewardtype!=REWORD_TYPE.REWORD_NULL){
			
			AutoDestroyAfterAnim anim = (AutoDestroyAfterAnim)AutoDestroyAfterAnim.FindObjectOfType(typeof(AutoDestroyAfterAnim));
			
			// Removing before adding keeps exactly one subscription, even if the same animation
			// object is found again.
			anim.mOnFinsih -= _OnRewardAniFinish;
			anim.mOnFinsih += _OnRewardAniFinish;
			
			string sestr = mRewardEffectSE[(int)rewardtype];
			if(!string.IsNullOrEmpty(sestr)){
				NvSoundController sound = (NvSoundController)Singlton.getInstance("NvSoundController");
				sound.PlaySe(sestr,false);
			}
			
		}
	}
	
	/// <summary>
	/// Releases the trigger lock. A percent of 0 takes the finish path, which plays se_finish
	/// before OnProgressAnimationDone; any other value goes straight there, and both paths reach
	/// PlayUI.
	/// </summary>
	private void _OnRewardAniFinish()
	{
		Unlock();

		if(m_Percent==0){
			ApplyFinishScoreSlider();
			return;
		}

		OnProgressAnimationDone();
	}

	#region ENUM
	public enum RaidType
	{
		BaseReward = 0,
		SpeReward,
		Hello,
		Shop,
		Boss,
		PVP,
		Chief,
		Max,
	};

	/// <summary>
	/// Cast from the server's case_type. REWORD_NULL to REWORD_PROGRESS are 0 to 7, matching the
	/// eight-entry reward effect arrays.
	/// </summary>
	public enum REWORD_TYPE        // your custom enumeration
	{
		REWORD_NULL,
		REWORD_GIFT,
		REWORD_FRIEND,
		REWORD_SHOP,
		REWORD_BOSS,
		REWORD_CHALLENGE,
		REWORD_CHIEF,
		REWORD_PROGRESS,
		REWORD_TYPE_MAX,
	};
	#endregion



};
