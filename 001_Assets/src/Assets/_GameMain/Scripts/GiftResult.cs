/*
 * Shows the rewards of a collection series one at a time in a popup. Play flattens the reward's
 * currency amounts and item lists into m_rewardList, then Go takes the first entry off the front
 * and Show writes its count, name and sprite into the bound widgets. Each confirm click calls Go
 * again, so the list works as a queue that shrinks by one per click, and the popup hides itself
 * once Go finds it empty. setVisible also walks the child widgets so the popup shows or hides as a
 * whole.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftResult : NvUIBase
{
	public NvUIImage	m_GiftIcon;
	public NvUILabel	m_GiftName;
	public NvUILabel	m_GiftAmount;

	/// <summary>
	/// Display-ready strings for one reward entry; the count already carries a leading "+" and the
	/// icon is a sprite name.
	/// </summary>
	private class GiftReward
	{
		public string	GiftName;
		public string	GiftDesc;
		public string	GiftCount;
		public string	GiftIcon;
	}

	/// <summary>
	/// Entries still to be shown; Play refills it and Go removes from index 0.
	/// </summary>
	private	List<GiftReward>	m_rewardList = new List<GiftReward>();

	/// <summary>
	/// Called for each child transform by Utility.enumWidgets, with the visibility flag boxed in
	/// args. A child with an NvUIBase gets setVisible; otherwise its GameObject and any collider
	/// are switched directly, and false is returned instead of true.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool bFlag = (bool)(args);
		NvUIBase comp = tr.GetComponent<NvUIBase>();
		if (null != comp)
		{
			comp.setVisible(bFlag);
		}
		else
		{
			tr.gameObject.active = bFlag;
			if (null != tr.collider)
			{
				tr.collider.enabled = bFlag;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies the flag to this component, then passes the same flag to the widgets under this
	/// transform through setVisibleCallback.
	/// </summary>
	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		bool bFlag = flag;
		Utility.enumWidgets(transform, setVisibleCallback, bFlag);
	}

	/// <summary>
	/// Advances to the next queued reward; when none is left the popup hides.
	/// </summary>
	private void OnConfirm()
	{
		NvSoundController sc = Singlton.getInstance("NvSoundController") as NvSoundController;
		sc.PlaySe("se_click", false);
		if (!Go())
		{
			setVisible(false);
		}
	}

	public void Play(CollectionSeries series)
	{
		MsgSeriesReward reward = series.m_GiftRaw;
		// With no gift data, the queue and the visibility are left as they are.
		if (null == reward)
		{
			return;
		}
		RewardBase newreward = series.m_GiftRaw.reward;
		// A null reward likewise keeps the old queue and leaves visibility unchanged.
		if (null != newreward)
		{
			// Clearing first drops entries left from an earlier Play that was not clicked through.
			m_rewardList.Clear();

			NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			// money
			if (0 < newreward.gold)
			{
				// Scalar amounts are added only when positive, in the fixed order gold, mcoin,
				// maturity, exp; e.g. gold 100 gives "+100" with the localized GoldNoComma name
				// and the "money" sprite.
				GiftReward item = new GiftReward();
				item.GiftCount = "+" + newreward.gold.ToString();
				item.GiftName = lm.GetValue("GoldNoComma");
				item.GiftIcon = "money";
				m_rewardList.Add(item);
			}
			// mcoin
			if (0 < newreward.mcoin)
			{
				GiftReward item = new GiftReward();
				item.GiftCount = "+" + newreward.mcoin.ToString();
				item.GiftName = lm.GetValue("MCoin");
				item.GiftIcon = "mcoin";
				m_rewardList.Add(item);
			}
			// maturity
			if (0 < newreward.maturity)
			{
				GiftReward item = new GiftReward();
				item.GiftCount = "+" + newreward.maturity.ToString();
				item.GiftName = lm.GetValue("MaturityNoComma");
				item.GiftIcon = "maturity";
				m_rewardList.Add(item);
			}
			// exp
			if (0 < newreward.exp)
			{
				GiftReward item = new GiftReward();
				item.GiftCount = "+" + newreward.exp.ToString();
				item.GiftName = lm.GetValue("ExpNoComma");
				item.GiftIcon = "exp";
				m_rewardList.Add(item);
			}

			// material_list
			if (null != newreward.material_list && 0 < newreward.material_list.Count)
			{
				// Each list entry becomes one queue item: name and description come from the
				// reward's dictionaries by item_id, and the sprite comes from GetCommRes, so
				// GiftIcon stays null when no resource is found. The equip, scroll, item, craft,
				// trap and collection lists below repeat this pattern in that order.
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.material_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// equip_list
			if (null != newreward.equip_list && 0 < newreward.equip_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.equip_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// scroll_list
			if (null != newreward.scroll_list && 0 < newreward.scroll_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.scroll_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// item_list
			if (null != newreward.item_list && 0 < newreward.item_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.item_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// craft_list
			if (null != newreward.craft_list && 0 < newreward.craft_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.craft_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// trap_list
			if (null != newreward.trap_list && 0 < newreward.trap_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.trap_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}
			// collection_list
			if (null != newreward.collection_list && 0 < newreward.collection_list.Count)
			{
				foreach(KeyValuePair<string, RewardItemBase> kvp in newreward.collection_list)
				{
					GiftReward item = new GiftReward();
					item.GiftCount = "+" + kvp.Value.amount;
					item.GiftName = reward.GetDictName(kvp.Value.item_id);
					item.GiftDesc = reward.GetDictDesc(kvp.Value.item_id);
					CommonRes resource = reward.GetCommRes(kvp.Value.item_id.ToString(), "0");
					if (null != resource)
					{
						item.GiftIcon = resource.res_filename;
					}
					m_rewardList.Add(item);
				}
			}

			// Shows the first entry at once. With gold 100 and one material, gold appears now, the
			// material appears on the first confirm, and the second confirm hides the popup; a
			// reward with nothing positive hides it immediately.
			if (Go())
			{
				setVisible(true);
			}
			else
			{
				setVisible(false);
			}
		}
	}

	/// <summary>
	/// Pops the head of the queue and displays it; an empty queue returns false and leaves the
	/// widgets untouched.
	/// </summary>
	private bool Go()
	{
		if (0 < m_rewardList.Count)
		{
			GiftReward first = m_rewardList[0];
			m_rewardList.RemoveAt(0);
			Show(first);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unbound widgets are skipped.
	/// </summary>
	private void Show(GiftReward reward)
	{
		if (null != m_GiftAmount)
		{
			m_GiftAmount.text = reward.GiftCount;
		}
		if (null != m_GiftName)
		{
			m_GiftName.text = reward.GiftName;
		}
		if (null != m_GiftIcon)
		{
			m_GiftIcon.spriteName = reward.GiftIcon;
		}
	}
}
