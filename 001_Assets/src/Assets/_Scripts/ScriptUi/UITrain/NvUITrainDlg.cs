/*
 * Shows the training rank-up screen: a server rank-up list becomes per-seal entries, a seal grid,
 * a detail panel, and rank, level and navigation widgets. SetCurRankUpMsg turns each region of the
 * message into a SealItem keyed by zero-based position, then ApplyShow works out the viewed rank
 * from the first region key and sets every button; ApplySeal pushes the chosen entry into
 * NvUITrainSealPanel. The shared m_IsCanDoClick flag blocks further rank-up, battle and page
 * requests once one is sent, until ApplyShow runs again. Auto rank-up chains a dialog, a server
 * reply, an added scene, an effect callback and a reward popup, and ends by requesting the list
 * again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Detail panel for one seal: name, rule, description, reward, and a start button that is only
/// clickable when the seal is open.
/// </summary>
[System.Serializable]
public class NvUITrainSealPanel : MonoBehaviour {

	public UILabel m_SealNameLab;
	public UILabel m_RuleLab;
	public UILabel m_SealDescLab;
	public UISprite m_BeginSealBtn;
	public UISprite m_RewardIconSprite;
	public UILabel m_RewardNameLab;
	
	// data info
	private SealItem m_SealItem;
	
	//================ FUNC ================
	public void ApplySeal(SealItem item) {
		// The entry is kept so the reward fields below can be read from it; it must not be null,
		// and neither may its m_RewardItem.
		m_SealItem = item;
		m_SealNameLab.text = item.m_SealName;
		m_RuleLab.text = item.m_RuleText;
		m_SealDescLab.text = item.m_DescText;
		m_RewardIconSprite.spriteName = m_SealItem.m_RewardItem.m_ItemIconResName;
		m_RewardNameLab.text = m_SealItem.m_RewardItem.m_ItemName;
		
		// A closed seal gets the greyed sprite and loses its collider, so NGUI delivers no clicks
		// to the start button; both branches assume the sprite has a BoxCollider.
		if (item.m_IsOpen) {
			m_BeginSealBtn.spriteName = "start";
			BoxCollider cd = m_BeginSealBtn.GetComponent<BoxCollider>();
			cd.enabled = true;
		} else {
			m_BeginSealBtn.spriteName = "dstart";
			BoxCollider cd = m_BeginSealBtn.GetComponent<BoxCollider>();
			cd.enabled = false;
		}
	}
}

/// <summary>
/// Controller for the train dialog. It needs m_Trainctr and its model and view, the singleton
/// managers, and a message from SetCurRankUpMsg before ApplyShow can run.
/// </summary>
public class NvUITrainDlg : MonoBehaviour {
	
	public NvUITrainSealPanel m_SealPanel;
	
	public UISprite m_NewRankNameSprite;
	public UISprite m_NewRankLastNameSprite;
	
	public UILabel m_NeedLvLeftLab;
	public UILabel m_NeedLvLab;

	public UISprite m_RankUpBtn;
	public UISpriteAnimation m_AutoRankBtn;
	public UISprite m_HightLightSprite;

	public UISprite m_LeftBtn;
	public UISprite m_RightBtn;
	public UISprite m_CloseBtn;
	
	/// <summary>
	/// Used when set in the inspector; otherwise InitRewardItem loads it from itemUseMsgUrl the
	/// first time it is needed.
	/// </summary>
	public GameObject mItemUseMsgPerfab;
	public string itemUseMsgUrl = string.Empty;
	
	// sealItem list
	public List<SealUIItem> m_SealUILiList = new List<SealUIItem>();
	
	// GameObject to init hide
	public GameObject[] m_InitHideNodes;
	
	// Data Info
	private Dictionary<int, SealItem> m_SealItemMap = new Dictionary<int, SealItem>();
	
	// data netmsg
	private MsgRankUpDungenonList m_RankUpMsg;
	/// <summary>
	/// Holds the auto rank-up result from OnReceiveAutoRankUp until the battle effect ends and the
	/// reward popup reads it.
	/// </summary>
	private MsgRankAutoDungenonList m_AutoResultMsg;
	
	// color
	string m_DefaultTextColor = "[000000]";
	
	/// <summary>
	/// Filled once in Awake: the default color prefix followed by the localized "level needed"
	/// text.
	/// </summary>
	string m_NeedLvLeftText = string.Empty;

	// save cur choose index
	private int m_CurChooseIndex = 0;

	// the flag is to marked the currect ranklv
	private int m_CurRankLv = -1;
	
	/// <summary>
	/// Recomputed by IsCanRankUp on every ApplyShow; it decides whether the normal rank-up button
	/// is shown live.
	/// </summary>
	private bool m_IsCanRankUp = false;
	
	private bool m_IsCanAutoRank = false;
	
	// can do player click auto rankup or normal rankup
	private bool m_IsCanDoClick = true;
	
	// requestlv is for player to check random fight
	private int m_RequestLv = 0;
	
	// is player lv
	private int m_PlayerCurLv = 0;
	
	// m_CurRealRankLv is the real cur rankminelv
	private int m_CurRealRankLv = 0;
	
	// trainController
	public NvTrainController m_Trainctr = null;
	
	/// <summary>
	/// Assigned in SetCurRankUpMsg. ApplyShow reads it, so a message must arrive before the dialog
	/// is first shown.
	/// </summary>
	private NvPlayerManager m_PlayerMgr;
	
	private NvTrainManager trainmgr = null;
	
	/// <summary>
	/// Reward popup, made lazily by InitRewardItem and destroyed in OnDestroy.
	/// </summary>
	private NvItemUseMessage mItemUseMsg;
	
    //================ FUNC ================
    protected void Awake()
    {
		NvLocalizationManager lcize = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		// NGUI reads a bracketed hex color tag at the start of a label, so prefixing the localized
		// text sets its color.
		m_NeedLvLeftText = m_DefaultTextColor + lcize.GetValue("TrainNeedLvLeftStr");
		
		trainmgr = Singlton.getInstance("NvTrainManager") as NvTrainManager;
		
		// every dlg open need to close hide nodes
		SetActive(false);
    }

    protected void Start()
    {
		NvSoundController soundControl = Singlton.getInstance("NvSoundController") as NvSoundController;
		// Starts the village background music when the dialog starts, with the volume and fade
		// values given here.
		soundControl.PlayBgm("bgm_vill", 0.2f, 0.5f);

		// Turns on the UICamera component of every active camera so NGUI input reaches this
		// dialog.
		OpenOrCloseUICamera(true);		
    }
	
	
	/// <summary>
	/// Opens the or close user interface camera.
	/// </summary>
	/// <param name='flag'>
	/// enable or disable the NGUI cameras
	/// </param>
	private void OpenOrCloseUICamera(bool flag)
	{
		// Only cameras on active objects are found; cameras without a UICamera component are
		// skipped.
		Camera[] ULi= NGUITools.FindActive<Camera>();
		foreach(Camera ui in ULi)
		{
			UICamera cam = ui.GetComponent<UICamera>();
			
			if(cam != null)
			{
				cam.enabled = flag;
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the inspector-listed nodes; null slots are skipped. Awake hides them and
	/// SetCurRankUpMsg shows them again once data arrives.
	/// </summary>
	public void SetActive(bool isactive)
	{
		for(int i = 0; i < m_InitHideNodes.Length; ++i)
		{
			if(m_InitHideNodes[i] != null)
			{
				m_InitHideNodes[i].SetActive(isactive);
			}
		}
	}
	
	public void PlayerClickSe(string name = "") {
		NvSoundController soundControl = Singlton.getInstance("NvSoundController") as NvSoundController;
		// With no name, or an empty one, the default click sound plays.
		if (name == string.Empty) {
			soundControl.PlaySe("se_click", false);
		} else {
			soundControl.PlaySe(name, false);
		}
	}
	
	protected void OnDlgBeginAnimation() {
		// Rebuilds the view when the dialog's opening animation starts; m_RankUpMsg must already
		// be set, since ApplyShow reads it at once.
		ApplyShow();
	}
	
    // MsgRankUpDungenonList from server
    public void SetCurRankUpMsg(MsgRankUpDungenonList msg)
    {
		// Shows the nodes that Awake hid, now that there is data to fill them.
		SetActive(true);
		
		m_RankUpMsg = msg;
		
		m_PlayerMgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
		
		// Level and real rank are saved here; the button checks later use these saved values, not
		// live player data.
		m_PlayerCurLv = m_PlayerMgr.CurrentPlayer.level;
		
		m_CurRealRankLv = m_PlayerMgr.CurrentPlayer.rank;
		
		// Entries from a previous rank page are dropped, so positions from the old page do not
		// linger.
		m_SealItemMap.Clear();
		
		m_RequestLv = msg.cur_require_lv;
		
		// change now dungeoninfo to sealitem
		foreach(KeyValuePair<string,RankUpDungenonItem> kvp in m_RankUpMsg.region_map)
		{
			RankUpDungenonItem item = kvp.Value;
			
			SealItem sealItem = new SealItem();
			// Server positions start at 1, so pos 1 becomes key 0, the first slot in
			// m_SealUILiList.
			sealItem.m_Index = item.pos - 1;
			
			// Region keys are numeric strings; int.Parse throws on any other key.
			sealItem.m_SealId = int.Parse(kvp.Key);
			
			// sealname
			sealItem.m_SealName = GetSealName(sealItem.m_SealId);
			
			sealItem.m_RuleText = GetSealRule(sealItem.m_SealId);
			
			// sealspritename
			sealItem.m_IconStr = GetSealIconStr(sealItem.m_Index);
			
			sealItem.m_DescText = GetSealDesc(sealItem.m_SealId);
			
			// rewarditeminfo
			RankUpSealRewardItem rewardItem = new RankUpSealRewardItem();
			// Icon and name come from the reward item id, not the seal id.
			rewardItem.m_ItemIconResName = GetSealRewardIconName(kvp.Value.item_id);
			rewardItem.m_ItemName = GetSealRewardItemName(kvp.Value.item_id);
			
			sealItem.m_RewardItem = rewardItem;
			
			// is finish?
			int sc = 0;
			// A region that has a battle log entry but no player_dungeon entry counts as zero
			// battles fought.
			int cur_battle = 0;
			CurRankUpItemdesc itemDesc = null;
			bool isfind = m_RankUpMsg.player_dungeon.TryGetValue(kvp.Key, out itemDesc);
			m_RankUpMsg.battle_log.TryGetValue(kvp.Key, out cur_battle);
			if(isfind) {
				sc = cur_battle;
			}
			// Example: battle_log 3 and max_battle 3 gives finished. A region the player has not
			// entered stays at 0, so it counts as finished only when max_battle is 0 or less.
			sealItem.m_IsFinihed = sc >= item.max_battle ? true : false;
			
			// addflag for checking rewarditem is get by player
			sealItem.m_IsOpen = isfind ? true : false;
			// The first seal is also open, with no player_dungeon entry, once the player level
			// meets cur_require_lv.
			if(sealItem.m_Index == 0 && m_RankUpMsg.cur_require_lv <= m_PlayerCurLv) {
				sealItem.m_IsOpen = true;
			}
			
			// A second region with the same pos overwrites the first.
			m_SealItemMap[sealItem.m_Index] = sealItem;
		}
		
		ApplyShow();
    }
	
	
	// Get SealName
	public string GetSealName(int sealid) {
		// Each text getter begins with the default color prefix; with no message it returns only
		// that prefix.
		string sealName = m_DefaultTextColor;
		if (m_RankUpMsg != null) {
			sealName += m_RankUpMsg.GetDictName(sealid);
		}
		return sealName;
	}
	
	// Get Seal Rule
	public string GetSealRule(int sealid) {
		string strSealRule = m_DefaultTextColor;
		if (m_RankUpMsg != null) {
			string descString = m_RankUpMsg.GetDictDesc(sealid);
			
			// Rule and description share one dictionary text. Example: if it splits into
			// ["A","B"], the rule is "A" and the description is "B"; a text that splits into one
			// piece yields only the color prefix for both.
			string[] strList = Utility.GetStrListByCuterWords(descString);
			
			if (strList.Length > 1) {
				strSealRule += strList[0];
			}
		}
		
		return strSealRule;
	}
	
	// Get Seal Desc 
	public string GetSealDesc(int sealid) {
		string desc = m_DefaultTextColor;
		if (m_RankUpMsg != null) {
			string descString = m_RankUpMsg.GetDictDesc(sealid);
			
			string[] strList = Utility.GetStrListByCuterWords(descString);
			
			if (strList.Length > 1) {
				desc += strList[strList.Length - 1];
			}
		}
		
		return desc;
	}
	
	// Get Seal Icon
	public string GetSealIconStr(int pos) {
		// The icon follows the grid position, not the seal id: index 2 gives "fig_2".
		string sealSpriteName = "fig_" + pos.ToString();
		return sealSpriteName;
	}
	
	/// <summary>
	/// Gets the name of the seal lev scene.
	/// </summary>
	/// <returns>
	/// The seal lev scene name.
	/// </returns>
	/// <param name='sealid'>
	/// Sealid.
	/// </param>
	public string GetSealLevSceneName(int sealid) {
		string sceneName = "BattleScene - ";
		
		if (m_RankUpMsg != null) {
			// The scene name comes from the seal's common resource file; if the lookup fails or
			// there is no message, "River" is used.
			CommonRes comres = m_RankUpMsg.GetCommRes(sealid.ToString(), "0");
			if (comres != null) {
				sceneName += comres.res_filename;
			} else {
				sceneName += "River";
			}
		} else {
			sceneName += "River";
		}
				
		return sceneName;
	}
	
	// Get Seal Reward Icon Name
	public string GetSealRewardIconName(int item_id) {
		string iconname = string.Empty;
		if (m_RankUpMsg != null) {
			iconname += m_RankUpMsg.GetResIconName(item_id);
		}
		return iconname;
	}
	
	// Get Seal Reward Item Name
	public string GetSealRewardItemName(int item_id) {
		string desc = m_DefaultTextColor;
		if (m_RankUpMsg != null) {
			desc += m_RankUpMsg.GetDictName(item_id);
		}

		return desc;
	}
	
	/// <summary>
	/// Applies the items.
	/// </summary>
	public void ApplyShow() {
		
		// set ranklv tag
		int sumTag = 0;
		// Only the first key that enumeration yields is read.
		foreach(KeyValuePair<string, RankUpDungenonItem> kvp in m_RankUpMsg.region_map) {
			sumTag = int.Parse(kvp.Key);
			break;
		}
		
		// The hundreds digit of the region id is the viewed rank. Example: key "1203" gives
		// 1203/100 = 12, and 12 % 10 = 2.
		m_CurRankLv = (sumTag / 100) % 10;
		
		// The header shows the rank to be reached: viewed rank 2 shows rank 3, "di" plus "ren".
		int newRankLv = m_CurRankLv + 1;
		
		m_NewRankNameSprite.spriteName = GetRankNameSpriteByRankIndex(newRankLv);
		m_NewRankNameSprite.MakePixelPerfect();
		
		m_NewRankLastNameSprite.spriteName = GetRankLastNameSpriteByRankIndex(newRankLv);
		m_NewRankLastNameSprite.MakePixelPerfect();

		// set needleft lvstr
		string lvColor = m_DefaultTextColor;
		// The required level turns red while the player is below it.
		if (m_PlayerMgr.CurrentPlayer.level < m_RequestLv) {
			lvColor = "[FF0000]";
		}
		
		m_NeedLvLeftLab.text = m_NeedLvLeftText;
		m_NeedLvLab.text = lvColor + m_RequestLv.ToString();
		
		// left and right is add by lv
		UpdateLeftAndRightBtn();
		
		m_IsCanRankUp = IsCanRankUp();
		Utility.DebugLog("==>> m_RankUpMsg.can_auto_rankup: " + m_RankUpMsg.can_auto_rankup, null, false);
		// Any nonzero can_auto_rankup value counts as allowed.
		bool isAutoUp = m_RankUpMsg.can_auto_rankup == 0 ? false : true;
		
		// set rankupbtn
		// if all is finish
		// set RankUpBtn
		if (m_IsCanRankUp) {
			// all is finished
			m_RankUpBtn.gameObject.SetActiveRecursively(true);
			// Normal rank-up takes priority: when it is possible, the auto button is hidden even
			// if auto rank-up is allowed.
			m_RankUpBtn.spriteName = "up";
			m_RankUpBtn.gameObject.collider.enabled = true;
			m_AutoRankBtn.gameObject.SetActiveRecursively(false);
		} else if (isAutoUp) {
			m_RankUpBtn.gameObject.SetActiveRecursively(false);
			m_AutoRankBtn.gameObject.SetActiveRecursively(true);
		} else {
			// is not finished
			m_AutoRankBtn.gameObject.SetActiveRecursively(false);
			m_RankUpBtn.gameObject.SetActiveRecursively(true);
			// Otherwise the rank-up button stays visible but greyed, with no collider, so it
			// cannot be pressed.
			m_RankUpBtn.gameObject.collider.enabled = false;
			m_RankUpBtn.spriteName = "up_off";
		}
		
		// set the highlight index to default 0
		m_CurChooseIndex = 0;
		
		// Grid slots are matched to entries by position, which requires map keys 0 to Count-1;
		// when the counts differ the grid is not refreshed at all.
		if (m_SealUILiList.Count == m_SealItemMap.Count) {
			
			int index = 0;
			foreach (SealUIItem uiitem in m_SealUILiList) {
				uiitem.ApplyItem(m_SealItemMap[index].m_IsFinihed, 
					m_SealItemMap[index].m_IsOpen, m_SealItemMap[index].m_IconStr);
				
				++index;
			}
		}
		
		// The highlight was reset to slot 0 just above, so each new page opens on its first seal.
		ApplySeal();
		
		// Lets clicks through again after a rank-up, battle or page request disabled them.
		m_IsCanDoClick = true;
	
		// Runs NvGlobalFunc.TryToGC 0.2 seconds later, after this rebuild.
		StartCoroutine(WaitForGC());
	}
	
	// wait for gc
	private IEnumerator WaitForGC() {
		yield return new WaitForSeconds(0.2f);
		
		// add try to gc for memorey check
		NvGlobalFunc.TryToGC();
	}
	
	/// <summary>
	/// Update the left and right button ,this place is for if player has no lv to do rankup play will cannt click leftbtn
	/// </summary>
	private void UpdateLeftAndRightBtn() {
		// There is no lower page below rank 0.
		if (m_CurRankLv < 1) {
			m_LeftBtn.gameObject.SetActiveRecursively(false);
		} else {
			m_LeftBtn.gameObject.SetActiveRecursively(true);
		}
		
		int myMaxRank = m_Trainctr.GetCanRankUpFightRank();
		
		// The right page shows only while the viewed rank is below both 5 and the player's real
		// rank.
		if (m_CurRankLv >= 5 || m_CurRankLv >= m_CurRealRankLv) {
			m_RightBtn.gameObject.SetActive(false);
		} else {
			m_RightBtn.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Applies the seal. Here use the highlightindex to show 
	/// </summary>
	private void ApplySeal() {
		
		// The highlight is moved under the chosen slot's parent and placed on its background; when
		// the index is outside the list only the panel is updated.
		if (m_SealUILiList.Count > m_CurChooseIndex) {
			m_HightLightSprite.transform.parent = m_SealUILiList[m_CurChooseIndex].m_BackGroudSprite.transform.parent;
			
			// set scale
			m_HightLightSprite.transform.localScale = new UnityEngine.Vector3(100,100,1);
			
			m_HightLightSprite.transform.position = m_SealUILiList[m_CurChooseIndex].m_BackGroudSprite.transform.position;
		}
		// Throws if there is no entry for the chosen index, for example when the message had no
		// region at pos 1.
		m_SealPanel.ApplySeal(m_SealItemMap[m_CurChooseIndex]);
		
	}
	
	/// <summary>
	/// Determines whether this instance is can seal up.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is can seal up; otherwise, <c>false</c>.
	/// </returns>
	private bool IsCanRankUp() {
		// Every region must have a player_dungeon entry and every entry must have status 1, or
		// rank-up is refused.
		if (m_RankUpMsg.player_dungeon.Count < m_RankUpMsg.region_map.Count) {
			return false;
		} else {
			foreach(CurRankUpItemdesc item in m_RankUpMsg.player_dungeon.Values) {
				if (item.status != 1) {
					return false;
				}
			}
		}
		
		// check currect fightmax is on my currect fight
		int mymaxrank = m_Trainctr.GetCanRankUpFightRank();
		// Rank-up is also refused while the viewed page is below the rank the controller reports
		// as the player's current fight rank.
		if (m_CurRankLv < mymaxrank) {
			Utility.DebugLogWarning("currect is not in mymaxrank ==>>m_CurRankLv: " + m_CurRankLv + 
				" m_Trainctr.GetCanRankUpFightRank(): " + m_Trainctr.GetCanRankUpFightRank(), null, false);
			return false;
		}
		
		// At a real rank of 5 or more, rank-up is always refused.
		if (m_CurRealRankLv >= 5) {
			Utility.DebugLogWarning("currect is shoadow ", null, false);
			return false;
		}
		
		return true;
	}

	
	/// <summary>
	/// Get The Rank Name Sprite By RankIndex.
	/// The Rank Name Must Be "zhong" "shang" "di" "tian" "ying"
	/// </summary>
	/// <returns>
	/// The rank name sprite by rank index.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	private string GetRankNameSpriteByRankIndex(int index) {
		string rankString = string.Empty;
		
		// Ranks 1 to 6 map to header sprites; any other index gives an empty sprite name.
		switch(index) {
		case 1:
			rankString = "zhong";
			break;
		case 2:
			rankString = "shang";
			break;
		case 3:
			rankString = "di";
			break;
		case 4:
			rankString = "tian";
			break;
		case 5:
			rankString = "ying";
			break;
		case 6:
			rankString = "wujing1";
			break;
		}
		
		return rankString;
	}
	
	/// <summary>
	/// Gets the rank last name sprite by rank index.
	/// </summary>
	/// <returns>
	/// The rank last name sprite by SealTypeIdx.
	/// </returns>
	/// <param name='idx'>
	/// Index.
	/// </param>
	private string GetRankLastNameSpriteByRankIndex(int idx) {
		string rankStr = string.Empty;

		// Rank 6 pairs with "wujing2"; every other rank uses "ren".
		switch(idx) {
		case 6:
			rankStr = "wujing2";
			break;
		default:
			rankStr = "ren";
			break;
		}
		
		return rankStr;
	}
	
	private void OnClose() {
		PlayerClickSe();
		// How the dialog closes depends on how the train scene was opened: a full return to the
		// village, or removal of the added scene's controller.
		if (!m_Trainctr.m_IsAddSceneOpentype) {
			// close dlg and return villaige
			m_Trainctr.ReturnVilliage();
		} else {
			CloseDlg();
		}
	}
	
	
	private void CloseDlg() {
		// Destroying the controller's object also removes this dialog if it lives under that
		// object.
		Destroy(m_Trainctr.gameObject);
	}
	
	// rankup press Btn
	public void OnRankUp() {
		PlayerClickSe();
		// The server request is sent only when clicks are allowed and the saved level meets the
		// requirement; otherwise only the click sound plays.
		if (m_IsCanDoClick && m_RequestLv <= m_PlayerCurLv) {
			m_Trainctr.RequestRankUpAction();
			
			m_IsCanDoClick = false;
		}
	}

	// in the newest version is auto rankup
	public void OnChooseAutoRank()
	{
		// The auto rank-up UI calls OnAutoRankUIOver when its closing animation ends.
		m_Trainctr.m_TrainView.OpenTrainAutoRankUUI(new NvUITrainAutoShowDlg.m_delegateOnCloseAnimOver(OnAutoRankUIOver));	
	}
	
	// when autoranklog uidlg over let it request autoranklist
	private void OnAutoRankUIOver()
	{
		// Asks for the auto rank-up result for the region of the viewed rank; the reply arrives in
		// OnReceiveAutoRankUp.
		m_Trainctr.m_TrainModel.RequestAutoRankList(trainmgr.GetRegionIdByRankType(m_CurRankLv));
	}
	
	// when receive from server:rankupdungeons
	public void OnReceiveAutoRankUp(MsgRankAutoDungenonList msg)
	{
		m_AutoResultMsg = msg;	
		
		SceneManager scm = Singlton.getInstance("SceneManager") as SceneManager;
		// Loads the battle effect scene additively; OnSceneLoaded hooks its end.
		scm.AddScene("TrainingComp2", new SceneLoadItem.delegateCallBack(OnSceneLoaded), false);
		
		NvSoundController soundControl = Singlton.getInstance("NvSoundController") as NvSoundController;
		soundControl.PlaySe("se_build", false);
	}
	
	#region autorankup
	/// <summary>
	/// Creates the reward popup once under the system UI camera, removing its own UIPanel first,
	/// then wires the OK button.
	/// </summary>
	private void InitRewardItem() {
        if (mItemUseMsg == null)
        {
            if (null == mItemUseMsgPerfab)
            {
			    mItemUseMsgPerfab = NvGlobalFunc.ResourceLoad(itemUseMsgUrl, null) as GameObject;
            }
        	
			GameObject obj = Utility.Instantiate(mItemUseMsgPerfab) as GameObject;
        	obj.name = mItemUseMsgPerfab.name;
        	UIPanel panel = obj.GetComponent<UIPanel>();
        	if (panel != null)
        	{
        		GameObject.Destroy(panel);	
        	}
            NvCommonUIManager  commonUIMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        	
        	obj.transform.parent = commonUIMgr.SystemUICameraTransform;
        	
        	mItemUseMsg = obj.GetComponent<NvItemUseMessage>();
        	mItemUseMsg.init(commonUIMgr);
        }
		// Removing before adding keeps a single OK handler however often this runs.
		mItemUseMsg.mBtnOk.eventOnClick -= new OnElementTriggered(OnItemUseOk);
    	mItemUseMsg.mBtnOk.eventOnClick += new OnElementTriggered(OnItemUseOk);
		mItemUseMsg.setVisible(false);
    }
    private void OnItemUseOk(object sender, object context)
    {
    	// The handler removes itself, so each InitRewardItem call allows one OK press.
    	mItemUseMsg.mBtnOk.eventOnClick -= new OnElementTriggered(OnItemUseOk);
    	mItemUseMsg.setVisible(false);
    }

    private void OnSceneLoaded(string sceneName) {
		// The effect's object is found by name; Find returns null when no such object is active.
		GameObject obj = GameObject.Find("TrainingComp");
		AutoDestroyAfterAnim ada = obj.GetComponent<AutoDestroyAfterAnim>();
		// Removing before adding keeps OnAutoRankUpBattleEfxOver from running twice for one
		// effect.
		ada.mOnFinsih -= new AutoDestroyAfterAnim.OnFinish(OnAutoRankUpBattleEfxOver);
        ada.mOnFinsih += new AutoDestroyAfterAnim.OnFinish(OnAutoRankUpBattleEfxOver);
    }
    
    private void OnAutoRankUpBattleEfxOver() 
	{
		InitRewardItem();
		
		if (mItemUseMsg != null)
        {
        	mItemUseMsg.setVisible(false);
	        NvItemInfo rewardInfo = new NvItemInfo();
	        // Reward name, icon and count come from the auto result message saved in
	        // OnReceiveAutoRankUp.
	        rewardInfo.itemName = m_AutoResultMsg.GetDictName(m_AutoResultMsg.item_id);
	        rewardInfo.iconName = m_AutoResultMsg.GetResIconName(m_AutoResultMsg.item_id);
	        rewardInfo.itemMaxNum = m_AutoResultMsg.num;
	        mItemUseMsg.Play(rewardInfo);
        }
		
		// reflash the rankuplist
		m_Trainctr.m_TrainModel.RequestRankUpList(trainmgr.GetRegionIdByRankType(m_CurRankLv));
	}
	#endregion
	
	/// <summary>
	/// manual to Begin the first sealitem
	/// </summary>
	public void OnBeginSeal() {
		PlayerClickSe();
		if (m_IsCanDoClick) {
			// The level check uses the level saved in SetCurRankUpMsg.
			if (m_RequestLv <= m_PlayerCurLv) {
				SealItem sealItem = null;
				string levSceneName = "Scene - River";
				
				int dungeonID = 0;
				// With no entry at the chosen index, dungeon id 0 and the default scene name are
				// used.
				if (m_SealItemMap.TryGetValue(m_CurChooseIndex, out sealItem)) {
					// A seal whose battles are all used up shows a message box instead of starting
					// a battle.
					if (sealItem.m_IsFinihed) {
						// tips will go to other lev	
						NvLocalizationManager locazli = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
						string tips = locazli.GetValue("TrainFinishedErrorMsgBoxStr");
						
						ShowMsgBox(tips);
						return;
					} else {
						levSceneName = GetSealLevSceneName(sealItem.m_SealId);
						
						dungeonID = sealItem.m_SealId;
					}
				}
				// set trainid
				NvBattleManager battlemgr = Singlton.getInstance("NvBattleManager") as NvBattleManager;
				
				// The battle manager needs the dungeon id before the scene change.
				battlemgr.SetTrainDungeonId(dungeonID);
				// sceneManager
				SceneManager scm = Singlton.getInstance("SceneManager") as SceneManager;

				scm.ChangeScene(levSceneName, null, false);
				
				// Blocks further clicks while the scene changes.
				m_IsCanDoClick = false;
			} else {
				// tips for lv can not battle
				NvLocalizationManager locazli = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
				string tips = locazli.GetValue("TrainLvRequestErrorMsgBoxStr");
				
				ShowMsgBox(tips);
				return;
			}
		}
	}
	
	private void ShowMsgBox(string desc) {
		NvCommonUIManager commUIMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
		
		commUIMgr.showMessageBox(desc, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
	}
	
	// press sealItem
	public void OnSeal(UnityEngine.Object obj) {
		GameObject go = obj as GameObject;
		
		string parentName = go.transform.parent.name;
		
		// Grid slot parents are expected to end in "_<index>": "Seal_2" gives index 2. A
		// non-numeric suffix makes int.Parse throw.
		char[] sp = {'_'};
		string[] subStr = parentName.Split(sp);
		
		PlayerClickSe("se_choose");
		
		if (subStr.Length > 1) {
			int index = int.Parse(subStr[subStr.Length - 1]);
			
			// The index is accepted only if the slot exists and the click came from that slot's
			// own background sprite; otherwise the previous choice stays and is redrawn.
			if (m_SealUILiList.Count > index 
					&& m_SealUILiList[index].m_BackGroudSprite.gameObject == go) {
				m_CurChooseIndex = index;
			}
		} else {
			Utility.DebugLogError("Check It! parentname: " + parentName, null, false);
		}
		
		Utility.DebugLog("OnSeal :   " + parentName + "/" + go.name + "  m_CurChooseIndex: " + m_CurChooseIndex, null, false);
		
		ApplySeal();
	}
	
	// left btn
	public void OnLeft() {
		PlayerClickSe();
		if (m_IsCanDoClick) {
			// The target rank is clamped to 0..6 before it is used as a RankType.
			int nextrankLv = m_CurRankLv - 1;
			if (nextrankLv >= 7) {
				Utility.DebugLogError("Check it! nextranklv: " + nextrankLv, null, false);
				
				nextrankLv = 6;
			}
			
			if (nextrankLv < 0) {
				Utility.DebugLogError("Check it! nextranklv: " + nextrankLv, null, false);
				nextrankLv = 0;
			}
			NvTrainManager mgr = Singlton.getInstance("NvTrainManager") as NvTrainManager;
			
			int trid = mgr.GetRegionIdByRankType(nextrankLv);
			
			// CurRankType is set before the reply arrives, so the manager already holds the new
			// page's rank.
			mgr.CurRankType = (RankType)nextrankLv;
			
			m_Trainctr.m_TrainModel.RequestRankUpList(trid);

			// Clicks stay blocked until the new list is applied.
			m_IsCanDoClick = false;
		}
	}
	
	// right btn
	public void OnRight() {
		PlayerClickSe();
		if (m_IsCanDoClick) {
			int nextrankLv = m_CurRankLv + 1;
			if (nextrankLv >= 7) {
				Utility.DebugLogError("Check it! nextranklv: " + nextrankLv, null, false);
			
				nextrankLv = 6;
			}
			
			if (nextrankLv < 0) {
				Utility.DebugLogError("Check it! nextranklv: " + nextrankLv, null, false);
				nextrankLv = 0;
			}
			
			int trid = trainmgr.GetRegionIdByRankType(nextrankLv);
			
			trainmgr.CurRankType = (RankType)nextrankLv;
			
			// Unlike OnLeft, the controller is looked up in the scene rather than taken from
			// m_Trainctr.
			NvTrainController vctr = FindObjectOfType(typeof(NvTrainController)) as NvTrainController;
			vctr.m_TrainModel.RequestRankUpList(trid);

			m_IsCanDoClick = false;
		}
	}
	
    protected void OnDestroy()
    {
    	// The popup is parented under the common UI camera rather than this dialog, so it must be
    	// detached and destroyed here or it would outlive the dialog.
    	if (mItemUseMsg != null)
    	{
    		mItemUseMsg.gameObject.transform.parent = null;
	    	GameObject.Destroy(mItemUseMsg.gameObject);
    	}
    	mItemUseMsg = null;
    }
}
