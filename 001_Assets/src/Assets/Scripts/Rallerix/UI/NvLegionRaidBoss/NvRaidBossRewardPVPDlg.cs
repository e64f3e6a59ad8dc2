/*
 * Offers a PVP fight against the message's pvp_tgt. When the dialog's in-effect starts, it shows
 * the target's frame and the energy cost, coloured by whether the player can pay it. A battle
 * click opens the energy purchase window when energy is short. Otherwise it configures the battle
 * manager with the raid boss challenge mode, the target id and the checksum, closes the dialog and
 * changes scene.
 */
using UnityEngine;

public class NvRaidBossRewardPVPDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	public NvRaidBossPlayerFrame mPlayerFrame;
	public UILabel mLblBattleCost;
	public NvUIButton mBtnClose;
	//DECLARE ELEMENT COLLECTOR END

	private NvPlayerManager mPlayerMgr;

	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		mPlayerMgr = NvPlayerManager.getInstance();
		mBtnClose.eventOnClick += new OnElementTriggered(onBtnCloseClicked);
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		if(effect == EDialogEffect.in_effect && m_Msg != null && m_Msg.pvp_tgt != null)
		{
			mPlayerFrame.SetFrameInfo(m_Msg.pvp_tgt);
			// A cost of 5 with 3 PVP energy gives "[ff0000]5". With 5 or more energy it gives
			// "[ffffff]5".
			mLblBattleCost.text = (IsEnoughEnergy() ? "[ffffff]" : "[ff0000]") + m_Msg.random_pvp_energy.ToString();
		}
	}

	private void onBtnCloseClicked(object sender,object context)
	{
		OnOver();
	}

	private void OnPVPBattleClicked()
	{
		if(!IsEnoughEnergy())
		{
			// When energy is short, this opens the purchase window and returns without starting a
			// battle.
			NvEnergyItemBuyControler.Inst.Open(NvEnergeItemBuy.EnergyType.PVP_ENERGE, null, null);
			return;
		}
		NvBattleManager battleMgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
		battleMgr.SetBattleType(BattleMode.ChanllegeInRaidBoss, null);
		battleMgr.SetPkTargetPlayerId(m_Msg.pvp_tgt.player_id);
		battleMgr.CheckSum = m_Msg.checksum;
		// The dialog is closed before the scene change starts.
		OnOver();
		Singlton<SceneManager>.getInstance().ChangeScene("BattleScene - Arena2", null, false);
	}

	private bool IsEnoughEnergy()
	{
		// Energy equal to the cost counts as enough.
		return mPlayerMgr.CurrentPlayer.energy_pvp >= m_Msg.random_pvp_energy;
	}
}
