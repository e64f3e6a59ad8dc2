/*
 * Fetches paged battle history and collection-holder lists through the collection proxy, and
 * starts battles or revenges for a collection. Requests go out through mProxy, and the proxy calls
 * OnPlayerDataOk with the reply because Awake and OnEnable register this component as a listener.
 * While m_Status is not STAT_NORMAL, new history and holder requests are skipped. Each successful
 * list reply is appended to its list, marks the matching controller dirty, and either advances the
 * page counter or closes paging. A battle or revenge reply may add the won collection as a reward,
 * can play the bomb scene, and then switches to the battle scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TreasureBattleListModel : MonoBehaviour, IPlayerDataListener
{
	/// <summary>
	/// Collection proxy fetched in Awake, used for every request and for listener registration.
	/// </summary>
	private CollectionProxy mProxy;
	/// <summary>
	/// Most recent history reply, kept so GetCollectImage can resolve icons and so its resources
	/// can be merged into the next history reply.
	/// </summary>
	private MsgBattleHistory mMsgHis;
	[System.ComponentModel.DefaultValue(null)]
	public TreasureBattleListTabPage m_HistoryController;
	[System.ComponentModel.DefaultValue(null)]
	public TreasureHoldersFrameController m_HoldersController;
	
	public enum MODEL_STAT
	{
		STAT_NULL,
		STAT_NORMAL,
		STAT_REQUESTING,
		STAT_MAX
	};
	/// <summary>
	/// Request methods set STAT_REQUESTING, and OnPlayerDataOk sets it back to STAT_NORMAL at its
	/// end for every reply, successful or not.
	/// </summary>
	public MODEL_STAT	m_Status = MODEL_STAT.STAT_NORMAL;

	public List<BattleHistoryRecord> m_HistoryList = new List<BattleHistoryRecord>();
	public List<UserBaseData> m_HoldersList = new List<UserBaseData>();
	
	/// <summary>
	/// One-based page number passed unchanged to the proxy; it is advanced only after a full page
	/// arrives.
	/// </summary>
	private int m_HistoryCurrentPage = 1;
	public bool m_CanViewNextHistoryPage = true;

	private int m_HoldersCurrentPage = 1;
	public bool m_CanViewNextHoldersPage = true;

	private int	m_CurrentCollectionId;
	public int  CurrentCollectionId
	{
		get{ return m_CurrentCollectionId; }
		set { 
			// Paging resets only when the id actually changes, so requesting the same collection
			// again loads its next page instead of starting over.
			if (m_CurrentCollectionId != value)
			{
				m_CurrentCollectionId = value;
				m_HoldersList.Clear();
				m_HoldersCurrentPage = 1;
				m_CanViewNextHoldersPage = true;
			}
		}
	}

	//For recover info
	private BattleMode m_OriginalBatMod;

	/// <summary>
	/// Set to null before each battle request; EnterFightScene uses null to mean no battle data
	/// arrived.
	/// </summary>
	private MsgCollectionBattle m_LastBattleMsg = null;

	void Awake()
	{
		// Battle type as it was when the component woke, restored in OnEnable because
		// EnterFightScene switches it to TreasureHunt.
		m_OriginalBatMod = (Singlton.getInstance("NvBattleManager") as NvBattleManager).GetBattleType();
		mProxy = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Collection) as CollectionProxy;
		// All four commands are registered here; OnEnable re-registers history, battle and
		// holders, but not revenge.
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY, this);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE, this);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_REVENGE, this);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS, this);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void RequestBattleHistory()
	{
		// Skipped while another request is outstanding, so pages cannot be requested twice.
		if( m_Status != MODEL_STAT.STAT_NORMAL )
			return;

		m_Status = MODEL_STAT.STAT_REQUESTING;

		if( m_CanViewNextHistoryPage == true )
		{
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
			mProxy.RequestCollectionBattleHistory(m_HistoryCurrentPage);
		}
		else
		{
			// Paging is closed, so the status goes back to normal at once and nothing is sent.
			m_Status = MODEL_STAT.STAT_NORMAL;
		}
	}

	public void RequestHolders(int collectionId)
	{
		if( m_Status != MODEL_STAT.STAT_NORMAL )
			return;

		m_Status = MODEL_STAT.STAT_REQUESTING;

		Utility.DebugLog("=======> set id = " + collectionId);
		// Goes through the property, so a new id clears the holder list and restarts from page 1
		// before the request is built.
		CurrentCollectionId = collectionId;

		if( m_CanViewNextHoldersPage == true )
		{
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
			mProxy.RequestCollectionHolders(collectionId, m_HoldersCurrentPage);
		}
		else
		{
			m_Status = MODEL_STAT.STAT_NORMAL;
		}
	}
	
	public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
	{
		MsgBase msg = msgObj as MsgBase;

		// On a failed battle reply, only the caller's callback runs; failed replies to other
		// commands just fall through to the reset at the end.
		if( msg.isSuccess == true)
		{
			m_Status = MODEL_STAT.STAT_NORMAL;

			switch ((NetworkUtils.ENetworkCmd)msgId)
			{
			case NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY:
            {
				// The previous reply is kept so that its resource entries can be carried over into
				// the new one.
				MsgBattleHistory tmpMsg = mMsgHis;
                mMsgHis = msgObj as MsgBattleHistory;
                // 构造商品信息
                CommonRes commonRes = null;
                foreach (BattleHistoryRecord his in mMsgHis.battle_history)
                {
                    // Portraits are looked up by the character id as a string with sub-key "0";
                    // records without a resource keep their current portraitName.
                    commonRes = mMsgHis.GetCommRes(his.chara_id.ToString(), "0");
                    if (null != commonRes)
                    {
                        his.portraitName = commonRes.res_filename;
                    }
                }

#region Compatible processing inventory

                // Keys in the new reply win, and only keys it lacks are copied from the old one,
                // so resources from earlier pages stay reachable through mMsgHis.
                if (tmpMsg != null)
                {
                    foreach (KeyValuePair<string, Dictionary<string, CommonRes>> tmpRes in tmpMsg.resource)
                    {
                        if (!mMsgHis.resource.ContainsKey(tmpRes.Key))
                        {
                            mMsgHis.resource.Add(tmpRes.Key, tmpRes.Value);
                        }
                    }
                }
#endregion

				m_HistoryList.AddRange(mMsgHis.battle_history);

				m_HistoryController.IsDirty = true;

				Utility.DebugLog("========> history num is " + mMsgHis.battle_history.Count);

				// A page has 9 records, and fewer than 9 marks the last page. With full pages the
				// counter goes 1→2→3→4, and 4 > 3 closes paging, so at most 3 pages (27 records)
				// are loaded.
				if (mMsgHis.battle_history.Count < 9)
				{
					m_CanViewNextHistoryPage = false;
				}
				else
				{
					m_HistoryCurrentPage++;
					Utility.DebugLog("========> Current page is " + m_HistoryCurrentPage);

					if (m_HistoryCurrentPage > 3)
					{
						m_CanViewNextHistoryPage = false;
					}
					else
					{
						m_CanViewNextHistoryPage = true;
					}
				}
            }
			break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS:
			{
				MsgCollectionHolders msgHolders = msgObj as MsgCollectionHolders;

            	// 构造商品信息
                CommonRes commonRes = null;
                foreach (UserBaseData userData in msgHolders.collection_holders)
                {
                    commonRes = msgHolders.GetCommRes(userData.chara_id.ToString(), "0");
                    if (null != commonRes)
                    {
                        userData.portraitName = commonRes.res_filename;
                    }
                }

				m_HoldersList.AddRange(msgHolders.collection_holders);

				m_HoldersController.IsDirty = true;

				Utility.DebugLog("========> holders num is " + msgHolders.collection_holders.Count);

				// Holder pages hold 6 entries and are capped the same way at 5 pages, so the list
				// holds at most 30 holders per collection.
				if (msgHolders.collection_holders.Count < 6)
				{
					m_CanViewNextHoldersPage = false;
				}
				else
				{
					m_HoldersCurrentPage++;
					Utility.DebugLog("========> Current holder page is " + m_HoldersCurrentPage);

					if (m_HoldersCurrentPage > 5)
					{
						m_CanViewNextHoldersPage = false;
					}
					else
					{
						m_CanViewNextHoldersPage = true;
					}
				}
			}
            break;
			case NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE:
			case NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_REVENGE:
			{
				m_LastBattleMsg = msgObj as MsgCollectionBattle;

				// A result containing "w" in either case counts as a win, and only a win adds the
				// collection reward.
				if (m_LastBattleMsg.result.Contains("w") || m_LastBattleMsg.result.Contains("W"))
				{
					if (null == m_LastBattleMsg.reward)
					{
						Utility.DebugLog("############################### Find JING XUAN: reward shouldn't be empty");
					}
					else
					{
						int newCollectionId = -1;
						newCollectionId = m_LastBattleMsg.collection.collection_id;
						Collection col = mProxy.FindCollection(newCollectionId);

						RewardItemBase item = new RewardItemBase();
						// The item is added first and then filled in through the same reference;
						// Dictionary.Add throws if the id key is already in item_list.
						m_LastBattleMsg.reward.item_list.Add(newCollectionId.ToString(), item);
						item.amount = 1;
						item.item_id = newCollectionId;
						if (!m_LastBattleMsg.dict.ContainsKey(newCollectionId.ToString()))
						{
							DictItem dict = new DictItem();
							dict.name = col.m_CollectionName;
							dict.description = col.m_CollectionDesc;
							m_LastBattleMsg.dict.Add(newCollectionId.ToString(), dict);
						}

						if (null != col)
						{
							// Builds the same id → "0" → CommonRes shape that GetCommRes reads, so
							// the reward screen can find the collection icon.
							if (!m_LastBattleMsg.resource.ContainsKey(newCollectionId.ToString()))
							{
								CommonRes commonRes = new CommonRes();
								Dictionary<string, CommonRes> resList = new Dictionary<string, CommonRes>();
								m_LastBattleMsg.resource.Add(newCollectionId.ToString(), resList);
								resList.Add("0", commonRes);
								commonRes.res_filename = col.m_IconName;
							}
						}
					}
				}

				(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
				// When the proxy reports the flag, the bomb scene plays first and its finish
				// callback enters the fight; otherwise the fight starts at once.
				if (mProxy.TriggerTapDuringLastBattle)
				{
					(Singlton.getInstance ("SceneManager") as SceneManager).AddScene( "BombScene",
					                                                                  new SceneLoadItem.delegateCallBack(bombLoaded));
				}
				else
				{
					EnterFightScene();
				}
			}
			break;
			}
		}
		else if( msgId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE )
		{
			m_Status = MODEL_STAT.STAT_NORMAL;
			// The proxy passes userObj as an object array with the caller's callback at index 1.
			object[] objs = userObj as object[];

			if (objs[1] != null)
			{
				NetworkUtils.NetworkGenericCallback callback = objs[1] as NetworkUtils.NetworkGenericCallback;
				callback(msgId, msgObj, userObj);
			}
		}
		// Reached for every reply, so the status and loading indicator are reset even after the
		// branches above.
		m_Status = MODEL_STAT.STAT_NORMAL;
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
	}
	
	public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
	{
	}

	public void OnDestroy()
	{
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY, this);
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_REVENGE, this);
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE, this);
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS, this);
	}

	/// <summary>
	/// Not gated by m_Status, unlike the list requests; the pending flags are raised before sending
	/// so that the level-up, quest and event-score effects are held back during the battle.
	/// </summary>
	public void RequestBattle(int cid, int pid, NetworkUtils.NetworkGenericCallback cb = null)
	{
		m_LastBattleMsg = null;
		PendingQuestAndLevelUp();

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);

		mProxy.RequestCollectionBattle(cid, pid, cb);
		m_Status = MODEL_STAT.STAT_REQUESTING;
	}

	public void RequestRevenge(int cid, int pid, NetworkUtils.NetworkGenericCallback cb = null)
	{
		m_LastBattleMsg = null;
		PendingQuestAndLevelUp();

		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);

		mProxy.RequestCollectionRevenge(cid, pid, cb);
		m_Status = MODEL_STAT.STAT_REQUESTING;
	}

	/// <summary>
	/// Holds back the level-up, quest-finish and event-score effects; ResetPendingQuestAndLevelUp
	/// releases them if no battle follows.
	/// </summary>
	void PendingQuestAndLevelUp()
	{
		NvPlayerManager pm = NvPlayerManager.getInstance();
		if (null != pm)
		{
			pm.PendingLevelupEffect = true;
			pm.PendingQuestFinishEffect = true;
            pm.m_PendingEvnetScore = true;
		}
	}

	void ResetPendingQuestAndLevelUp()
	{
		NvPlayerManager pm = NvPlayerManager.getInstance();
		if (null != pm)
		{
			pm.PendingLevelupEffect = false;
			pm.PendingQuestFinishEffect = false;
            pm.m_PendingEvnetScore = false;
		}
	}

	void OnDisable()
	{
		// Revenge is not unregistered here, matching OnEnable, which does not re-register it.
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY, this);
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS, this);
		mProxy.UnregisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE, this);
	}

	void OnEnable()
	{
		(Singlton.getInstance("NvBattleManager") as NvBattleManager).SetBattleType(m_OriginalBatMod);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE_HISTORY, this);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_COLLECTION_BATTLE, this);
		mProxy.RegisterPlayerDataListener(NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_HOLDERS, this);
	}

	void bombLoaded(string name)
	{
		NvSoundController sndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
		sndCtrl.PlaySeAndFadeBgm("se_magic01");

		// Hooks the finish event of the first AutoDestroyAfterAnim in the loaded scene, which is
		// expected to be the bomb animation.
		AutoDestroyAfterAnim anim = GameObject.FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
		anim.mOnFinsih += BombFinish;
	}

	void BombFinish()
	{
		AutoDestroyAfterAnim anim = GameObject.FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
		// Unsubscribes before continuing, so the handler cannot run a second time.
		anim.mOnFinsih -= BombFinish;

		EnterFightScene();
	}

	void EnterFightScene()
	{
		// Without battle data there is no fight to enter, so the held-back effects are released
		// instead.
		if(m_LastBattleMsg!=null)
		{
			
			(Singlton.getInstance("NvBattleManager") as NvBattleManager).SetBattleType(BattleMode.TreasureHunt, m_LastBattleMsg);
			(Singlton.getInstance ("SceneManager") as SceneManager).ChangeScene("BattleScene - Arena2",null);
		}
		else
		{
			ResetPendingQuestAndLevelUp();
		}
	}

	/// <summary>
	/// Resets holder paging without changing the current id, so the next request for that id loads
	/// page 1.
	/// </summary>
	public void ClearPageInfo()
	{
		m_HoldersList.Clear();
		m_HoldersCurrentPage = 1;
		m_CanViewNextHoldersPage = true;
	}

	/// <summary>
	/// Uses the proxy's collection icon first, then the last history reply's resource under sub-key
	/// "0", and otherwise returns an empty string.
	/// </summary>
	public string GetCollectImage(int id)
	{
		Collection col = mProxy.FindCollection(id);

		if (null == col || string.IsNullOrEmpty(col.m_IconName))
		{
			if (null != mMsgHis)
			{
				CommonRes commonRes = mMsgHis.GetCommRes(id.ToString(), "0");
				if (null != commonRes)
				{
					return commonRes.res_filename;
				}
				else
				{
					return string.Empty;
				}
			}
		}
		else
		{
			return col.m_IconName;
		}
		return string.Empty;
	}
}
