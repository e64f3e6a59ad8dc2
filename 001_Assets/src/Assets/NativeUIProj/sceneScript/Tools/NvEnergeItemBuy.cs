/*
 * Shows a dialog listing three energy items, two for normal energy and one for PvP energy, with
 * the player's stack count for each, and lets the player use one or open the purchase screen.
 * Start registers this component with the inventory proxy and the reward proxy, then requests the
 * stackable inventory. OnPlayerDataOk copies counts from the inventory reply, or lowers the used
 * item's count after a successful reward reply, and then redraws the rows.
 * NvEnergyItemBuyControler calls SetType once the scene has loaded, which picks which control
 * group and title sprite are shown. Closing plays the "common_out" clip before asking the
 * controller to destroy the scene root, and OnDestroy removes both listener registrations.
 */
using UnityEngine;
using System.Collections;

public class NvEnergeItemBuy : MonoBehaviour, IPlayerDataListener {

	public class EnergyUIItemInfo
	{
		public int itemId;
		public string itemName;
		public string itemDesc;
		public int count;
	}

	public enum EnergyType
	{
		NOMAL_ENERGE,
		PVP_ENERGE
	}

	public Animation aniCtr;
	public UISprite mainTitle;
	public UILabel mainText;

	[System.Serializable]
	public class ItemUI
	{
		public UISprite icon;
		public UILabel countLable;
		public UILabel nameLabel;
		public UILabel descLabel;
		public UIButton confirmBtn;
	}
	
	public ItemUI energy0;  
	public static string NOMAL_NENERGE_SPRITE = "tilibuzu";
	/// <summary>
	/// These ids are matched against inventory entries and reward replies. Count starts at 0, so
	/// the confirm button stays disabled until the inventory reply fills it in.
	/// </summary>
	private readonly EnergyUIItemInfo energyItem0 = new EnergyUIItemInfo(){ itemId = 203502, itemName = "littleRiceName", itemDesc = "littleRiceDesc"};
	public ItemUI energy1;
	private readonly EnergyUIItemInfo energyItem1 = new EnergyUIItemInfo(){ itemId = 203501, itemName = "RiceName", itemDesc = "RiceDesc"};

	//pvp体力
	public ItemUI pvpEnergy;
	public static string PVP_NENERGE_SPRITE = "huolibuzu";
	private readonly EnergyUIItemInfo pvpEnergyItem0 = new EnergyUIItemInfo(){ itemId = 203511, itemName = "pvpChargeName", itemDesc = "pvpChargeDesc"};

	/// <summary>
	/// Index 0 is shown for NOMAL_ENERGE and index 1 for any other type, so SetType needs both
	/// slots assigned.
	/// </summary>
	public GameObject[] typeCtrObj = new GameObject[2];


	void Start ()
	{
		NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
		// Each proxy is fetched and registered only once. The listener ids 40001 and 70003 must
		// match the ones removed in OnDestroy.
		if(inventoryProxy == null)
		{
			inventoryProxy = player.GetProxy (2) as NvInventoryProxy;
			inventoryProxy.RegisterPlayerDataListener(40001, this);
			inventoryProxy.RequestOverlappableItemInventory();
		}
		
		if(getRewardProxy == null)
		{
			getRewardProxy = player.GetProxy(27) as NvGetRewardProxy;
			getRewardProxy.RegisterPlayerDataListener(70003, this);
			getRewardProxy.LoadLocalMgr(Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);
		}


		if(aniCtr != null)
		{
			aniCtr.transform.parent.gameObject.SetActive(true);
			aniCtr.Play("common_in");
		}
	}

	void RefreshUI()
	{
		RefreshOneItem(energyItem0, energy0);
		RefreshOneItem(energyItem1, energy1);
		RefreshOneItem(pvpEnergyItem0, pvpEnergy);
	}

	void RefreshOneItem(EnergyUIItemInfo info, ItemUI ui)
	{
		var man = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		ui.descLabel.text = man.GetValue(info.itemDesc);
		// The localized "energeChargeLabel" template is formatted with the localized item name and
		// the current count as its two arguments.
		ui.nameLabel.text = string.Format(man.GetValue("energeChargeLabel"), man.GetValue(info.itemName), info.count);
		// Only a count of exactly zero disables the button. A count below zero would leave it
		// enabled.
		ui.confirmBtn.isEnabled = info.count == 0 ? false : true;
	}


	#region 关联
	private NvInventoryProxy inventoryProxy;
	private NvGetRewardProxy getRewardProxy;
	
	public void OnPlayerDataOk( NvPlayer player, uint msgId, object msgObj, object userObj )
	{
		switch( (NetworkUtils.ENetworkCmd)msgId )
		{
		case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
			var list = inventoryProxy.GetItems(2, true);
			// Only items found in this reply update a count. An item missing from the list keeps
			// whatever count it had before.
			foreach (var tmp in list)
			{
				if(tmp.itemId == energyItem0.itemId)
				{
					energyItem0.count = tmp.overlappedCount;
				}
				else if(tmp.itemId == energyItem1.itemId)
				{
					energyItem1.count = tmp.overlappedCount;
				}else if(tmp.itemId == pvpEnergyItem0.itemId)
				{
					pvpEnergyItem0.count = tmp.overlappedCount;
				}
			}
			break;
		case NetworkUtils.ENetworkCmd.eNC_MSG_GET_REWARD_BY_ITEM:
			Utility.DebugLog("======eNC_MSG_GET_REWARD_BY_ITEM success!!");
			if(getRewardProxy.isSuccess)
			{
				var tmpOper = msgObj as MsgGetReward;
				if(tmpOper != null)
				{
					if(tmpOper.item.item_id == energyItem0.itemId)
					{
						energyItem0.count --;
						RefreshOneItem(energyItem0, energy0);
					}
					else if(tmpOper.item.item_id == energyItem1.itemId)
					{
						energyItem1.count --;
						RefreshOneItem(energyItem1, energy1);
					}
					else
					{
						pvpEnergyItem0.count --;
						RefreshOneItem(pvpEnergyItem0, pvpEnergy);
					}	
				}
				// Runs the refreshAction that the opener passed to NvEnergyItemBuyControler.Open,
				// if there is one.
				NvEnergyItemBuyControler.Inst.RefreshEvt();
			}
			break;
		}

		// Runs after every message id, including ones the switch ignores, and redraws all three
		// rows.
		RefreshUI();
	}
	
	public  void OnPlayerDataFailed( NvPlayer player, uint msgId, string errMessage, object userObj )
	{
	}

	void OnDestroy()
	{
		if(inventoryProxy != null)
		{
			inventoryProxy.UnregisterPlayerDataListener(40001, this);
		}

		if(getRewardProxy != null)
		{
			getRewardProxy.UnregisterPlayerDataListener(70003, this);
		}
	}
	#endregion

	/// <summary>
	/// Must be called after Start-independent setup, because it indexes typeCtrObj directly and
	/// then refreshes all rows from the current counts.
	/// </summary>
	public void SetType(EnergyType type)
	{
		if(type == EnergyType.NOMAL_ENERGE)
		{
			typeCtrObj[0].SetActive(true);
			typeCtrObj[1].SetActive(false);
			if(mainTitle != null)
			{
				mainTitle.spriteName = NOMAL_NENERGE_SPRITE;
			}
		}else
		{
			typeCtrObj[0].SetActive(false);
			typeCtrObj[1].SetActive(true);
			if(mainTitle != null)
			{
				mainTitle.spriteName = PVP_NENERGE_SPRITE;
			}
		}

		RefreshUI();
	}
	

	void OnUseEnerge0()
	{
		Utility.DebugLogError("=======OnUseEnerge0");
		getRewardProxy.RequestGetReward(energyItem0.itemId);
	}
	
	void OnUseEnerge1()
	{
		Utility.DebugLogError("=======OnUseEnerge1");
		getRewardProxy.RequestGetReward(energyItem1.itemId);
	}

	void OnUsePvpEnerge()
	{
		Utility.DebugLogError("=======OnUsePvpEnerge");
		getRewardProxy.RequestGetReward(pvpEnergyItem0.itemId);
	}

	void OnBuyEnerge()
	{
		var ctr = NvPlayerManager.getInstance().ChargeController;
		if(ctr == null)
		{
			// No charge controller exists yet, so ASyncBuy waits for one. Argument 0 selects the
			// PvE purchase type.
			StartCoroutine("ASyncBuy", 0);
			return;
		}
		ctr.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE, NvEnergyItemBuyControler.Inst.RefreshEvt);
	}

	void OnBuyPvpEnerge()
	{
		var ctr = NvPlayerManager.getInstance().ChargeController;
		if(ctr == null)
		{
			StartCoroutine("ASyncBuy", 1);
			return;
		}
		ctr.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, NvEnergyItemBuyControler.Inst.RefreshEvt);
	}

	IEnumerator ASyncBuy(object args)
	{
		int method = (int)args;
		ChargeSceneController m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		// Polls once per frame until NvPlayerManager exposes a charge controller. Argument 0 opens
		// the PvE purchase and 1 opens the PvP purchase.
		while(m_ChargeSceneCtrl == null)
		{
			yield return new WaitForEndOfFrame();
			m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		}

		switch(method){
		case 0:
			m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVE, NvEnergyItemBuyControler.Inst.RefreshEvt);
			break;
		case 1:
			m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, NvEnergyItemBuyControler.Inst.RefreshEvt);
			break;
		}
	}

	void OnClose()
	{
		Utility.DebugLogError("=======OnClose");
		if(aniCtr != null)
		{
			aniCtr.Play("common_out");
			// The delay is the clip length divided by its speed. For example, a 0.5 s clip at
			// speed 2 calls CloseEnd after 0.25 s.
			Invoke("CloseEnd", aniCtr["common_out"].length/aniCtr["common_out"].speed);
		}else{
			CloseEnd();
		}
	}

	void CloseEnd()
	{
		NvEnergyItemBuyControler.Inst.Close();	
	}
}
