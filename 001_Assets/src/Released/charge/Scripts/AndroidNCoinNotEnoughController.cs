using UnityEngine;

// The charge scene's "not enough coins" panel (ChargeSceneController.InsuffientNCoin): it tells the player that
// the coins he holds do not pay for what he chose and offers the top-up (BuyNCoin, the platform's billing) or to
// leave.
public class AndroidNCoinNotEnoughController : ChargeSceneBaseController
{
	public UILabel m_HintLbl;
	public UILabel m_CoinLbl;

	protected override void Update()
	{
		// the panel comes in: what the player holds
		if (m_Status == E_BASIC_STAT.STAT_IN)
		{
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			m_HintLbl.text = lm.GetValue("NotEnough");
			m_CoinLbl.text = NvPlayerManager.getInstance().CurrentPlayer.mCoin.ToString();
		}

		base.Update();
	}

	// to the top-up panel
	void OnPressBuyNCoin()
	{
		SetStatus(E_BASIC_STAT.STAT_END);
		m_SceneController.BuyNCoin();
	}

	void OnPressCancelNCoin()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

		m_SceneController.CloseCollider();

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}
}
