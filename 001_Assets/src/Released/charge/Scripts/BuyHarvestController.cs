using UnityEngine;
using com.ixdalor.io;

// The charge scene's panel that ends a building's harvest cool-down with the player's coins (clearBldgCD 10012).
// SetBldgData gives the building, the seconds left and its name; at STAT_INIT the panel asks the server the price
// (d = 1: nothing is spent) and shows it with the time left (counting down) and the coins the player holds. OK
// buys (d = 0: the server spends the coins and answers the building's new state), and the building in the village
// the player selected can be harvested at once; Cancel closes. Too few coins lead to the "not enough coins" panel,
// "no cool-down left" and "harvest full" to the warning panel.
public class BuyHarvestController : ChargeSceneBaseController
{
	public UILabel m_BldgNameLbl;
	public UILabel m_TimeLbl;
	public UILabel m_CostLbl;

	BuildingData m_Bldg;
	float m_TimeLeft;
	string m_ConsName = string.Empty;
	int m_Price;
	int m_CurrentNcoin;

	public void SetBldgData(BuildingData bldg, int time, string consName)
	{
		m_Bldg = bldg;
		// Counted down locally each frame from these seconds.
		m_TimeLeft = time;
		m_ConsName = consName;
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

					// d = 1 asks the price only; OnGotPrice runs when the answer comes.
					m_SceneController.m_Model.RequestHarvestCD(1, m_Bldg.bldg_id, m_Bldg.location, OnGotPrice);

					// WAITING keeps Update from sending the request again every frame.
					m_Status = E_BASIC_STAT.STAT_WAITING;
					break;
				}
			case E_BASIC_STAT.STAT_IN_ING:
			case E_BASIC_STAT.STAT_NORMAL:
				{
					// Stops counting at zero.
					if (m_TimeLeft > 0f)
					{
						m_TimeLeft -= Time.deltaTime;
						ShowTimeLeft();
					}
					break;
				}
		}
	}

	void ShowTimeLeft()
	{
		NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		// E.g. 3725 seconds show 01:02:05, with the localized colon between the parts.
		int left = m_TimeLeft > 0f ? (int)m_TimeLeft : 0;
		m_TimeLbl.text = string.Format("{0:00}" + lm.GetValue("Colon") + "{1:00}" + lm.GetValue("Colon") + "{2:00}",
			left / 3600, (left / 60) % 60, left % 60);
	}

	void OnGotPrice()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_HarvestCD != null)
		{
			m_Price = model.m_HarvestCD.mcoin;
			// The coins at the time of the price; OK reads them again, as they may change
			// meanwhile.
			m_CurrentNcoin = NvPlayerManager.getInstance().CurrentPlayer.mCoin;

			m_BldgNameLbl.text = m_ConsName;
			ShowTimeLeft();
			// Red when the player cannot pay; OK then leads to the not-enough-coins panel.
			if (m_Price > m_CurrentNcoin)
			{
				m_CostLbl.text = "[ff0000]" + m_Price.ToString() + "[-]/" + m_CurrentNcoin.ToString();
			}
			else
			{
				m_CostLbl.text = m_Price.ToString() + "/" + m_CurrentNcoin.ToString();
			}

			SetStatus(E_BASIC_STAT.STAT_IN);
		}
		else
		{
			// The three codes listed are the refusals with panels of their own.
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED, MSG_ERR_CODE.E_ERR_NO_NEED_CD, MSG_ERR_CODE.E_ERR_HARVEST_FULL);
		}
	}

	void OnPressConfirmBuyHarvest()
	{
		if (m_Price > NvPlayerManager.getInstance().CurrentPlayer.mCoin)
		{
			SetStatus(E_BASIC_STAT.STAT_END);
			m_SceneController.InsuffientNCoin();
			return;
		}

		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

		m_SceneController.CloseCollider();

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
		m_SceneController.m_Model.RequestHarvestCD(0, m_Bldg.bldg_id, m_Bldg.location, OnBought);

		// The panel leaves at once; the answer arrives later in OnBought.
		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnPressCancelBuyHarvest()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

		m_SceneController.CloseCollider();

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnBought()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_HarvestCD != null)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept", false);

			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			BuildingData bldg = model.m_HarvestCD.building;
			if (bldg != null && bldg.owner != null)
			{
				// The player's data from the reply replaces the local one.
				player.SetBaseData(bldg.owner);
			}

			// the structure the player opened the building dialog on can be harvested now
			NvPlayerDataXChange xchange = player.GetProxy((int)NvProxy.EProxyType.ePT_PlayerDataXChange) as NvPlayerDataXChange;
			// Only the selected structure is cleared, and only when it stands at the bought
			// building's location.
			if (xchange != null && xchange.LastSelectedStructure != null && xchange.LastSelectedStructure.location == m_Bldg.location)
			{
				xchange.LastSelectedStructure.ClearGatherCounter();
			}
		}
		else
		{
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED, MSG_ERR_CODE.E_ERR_NO_NEED_CD, MSG_ERR_CODE.E_ERR_HARVEST_FULL);
		}
	}
}
