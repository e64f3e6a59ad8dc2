using UnityEngine;

// The charge scene's top-up panel (ChargeSceneController.BuyNCoin): the player picks how many coins to buy
// (+1/+10/-1/-10) and pays them with the platform's currency through the Ixdalor billing of the scene's
// IxdalorBalanceController (session, transaction on the game server, the SDK's debit dialog, commit). The coins
// come with the commit's reply; the panel only reports the outcome. Where the platform's billing is not there
// (the desktop player loads no IxdalorBalanceScene) nothing can be bought.
public class AndroidBuyNCoinController : ChargeSceneBaseController
{
	public UILabel m_NumLbl;
	public UILabel m_BalanceLbl;
	public UILabel m_CoinLbl;

	int m_Num = 1;
	IxdalorBalanceController m_BalanceCtrl;

	public int Num
	{
		get
		{
			return m_Num;
		}
		set
		{
			m_Num = value;
			m_NumLbl.text = m_Num.ToString();
		}
	}

	protected override void Update()
	{
		base.Update();

		switch (m_Status)
		{
			case E_BASIC_STAT.STAT_INIT:
				{
					Num = 1;
					m_CoinLbl.text = NvPlayerManager.getInstance().CurrentPlayer.mCoin.ToString();
					m_BalanceLbl.text = IxdalorBalanceControl.currencyName + " " + IxdalorBalanceController.mValBalance;

					SetStatus(E_BASIC_STAT.STAT_IN);
					break;
				}
		}
	}

	void PlusNum()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		Num = m_Num + 1;
	}

	void PlusTenNum()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		Num = m_Num + 10;
	}

	void DecreseNum()
	{
		if (m_Num - 1 >= 1)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
			Num = m_Num - 1;
		}
		else
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_unable", false);
		}
	}

	void DecreseTenNum()
	{
		if (m_Num - 10 >= 1)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
			Num = m_Num - 10;
		}
		else
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_unable", false);
		}
	}

	void OnPressConfirmBuyNCoin()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

		SetStatus(E_BASIC_STAT.STAT_OUT);

		m_BalanceCtrl = m_SceneController.m_IxdalorBalanceCtrl;
		if (m_BalanceCtrl == null)
		{
			// no platform billing here
			m_SceneController.CloseCollider();
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(lm.GetValue("ConnectionFailed"), string.Empty,
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
			return;
		}

		IxdalorBalanceController.m_EventOK -= OnBalanceOK;
		IxdalorBalanceController.m_EventOK += OnBalanceOK;
		m_BalanceCtrl.m_EventError -= OnBuyError;
		m_BalanceCtrl.m_EventError += OnBuyError;

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(true);

		m_BalanceCtrl.SetQuantity(m_Num);
		m_BalanceCtrl.SetName((Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("MCoin"));
		m_BalanceCtrl.Buy();
	}

	void OnPressCancelBuyNCoin()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

		m_SceneController.CloseCollider();

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void EndBuy()
	{
		IxdalorBalanceController.m_EventOK -= OnBalanceOK;
		if (m_BalanceCtrl != null)
		{
			m_BalanceCtrl.m_EventError -= OnBuyError;
		}
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(false);
		m_SceneController.CloseCollider();
	}

	// the purchase was committed and the balance fetched again
	void OnBalanceOK(string message)
	{
		EndBuy();
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept", false);
	}

	// refused, cancelled or failed on the way: nothing was bought (a refused request the network layer has shown
	// already comes with no message, the player's cancel with the dialog's tag)
	void OnBuyError(string message)
	{
		EndBuy();
		if (!string.IsNullOrEmpty(message) && message != "BankDbtDlgOnCancel")
		{
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(message, string.Empty,
				NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null);
		}
	}

	void OnDestroy()
	{
		IxdalorBalanceController.m_EventOK -= OnBalanceOK;
		if (m_BalanceCtrl != null)
		{
			m_BalanceCtrl.m_EventError -= OnBuyError;
		}
	}
}
