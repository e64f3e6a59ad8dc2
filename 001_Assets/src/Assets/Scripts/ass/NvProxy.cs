using System.Collections.Generic;
using UnityEngine;

// Base of the data proxies that live as components on the NvPlayer object (NvPlayer.GetProxy(id) adds them).
// A proxy posts its server commands through NvNetworkHandler and hands each reply on, by command id, to the
// IPlayerDataListener(s) registered for that id (OnPlayerDataOk / OnPlayerDataFailed).
public class NvProxy : MonoBehaviour
{
	// Proxy slot ids of NvPlayer (0..31, the index NvPlayer.GetProxy takes)
	public enum EProxyType
	{
		ePT_Building = 0,
		ePT_PlayerData = 1,
		ePT_Inventory = 2,
		ePT_PlayerDataXChange = 3,
		ePT_CharaListData = 4,
		ePT_CharaEquipedListData = 5,
		ePT_CharaEquipListinBag = 6,
		ePT_CharaEquipPutOn = 7,
		ePT_CharaEquipTakeOff = 8,
		ePT_CharaEquipSell = 9,
		ePT_CharaEquipStrengthen = 10,
		ePT_CharaCraftedListData = 11,
		ePT_CharaCraftListinBag = 12,
		ePT_CharaCraftPutOn = 13,
		ePT_CharaCraftTakeOff = 14,
		ePT_CharaCraftSell = 15,
		ePT_CharaCraftStrengthen = 16,
		ePT_CharaCraftExchange = 17,
		ePT_CharaCraftChangeSlot = 18,
		ePT_CharaScrollList = 19,
		ePT_CharaScrollUse = 20,
		ePT_CharaExtendSlot = 21,
		ePT_DungeonAvail = 22,
		ePT_Shop = 23,
		ePT_Forming = 24,
		ePT_ChallengeInit = 25,
		ePT_ChallengeBillboard = 26,
		ePT_GetReward = 27,
		ePT_Reward = 28,
		ePT_Collection = 29,
		ePT_ReputeRanking = 30,
		ePT_MoneyTree = 31,
	}

	// the player this proxy works for
	protected NvPlayer mPlayer = null;

	// listeners by command id
	private Dictionary<uint, List<IPlayerDataListener>> mListeners = new Dictionary<uint, List<IPlayerDataListener>>();

	public NvPlayer Owner
	{
		get { return mPlayer; }
		set { mPlayer = value; }
	}

	public void RegisterPlayerDataListener(uint msgId, IPlayerDataListener listener)
	{
		if (listener == null)
		{
			return;
		}

		List<IPlayerDataListener> list;
		if (!mListeners.TryGetValue(msgId, out list))
		{
			list = new List<IPlayerDataListener>();
			mListeners.Add(msgId, list);
		}

		if (!list.Contains(listener))
		{
			list.Add(listener);
		}
	}

	public void RegisterPlayerDataListener(int msgId, IPlayerDataListener listener)
	{
		RegisterPlayerDataListener((uint)msgId, listener);
	}

	public void RegisterPlayerDataListener(NetworkUtils.ENetworkCmd msgId, IPlayerDataListener listener)
	{
		RegisterPlayerDataListener((uint)msgId, listener);
	}

	public void UnregisterPlayerDataListener(uint msgId, IPlayerDataListener listener)
	{
		List<IPlayerDataListener> list;
		if (mListeners.TryGetValue(msgId, out list))
		{
			list.Remove(listener);
			if (list.Count == 0)
			{
				mListeners.Remove(msgId);
			}
		}
	}

	public void UnregisterPlayerDataListener(int msgId, IPlayerDataListener listener)
	{
		UnregisterPlayerDataListener((uint)msgId, listener);
	}

	public void UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd msgId, IPlayerDataListener listener)
	{
		UnregisterPlayerDataListener((uint)msgId, listener);
	}

	public void ClearPlayerDataListeners()
	{
		mListeners.Clear();
	}

	// the reply of msgId arrived (msgObj is the reply object, a MsgError when the server refused)
	protected void NotifySuccess(uint msgId, object msgObj, object userObj)
	{
		foreach (IPlayerDataListener listener in ListenersOf(msgId))
		{
			if (IsRegistered(msgId, listener))
			{
				listener.OnPlayerDataOk(mPlayer, msgId, msgObj, userObj);
			}
		}
	}

	// the request msgId failed (no answer from the server)
	protected void NotifyFailed(uint msgId, string errMessage, object userObj)
	{
		foreach (IPlayerDataListener listener in ListenersOf(msgId))
		{
			if (IsRegistered(msgId, listener))
			{
				listener.OnPlayerDataFailed(mPlayer, msgId, errMessage, userObj);
			}
		}
	}

	// a copy of the listeners of msgId, so that a listener may (un)register while it is notified
	private IPlayerDataListener[] ListenersOf(uint msgId)
	{
		List<IPlayerDataListener> list;
		if (mListeners.TryGetValue(msgId, out list))
		{
			return list.ToArray();
		}
		return new IPlayerDataListener[0];
	}

	// false once an earlier listener of the same notification has unregistered it
	private bool IsRegistered(uint msgId, IPlayerDataListener listener)
	{
		List<IPlayerDataListener> list;
		return mListeners.TryGetValue(msgId, out list) && list.Contains(listener);
	}
}
