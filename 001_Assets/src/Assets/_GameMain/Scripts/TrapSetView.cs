/*
 * Runs a trap-placement dialog for one collection. Inventory replies that arrive through the
 * player-data listener drive SetIcon, which picks the default trap and fills the labels. When
 * there is no treasure left, a message box reports it, and when no usable trap is found, a message
 * box offers to buy more. A confirm click sends a set-trap request and blocks further clicks until
 * the reply arrives or two seconds pass; the reply lowers that trap's count in the inventory proxy
 * and raises eventOnSetTrap. The proxies and m_Collection are not assigned in this class and must
 * be set before use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TrapSetView : NvUIBase, IPlayerDataListener
{
	[HideInInspector]
	public	GameObject		Owner;
	[HideInInspector]
	public	bool			m_Inited;
	public	NvUILabel	m_RemainTrapSlot;
	public	NvUILabel	m_RemainTrapCount;
	public	NvUILabel	m_TrapName;
	public	NvUILabel	m_TrapDesc;
	public	NvUIImage	m_ImgTrapIcon;
	public	NvUILabel	TreasureRemainTrap;
	[HideInInspector]
	public	CollectionProxy		m_CollectionProxy;
	[HideInInspector]
	public	NvInventoryProxy	m_InventoryProxy;
	[HideInInspector]
	public	Collection			m_Collection;

	/// <summary>
	/// Trap inventory items fetched by the last SetIcon call.
	/// </summary>
	private	List<NvInventoryProxy.NvOverlappableItem>	m_traps;
	private NvInventoryProxy.NvOverlappableItem m_selTrap;
	/// <summary>
	/// Set by SetIcon; false when the collection already holds 999 or more traps, and
	/// OnConfirmClick then does nothing.
	/// </summary>
	private	bool				m_canSetTrap;
	private ChargeSceneController m_ChargeSceneCtrl;

	public event EventHandler eventOnSetTrap;

	public NvInventoryProxy.NvOverlappableItem SelectedTrap
	{
		get{return m_selTrap;}
	}

	/// <summary>
	/// Switches the child's collider first, then either its NvUIBase or, without one, its
	/// GameObject, returning false in that case.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool bFlag = (bool)(args);
		NvUIBase comp = tr.GetComponent<NvUIBase>();
		if (null != tr.collider)
		{
			tr.collider.enabled = bFlag;
		}
		if (null != comp)
		{
			comp.setVisible(bFlag);
		}
		else
		{
			tr.gameObject.active = bFlag;
			return false;
		}
		return true;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		bool bFlag = flag;
		Utility.enumWidgets(transform, setVisibleCallback, bFlag);

		if (true == flag)
		{
			// The localized label is refreshed on every show, and lazyUpdateImpl runs once so the
			// click lock is re-checked at once.
			TreasureRemainTrap.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("TreasureRemainTrap");

			lazyUpdateImpl();	// force update before first frame is rendered
		}
	}

	/// <summary>
	/// Click lock: cleared when a set-trap request is sent, and restored by the reply or once more
	/// than clickThreshold seconds have passed since lastTicks.
	/// </summary>
	private bool m_canClickSetTrap = true;
	private float lastTicks;
	private float clickThreshold = 2.0f;

	void OnBuyTrapEndModal(int result, object userContext)
	{
		// Result 1 starts the purchase; if the charge controller is not available yet, ASyncBuy
		// waits for it instead.
		if (result == 1)
		{
			if ( m_ChargeSceneCtrl == null )
			{
				m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
				if ( m_ChargeSceneCtrl == null  )
				{
					StartCoroutine("ASyncBuy");
					return;
				}
			}

			m_ChargeSceneCtrl.ShowBuyTrap(OnBuyTrapSuccess);
		}
	}

	/// <summary>
	/// Checks at the end of each frame until NvPlayerManager exposes a charge controller, then
	/// opens the buy screen; it keeps waiting for as long as none appears.
	/// </summary>
	private System.Collections.IEnumerator ASyncBuy()
	{
		while ( m_ChargeSceneCtrl == null )
		{
			yield return new WaitForEndOfFrame();
			m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
		}
		
		m_ChargeSceneCtrl.ShowBuyTrap(OnBuyTrapSuccess);
	}
	
	private void OnBuyTrapSuccess( bool isSuccess, NvInventoryProxy.NvOverlappableItem item )
	{
		m_InventoryProxy.AddOrUpdateTrap(item);
	}

	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		MsgBase msg = msgObj as MsgBase;

		if (true == msg.isSuccess)
		{
			switch ((NetworkUtils.ENetworkCmd)msgId)
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
				// The first inventory reply only marks the view as initialized. Later replies run
				// SetIcon and act on its code: 0 shows the dialog, -3 offers to buy traps, -2
				// reports no treasure left, and -1 or -4 do nothing.
				if (m_Inited)
				{
					int ret = SetIcon();
					if (0 == ret)
					{
						setVisible(true);
                    }
					else if (-3 == ret)
					{
						NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
						string sMessage = lm.GetValue("NotEnoughTrap");
						NvCommonUIManager cm = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
						cm.showMessageBox(sMessage,
								          string.Empty,
								          NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel,
								          OnBuyTrapEndModal,
								          true, 
								          true, 
								          null,
								          null,
								          false);
					}
					else if (-2 == ret)
					{
                        NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
						string sMessage = lm.GetValue("NoTreasureRemain");
						NvCommonUIManager cm = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
						cm.showMessageBox(sMessage,
								          string.Empty,
								          NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly,
								          null,
								          true, 
								          true, 
								          null,
								          null,
								          false);
					}
				}
				else
				{
					m_Inited = true;
				}
				break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP:
				// userObjs[1] carries the id of the trap that was set; its count drops by one and
				// is clamped, so 1 becomes 0 and 0 stays 0.
				object[] userObjs = (object[])userObj;
				NvInventoryProxy.NvOverlappableItem setedTrap = m_InventoryProxy.FindTrap((int)userObjs[1]);
				if (null != setedTrap)
				{
					setedTrap.overlappedCount = Mathf.Clamp(setedTrap.overlappedCount - 1, 0, setedTrap.maxOverlapCount);
				}
				m_InventoryProxy.AddOrUpdateTrap(setedTrap);
				// The reply releases the click lock before the timeout would.
				m_canClickSetTrap = true;
				if (null != eventOnSetTrap)
				{
					eventOnSetTrap(this, EventArgs.Empty);
				}
				break;
			}
		}
	}

	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
		
	}

	/// <summary>
	/// Returns a status code: -1 with no collection, -2 when its Amount is zero or less, -4 without
	/// a trap template table, -3 when no trap qualifies, and 0 after filling the widgets.
	/// </summary>
	public int SetIcon()
	{
		if (null == m_Collection)
		{
			return -1;
		}
		if (m_Collection.Amount <= 0)
		{
			return -2;
		}

		m_traps = m_InventoryProxy.GetItems((int)NvInventoryProxy.EInventoryMask.eIM_TrapInventory, false);
		if (null != m_traps && 0 < m_traps.Count)
		{
			NvInventoryProxy.NvOverlappableItem defTrap = null;
			Dictionary<string, NvInventoryProxy.NvTrapTpl> table = NvInventoryProxy.s_trap_tpl;
			if (null == table)
			{
				return -4;
			}
			foreach(NvInventoryProxy.NvOverlappableItem item in m_traps)
			{
				NvInventoryProxy.NvTrapTpl tpl = null;
				// A trap qualifies only with item id 201001, a count above zero and a template
				// marked is_default; the first match wins.
				if (201001 == item.itemId && 0 < item.overlappedCount && table.TryGetValue(item.itemId.ToString(), out tpl) && tpl.is_default)
				{
					defTrap = item;
					break;
				}
			}
			if (null != defTrap)
			{
				m_ImgTrapIcon.spriteName = defTrap.itemIcon;
				m_TrapDesc.text = defTrap.itemDesc;
				m_TrapName.setVisible(false);
				m_RemainTrapCount.text = defTrap.overlappedCount.ToString();
				// Free slots are 999 minus the traps already set, e.g. 990 set leaves 9; at 999 or
				// more the label shows 0 and placement is disabled.
				if (m_Collection.m_TrapAmount >= 999)
				{
					m_RemainTrapSlot.text = "0";
					m_canSetTrap = false;
				}
				else
				{
					m_canSetTrap = true;
					int remainSlot = 999 - m_Collection.m_TrapAmount;
					m_RemainTrapSlot.text = remainSlot.ToString();
				}
				m_selTrap = defTrap;
				return 0;
			}
		}

		return -3;
	}

	private void OnConfirmClick()
	{
        NvSoundController sc = Singlton.getInstance("NvSoundController") as NvSoundController;
        sc.PlaySe("se_click", false);
		// Both the capacity flag and the click lock must allow the request; lastTicks starts the
		// timeout window.
		if (m_canSetTrap)
		{
			if (m_canClickSetTrap)
			{
				m_canClickSetTrap = false;
				lastTicks = Time.realtimeSinceStartup;
				m_CollectionProxy.RequestSetTrap(m_Collection.m_CollectionId, m_selTrap.itemId);
			}
		}
	}

	private void OnCancelClick()
	{
        NvSoundController sc = Singlton.getInstance("NvSoundController") as NvSoundController;
        sc.PlaySe("se_click", false);
		setVisible(false);
	}

	/// <summary>
	/// Reopens clicks once more than clickThreshold seconds of real time have passed since the
	/// request, so the button does not stay locked when no reply comes.
	/// </summary>
	protected override void lazyUpdateImpl()
	{
		if (!m_canClickSetTrap)
		{
			float tickDiff = Time.realtimeSinceStartup - lastTicks;
			if (tickDiff > clickThreshold)
			{
				m_canClickSetTrap = true;
			}
		}
	}
}
