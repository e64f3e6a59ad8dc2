/*
 * Shows a raid boss's details in a dialog driven by the inherited m_Msg reply: name and level,
 * type marker, HP bar, time left and the two battle energy costs. Each time the in-effect begins,
 * the avatar is hidden and Apply fills the labels. The first OnDlgRun after opening creates the
 * boss avatar, and its loaded event passes the boss data to the card portrait. Later runs refresh
 * the time label only when its text changes. Closing or ending the dialog hides and clears the
 * avatar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class NvRaidBossRewardBossDlg : NvRaidRewardBase
{	
	//DECLARE ELEMENT COLLECTOR BEGIN
	public UILabel mLblBossName;
	public UISprite mImgBossType;
	public NvRaidBossHpBar mBarBossHP;
	public UILabel mLblRemainTime;
	public UILabel mLblNormalBattleCost;
	public UILabel mLblStrengthenBattleCost;
	public UILabel mLblStrengthenBattleDesc;
	public NvAvatarShow mAvaBossShow;
	public NvUIButton mBtnClose;
	//DECLARE ELEMENT COLLECTOR END
	
	private string mBattleNotEnoughStr = string.Empty;
	private string mTimeUpdateCur = string.Empty;
	/// <summary>
	/// Last text written to mLblRemainTime; OnTimeUpdate compares against it so the label is set
	/// only when the formatted time changes.
	/// </summary>
	private string mTimeUpdateOld = string.Empty;
	private ChargeSceneController mChargeSceneCtrl;
	private NvRaidBossController mRaidBossCtr;
	private NvLocalizationManager mLocalMgr;
	private NvPlayerManager mPlayerMgr;
	
	#region boss card protrait
	private NvRaidBossDetailCardConver mCardProtrait;
	#endregion
	
	#region time
	/// <summary>
	/// Built from the boss expire date and the reply's system time in SetDlgInfo, then reused by
	/// OnTimeUpdate on each run.
	/// </summary>
	private System.DateTime m_RealExpireTime;
	#endregion
	
	/// <summary>
	/// Limits avatar creation in OnDlgRun to once per opening; OnDlgInit resets it.
	/// </summary>
	bool isOpenAvatar = false;
	//*********************状态 隶属数据********************************
	
	#region NvUIDialogBase
	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		//DO INIT BASE BEGIN
		
		//DO INIT BASE END
		
		//DO SELF INIT BEGIN
		mRaidBossCtr = FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;
		mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		mPlayerMgr = NvPlayerManager.getInstance();
		SetShowAvatar(false);
		// Removing before adding keeps a single subscription if OnDlgCreate runs more than once.
		mAvaBossShow.eventOnAvatarLoaded -= new OnElementTriggered(OnAvatarLoaded);
		mAvaBossShow.eventOnAvatarLoaded += new OnElementTriggered(OnAvatarLoaded);
		mBtnClose.eventOnClick += new OnElementTriggered(onBtnCloseClicked);
		m_EvtOnOver += new DelegateOnOver(onDlgOver);
		mBattleNotEnoughStr = mLocalMgr.GetValue("RaidBossBattleNoEnough");
		//DO SELF INIT END
	}
	
	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		isOpenAvatar = false;
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		if(effect == EDialogEffect.in_effect)
		{
			SetShowAvatar(false);
			Apply();
		}
	}
	#endregion
	#region btn
	public void Apply()
	{
		// Without both the reply and its boss, the labels and avatar show are left untouched.
		if(m_Msg != null && m_Msg.boss != null)
		{
			SetAvatarShow();
			SetDlgInfo();
		}
	}
	#endregion
	
	#region avatar
	private void SetAvatarShow()
	{
		bool ok = mAvaBossShow.IsCreatOk();
		
		if(ok == false)
		{
			// The avatar show is created only when it reports it is not created yet.
			mAvaBossShow.CreateAvatarShow(null);
		}
	}
	
	private void OnAvatarLoaded(object sender,object context)
	{
		// The portrait is only fetched in ShowAvatar; if the load event fires before that, no
		// attributes are applied.
		if(mCardProtrait != null)
		{
			mCardProtrait.SetAttr(m_Msg.boss);
		}
	}
	
	public void SetShowAvatar(bool flag)
	{
		mAvaBossShow.setVisible(flag);
		mAvaBossShow.SetAvatarVisible(flag);
	}
	
	private void ShowAvatar(int bossappid)
	{
		SetShowAvatar(true);

		if(mCardProtrait == null)
		{
			// The first call takes the portrait from the avatar show's converter script; later
			// calls reactivate it, since onDlgOver deactivates it.
			mCardProtrait = mAvaBossShow.AvatarConverScript as NvRaidBossDetailCardConver;
		}
		else
		{
			mCardProtrait.gameObject.SetActiveRecursively(true);
		}
		
		mAvaBossShow.CreateAvatar(bossappid, 1, -1);
	}
	#endregion

	#region info update
	private void SetDlgInfo()
	{
		string name = (string)m_Msg.GetDictName(m_Msg.boss.chara_id);
		// For example, a name "Golem" with boss_lv 12 gives "Golem LV:12".
		name += " LV:" + m_Msg.boss.boss_lv;
		mLblBossName.text = name;

		// Type 0 hides the type sprite and type 1 shows it; any other value leaves it as it was.
		if(m_Msg.boss.boss_type == 0)
		{
			mImgBossType.gameObject.SetActiveRecursively(false);
		}
		else if(m_Msg.boss.boss_type == 1)
		{
			mImgBossType.gameObject.SetActiveRecursively(true);
		}
		
		mBarBossHP.SetHPDisplay(m_Msg.boss.remain_hp, m_Msg.boss.origin_hp);
		
		
		m_RealExpireTime = mRaidBossCtr.m_RaidAreaView.GetRealExpireTime(m_Msg.boss.expire_date, m_Msg.system_time);
		
		string timet = mRaidBossCtr.m_RaidAreaView.GetTimeText(m_RealExpireTime, false);
		mLblRemainTime.text = timet;
		
		// Each reply cost is compared with current PVP energy: the first color tag marks a cost
		// the player can't meet, the second one they can. With 3 energy and a cost of 5, the first
		// tag is used.
		if(mPlayerMgr.CurrentPlayer.energy_pvp < m_Msg.pvp_energy_normal)
		{
			mLblNormalBattleCost.text = "[ff0000]" + m_Msg.pvp_energy_normal.ToString();
		}
		else
		{
			mLblNormalBattleCost.text = "[ffffff]" + m_Msg.pvp_energy_normal.ToString();
		}
		
		if(mPlayerMgr.CurrentPlayer.energy_pvp < m_Msg.pvp_energy_strengthen)
		{
			mLblStrengthenBattleCost.text = "[ff0000]" + m_Msg.pvp_energy_strengthen.ToString();
		}
		else
		{
			mLblStrengthenBattleCost.text = "[ffffff]" + m_Msg.pvp_energy_strengthen.ToString();
		}
		
		string miscMeg = mLocalMgr.GetValue("RaidBossBattleStrengthenDesc");
		// The percent is scaled by 100 before replacing &1 in the localized text; a value of 2
		// becomes "200".
		int value = m_Msg.strengthen_percent * 100;
		miscMeg = miscMeg.Replace("&1", value.ToString());
		mLblStrengthenBattleDesc.text = miscMeg;
	}
	
	private void OnTimeUpdate()
	{
		if(m_Msg != null && m_Msg.boss != null)
		{
			mTimeUpdateCur = mRaidBossCtr.m_RaidAreaView.GetTimeText(m_RealExpireTime, false);
			// CompareTo gives 0 only for equal strings, so the label is written only when the text
			// differs.
			if(mTimeUpdateOld.CompareTo(mTimeUpdateCur) != 0)
			{
				mLblRemainTime.text = mTimeUpdateCur;
				mTimeUpdateOld = mTimeUpdateCur;
			}
		}
	}
	#endregion

	#region network
	private void RequestBattle(int type)
	{
		// Type 0 is the normal battle and 1 the strengthened one, matching the two click handlers.
		mRaidBossCtr.m_RaidAreaModel.RequestRaidBossBattle(this, m_Msg.boss.instance_id, type, new NvRaidBossModel.delegateOnReceiveMsg(OnReceiveBossBattle), true);
	}
	
	public void OnReceiveBossBattle(object msg)
	{
		mRaidBossCtr.OnBeginToBossBattle();
	}
	#endregion
	
	protected override void OnDlgRun()
	{
		base.OnDlgRun();
		
		// Waits until the dialog is open and the reply with its boss exists before creating the
		// avatar.
		if(isOpened && m_Msg != null && m_Msg.boss != null && !isOpenAvatar)
		{
			isOpenAvatar = true;
			SetShowAvatar(true);
			this.ShowAvatar(m_Msg.boss.chara_id);
		}
		
		this.OnTimeUpdate();
	}
	
	//dlg relevant
	private void onBtnCloseClicked(object sender,object context)
	{
        if (null != mAvaBossShow)
        {
            mAvaBossShow.setVisible(false);
            mAvaBossShow.SetAvatarVisible(false);
            mAvaBossShow.Clear(false);
        }

		OnOver();
	}
	
	private void OnNormalBattleClicked()
	{
		// When energy is short, the PVP energy purchase dialog opens instead of sending a battle
		// request.
		if(!IsEnoughCommonNeedEnergy())
		{
			NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.PVP_ENERGE, null, null);
		}
		else
		{
			RequestBattle(0);
		}
	}
	
	private void OnHigherBattleClicked()
	{
		if(!IsEnoughStrengthenNeedEnergy())
		{
			NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.PVP_ENERGE, null, null);
		}
		else
		{
			RequestBattle(1);
		}
	}
	
	private void onDlgOver(NvRaidRewardBase dlg)
	{
		if (mCardProtrait != null)
		{
			// Deactivated here and reactivated by ShowAvatar on the next opening.
			mCardProtrait.gameObject.SetActiveRecursively(false);
		}
		if (null != mAvaBossShow)
		{
			mAvaBossShow.Clear(false);
		}
	}
	
	private bool IsEnoughCommonNeedEnergy()
	{
		// Energy equal to the cost counts as enough; only a strictly greater cost returns false.
		if (mPlayerMgr.CurrentPlayer.CostSettings.pvp_energy_normal > mPlayerMgr.CurrentPlayer.energy_pvp)
		{
			return false;
		}	
		
		return true;
	}
	
	private bool IsEnoughStrengthenNeedEnergy()
	{
		if (mPlayerMgr.CurrentPlayer.CostSettings.pvp_energy_strengthen > mPlayerMgr.CurrentPlayer.energy_pvp)
		{
			return false;
		}
		
		return true;
	}
	

	//Buy
	private void CallBuy()
	{
		// If the charge controller isn't cached, it is looked up again; if still missing, AsyncBuy
		// waits for it.
		if (mChargeSceneCtrl == null)
		{
			mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
			if (mChargeSceneCtrl == null)
			{
				StartCoroutine("AsyncBuy");
				return;
			}
		}
			
		mChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(UpdateEnergyStatus));
	}

	IEnumerator AsyncBuy()
	{
		// Polls once per frame until the player manager exposes a charge controller, then opens
		// the same PVP buy dialog.
		while (mChargeSceneCtrl == null)
		{
			yield return null;
			mChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		
		mChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(UpdateEnergyStatus));
	}

	private void UpdateEnergyStatus()
	{
		this.mPlayerMgr = null;
		// Called when the purchase finishes; recolors both cost labels by the same rule as
		// SetDlgInfo using the refetched player's energy.
		mPlayerMgr = NvPlayerManager.getInstance();
		
		if (mPlayerMgr.CurrentPlayer.energy_pvp < m_Msg.pvp_energy_normal)
		{
			mLblNormalBattleCost.text = "[ff0000]" + m_Msg.pvp_energy_normal.ToString();
		}
		else
		{
			mLblNormalBattleCost.text = "[ffffff]" + m_Msg.pvp_energy_normal.ToString();
		}
		
		if (mPlayerMgr.CurrentPlayer.energy_pvp < m_Msg.pvp_energy_strengthen)
		{
			mLblStrengthenBattleCost.text = "[ff0000]" + m_Msg.pvp_energy_strengthen.ToString();
		}
		else
		{
			mLblStrengthenBattleCost.text = "[ffffff]" + m_Msg.pvp_energy_strengthen.ToString();
		}
	}
	
	private void ChooseOkayCancel(int result,object userContext)
	{
		// Only result 1 starts the purchase; any other result does nothing.
		if (result == 1)
		{
			CallBuy();
		}
	}
}
