using UnityEngine;
using com.ixdalor.io;

// The charge scene's panel that buys one more slot with the player's coins (extendSlot 60009): a bag slot for
// gears or ninjutsu, a ninja slot or a pet slot. At STAT_INIT it asks the server the price (d = 1: nothing is
// spent) and shows it with the slots and coins the player holds; OK buys (d = 0: the server spends the coins and
// answers the player's new state, slot counts included), Cancel closes. m_CustomCB is called once a slot was
// bought (the callers unlock the slot they show). Too few coins lead to the "not enough coins" panel, the
// server's limit (Max_Exceed) to the warning panel.
public class ExtendSlotController : ChargeSceneBaseController
{
	// the server's "type" of extendSlot, as NvPlayer.E_EXTEND_SLOT_TYPE numbers them (0 equipment, 1 ninjutsu, 2 ninjas)
	public enum E_EXTEND_TYPE
	{
		TYPE_GEARS = 0,
		TYPE_NINJUTSU = 1,
		TYPE_NINJA = 2,
		TYPE_PET = 3,
	}

	public UILabel m_HintLbl;
	public UILabel m_SlotNumLbl;
	public UILabel m_CostLbl;

	public ChargeSceneModel.ReqFinishCb m_CustomCB;

	E_EXTEND_TYPE m_ExtendType = E_EXTEND_TYPE.TYPE_NINJA;
	int m_Price;
	int m_CurrentNcoin;

	public void SetExtendType(E_EXTEND_TYPE type)
	{
		m_ExtendType = type;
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

					m_SceneController.m_Model.RequestExtendSlot((int)m_ExtendType, 1, OnGotPrice);

					m_Status = E_BASIC_STAT.STAT_WAITING;
					break;
				}
		}
	}

	// the slots of this type the player has now
	int CurrentSlots(NvPlayer player)
	{
		switch (m_ExtendType)
		{
			case E_EXTEND_TYPE.TYPE_GEARS:
				return player.equip_slot;
			case E_EXTEND_TYPE.TYPE_NINJUTSU:
				return player.craft_slot;
			case E_EXTEND_TYPE.TYPE_PET:
				return player.pet_slot;
		}
		return player.chara_slot;
	}

	// the hint the panel shows: the bag of this type is full
	string HintKey()
	{
		switch (m_ExtendType)
		{
			case E_EXTEND_TYPE.TYPE_NINJA:
				return "NinjaBagFull";
			case E_EXTEND_TYPE.TYPE_PET:
				return "PetBagFull";
		}
		return "BagisFull";
	}

	void OnGotPrice()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_ExtendSlot != null)
		{
			NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

			m_Price = model.m_ExtendSlot.mcoin;
			m_CurrentNcoin = player.mCoin;

			m_HintLbl.text = lm.GetValue(HintKey());
			m_SlotNumLbl.text = CurrentSlots(player).ToString();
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
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED);
		}
	}

	void OnPressConfirmExtend()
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
		m_SceneController.m_Model.RequestExtendSlot((int)m_ExtendType, 0, OnExtended);

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnPressCancelExtend()
	{
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_quit", false);

		m_SceneController.CloseCollider();

		SetStatus(E_BASIC_STAT.STAT_OUT);
	}

	void OnExtended()
	{
		ChargeSceneModel model = m_SceneController.m_Model;

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);

		if (model.m_ErrorCode == MSG_ERR_CODE.E_ERR_NULL && model.m_ExtendSlot != null)
		{
			(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_accept", false);

			if (model.m_ExtendSlot.owner != null)
			{
				NvPlayerManager.getInstance().CurrentPlayer.SetBaseData(model.m_ExtendSlot.owner);
			}

			if (m_CustomCB != null)
			{
				m_CustomCB();
			}
		}
		else
		{
			OnRefused(MSG_ERR_CODE.E_ERR_MAX_EXCEED);
		}
	}
}
