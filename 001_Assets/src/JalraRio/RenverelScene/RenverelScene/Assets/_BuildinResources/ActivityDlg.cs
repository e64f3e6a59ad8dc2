/*
 * Drives an activity dialog that plays an entry animation and then asks the player's activity
 * manager to fetch its list; each time the manager fires okCallBack, the view is redrawn.
 * Activities appear four per page on m_ActivityBtnGroup. m_pageIndex picks the page shown on the
 * buttons, m_index picks the absolute activity, and every update method reads that same activity
 * from the manager. setDlgType switches among the info, rank and bonus sub-panels, each filled by
 * its own update method. Update polls the entry and exit animations to advance m_state and ticks a
 * countdown while shown, and closing destroys the dialog's root before acting on any stored go-to
 * target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityDlg : MonoBehaviour
{
    // アニメーション
    private const string S_BringIn_Anim_Name = "common_in";
    private const string S_Dismiss_Anim_Name = "common_out";
	
    // テキスト(パネル)
    public UIPanel m_activityNotOpen;
    public UIPanel m_activityOpenRank;
    public UIPanel m_activityOpenInfo;
    public UIPanel m_activityOpenBonus;
    public UIPanel m_panelCommon;
    public UIPanel m_panelDate;
    public UIPanel m_panelNumber;
    /// <summary>
    /// Resource paths that InitPrefabs reads only when the matching prefab field was left
    /// unassigned.
    /// </summary>
    public string m_EventActivity_ItemURL = string.Empty;
    public string m_EventActivity_BonusItemURL = string.Empty;
    public string m_EventItemUseMessageURL = string.Empty;
	
    // テキスト(デザイナー指定)
    public UILabel m_page;
    public UILabel m_title;
    public UILabel m_dateTime;
    public UILabel m_actDetail;
    public UILabel m_selfScore;
    public UISprite m_dateTime_end;
    public UISprite m_dateTime_hasEnd;
    public UISprite m_dateTime_start;
    public UIDraggablePanel m_dragPanel;
    public UIDraggablePanel m_dragPanelLabel;
    public UIDraggablePanel m_dragPanelBonus;
    public NvNumber m_nvNumber;
    public UnityEngine.Collider m_colInputMask;
    public UnityEngine.Animation m_animation;
    public UISprite m_noInRank;
    public UISprite m_defaultPic;
    public NvUIStreamedTexture m_downloadPic;
    public UIButton m_btnRank;
    public UIButton m_btnBonus;
    public GameObject m_btnLeftArrow;
    public GameObject m_btnRightArrow;
    public UILabel m_noActivityExist;
	public UISprite m_spriteRankOnInfo;
	public UISprite m_spriteScoreOnInfo;
	public UILabel m_labelScoreOnInfo;
    public UIButton m_btnGoTo;
    public UILabel m_reqVersionLabel;
    
    private static Dictionary<string, int> og;
    /// <summary>
    /// updateNetPic appends each activity's m_picURL with no separator added, so a m_picURL of
    /// "/a.png" becomes kUrlAssets + "/activity/a.png".
    /// </summary>
    public static readonly string s_PicUrlBase = NvConst.kUrlAssets + "/activity";
    public Object m_ItemObj;
    public Object m_ItemBonusObj;
    public Object mItemUseMsgPrefab;

    //活动按钮对象
    public NvActivityBtn[] m_ActivityBtnGroup = new NvActivityBtn[4];
    /// <summary>
    /// The slot currently highlighted; OnActivityBtnSelected clears its highlight before
    /// highlighting a new slot.
    /// </summary>
    private NvActivityBtn m_CurrentActivityBtn = null;
    
    // 活动item对象
    private List<GameObject> m_ItemList = new List<GameObject>();
    public GameObject m_Grid = null;
    private int m_ItemMax = 0;

    // 活动bonusItem对象
    private List<GameObject> m_ItemBonusList = new List<GameObject>();
    public GameObject m_GridBonus = null;
    public UILabel m_selfScoreBonus;

    private NvItemUseMessage mItemUseMsg = null;

    // 资源管理器
    NvCommonUIManager mCommonUIManager;

    /// <summary>
    /// Lifecycle: E_HIDE, then Open gives E_PROGRESS_TO_SHOW, the clip end gives E_SHOW, Close
    /// gives E_PROGRESS_TO_HIDE, and the clip end returns to E_HIDE; Open and Close ignore calls
    /// made in any other state.
    /// </summary>
    private E_PANEL_STATE   m_state                 = E_PANEL_STATE.E_HIDE;
    private NvActivityManager m_actsMgr             = null;
    /// <summary>
    /// Starts as E_NOT_OPEN, so the first updateData call to setDlgType(E_OPEN_INFO) is a real
    /// switch and reconfigures the panels.
    /// </summary>
    private E_ACTIVITY_DLG_TYPE m_dlgType            = E_ACTIVITY_DLG_TYPE.E_NOT_OPEN;
    /// <summary>
    /// Absolute index into the manager's activity list; it can lie outside the page m_pageIndex
    /// shows when the user pages without selecting.
    /// </summary>
    private int             m_index                 = 0;
    private int             m_actsNum               = 0;
    /// <summary>
    /// Last whole-second timer value rendered, so the countdown text is rebuilt at most once per
    /// second instead of every frame.
    /// </summary>
    private int             m_cacheCountDown        = 0;

    //活动信息
    private int             m_pageIndex             = 0;
    private int             m_pageNum               = 0;
    /// <summary>
    /// Index restored when the user selects a slot that has no activity behind it.
    /// </summary>
    private int             m_preIndex              = 0;

    /// <summary>
    /// Set from the activity's m_dungeonID by on_Btn_GoTo and acted on only after the dismiss
    /// animation ends.
    /// </summary>
    private int             m_goto                  = Goto_Const.E_GOTO_NONE;


    // 创建Item物体
    private GameObject CreateItemObj(int id)
    {
        // Returns the cached row with the zero-padded name if one exists (id 7 gives
        // "activity_item_007"), so repeated refreshes reuse rows; otherwise it instantiates
        // m_ItemObj under m_Grid and caches the new row.
        string name = "activity_item_" + string.Format("{0:D3}", id);
        foreach (GameObject item in m_ItemList)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        // The result is null when the prefab did not load or is not a GameObject; callers then
        // receive null.
        GameObject obj = Utility.Instantiate(m_ItemObj) as GameObject;
        if (obj == null)
        {
            Utility.DebugLogError("ActivityDlg: CreateItemObj Error!");
            return null;
        }
        obj.transform.parent = m_Grid.transform;
        obj.transform.rotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.name = name;
        obj.transform.localPosition = Vector3.zero;

        // Drops the prefab's own UIPanel so the row's widgets are handled by a panel higher up in
        // the hierarchy.
        if (obj.GetComponent<UIPanel>() != null)
        {
            Destroy(obj.GetComponent<UIPanel>());
        }
        m_ItemList.Add(obj);
        return obj;
    }

    // 重置所有Item物体
    private void ResetAllItemObj()
    {
        foreach (GameObject item in m_ItemList)
        {
            // Each row prefab must have children named "name" and "score" carrying UILabel; if
            // either is missing, FindChild returns null and the next line throws.
            Transform tfName = item.transform.FindChild("name");
            UILabel lableName = tfName.GetComponent<UILabel>();
            lableName.gameObject.active = false;
            lableName.text = string.Empty;

            Transform tfScore = item.transform.FindChild("score");
            UILabel ScoreName = tfScore.GetComponent<UILabel>();
            ScoreName.gameObject.active = false;
            ScoreName.text = string.Empty;
        }

    }

    // 设置Item物体内容
    private void SetItemObjValue(GameObject item, string name, string score, bool active = true)
    {
        // Uses the same child lookup as ResetAllItemObj; passing active false hides a row while
        // keeping it cached.
        Transform tfName = item.transform.FindChild("name");
        UILabel lableName = tfName.GetComponent<UILabel>();
        lableName.gameObject.active = active;
        lableName.text = name;

        Transform tfScore = item.transform.FindChild("score");
        UILabel ScoreName = tfScore.GetComponent<UILabel>();
        ScoreName.gameObject.active = active;
        ScoreName.text = score;
    }

    // 排序格子
    private void SortGrid(int index)
    {
        // Index 0 repositions the rank grid and 1 the bonus grid; any other value does nothing.
        if (index == 0)
        {
            UIGrid grid = m_Grid.GetComponent<UIGrid>();
            grid.Reposition();
        }
        if (index == 1)
        {
            UIGrid grid = m_GridBonus.GetComponent<UIGrid>();
            grid.Reposition();
        }
    }

    // 创建Item物体
    private GameObject CreateBonusItemObj(int id)
    {
        // Same name-based caching as CreateItemObj, but with its own list and name prefix so bonus
        // rows never collide with rank rows.
        string name = "activity_bonuss_item_" + string.Format("{0:D3}", id);
        foreach (GameObject item in m_ItemBonusList)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        GameObject obj = Utility.Instantiate(m_ItemBonusObj) as GameObject;
        if (obj == null)
        {
            Utility.DebugLogError("ActivityDlg: CreateBonusItemObj Error!");
            return null;
        }
        obj.transform.parent = m_GridBonus.transform;
        obj.transform.rotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.name = name;
        obj.transform.localPosition = Vector3.zero;
        if (obj.GetComponent<UIPanel>() != null)
        {
            Destroy(obj.GetComponent<UIPanel>());
        }
        m_ItemBonusList.Add(obj);
        return obj;
    }

    // 重置所有Item物体
    private void ResetAllBonusItemObj()
    {
        foreach (GameObject item in m_ItemBonusList)
        {
            // Every cached bonus row is hidden through its component; rows are never removed, so
            // when a later bonus list is shorter, the extra rows stay hidden.
            ActivityBonusItem script = item.GetComponent<ActivityBonusItem>();
            script.SetBonusItemState(ACTIVITY_BONUS_ITEM_STATE.E_HIDE);
        }
    }

    // Item点击响应
    public void OnBonusItemClick(ActivityBonusInfo info)
    {
        // Passed to each bonus row as its click handler in updateBonusList; it relies on
        // mItemUseMsg, which Awake creates.
        Utility.DebugLog("OnBonusItemClick: " + info.score);

        // Builds a display-only item info from the bonus description and shows it through the
        // item-use popup.
        NvItemInfo itemInfo = new NvItemInfo();
        itemInfo.itemName = info.description;
        itemInfo.itemPrice = 0;
        itemInfo.itemMaxNum = -100;
        mItemUseMsg.Play(itemInfo);
    }

    /// <summary>
    /// Instantiates the item-use popup once and parents it under the common UI manager's system
    /// camera transform rather than under this dialog. It starts hidden, and its OK button only
    /// hides it again.
    /// </summary>
    private void CreateItemUseMessage()
    {
        GameObject obj = Instantiate(mItemUseMsgPrefab) as GameObject;
        obj.name = mItemUseMsgPrefab.name;
        if (obj.GetComponent<UIPanel>() != null)
        {
            Destroy(obj.GetComponent<UIPanel>());
        }
        NvGlobalFunc.SetLayer(obj,"UILayer");

        // Also caches the common UI manager in mCommonUIManager for this component.
        mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        obj.transform.parent = mCommonUIManager.SystemUICameraTransform;
        mItemUseMsg = obj.GetComponent<NvItemUseMessage>();
        mItemUseMsg.init(mCommonUIManager);
        mItemUseMsg.mBtnOk.eventOnClick += OnItemUseOk;
        mItemUseMsg.setVisible(false);
    }

    private void OnItemUseOk(object sender, object context)
    {
        mItemUseMsg.setVisible(false);
    }

    // 启动
    private void Awake()
    {
        // The manager callback is wired here, before any Open call, so every fetch that completes
        // lands in updateData.
        NvPlayerManager mgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
        
        m_actsMgr = mgr.CurrentPlayer.ActsMgr;
        // A plain assignment replaces any earlier callback, so only the most recently woken dialog
        // receives updates.
        m_actsMgr.okCallBack = updateData;

        // These handlers swap between the placeholder and the downloaded picture; OnDestroy
        // removes them.
        m_downloadPic.eventOnImageLoadSuccess += onImageLoaded;
        m_downloadPic.eventOnImageLoadFailed += onImageFailed;

        // 注入文本内容
        m_reqVersionLabel.text = getText("EventReqVersionTip");

        //读取预制prefab
        InitPrefabs();
        CreateItemUseMessage();
    }

    private void InitPrefabs()
    {
        // Prefabs assigned in the scene take precedence; a URL is loaded only for a field that is
        // still null.
        if (m_ItemObj == null)
        {
            m_ItemObj = NvGlobalFunc.ResourceLoad(m_EventActivity_ItemURL, null);
        }
        if (m_ItemBonusObj == null)
        {
            m_ItemBonusObj = NvGlobalFunc.ResourceLoad(m_EventActivity_BonusItemURL, null);
        }

        if (mItemUseMsgPrefab == null)
        {
            mItemUseMsgPrefab = NvGlobalFunc.ResourceLoad(m_EventItemUseMessageURL, null);
        }
    }

    // 更新
    private void Update()
    {
        // The animation state is polled each frame; once the clip stops, OnAnimationEnd moves
        // m_state out of this transitional value, so each branch fires once.
        if (m_state == E_PANEL_STATE.E_PROGRESS_TO_SHOW)
        {
            if (null == m_animation) return;
            if (!m_animation.IsPlaying(S_BringIn_Anim_Name))
            {
                OnAnimationEnd(S_BringIn_Anim_Name);
            }
        }
        else if (m_state == E_PANEL_STATE.E_PROGRESS_TO_HIDE)
        {
            if (null == m_animation) return;

            bool bDismissAnimationPlaying = m_animation.IsPlaying(S_Dismiss_Anim_Name);
            if (!bDismissAnimationPlaying)
            {
                OnAnimationEnd(S_Dismiss_Anim_Name);
            }
        }
        else
        {
        }

        // The countdown runs only while fully shown; it is called every frame but returns early
        // unless the whole-second value has changed.
        if (m_state == E_PANEL_STATE.E_SHOW)
        {
            updateDateCountDown();
        }
    }

    /// <summary>
    /// Cleanup runs only when a main menu view with a monitor is found; the early return also skips
    /// unhooking the image events and destroying the popup.
    /// </summary>
    private void OnDestroy()
    {
        // Remove item images' delegate.
        NvMainMenuSceneUIView menu = FindObjectOfType(typeof(NvMainMenuSceneUIView)) as NvMainMenuSceneUIView;
        if (null == menu || null == menu.actMoniter) return;

        menu.actMoniter.ResetDlg();
        if (m_downloadPic != null)
        {
            m_downloadPic.eventOnImageLoadSuccess -= onImageLoaded;
            m_downloadPic.eventOnImageLoadFailed -= onImageFailed;
        }
        NvGlobalFunc.SetLockLitTime();

        // The popup lives under the system UI camera, not under this dialog's root, so destroying
        // the dialog leaves it alive unless it is removed here.
        if (mItemUseMsg != null)
        {
            Destroy(mItemUseMsg.gameObject);
            mItemUseMsg = null;
        }
    }

    private void onImageLoaded(object sender, System.EventArgs e)
    {
        // Success shows the downloaded texture and hides the placeholder; onImageFailed does the
        // reverse.
        m_defaultPic.gameObject.active = false;
        m_downloadPic.gameObject.active = true;
    }

    private void onImageFailed(object sender, System.EventArgs e)
    {
        m_defaultPic.gameObject.active = true;
        m_downloadPic.gameObject.active = false;
    }

    // 刷新数据
    private void updateData()
    {
        // A page count of zero or less means nothing can be shown, so the index is reset and the
        // empty state is drawn.
        m_pageNum = m_actsMgr.pageNum;
        if (0 >= m_pageNum)
        {
            m_index = 0;
            ActivityNotExist();
            return;
        }

        // 刷新当前页面

        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
        {
            m_index = 0;
        }
        // Every refresh returns to the info tab, so updateRankList below returns at its first
        // check; if the info tab is already showing, setDlgType returns false and leaves the
        // panels alone.
        setDlgType(E_ACTIVITY_DLG_TYPE.E_OPEN_INFO);
        
        ActivityExist();
        checkActivityControlEnable();
        checkGoToEnable();

        // 刷新页码
        updatePage();

        // 刷新时间
        updateDateTime();

        // 刷新详细信息
        updateActDetail();

        // 刷新榜单
        updateRankList();

        // 刷新网络图片
        updateNetPic();

        //刷新按钮列表
        updateBtnGroup();

        // 初始化按钮状态
        if (info != null && Mathf.CeilToInt(m_index / 4) == this.m_pageIndex)
        {
            // m_index / 4 is integer division before CeilToInt, so index 5 gives page 1 and slot 5
            // % 4 = 1; the highlight is set only when the selected activity lies on the page being
            // shown.
            m_CurrentActivityBtn = m_ActivityBtnGroup[m_index % 4];
            m_ActivityBtnGroup[m_index % 4].SetBtn(true);
            m_ActivityBtnGroup[m_index % 4].SetStatus(info.m_flag);
        }
    }

    // 刷新活动类型
    private void checkActivityControlEnable()
    {
        // Rank is hidden for both NORANK types, bonus is hidden for MATERIAL and NOSCORE_NORANK,
        // and the rank sprite with the player's own score appears on the info tab for
        // SCORE_NORANK, SCORE and MATERIAL.
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null) return;

        // rank button
        if (info.m_type == E_ACTIVITY_TYPE.E_NOSCORE_NORANK ||
            info.m_type == E_ACTIVITY_TYPE.E_SCORE_NORANK)
            setBtnRankEnable(false);
        else
            setBtnRankEnable(true);

        // bonus botton
        if (info.m_type == E_ACTIVITY_TYPE.E_MATERIAL ||
            info.m_type == E_ACTIVITY_TYPE.E_NOSCORE_NORANK)
            setBtnBonusEnable(false);
        else
            setBtnBonusEnable(true);

        // rank input info
		if (info.m_type == E_ACTIVITY_TYPE.E_SCORE_NORANK ||
			info.m_type == E_ACTIVITY_TYPE.E_SCORE ||
			info.m_type == E_ACTIVITY_TYPE.E_MATERIAL)
		{
			m_spriteRankOnInfo.gameObject.active = true;
			m_spriteScoreOnInfo.gameObject.active = true;
			m_labelScoreOnInfo.gameObject.active = true;
			// The score text is the number followed by the localized "Score" suffix, for example
			// 1200 plus that suffix.
			m_labelScoreOnInfo.text = string.Empty + info.m_selfScore + getText("Score");
		}
		else
		{
			m_spriteRankOnInfo.gameObject.active = false;
			m_spriteScoreOnInfo.gameObject.active = false;
			m_labelScoreOnInfo.text = string.Empty;
			m_labelScoreOnInfo.gameObject.active = false;
		}
    }

    // 初始化活动界面跳转按钮
    private void checkGoToEnable()
    {
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
            return;

        // A fixed version string is compared with the activity's m_reqVersion; bVersionFit stays
        // false for any result other than E_EQUAL or E_ADVANCE.
        Utility.E_VERSION_COMPARE reqResult = Utility.VersionCompare("1.0.7.0.2", info.m_reqVersion);
        
        bool bVersionFit = false;
        
        if ( (reqResult == Utility.E_VERSION_COMPARE.E_EQUAL) || (reqResult == Utility.E_VERSION_COMPARE.E_ADVANCE) ) //服务器数据要求的版本低于当前版本，activity可用
            bVersionFit = true;

        // The go-to button shows only when the activity has a target, the version fits and the
        // activity has not ended; in every other case it is hidden.
        if ( Goto_Const.E_GOTO_NONE != info.m_dungeonID && bVersionFit)
            if (info.m_state == E_ACTIVITY_STATUS.E_END)
                m_btnGoTo.gameObject.SetActiveRecursively(false);
            else
                m_btnGoTo.gameObject.SetActiveRecursively(true);
        else
            m_btnGoTo.gameObject.SetActiveRecursively(false);

        //没有资格参加活动，显示提示文字
        if (!bVersionFit)
        {
            // Shows the requirement tip whose text Awake loaded from "EventReqVersionTip".
            m_reqVersionLabel.gameObject.active = true;
        }
        else
        {
            m_reqVersionLabel.gameObject.active = false;
        }
    }

    // 重置滚动区域
    private void resetScrollView()
    {
        // Hides every cached rank row, resets the scroll only when its panel is active, and clears
        // the rank number to -1.
        ResetAllItemObj();

        if (m_dragPanel.gameObject.active)
        {
            m_dragPanel.ResetPosition();
        }
        m_nvNumber.setNumber(-1);
    }

    // 重置滚动区域(奖励)
    private void resetScrollViewBonus()
    {
        ResetAllBonusItemObj();
        if (m_dragPanelBonus.gameObject.active)
        {
            m_dragPanelBonus.ResetPosition();
        }
    }

    // 重置界面文本
    private void resetTextDisplay()
    {
        // Blanks every text, hides all three date sprites, and resets the label scroll when it is
        // active; used when no activity exists at m_index.
        m_actDetail.text = string.Empty;
        m_selfScore.text = string.Empty;
        m_page.text = string.Empty;
        m_title.text = string.Empty;
        m_dateTime.text = string.Empty;
        if (m_dragPanelLabel.gameObject.active)
        {
            m_dragPanelLabel.ResetPosition();
        }

        m_dateTime_end.gameObject.active = false;
        m_dateTime_hasEnd.gameObject.active = false;
        m_dateTime_start.gameObject.active = false;
    }

    // 刷新详细信息
    private void updateActDetail()
    {
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
        {
            resetTextDisplay();
            return;
        }

        m_actDetail.text = info.m_detail;
    }

    // 刷新网络图片
    private void updateNetPic()
    {
        // The placeholder is shown before each request, so a slow or failed load leaves it
        // visible.
        m_defaultPic.gameObject.active = true;
        m_downloadPic.gameObject.active = false;

        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
            return;

        string url = s_PicUrlBase + info.m_picURL;
        m_downloadPic.RequestImage(url);
    }

    // 刷新页码
    private void updatePage()
    {
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
        {
            resetTextDisplay();
            return;
        }

        // The page text uses m_pageIndex rather than m_index; the second of three pages reads
        // "2/3".
        m_page.text = string.Empty + (m_pageIndex + 1) + "/" + m_pageNum;
        m_title.text = info.m_title;

        // The label scroll is reset only in info mode, because setDlgType activates
        // m_dragPanelLabel only for that tab.
        if (m_dlgType != E_ACTIVITY_DLG_TYPE.E_OPEN_INFO)
            return;
        
        m_dragPanelLabel.ResetPosition();
    }

    // 刷新活动时间
    private void updateDateTime()
    {
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
        {
            resetTextDisplay();
            return;
        }

        // Exactly one date sprite shows for the three known states; any other state leaves the
        // sprites as they were.
        switch (info.m_state)
        {
            case E_ACTIVITY_STATUS.E_NOT_START:
                m_dateTime_end.gameObject.active = false;
                m_dateTime_hasEnd.gameObject.active = false;
                m_dateTime_start.gameObject.active = true;
                break;
            case E_ACTIVITY_STATUS.E_IN_PROCESS:
                m_dateTime_end.gameObject.active = true;
                m_dateTime_hasEnd.gameObject.active = false;
                m_dateTime_start.gameObject.active = false;
                break;
            case E_ACTIVITY_STATUS.E_END:
                m_dateTime_end.gameObject.active = false;
                m_dateTime_hasEnd.gameObject.active = true;
                m_dateTime_start.gameObject.active = false;
                break;
            default:
                break;
        }
    }

    // 刷新倒计时
    private void updateDateCountDown()
    {
        ActivityInfo info = m_actsMgr.getActivity(m_index);
        // With no activity or no time left, the countdown label is cleared.
        if (info == null || info.Timer <= 0.0)
        {
            m_dateTime.text = string.Empty;
            return;
        }

        // Timer is fractional and the cast truncates it, so the text is rebuilt once per whole
        // second; 12.9 and 12.1 both map to 12.
        if (m_cacheCountDown == (int)info.Timer) return;
        m_cacheCountDown = (int)info.Timer;

        string leakTime = string.Empty;
        int allLeakSec = (int)info.Timer;

        // 日
        int leakDays = allLeakSec / (3600 * 24);
        if (leakDays > 0)
        {
            leakTime += leakDays + getText("Day");
        }

        // 时分秒

        int dailyTime = allLeakSec % (3600 * 24);
        int leakHours = dailyTime / 3600;
        int leakMinute = (dailyTime / 60) % 60;
        int leakSecond = dailyTime % 60;
        leakTime += string.Format("{0:00}:{1:00}:{2:00}", leakHours, leakMinute, leakSecond) + getText("After");
        m_dateTime.text = leakTime;
    }

    // 刷新榜单列表
    private void updateRankList()
    {
        // Acts only while the rank tab is showing; on_Btn_Rank calls this right after switching to
        // it.
        if (m_dlgType != E_ACTIVITY_DLG_TYPE.E_OPEN_RANK) return;

        resetScrollView();

        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null) return;

        // firstCall is true only when new rows must be created, so the grid is repositioned only
        // then; with an equal or shorter list, existing rows keep their places and the extra rows
        // stay hidden from resetScrollView.
        bool firstCall = (m_ItemList.Count < info.m_rankList.Count);
        for (int i = 0; i < info.m_rankList.Count; ++i)
        {
            GameObject item = CreateItemObj(i);
            // Row text is 1-based, so entry 0 named "A" shows "1. A", and the score gets the
            // localized suffix.
            SetItemObjValue(item, (i + 1).ToString() + ". " + info.m_rankList[i].name, info.m_rankList[i].score + getText("Score"));
        }
        if (firstCall)
        {
            SortGrid(0);
        }

        m_dragPanel.ResetPosition();
        m_selfScore.text = string.Empty + info.m_selfScore + getText("Score");

        // A self rank of -1 shows the "not in rank" sprite instead of a number.
        if (info.m_selfRank == -1)
        {
            m_nvNumber.setNumber(-1);
            m_nvNumber.gameObject.SetActiveRecursively(false);
            m_noInRank.gameObject.SetActive(true);
        }
        else
        {
            m_noInRank.gameObject.SetActive(false);
            m_nvNumber.gameObject.SetActiveRecursively(true);
            m_nvNumber.setNumber(info.m_selfRank);
        }
    }

    // 刷新奖励列表
    private void updateBonusList()
    {
        if (m_dlgType != E_ACTIVITY_DLG_TYPE.E_OPEN_BONUS) return;
        
        resetScrollViewBonus();

        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null) return;

        // Same row-creation rule as the rank list; entries are read by position through
        // m_bonusList.Values, and row i shows entry i.
        bool firstCall = (m_ItemBonusList.Count < info.m_bonusList.Count);
        for (int i = 0; i < info.m_bonusList.Count; ++i)
        {
            ActivityBonusInfo bonusInfo = info.m_bonusList.Values[i];
            GameObject item = CreateBonusItemObj(i);
            ActivityBonusItem script = item.GetComponent<ActivityBonusItem>();
            // Each row receives the player's score, its bonus entry and OnBonusItemClick as its
            // click callback.
            script.SetBonusItemValue(info.m_selfScore, bonusInfo, new ActivityBonusItem.OnClickEventHandler(OnBonusItemClick));
        }

        m_dragPanelBonus.ResetPosition();

        m_selfScoreBonus.text = string.Empty + info.m_selfScore + getText("Score");

        if (firstCall)
        {
            SortGrid(1);
        }
    }

    //  活动不存在时 界面的显示
    private void ActivityNotExist()
    {
        // Acts only when the manager reports no activities; if pageNum is zero or less while
        // actsNum is positive, the display is left unchanged.
        if (0 < m_actsMgr.actsNum) return;

        m_btnLeftArrow.active = false;
        m_btnRightArrow.active = false;

        m_noActivityExist.gameObject.active = true;
        m_noActivityExist.text = getText("EventNotStart");

        if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_OPEN_INFO)
        {
            setBtnRankEnable(false);
        }

        m_btnGoTo.gameObject.SetActiveRecursively(false);
        m_reqVersionLabel.gameObject.active = false;
    }

    //  活动存在时 界面的显示
    private void ActivityExist()
    {
        // Mirror of ActivityNotExist: it acts only when at least one activity exists, turning the
        // arrows back on and clearing the empty-state label.
        if (0 >= m_actsMgr.actsNum) return;

        m_btnLeftArrow.active = true;
        m_btnRightArrow.active = true;

        m_noActivityExist.text = string.Empty;
        m_noActivityExist.gameObject.active = false;
        if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_OPEN_INFO)
        {
            setBtnRankEnable(true);
        }
    }

    // 切换界面
    public bool setDlgType(E_ACTIVITY_DLG_TYPE type)
    {
        // Returns false for the current type, so clicking the tab that is already showing does not
        // refresh anything.
        if (type == m_dlgType) return false;

        // Every sub-panel and scroll area is deactivated first so that only the chosen tab's set
        // is active afterwards.
        m_activityNotOpen.gameObject.SetActiveRecursively(false);
        m_activityOpenRank.gameObject.SetActiveRecursively(false);
        m_activityOpenInfo.gameObject.SetActiveRecursively(false);
        m_activityOpenBonus.gameObject.SetActiveRecursively(false);
        m_dragPanel.gameObject.SetActiveRecursively(false);
        m_dragPanelLabel.gameObject.SetActiveRecursively(false);
        m_dragPanelBonus.gameObject.SetActiveRecursively(false);
        m_panelNumber.gameObject.SetActiveRecursively(false);

        m_dlgType = type;

        if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_NOT_OPEN)
        {
            m_activityNotOpen.gameObject.SetActiveRecursively(true);
        }
        else if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_OPEN_RANK)
        {
            m_activityOpenRank.gameObject.SetActiveRecursively(true);
            m_dragPanel.gameObject.SetActiveRecursively(true);
            m_panelNumber.gameObject.SetActiveRecursively(true);
            
        }
        else if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_OPEN_INFO)
        {
            m_activityOpenInfo.gameObject.SetActiveRecursively(true);
            m_dragPanelLabel.gameObject.SetActiveRecursively(true);
            // Button visibility is re-applied because the recursive activation above turns on
            // every child of the info panel.
            checkActivityControlEnable();
        }
        else if (m_dlgType == E_ACTIVITY_DLG_TYPE.E_OPEN_BONUS)
        {
            m_activityOpenBonus.gameObject.SetActiveRecursively(true);
            m_dragPanelBonus.gameObject.SetActiveRecursively(true);
        }
        else
        {
            // For an unknown type, every panel stays hidden while m_dlgType still holds the new
            // value.
            return false;
        }

        return true;
    }

    //################################################
    // 显示/隐藏/过渡中状态更改/重置
    //################################################

    // 界面打开
    public void Open()
    {
        // Open works only from E_HIDE: it blocks input, clears all displays and slots, then starts
        // the entry clip, whose end Update detects.
        if (m_state != E_PANEL_STATE.E_HIDE) return;
        m_state = E_PANEL_STATE.E_PROGRESS_TO_SHOW;
        SetInputEnable(false);
        resetTextDisplay();
        resetScrollView();
        resetScrollViewBonus();
        resetBtnGroup();
        // 播放动画
        m_animation.Play(S_BringIn_Anim_Name);
    }

    // 界面关闭
    public void Close()
    {
        // Close works only from E_SHOW; input stays blocked until the dialog is destroyed at the
        // end of the dismiss clip.
        if (m_state != E_PANEL_STATE.E_SHOW) return;
        
        m_state = E_PANEL_STATE.E_PROGRESS_TO_HIDE;

        SetInputEnable(false);

        // 播放动画
        m_animation.Play(S_Dismiss_Anim_Name);
    }

    //################################################
    // 动画，点击回调
    //################################################

    // 切换界面(动画End)
    public void OnAnimationEnd(string animName)
    {
        switch (animName)
        {
            case S_BringIn_Anim_Name:
                on_AnimEvent_CommonIn_End();
                // After the entry clip ends, a coroutine waits 0.5 seconds and then calls TryToGC.
                StartCoroutine(WaitForGC());
                break;
            case S_Dismiss_Anim_Name:
                on_AnimEvent_CommonOut_End();
                break;
            default:
                break;
        }
    }

    IEnumerator WaitForGC()
    {
        yield return new WaitForSeconds(0.5f);
        NvGlobalFunc.TryToGC();
    }

    // 点击榜单按钮
    private void on_Btn_Rank()
    {
        playBtnSound();
        // The list is filled only on a real tab switch; the bonus and info handlers follow the
        // same rule.
        if (setDlgType(E_ACTIVITY_DLG_TYPE.E_OPEN_RANK))
        {
            updateRankList();
        }
    }

    // 点击信息按钮
    private void on_Btn_Info()
    {
        playBtnSound();
        if (setDlgType(E_ACTIVITY_DLG_TYPE.E_OPEN_INFO))
        {
            updatePage();
        }
    }

    // 点击奖励按钮
    private void on_Btn_Bonus()
    {
        playBtnSound();
        if (setDlgType(E_ACTIVITY_DLG_TYPE.E_OPEN_BONUS))
        {
            updateBonusList();
        }
    }

    // 点击关闭按钮
    private void on_Btn_Close()
    {
        playBtnSound();
        Close();
    }

    // 前翻页
    private void on_Btn_PrevPage()
    {
        playBtnSound();

        if (0 >= m_actsMgr.actsNum) return;

        // Paging wraps around: with three pages, previous from page 0 goes to page 2, and next
        // from page 2 goes to page 0.
        m_pageIndex--;
        if (m_pageIndex < 0)
        {
            m_pageIndex = m_actsMgr.pageNum - 1;
        }

        // Paging leaves m_index unchanged, so updateData redraws the same activity and highlights
        // it only if it lies on the new page; updateBtnGroup also runs inside updateData.
        resetBtnGroup();
        updateData();
        updateBtnGroup();
    }

    // 后翻页
    private void on_Btn_NextPage()
    {
        playBtnSound();

        if (0 >= m_actsMgr.actsNum) return;

        m_pageIndex++;
        if (m_pageIndex >= m_actsMgr.pageNum)
        {
            m_pageIndex = 0;
        }

        resetBtnGroup();
        updateData();
        updateBtnGroup();
    }

    // 点击回调，跳转
    private void on_Btn_GoTo()
    {
        playBtnSound();
        // Close runs first; m_goto is read only in on_AnimEvent_CommonOut_End, once the dismiss
        // clip has finished.
        Close();

        ActivityInfo info = m_actsMgr.getActivity(m_index);
        if (info == null)
            return;

        m_goto = info.m_dungeonID;
    }

	// 显示动画播放结束
	private void on_AnimEvent_CommonIn_End()
	{
		// The activity list is requested only after the dialog is fully shown; the response
		// reaches updateData through okCallBack.
		m_state = E_PANEL_STATE.E_SHOW;
		SetInputEnable(true);

		// 请求活动列表
		m_actsMgr.requestFetchActiviesList();
	}

    // 隐藏动画播放结束
    private void on_AnimEvent_CommonOut_End()
    {
        // Unity's Destroy takes effect at the end of the frame, so the go-to handling below still
        // runs after TryToDestroy.
        m_state = E_PANEL_STATE.E_HIDE;

        // 跳转状态查询
        TryToDestroy();
        if (Goto_Const.E_GOTO_NONE == m_goto) return;

        if (Goto_Const.E_GOTO_CLOSE == m_goto)
        {
            return;
        }
        else if (Goto_Const.E_GOTO_VILLAGE_LEADER == m_goto ||
            Goto_Const.E_GOTO_TAVERN == m_goto ||
            Goto_Const.E_GOTO_ARENA == m_goto ||
            Goto_Const.E_GOTO_ELITE_TOWER == m_goto)
        {
            // A building target opens through the construction view; if the controller or view is
            // missing, the method returns and m_goto stays set.
            NvConstructionController ctrl = NvGlobalFunc.GetNvConstructionController();
            if (null == ctrl) return;

            NvConstructionView view = ctrl.findView("NvConstructionView") as NvConstructionView;
            if (null == view) return;

            view.OpenConstructionDetailInQuestPanel(m_goto, false);
            m_goto = Goto_Const.E_GOTO_NONE;
        }
        else if (Goto_Const.E_GOTO_BOSS == m_goto)
        {
            // For the raid boss, the target is cleared first, and entry requires the main-menu
            // raid boss flag plus the level threshold.
            m_goto = Goto_Const.E_GOTO_NONE;

            bool visible = false;
            NvPlayer currentPlayer;
            if (null != (currentPlayer = NvPlayerManager.getInstance().CurrentPlayer))
            {
                NvProxy proxy = currentPlayer.GetProxy(0);
                if (null != proxy)
                {
                    NvPlayerBuildingProxy npbProxy = proxy as NvPlayerBuildingProxy;
                    if (null != npbProxy)
                    {
                        NvPlayerBuildingProxy.NvMainMenuStateAndNumInfo mmState = npbProxy.GetMainMenuStateAndNum();
                        if (null != mmState)
                        {
                            visible = mmState.m_RaidBossState;
                        }
                    }
                }
            }

            // If there is no current player, visible stays false, so the && stops before
            // currentPlayer.level is read.
            if (visible && currentPlayer.level >= NvMainMenuSceneUIView.RAID_BOSS_LEVEL)
            {
                SceneManager singltonSceneManager = (SceneManager)Singlton.getInstance("SceneManager");
                singltonSceneManager.ChangeScene("Scene_RaidBoss", null, true);
            }
            else
            {
                NvLocalizationManager locMgr = Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager;
                string canNotEnterBoss = locMgr.GetValue("CanNotEnterBoss");
                // A message box appears only when the localized text is not empty.
                if (canNotEnterBoss != string.Empty)
                {
                    NvCommonUIManager resourceManager = Singlton.getInstance(typeof(NvCommonUIManager).ToString()) as NvCommonUIManager;
                    resourceManager.showMessageBox(canNotEnterBoss, string.Empty,
                            NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true,
                            null, null, false);
                }
            }
        }
        else
        {
            // dungeon
            if (0 > m_goto) return;
            // Any other value is treated as a dungeon id; negative values are ignored, and a valid
            // id is stored on the player manager before the area scene opens.
            NvPlayerManager mgr = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
            if (null == mgr) return;
            mgr.SetDungeonId(m_goto);
            m_goto = Goto_Const.E_GOTO_NONE;
            (Singlton.getInstance("AreaSceneSingltonControler") as AreaSceneSingltonControler).Open(false, null, null);
        }
    }


    // 销毁对象
    private void TryToDestroy()
    {
        // Destroys the whole hierarchy from the transform root that contains the dialog, which
        // triggers OnDestroy.
        Destroy(gameObject.transform.root.gameObject);
    }

    //################################################
    // 音效设置
    //################################################
    private void playBtnSound()
    {
        NvSoundController scr = Singlton.getInstance("NvSoundController") as NvSoundController;
        if (null == scr) return;
        // Does nothing when the sound controller singleton is missing.
        scr.PlaySe("se_click");
    }

    //################################################
    // 文本化
    //################################################
    private string getText(string key)
    {
        NvLocalizationManager localizationMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // Returns an empty string when the localization manager is missing, so callers that
        // concatenate the result still get a usable string.
        if (null == localizationMgr) return string.Empty;
        return localizationMgr.GetValue(key);
    }

    //################################################
    // 输入层设置
    //################################################
    private void SetInputEnable(bool able)
    {
        // The mask collider is inverted relative to input: it is enabled, and blocks clicks, while
        // input is disabled during the animations.
        m_colInputMask.enabled = !able;
    }

    //################################################
    // 按钮状态设置
    //################################################
    private void setBtnRankEnable(bool able)
    {
        m_btnRank.gameObject.SetActiveRecursively(able);
    }

    private void setBtnBonusEnable(bool able)
    {
        m_btnBonus.gameObject.SetActiveRecursively(able);
    }

    //添加活动按钮代码
    private void resetBtnGroup()
    {
        // Every slot is reset to status 0 and unselected; titles are left for updateBtnGroup to
        // overwrite.
        for (int i = 0; i < m_ActivityBtnGroup.Length; i++)
        {
            m_ActivityBtnGroup[i].SetStatus(0);
            m_ActivityBtnGroup[i].SetBtn(false);
        }
    }

    private void updateBtnGroup()
    {
        for (int i = 0; i < m_ActivityBtnGroup.Length; i++)
        {
            // Slot i maps to activity i + m_pageIndex * 4, so page 1, slot 2 is activity 6; slots
            // past actsNum get a blank title and keep their reset status.
            if (i + m_pageIndex * 4 >= m_actsMgr.actsNum)
            {
                m_ActivityBtnGroup[i].SetTitle("");
            }
            else
            {
                ActivityInfo info = m_actsMgr.getActivity(i + m_pageIndex * 4);
                m_ActivityBtnGroup[i].SetTitle(info.m_title);
                m_ActivityBtnGroup[i].SetStatus(info.m_flag);
            }
        }
    }

    public void OnActivityBtnSelected(NvActivityBtn m_Btn)
    {
        this.m_preIndex = this.m_index;
        // Uses the same slot-to-index mapping as updateBtnGroup; selecting an empty slot restores
        // the previous index and clears that slot's highlight.
        this.m_index = m_Btn.m_Index + this.m_pageIndex * 4;

        //判断活动是否存在
        if (this.m_index < this.m_actsMgr.actsNum)
        {
            if (this.m_CurrentActivityBtn != null)
            {
                m_CurrentActivityBtn.SetBtn(false);
            }
            this.m_CurrentActivityBtn = m_Btn;
            // updateData may already highlight the slot at m_index % 4; the SetBtn(true)
            // afterwards makes sure the chosen slot ends up highlighted.
            updateData();
            m_Btn.SetBtn(true);
        }
        else
        {
            this.m_index = this.m_preIndex;
            m_Btn.SetBtn(false);
        }

    }
}
