/*
 * Shows one page of a raid boss ranking (players, guilds or guild members) in a dialog, filling a
 * fixed set of row items from server messages. SetMsg receives each page through the parent
 * dialog. It stores the entries in a dictionary keyed by absolute rank, updates the viewer's own
 * score and rank labels and the paging buttons, then redraws the rows through UpdatePlayerInfo or
 * UpdateUnionInfo. The paging methods just ask the parent dialog for another page, and the rows
 * change when that reply comes back into SetMsg. Row and popup buttons call back into this
 * component by method name to highlight a player, show rewards, open a detail popup, send a friend
 * request or load a rival scene. SetMsg must run before any paging or click, because it sets
 * parentDlg and the rank type and creates the rows.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;


public class NvRaidBossUnionRank  : NvUIDialogBase 
{
		
		/// <summary>
		/// One anchor per visible row; CreatItems puts one row prefab under each, so its length
		/// sets how many rows exist. It is sized from LIST_DISP_MAX when the component is
		/// constructed.
		/// </summary>
		public Transform[] mTrans = new Transform[LIST_DISP_MAX];
		public Transform mTransContent;
		public UILabel mLblPage;
		/// <summary>
		/// Objects shown only in player modes; SetGuildUI hides them for the guild ranking.
		/// </summary>
		public List<GameObject> personalUIList; //个人ui
		/// <summary>
		/// Objects shown only in the guild mode; SetPlayerUI hides them for both player modes.
		/// </summary>
		public List<GameObject> unionUIList; //公会ui
		public UILabel mLabelScore;
		public UILabel mLabelRank;
		
		private RAIDBOSSRANK curRankType;//当前排行榜类型
		/// <summary>
		/// Keys are absolute ranks, not row indices: page 2 with 8 rows per page stores entries
		/// under keys 9 to 16.
		/// </summary>
		private Dictionary<int,RaidBossPlayerCell> mPlayerDic;//玩家排行榜数据
		private Dictionary<int,RaidBossGuildCell> mGuildDic;//公会排行榜数据
		private int mPage = 1;//当前页
		private int mPageMax = 1;//最大页
		/// <summary>
		/// Filled once by CreatItems, in the same order as mTrans, so index i is the i-th row on
		/// screen.
		/// </summary>
		private List<NvRaidBossRankItem> mDisplayItems = new List<NvRaidBossRankItem>();//ui显示项目
		/// <summary>
		/// The page last received in SetMsg; click handlers use it to turn a row index back into an
		/// absolute rank.
		/// </summary>
		private int lastOpenPage = 1;//最后打开的页码
		/// <summary>
		/// Stays -1 until a row of a player ranking is clicked; OnFriendRequest sends this id.
		/// </summary>
		private int lastSelectPlayerId = -1;//最后选择玩家id //用于后面加好友
		private NvUIRaidAreaDlg parentDlg;//ui管理器
		
		
		/// <summary>
		/// Rows per page, used by every rank-to-row conversion in this class.
		/// </summary>
		public static int LIST_DISP_MAX = 8;//每页显示数目
		/// <summary>
		/// Static, so SetMsg overwrites it with each reply's max_page and every instance sees the
		/// same value.
		/// </summary>
		public static int LIST_MAX_PAGE = 10;//总共页数
		
		
		public GameObject mUpPageBt;
		public GameObject mDownPageBt;
		public GameObject mLastPageBt;
		public GameObject mFirstPageBt;
		public GameObject userDlgPrefab;
		public GameObject mItemUseMsgPrefab;
		public Transform userDlgNote;
		
		/// <summary>
		/// The last ranking message; GetItemResName and GetItemName use it to look up item icons
		/// and names.
		/// </summary>
		private MsgBase resMsg;
		
		private RaidBossPlayerCell lastSelectPlayer;
		private NvRaidBossRankItem lastSelectUIItem;
		/// <summary>
		/// Created lazily by GetUserDlg and reused for every later click.
		/// </summary>
		private GameObject _userDlgObj;//具体信息弹出框
		private NvItemUseMessage _mItemUseMsg;//奖励物品弹出框
		
		//玩家具体信息相关
		private bool mIsShowingDetail = false;
		
		/// <summary>
		/// One reward entry reduced to a type, an amount and, for items, an item id, ready for an
		/// icon or a popup line.
		/// </summary>
		public class RaidbossRewardShowItem : IComparer
		{
			/// <summary>
			/// COIN_SPRITE and GOLD_SPRITE hold the same sprite names that GetItemResName returns
			/// for coin and gold rewards.
			/// </summary>
			public static int MAX_SHOW_COUNT = 2;
			public static string COIN_SPRITE = "mcoin";
			public static string GOLD_SPRITE = "money";
			/// <summary>
			/// Rank text scales run from MAX_TEXT_SIZE for rank 1 down to DEFAULT_TEXT_SIZE; see
			/// ChangeRankSize.
			/// </summary>
			public static Vector3 DEFAULT_TEXT_SIZE = new Vector3(24,24,1);
			public static Vector3 MAX_TEXT_SIZE = new Vector3(30,30,1);
			
			public enum REWARD_TYPE
			{
				MCOIN = 0,
				GOLD = 1,
				ITEM = 2
			}
			
			public REWARD_TYPE showType;
			public int number;
			public int item_id;
			
			/// <summary>
			/// Sorts by descending type value, so items come before gold and gold before mcoin. A
			/// pair in which either side is not a reward entry counts as equal.
			/// </summary>
			public int Compare(object x, object y) 
			{  
					RaidbossRewardShowItem xStr = x as RaidbossRewardShowItem;  
					RaidbossRewardShowItem yStr = y as RaidbossRewardShowItem;  
					if (xStr != null && yStr != null)
					{
						return (int)yStr.showType - (int)xStr.showType; 
					}
					else
					{
						return 0;
					}
			}  
		}
		
	protected override void OnDlgCreate()
	{
		base.OnDlgCreate();
		Apply();
	}
	
	protected override void OnDlgInit()
	{
	}
	
	/// <summary>
	/// Each time the dialog opens, the first and previous-page buttons start disabled, the other
	/// mode's widgets are hidden, and the last page received is redrawn from the cached dictionary
	/// without a new request.
	/// </summary>
	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		base.OnDlgBeginEffect(effect);
		if(mDownPageBt !=null)
		{
			ChangeBtAppearanceToInvalid(mDownPageBt);
		}
		
		if (mFirstPageBt !=null)
		{
			ChangeBtAppearanceToInvalid(mFirstPageBt);
		}
		
		
		switch(curRankType)
		{
		case RAIDBOSSRANK.RANK_PLAYER:
			SetPlayerUI();
			break;
		case RAIDBOSSRANK.RAND_GUID: 
			SetGuildUI();
			break;
		case RAIDBOSSRANK.RAND_GUID_MEMBER:
			SetPlayerUI();
			break;
		}
		
		// Both player modes share mPlayerDic and UpdatePlayerInfo, so only the guild mode takes
		// the other branch.
		if (curRankType == RAIDBOSSRANK.RAND_GUID)
		{
			UpdateUnionInfo(lastOpenPage);
		}
		else
		{
			UpdatePlayerInfo(lastOpenPage);
		}
	}
	
	/// <summary>
	/// Turning the collider back on lets the button take clicks again, and the white tint undoes
	/// the grey set by ChangeBtAppearanceToInvalid.
	/// </summary>
	private void ChangeBtAppearanceToValid(GameObject bt)
	{
		if (bt != null)
		{
			BoxCollider boxCollider = bt.GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				boxCollider.enabled = true;		
				UISlicedSprite sprite = bt.GetComponentInChildren<UISlicedSprite>();
				if(sprite != null)
				{
					sprite.color = new Color(1,1,1);
				}
			}
		}
	}
	
	/// <summary>
	/// Turning off the collider stops clicks, and the half-grey tint shows the button as disabled.
	/// A button without a BoxCollider is left untouched, tint included.
	/// </summary>
	private void ChangeBtAppearanceToInvalid(GameObject bt)
	{
		if (bt != null)
		{
			BoxCollider boxCollider = bt.GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				boxCollider.enabled = false;		
				UISlicedSprite sprite = bt.GetComponentInChildren<UISlicedSprite>();
				if(sprite != null)
				{
					sprite.color = new Color(0.5f,0.5f,0.5f);
				}
			}
		}
	}
	
	
	
	
	
	private void Apply()//应用ui
	{
	}
	
	
	protected void OnDlgRun()
	{
	}
		
	public void PageFirst()//首页
	{
		RequestRankList(1);
	}
	
	
	/// <summary>
	/// Asks for the page count taken from the most recent reply, since SetMsg overwrites
	/// LIST_MAX_PAGE.
	/// </summary>
	public void PageLast()//末页
	{
		RequestRankList(LIST_MAX_PAGE);
	}
	
	/// <summary>
	/// Asks for the page after the current one. SetMsg disables this button when the current page
	/// is at or past the last page.
	/// </summary>
	public void PageUp()//下页
	{
		RequestRankList(mPage + 1);
	}
	
	/// <summary>
	/// Asks for the page before the current one. SetMsg disables this button on page 1.
	/// </summary>
	public void PageDown()//上页
	{
		RequestRankList(mPage - 1);
	}
	
	
	/// <summary>
	/// Sends only a request. The rows, mPage and the buttons change later, when the parent dialog
	/// passes the reply to SetMsg.
	/// </summary>
	public void RequestRankList(int page)//请求当前排行榜
	{
		switch(curRankType)
		{
		case RAIDBOSSRANK.RANK_PLAYER:
			parentDlg.RequestPlayerRankList(page);
			break;
		case RAIDBOSSRANK.RAND_GUID: 
			parentDlg.RequestGuildRankList(page);
			break;
		case RAIDBOSSRANK.RAND_GUID_MEMBER:
			parentDlg.RequestGuildMemberRankList(page);
			break;
		}
	}
	
	/// <summary>
	/// Ranks up to the row item's MAX_SHOW_RANK_COUNT get a rank sprite; any higher rank is shown
	/// as plain text.
	/// </summary>
	private bool IsNeedShowRankIcon(int rank)
	{
		if (rank <= NvRaidBossRankItem.MAX_SHOW_RANK_COUNT)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Coin goes first, then gold, then every item in the reward dictionary's enumeration order,
	/// and zero amounts are skipped. The coin entry keeps the default type, MCOIN. A reward of 100
	/// coin and 50 gold gives two entries, so its row shows the coin and gold icons.
	/// </summary>
	private List<RaidbossRewardShowItem> GetShowRewardList(RaidBossPlayerCell msgPlayer)
	{
		List<RaidbossRewardShowItem> list = new List<RaidbossRewardShowItem>();
		if (msgPlayer.reward.mcoin > 0)
		{
			list.Add(new RaidbossRewardShowItem(){number = msgPlayer.reward.mcoin});
		}
		
		if(msgPlayer.reward.gold > 0)
		{
			list.Add(new RaidbossRewardShowItem(){number = msgPlayer.reward.gold, showType = RaidbossRewardShowItem.REWARD_TYPE.GOLD});
		}
		
		if ( msgPlayer.reward.item_list != null && msgPlayer.reward.item_list.Count > 0)
		{
			foreach(KeyValuePair<string,RaidBossRewardItem> item in msgPlayer.reward.item_list)
			{
				list.Add(new RaidbossRewardShowItem(){number = item.Value.amount, item_id = item.Value.item_id, showType = RaidbossRewardShowItem.REWARD_TYPE.ITEM });
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Builds the same reward list as the player overload, from a guild entry's reward.
	/// </summary>
	private List<RaidbossRewardShowItem> GetShowRewardList(RaidBossGuildCell msgGuild)
	{
		List<RaidbossRewardShowItem> list = new List<RaidbossRewardShowItem>();
		if (msgGuild.reward.mcoin > 0)
		{
			list.Add(new RaidbossRewardShowItem(){number = msgGuild.reward.mcoin});
		}
		
		if(msgGuild.reward.gold > 0)
		{
			list.Add(new RaidbossRewardShowItem(){number = msgGuild.reward.gold, showType = RaidbossRewardShowItem.REWARD_TYPE.GOLD});
		}
		
		if ( msgGuild.reward.item_list != null && msgGuild.reward.item_list.Count > 0)
		{
			foreach(KeyValuePair<string,RaidBossRewardItem> item in msgGuild.reward.item_list)
			{
				list.Add(new RaidbossRewardShowItem(){number = item.Value.amount, item_id = item.Value.item_id, showType = RaidbossRewardShowItem.REWARD_TYPE.ITEM });
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// t is 0 at rank 1 and 1 at rank MAX_SHOW_RANK_COUNT, and the clamp holds every higher rank at
	/// 1. With a count of 3, rank 2 gives t = 1 - 1/2 = 0.5 and a scale of 27, between 30 and 24.
	/// </summary>
	private void ChangeRankSize(int rank, NvRaidBossRankItem rankItem)
	{
		float t = 1.0f - (float)(NvRaidBossRankItem.MAX_SHOW_RANK_COUNT - rank)/(float)(NvRaidBossRankItem.MAX_SHOW_RANK_COUNT - 1);
		t = Mathf.Clamp01(t);
		
		Vector3 lerpSize = Vector3.Lerp(RaidbossRewardShowItem.MAX_TEXT_SIZE, RaidbossRewardShowItem.DEFAULT_TEXT_SIZE, t);
		rankItem.rank_1.transform.localScale = lerpSize;
		rankItem.union_2.transform.localScale = lerpSize;
		rankItem.level_3.transform.localScale = lerpSize;
		rankItem.master_4.transform.localScale = lerpSize;
		rankItem.score_5.transform.localScale = lerpSize;
		rankItem.noRank_6.transform.localScale = lerpSize;
	}
	
	/// <summary>
	/// Items get their icon from resMsg and come back empty while no message has arrived. Gold maps
	/// to "money", and any other type maps to "mcoin".
	/// </summary>
	private string GetItemResName(int id, RaidbossRewardShowItem.REWARD_TYPE rewardType)
	{
			if (rewardType == RaidbossRewardShowItem.REWARD_TYPE.ITEM)
			{
					if (resMsg != null)
					{
							return resMsg.GetResIconName(id);
					}
			}
			else if (rewardType == RaidbossRewardShowItem.REWARD_TYPE.GOLD)
			{
					return "money";
			}
			else
			{
					return "mcoin";
			}
			
			return string.Empty;
	}
	
	
	/// <summary>
	/// Item names come from resMsg, while gold and coin names come from the localization manager.
	/// </summary>
	private string GetItemName(int id, RaidbossRewardShowItem.REWARD_TYPE rewardType)
	{
			if (rewardType == RaidbossRewardShowItem.REWARD_TYPE.ITEM)
			{
					if (resMsg != null)
					{
							return resMsg.GetDictName(id);
					}
			}
			else if (rewardType == RaidbossRewardShowItem.REWARD_TYPE.GOLD)
			{
					return (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Gold");
			}
			else
			{
					return (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("MCoin");
			}
			
			return string.Empty;
	}
	
	/// <summary>
	/// Fills every row of the page. Row i shows rank (page - 1) * LIST_DISP_MAX + 1 + i, so page 3
	/// shows ranks 17 to 24. It does nothing until SetMsg has created mPlayerDic.
	/// </summary>
	public void UpdatePlayerInfo(int page) //更新玩家排行页面
	{

			if (mPlayerDic != null)
			{
					int currIndex = ((page - 1) * LIST_DISP_MAX) + 1;
					for (int i = 0; i < LIST_DISP_MAX; ++i)
					{
							if (mPlayerDic.ContainsKey(currIndex + i))
							{
									// Top ranks show a sprite named "no" plus the rank, such as
									// "no1", and the number text is cleared so the two don't
									// overlap.
									if (IsNeedShowRankIcon(currIndex + i))
									{
											mDisplayItems[i].rank_icon.gameObject.SetActive(true);
											mDisplayItems[i].rank_icon.spriteName = "no" + (currIndex + i);
											mDisplayItems[i].rank_1.text = string.Empty;
									}
									else
									{
											mDisplayItems[i].rank_icon.gameObject.SetActive(false);
											mDisplayItems[i].rank_1.text = (currIndex + i).ToString();
									}
									ChangeRankSize(currIndex + i,mDisplayItems[i]);
									mDisplayItems[i].master_4.text = mPlayerDic[currIndex + i].nickname;
									mDisplayItems[i].union_2.text = mPlayerDic[currIndex + i].guild_name;
									mDisplayItems[i].score_5.text = mPlayerDic[currIndex + i].raid_boss_score.ToString();
									mDisplayItems[i].noRank_6.text = string.Empty;
									mDisplayItems[i].level_3.text = string.Empty;
									var showList = GetShowRewardList(mPlayerDic[currIndex + i]);
									// With two or more rewards, the first two go to icon1 and
									// icon2 and icon0 is hidden. A single reward goes to icon0,
									// and with none all three icons are hidden.
									if (showList.Count > 0)
									{
											if (showList.Count > 1)
											{
													mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon1.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon2.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon1.spriteName = GetItemResName(showList[0].item_id, showList[0].showType);
													mDisplayItems[i].reward_icon2.spriteName = GetItemResName(showList[1].item_id, showList[1].showType);
											}
											else
											{
													mDisplayItems[i].reward_icon0.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon0.spriteName = GetItemResName(showList[0].item_id, showList[0].showType);
											}
									}
									else
									{
											mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
											mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
											mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
									}

									
									// Redrawing a row clears any highlight left on it from a click
									// on another page.
									if (mDisplayItems[i].highlightBg != null)
									{
											mDisplayItems[i].highlightBg.gameObject.SetActive(false);
									}
							}
							else
							{
									// A rank with no entry still shows its number, scaled like a
									// filled row, with the localized "NoRank" text in place of
									// name and score.
									ChangeRankSize(currIndex + i,mDisplayItems[i]);
									mDisplayItems[i].rank_1.text = (currIndex + i).ToString();
									mDisplayItems[i].union_2.text = string.Empty;
									mDisplayItems[i].level_3.text = string.Empty;
									mDisplayItems[i].master_4.text = string.Empty;
									mDisplayItems[i].score_5.text = string.Empty;
									mDisplayItems[i].noRank_6.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRank");
									mDisplayItems[i].rank_icon.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
									
									if (mDisplayItems[i].highlightBg != null)
									{
											mDisplayItems[i].highlightBg.gameObject.SetActive(false);
									}
							} 
					}
			}
	}
	
	/// <summary>
	/// Fills the page of the guild ranking from mGuildDic with the same rank arithmetic and reward
	/// icon rules as UpdatePlayerInfo. Here union_2 holds the guild name and master_4 the entry's
	/// nickname.
	/// </summary>
	public void UpdateUnionInfo(int page) //更新公会排行页面
	{


			if (mGuildDic != null)
			{
					int currIndex = ((page - 1) * LIST_DISP_MAX) + 1;
					for (int i = 0; i < LIST_DISP_MAX; ++i)
					{
							if (mGuildDic.ContainsKey(currIndex + i))
							{
									if (IsNeedShowRankIcon(currIndex + i))
									{
											mDisplayItems[i].rank_icon.spriteName = "no" +  (currIndex + i);
											mDisplayItems[i].rank_icon.gameObject.SetActive(true);
											mDisplayItems[i].rank_1.text = string.Empty;
									}
									else
									{
											mDisplayItems[i].rank_icon.gameObject.SetActive(false);
											mDisplayItems[i].rank_1.text = (currIndex + i).ToString();
									}
									
									ChangeRankSize(currIndex + i,mDisplayItems[i]);
									if (!IsNeedShowRankIcon(currIndex + i))
									{
											mDisplayItems[i].rank_1.text = (currIndex + i).ToString();
									}
									mDisplayItems[i].union_2.text = mGuildDic[currIndex + i].guild_name;
									mDisplayItems[i].master_4.text = mGuildDic[currIndex + i].nickname;
									mDisplayItems[i].score_5.text = mGuildDic[currIndex + i].raid_boss_score.ToString();
									mDisplayItems[i].noRank_6.text = string.Empty;
									mDisplayItems[i].level_3.text = string.Empty;
									var showList = GetShowRewardList(mGuildDic[currIndex + i]);
									if (showList.Count > 0)
									{
											if (showList.Count > 1)
											{
													mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon1.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon2.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon1.spriteName = GetItemResName(showList[0].item_id, showList[0].showType);
													mDisplayItems[i].reward_icon2.spriteName = GetItemResName(showList[1].item_id, showList[1].showType);
											}
											else
											{
													mDisplayItems[i].reward_icon0.gameObject.SetActive(true);
													mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
													mDisplayItems[i].reward_icon0.spriteName = GetItemResName(showList[0].item_id, showList[0].showType);
											}
									}
									else
									{
											mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
											mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
											mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
									}
									
							}
							else
							{
									mDisplayItems[i].rank_1.text = (currIndex + i).ToString();	
									mDisplayItems[i].union_2.text = string.Empty;
									mDisplayItems[i].level_3.text = string.Empty;
									mDisplayItems[i].master_4.text = string.Empty;
									mDisplayItems[i].score_5.text = string.Empty;
									mDisplayItems[i].noRank_6.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("NoRank");
									mDisplayItems[i].rank_icon.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon0.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon1.gameObject.SetActive(false);
									mDisplayItems[i].reward_icon2.gameObject.SetActive(false);
							} 
					}
			}
			
			
	}
	
	
	private void RankClose()//关闭
	{
		closeDialog();
	}
	
	/// <summary>
	/// Only hides widgets; nothing here turns the player widgets back on.
	/// </summary>
	private void SetPlayerUI()//设置ui显示类型
	{
			foreach(GameObject go in unionUIList)
			{
					go.SetActive(false);
			}
	}
	
	private void SetGuildUI()//设置ui显示类型
	{
			foreach(GameObject go in personalUIList)
			{
					go.SetActive(false);
			}
	}
	
	
	/// <summary>
	/// Runs only while mDisplayItems is empty, so the prefab and button wiring come from the rank
	/// type of the first SetMsg call, and later type changes reuse those rows.
	/// </summary>
	private void CreatItems()//创建排行项
	{
			if (mTrans != null && mDisplayItems != null && mDisplayItems.Count <= 0)
			{
					string resPath = "UI Prefabs/Prefabs/Dialogs/RaidBoss/";
					if (curRankType == RAIDBOSSRANK.RAND_GUID)
					{
							resPath += "UnionRankListItem";
					}
					else
					{
							resPath += "UnionRankPersonaltem";
					}
					
					GameObject pref = NvGlobalFunc.ResourceLoad(resPath) as GameObject;
					for(int i = 0; i < mTrans.Length; ++i)
					{
							// Each row is parented to its anchor with a zero local position and
							// unit scale, so the anchor alone sets where the row appears.
							GameObject go = Instantiate(pref) as GameObject;
							var rankItem = go.GetComponent<NvRaidBossRankItem>();
							mDisplayItems.Add(rankItem);
							go.transform.parent = mTrans[i];
							go.transform.localPosition = Vector3.zero;
							go.transform.localScale = Vector3.one;
							
							// The buttons send messages to this object by method name, so renaming
							// OnUserClick, OnUserRewardClick or OnUnionRewardClick breaks the
							// rows. Guild rows get only the reward button.
							if (curRankType != RAIDBOSSRANK.RAND_GUID)
							{
									UIButtonMessage btnMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(rankItem.userBtn.gameObject);
									btnMsg.target = gameObject;
									btnMsg.functionName = "OnUserClick";
									
									UIButtonMessage rewardMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(rankItem.rewardBtn.gameObject);
									rewardMsg.target = gameObject;
									rewardMsg.functionName = "OnUserRewardClick";
							}
							else
							{
									UIButtonMessage rewardMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(rankItem.rewardBtn.gameObject);
									rewardMsg.target = gameObject;
									rewardMsg.functionName = "OnUnionRewardClick";
							}
							
					}
			}
	}

	/// <summary>
	/// Matches the clicked object's parent against the row roots, so a row button must be a direct
	/// child of its row item. If nothing matches, the loop ends with i equal to
	/// mDisplayItems.Count.
	/// </summary>
	private int GetInPageIndex(GameObject obj)
	{
			int i = 0;
			for (i = 0; i < mDisplayItems.Count; ++i)
			{
					if (mDisplayItems[i].transform == obj.transform.parent)
					{
							break;
					}
			}
			
			return i;
	}
	
	/// <summary>
	/// Only one row is highlighted at a time: the previous row's background is switched off before
	/// the new one is switched on. A row without a highlight background doesn't become the stored
	/// selection.
	/// </summary>
	private void SelectHighlight(int index)
	{
			if (index == -1)
			{
					return;
			}
			
			if (lastSelectUIItem != null && lastSelectUIItem.highlightBg != null)
			{
					lastSelectUIItem.highlightBg.gameObject.SetActive(false);
			}
			
			if (mDisplayItems[index].highlightBg != null)
			{
					lastSelectUIItem = mDisplayItems[index];
					mDisplayItems[index].highlightBg.gameObject.SetActive(true);
			}

	}
	
	private void ClearHighLight()
	{
		if (lastSelectUIItem != null)
		{
			lastSelectUIItem.gameObject.SetActive(false);
			lastSelectUIItem = null;
		}
	}
	
	/// <summary>
	/// Turns the row index back into an absolute rank with the page from the last reply, such as
	/// row 2 on page 3 giving rank 19. It stores that player for the friend and check buttons, then
	/// shows the detail popup.
	/// </summary>
	private void OnUserClick(GameObject obj)
	{
			int index = GetInPageIndex(obj);
			var select = (lastOpenPage - 1) * LIST_DISP_MAX + 1 + index;
			RaidBossPlayerCell player;
			if (mPlayerDic.TryGetValue(select, out player))
			{
					lastSelectPlayerId = player.player_id;
					lastSelectPlayer = player;
					SelectHighlight(index);
					
					GetUserDlg().SetActive(true);
			}
	}
	
	
	/// <summary>
	/// Also stores the clicked player as the selection, then lists every reward in the popup, not
	/// just the two shown as row icons.
	/// </summary>
	private void OnUserRewardClick(GameObject obj)
	{
			int index = GetInPageIndex(obj);
			var select = (lastOpenPage - 1) * LIST_DISP_MAX + 1 + index;
			RaidBossPlayerCell player;
			if (mPlayerDic.TryGetValue(select, out player))
			{
					lastSelectPlayerId = player.player_id;
					lastSelectPlayer = player;
					SelectHighlight(index);
					
					var showList = GetShowRewardList(player);
					if (showList.Count > 0)
					{
							List<NvItemInfo> itemInfoList = new List<NvItemInfo>();
							
							foreach(var item in showList)
							{
									var itemInfo = new NvItemInfo();
									itemInfo.itemName = GetItemName(item.item_id, item.showType);
									itemInfo.iconName = GetItemResName(item.item_id, item.showType);
									itemInfo.itemMaxNum = item.number;
									itemInfoList.Add(itemInfo);
							}
							
							GetItemUseMessage().PlayMulti(itemInfoList);
					}
			}
	}
	
	/// <summary>
	/// Shows the guild's rewards without changing the selected player or the highlight.
	/// </summary>
	private void OnUnionRewardClick(GameObject obj)
	{
			int index = GetInPageIndex(obj);
			var select = (lastOpenPage - 1) * LIST_DISP_MAX + 1 + index;
			RaidBossGuildCell guild;
			if (mGuildDic.TryGetValue(select, out guild))
			{
					var showList = GetShowRewardList(guild);
					if (showList.Count > 0)
					{
							List<NvItemInfo> itemInfoList = new List<NvItemInfo>();
							
							foreach(var item in showList)
							{
									var itemInfo = new NvItemInfo();
									itemInfo.itemName = GetItemName(item.item_id, item.showType);
									itemInfo.iconName = GetItemResName(item.item_id, item.showType);
									itemInfo.itemMaxNum = item.number;
									itemInfoList.Add(itemInfo);
							}
							
							GetItemUseMessage().PlayMulti(itemInfoList);
					}
			}
	}


	/// <summary>
	/// Entry point for every ranking reply. The rows are created on the first call, and the rank
	/// type picks which message type msg is cast to.
	/// </summary>
	public void SetMsg(RAIDBOSSRANK type , object msg, NvUIRaidAreaDlg dlg)
	{
		parentDlg = dlg;
		curRankType = type;
		CreatItems();
		
		var outRankTxt = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("RaidBossOutRank");
		
		switch(curRankType)
		{
		case RAIDBOSSRANK.RANK_PLAYER:
			MsgRaidBossPlayerInfo playerMsg = msg as MsgRaidBossPlayerInfo;
			LIST_MAX_PAGE = playerMsg.max_page;
			// The viewer's own score and rank are updated only when get_info_flag is 1, so
			// otherwise the labels keep their previous text. A position of 0 or less shows
			// max_position followed by the localized out-of-rank text.
			if (playerMsg.player_event.get_info_flag == 1)
			{
					mLabelScore.text = playerMsg.player_event.raid_boss_score.ToString();
					if (playerMsg.player_event.position > 0)
					{
							mLabelRank.text =  playerMsg.player_event.position.ToString();
					}
					else
					{
							mLabelRank.text = playerMsg.player_event.max_position.ToString() + outRankTxt;
					}
					
			}
			// Clearing before adding drops every entry of the previous page, which keeps the
			// dictionary to one page and stops Add from hitting an existing key.
			if (mPlayerDic == null)
			{
					mPlayerDic = new Dictionary<int,RaidBossPlayerCell>();
			}
			else
			{
					mPlayerDic.Clear();
			}
			
			if (playerMsg.player_score_list != null)
			{
				// Entries are keyed from the reply's own page, so page 2 stores its first entry
				// under rank 9 even if fewer than 8 entries arrived.
				int stIndex = ((playerMsg.page - 1)* LIST_DISP_MAX + 1);
				for(int i = 0; i < playerMsg.player_score_list.Count; ++i)
				{
					mPlayerDic.Add(stIndex+i,playerMsg.player_score_list[i]);
				}
			}
			
			// Saves the message for icon and name lookups, and the page for the click handlers,
			// before the rows are redrawn.
			resMsg = playerMsg;
			lastOpenPage = playerMsg.page;
			UpdatePlayerInfo(playerMsg.page);
			mLblPage.text = playerMsg.page.ToString() + "/" + LIST_MAX_PAGE.ToString(); 
			mPage = playerMsg.page;
			
			// Page 1 disables the first-page and previous-page buttons. A page at or past max_page
			// disables the next-page and last-page buttons.
			if (mPage == 1)
			{
				ChangeBtAppearanceToInvalid(mDownPageBt);		
				ChangeBtAppearanceToInvalid(mFirstPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mDownPageBt);
				ChangeBtAppearanceToValid(mFirstPageBt);
			}
			
			if (mPage >= LIST_MAX_PAGE)
			{
				ChangeBtAppearanceToInvalid(mUpPageBt);
				ChangeBtAppearanceToInvalid(mLastPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mUpPageBt);
				ChangeBtAppearanceToValid(mLastPageBt);
			}
			break;
		case RAIDBOSSRANK.RAND_GUID:
			// Same flow as the player case, filling mGuildDic and redrawing with UpdateUnionInfo.
			MsgRaidBossGuildInfo guildMsg = msg as MsgRaidBossGuildInfo;
			LIST_MAX_PAGE = guildMsg.max_page;
			if (guildMsg.guild_event.get_info_flag == 1)
			{
					mLabelScore.text = guildMsg.guild_event.raid_boss_score.ToString();
					if (guildMsg.guild_event.position > 0)
					{
							mLabelRank.text =  guildMsg.guild_event.position.ToString();
					}
					else
					{
							mLabelRank.text = guildMsg.guild_event.max_position.ToString() + outRankTxt;
					}
					
			}
		
			if (mGuildDic == null)
			{
					mGuildDic = new Dictionary<int, RaidBossGuildCell>();
			}
			else
			{
					mGuildDic.Clear();
			}
			
			if (guildMsg.guild_score_list != null)
			{
				int stIndex = ((guildMsg.page - 1)* LIST_DISP_MAX + 1);
				for(int i = 0; i < guildMsg.guild_score_list.Count; ++i)
				{
					mGuildDic.Add(stIndex+i,guildMsg.guild_score_list[i]);
				}
			}
			resMsg = guildMsg;
			lastOpenPage = guildMsg.page;
			UpdateUnionInfo(guildMsg.page);
			mLblPage.text = guildMsg.page.ToString() + "/" + LIST_MAX_PAGE.ToString(); 
			mPage = guildMsg.page;
			if (mPage == 1)
			{
				ChangeBtAppearanceToInvalid(mDownPageBt);
				ChangeBtAppearanceToInvalid(mFirstPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mDownPageBt);
				ChangeBtAppearanceToValid(mFirstPageBt);
			}
			
			if (mPage >= LIST_MAX_PAGE)
			{
				ChangeBtAppearanceToInvalid(mUpPageBt);
				ChangeBtAppearanceToInvalid(mLastPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mUpPageBt);
				ChangeBtAppearanceToValid(mLastPageBt);
			}			
			
			break;
			
		case RAIDBOSSRANK.RAND_GUID_MEMBER:
			// Guild member rankings reuse the player dictionary and UpdatePlayerInfo, so player
			// and member pages replace each other's data.
			MsgRaidBossGuildMemberInfo memberMsg = msg as MsgRaidBossGuildMemberInfo;
			LIST_MAX_PAGE = memberMsg.max_page;
			if (memberMsg.player_event.get_info_flag == 1)
			{
					mLabelScore.text = memberMsg.player_event.raid_boss_score.ToString();
					if (memberMsg.player_event.position > 0)
					{
							mLabelRank.text =  memberMsg.player_event.position.ToString();
					}
					else
					{
							mLabelRank.text = memberMsg.player_event.max_position.ToString() + outRankTxt;
					}
					
			}
			if (mPlayerDic == null)
			{
					mPlayerDic = new Dictionary<int,RaidBossPlayerCell>();
			}
			else
			{
					mPlayerDic.Clear();
			}
			
			if (memberMsg.player_score_list != null)
			{
				int stIndex = ((memberMsg.page - 1)* LIST_DISP_MAX + 1);
				for(int i = 0; i < memberMsg.player_score_list.Count; ++i)
				{
					mPlayerDic.Add(stIndex+i,memberMsg.player_score_list[i]);
				}
			}
			resMsg = memberMsg;
			lastOpenPage = memberMsg.page;
			UpdatePlayerInfo(memberMsg.page);
			mLblPage.text = memberMsg.page.ToString() + "/" + LIST_MAX_PAGE.ToString(); 
			mPage = memberMsg.page;
			
			if (mPage == 1)
			{
				ChangeBtAppearanceToInvalid(mDownPageBt);
				ChangeBtAppearanceToInvalid(mFirstPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mDownPageBt);
				ChangeBtAppearanceToValid(mFirstPageBt);
			}
			
			if (mPage >= LIST_MAX_PAGE)
			{
				ChangeBtAppearanceToInvalid(mUpPageBt);
				ChangeBtAppearanceToInvalid(mLastPageBt);
			}
			else
			{
				ChangeBtAppearanceToValid(mUpPageBt);
				ChangeBtAppearanceToValid(mLastPageBt);
			}
			break;
		}

	}
	
	
	
	/// <summary>
	/// Shows txt in a message box with only an OK button.
	/// </summary>
	private void ShowWarn(string txt)//弹出警告
	{
		NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager); 
		commonUIManager.showMessageBox(txt, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
	}
	
	/// <summary>
	/// Uses the assigned prefab object itself, not a copy, and moves it under userDlgNote with z at
	/// -50. Its wiring runs only once, and it needs children named "Block", "Close", "FriendButton"
	/// and "CheckButton".
	/// </summary>
	private GameObject GetUserDlg()
	{
			if (_userDlgObj == null)
			{
					_userDlgObj = userDlgPrefab;
					_userDlgObj.transform.parent = userDlgNote;
					_userDlgObj.transform.localScale = Vector3.one;
					_userDlgObj.transform.localPosition = new Vector3(0,0,-50);
					
					// Clicking the background block or the close button both hide the popup
					// through OnUserDlgOut.
					GameObject blockObj = _userDlgObj.transform.FindChild("Block").gameObject;
					UIButtonMessage blockBtnMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(blockObj);
					blockBtnMsg.target = this.gameObject;
					blockBtnMsg.functionName = "OnUserDlgOut";
					
					GameObject closeObj = _userDlgObj.transform.FindChild("Close").gameObject;
					UIButtonMessage closeBtnMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(closeObj);
					closeBtnMsg.target = this.gameObject;
					closeBtnMsg.functionName = "OnUserDlgOut";
					
					GameObject addFriendObj = _userDlgObj.transform.FindChild("FriendButton").gameObject;
					UIButtonMessage addFriendBtnMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(addFriendObj);
					addFriendBtnMsg.target = this.gameObject;
					addFriendBtnMsg.functionName = "OnFriendRequest";
					
					GameObject checkObj = _userDlgObj.transform.FindChild("CheckButton").gameObject;
					UIButtonMessage checkBtnMsg = NvGlobalFunc.GetComponentInst<UIButtonMessage>(checkObj);
					checkBtnMsg.target = this.gameObject;
					checkBtnMsg.functionName = "OnPlayerCheck";
			}
			
			return _userDlgObj;		
	}
	
	/// <summary>
	/// Creates the reward popup once: the copy loses its own UIPanel, moves to the UI layer under
	/// the system UI camera, and starts hidden. PlayMulti shows it later.
	/// </summary>
	private NvItemUseMessage GetItemUseMessage()
	{
			if (_mItemUseMsg == null)
			{
					GameObject itemMsgObj =Instantiate(mItemUseMsgPrefab) as GameObject;

	                itemMsgObj.name = mItemUseMsgPrefab.name;
	                if (itemMsgObj.GetComponent<UIPanel>() != null)
	                {
	                        Destroy(itemMsgObj.GetComponent<UIPanel>());
	                }
	                
	                NvGlobalFunc.SetLayer(itemMsgObj, "UILayer");
	                
	                NvCommonUIManager commonUIManager = (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager); 
	                itemMsgObj.transform.parent = commonUIManager.SystemUICameraTransform;
	                
	                _mItemUseMsg = itemMsgObj.GetComponent<NvItemUseMessage>();
	                _mItemUseMsg.init(commonUIManager);
	                // Both the multi-item and single-item OK buttons hide the popup through
	                // OnItemUseOk.
	                _mItemUseMsg.mBtnMultiOK.eventOnClick += this.OnItemUseOk;
	                _mItemUseMsg.mBtnOk.eventOnClick += this.OnItemUseOk;
	                _mItemUseMsg.setVisible(false);
			}
			
			return _mItemUseMsg;
	}
	
	
	private void OnItemUseOk(object sender, object context)
	{
			GetItemUseMessage().setVisible(false);
			Utility.DebugLogError("=======OnUseDlg out1!!");
	}
	
	private void OnUserDlgOut()
	{
			GetUserDlg().SetActive(false);
				Utility.DebugLogError("=======OnUseDlg out1!!");
	}
	
	/// <summary>
	/// Works only after a player row has been clicked and while no rival view is open. The selected
	/// player is handed to the rival views through their static mRival fields before the scene
	/// loads.
	/// </summary>
	private void OnPlayerCheck()
	{
		Utility.DebugLogError("======OnPlayerCheck!!");
		if (lastSelectPlayer == null)
		{
				return;
		}
		
		if(mIsShowingDetail)
		{
			return;
		}
		
		
		mIsShowingDetail = true;
		
		SceneManager sceneManager = Singlton.getInstance("SceneManager") as SceneManager;	
		BattleHistoryRecord battleHistory = new BattleHistoryRecord();
		battleHistory.player_id = lastSelectPlayer.player_id;
		battleHistory.nickname = lastSelectPlayer.nickname;
		
		NvRivalSceneView.mRival = battleHistory;
		NvRivalScenePetView.mRival = battleHistory;
		
		sceneManager.AddScene("Scene_Rival", OnSceneLoaded, true);
	}
	
	
	/// <summary>
	/// Runs when the rival scene's dialog ends, which allows another check.
	/// </summary>
	private void HandleRivaleventOnDlgEnd()
	{
		FriendDlg.Lock(false);
		mIsShowingDetail = false;
	}
	
	
	private void OnSceneLoaded(string name)
	{		
		StartCoroutine(WaitToAddEvtEnd());
	}
	
	
	/// <summary>
	/// Polls once per frame until the rival dialog exists, because it may not exist yet when the
	/// load callback runs. Removing the handler before adding it keeps repeated loads from
	/// subscribing it twice.
	/// </summary>
	private IEnumerator WaitToAddEvtEnd()
	{
		while(FindObjectOfType(typeof(NvRivalSceneDialog)) == null)
		{
			yield return 1;
		}

		NvRivalSceneDialog rivalDlg = (FindObjectOfType(typeof(NvRivalSceneDialog)) as NvRivalSceneDialog);
		rivalDlg.eventOnDlgEnd -= HandleRivaleventOnDlgEnd;
		rivalDlg.eventOnDlgEnd += HandleRivaleventOnDlgEnd;
	}
	
	
	/// <summary>
	/// Uses the player id stored by the last row click. The lock taken here is released in both the
	/// success and error callbacks.
	/// </summary>
	private void OnFriendRequest()
	{
			Lock();
			parentDlg.GetController().m_RaidAreaModel.RequestFriend(parentDlg, lastSelectPlayerId, FriendRequestCallback, FriendRequestError);
	}
	
	private void FriendRequestCallback(uint msgId, object obj, object userObj)
	{
			Unlock();
		Utility.DebugLogError("=======FriendRequestCallback!!");
	}
	
	private void FriendRequestError(uint msgId, string errMessage, object userObj)
	{
		Unlock();
		Utility.DebugLogError("=======FriendRequestError!!");
	}
	
	
	
}
