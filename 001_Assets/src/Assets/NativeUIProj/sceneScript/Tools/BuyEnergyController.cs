using UnityEngine;
using com.ixdalor.io;

// The charge scene's panel that buys energy back with the player's coins (recoverEnergy 100012): PVE energy or PVP
// energy. At STAT_INIT it asks the server what the purchase costs (d = 1: nothing is spent) and shows the energy,
// the price and the coins the player holds; OK buys (d = 0: the server spends the coins and answers the player's
// new state), Cancel closes. Too few coins lead to the "not enough coins" panel, the server's limits (Max_Exceed)
// to the warning panel; m_CustomCb is called once a purchase went through.
public class BuyEnergyController : ChargeSceneBaseController
{
	// the server's "type" of recoverEnergy
	public enum E_BUYTYPE
	{
		TYPE_PVE = 1,
		TYPE_PVP = 2,
	}

	public UILabel m_EnergyNameLbl;
	public UILabel m_EnergyNumLbl;
	public UILabel m_CostLbl;
	public GameObject m_PveIcon;
	public GameObject m_PvpIcon;

	public ChargeSceneModel.ReqFinishCb m_CustomCb;

	E_BUYTYPE m_BuyType = E_BUYTYPE.TYPE_PVE;
	int m_Price;
	int m_CurrentNcoin;

	public void SetType(E_BUYTYPE type)
	{
		m_BuyType = type;
	}

	protected override void Update()
	{
		base.Update();

		switch (m_Status)
		{
			case E_BASIC_STAT.STAT_INIT:
				{
					// ask the price only
					(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
					(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(true);

					m_SceneController.m_Model.RequestRecoverEnergy((int)m_BuyType, 1, OnGotPrice);

					m_Status = E_BASIC_STAT.STAT_WAITING;
					break;
				}
		}
	}

	void OnGotPrice()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_RecoverInfo != null)
		{
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

			m_Price = model.m_RecoverInfo.mcoin;
			m_CurrentNcoin = NvPlayerManager.getInstance().CurrentPlayer.mCoin;

			m_EnergyNameLbl.text = lm.GetValue(m_BuyType == E_BUYTYPE.TYPE_PVE ? "PveEnergy" : "PvpEnergy");
			m_EnergyNumLbl.text = "+" + model.m_RecoverInfo.energy.ToString();
			if (m_Price > m_CurrentNcoin)
			{
				m_CostLbl.text = "[ff0000]" + m_Price.ToString() + "[-]/" + m_CurrentNcoin.ToString();
			}
			else
			{
				m_CostLbl.text = m_Price.ToString() + "/" + m_CurrentNcoin.ToString();
			}
			if (m_PveIcon != null)
			{
				m_PveIcon.SetActiveRecursively(m_BuyType == E_BUYTYPE.TYPE_PVE);
			}
			if (m_PvpIcon != null)
			{
				m_PvpIcon.SetActiveRecursively(m_BuyType == E_BUYTYPE.TYPE_PVP);
			}

			SetStatus(E_BASIC_STAT.STAT_IN);
		}
		else
		{
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED);
		}
	}

	void OnPressConfirmBuyEnergy()
	{
		if (m_Price > NvPlayerManager.getInstance().CurrentPlayer.mCoin)
		{
			SetStatus(E_BASIC_STAT.STAT_END);
			m_SceneController.InsuffientNCoin();
			return;
		}

		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

		m_SceneController.CloseCollider();

		m_SceneController.m_Model.RequestRecoverEnergy((int)m_BuyType, 0, OnBought);

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnPressCancelBuyEnergy()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

		m_SceneController.CloseCollider();

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnBought()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_RecoverInfo != null)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept", false);

			if (model.m_RecoverInfo.owner != null)
			{
				NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(model.m_RecoverInfo.owner);
			}

			if (m_CustomCb != null)
			{
				m_CustomCb();
			}
		}
		else
		{
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED);
		}
	}
}
