/*
 * Drives the guild statue window, which shows the statue's level, an experience bar, three visit
 * buttons, coin and money totals, and eight reward slots. When the window opens, OpenBegin builds
 * the reward slots, clears the bar and costs, and asks NvUnionVillageStatueController for data;
 * the reply arrives in OnUpdateInfo, which fills every widget. A visit click compares the player's
 * coin with the cost stored by UpdateVisit, then either sends a visit request or opens the charge
 * flow. OnVisitEnd then requests the data again with the bar slide turned on. Update runs a small
 * state machine for the reward panel's open and close animations and moves the bar each frame.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

//雕像的窗口控制
public class NvVillageStatueDlg : NvVillageBaseDlg, IPlayerFieldValueListener
{
    #region Number控制	
    public NvNumber m_nvNumber1;   //用于显示雕像的等级	
    public NvNumber m_nvNumber2;   //用于显示雕像的等级	

    #endregion

    #region Label控制
    public UISlider progressBar;   //雕像经验条	
    public UISlider progressBar2;
    public UILabel barLable;       //经验条上的数字	
    public GameObject btn1;        //雕像崇拜的按钮1	
    public GameObject btn2;        //雕像崇拜的按钮2	
    public GameObject btn3;        //雕像崇拜的按钮3	
    public UILabel btnLabel1;      //崇拜按钮1下面的字	
    public UILabel btnLabel2;      //崇拜按钮2下面的字	
    public UILabel btnLabel3;      //崇拜按钮3下面的字	
    public UILabel coinLabel;      //点券	
    public UILabel moneyLabel;     //金币	
    #endregion

    #region 动画、纹理
    public UITexture statueTexture; //雕像的图片	
    public Animation mAnimC;        //宝箱动画组件

    /// <summary>
    /// The click handlers change this only from Null. Update then moves it from WillOpenReward to
    /// RewardOpening to Null, or from WillCloseReward to RewardClosing to Null.
    /// </summary>
    private NvVillageSState mState;	// 当前雕像的UI动画播放状态
    /// <summary>
    /// Update moves from a Will state to the next one with ++mState, so each Will value must stay
    /// exactly one below its matching playing state (1 to 2, 3 to 4).
    /// </summary>
    public enum NvVillageSState
    {
        Null = 0,

        WillOpenReward = 1,		// 开启一个宝箱
        RewardOpening = 2,		// 背景显现动画

        WillCloseReward = 3,	// 收拾一个宝箱
        RewardClosing = 4,		// 背景收起动画
    }
    #endregion

    //奖励容器
    public UnityEngine.Object m_StatueRewardObj;

    //放奖励的位置
    public Transform[] mRewardPos = new Transform[8];
    /// <summary>
    /// Holds the reward slots made by CreateRewardItemObj, each placed under the mRewardPos anchor
    /// with the same index. UpdateReward indexes this list from 0 to 7, so OpenBegin must have
    /// created all eight slots first.
    /// </summary>
    private List<GameObject> m_StatueRewardList = new List<GameObject>();


    private int lastLevel = -1;

    //充值管理类
    ChargeSceneController mChargeSceneCtrl;

    NvPlayerManager mPlayerMgr;
    NvPlayer mPlayer;

    NvVillageMainDlg mMainDlg;

    protected override void Awake()
    {
        base.Awake(); 
        // The controller singleton gets this dialog as m_Dlg, which gives it a reference back to
        // this window.
        m_VillageCtr = Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController;
        (m_VillageCtr as NvUnionVillageStatueController).m_Dlg = this;

        // 注册动画回调
        this.SetCallBack(AnimEvtType.OpenBegin, new OnPlayAnimCallBack(this.OpenBegin));

        mPlayerMgr = NvPlayerManager.getInstance();
        mPlayer = mPlayerMgr.CurrentPlayer;
        mChargeSceneCtrl = mPlayerMgr.ChargeController;
        NvUnionVillageMainController mainCtr = Singlton.getInstance("NvUnionVillageMainController") as NvUnionVillageMainController ;
        mMainDlg = mainCtr.m_Dlg as NvVillageMainDlg;
         
        // The close callback is hooked only when the main village dialog is found; without it,
        // closing this window calls nothing on the main dialog.
        if (mMainDlg != null)
        {
            this.SetCallBack(AnimEvtType.CloseBegin, new OnPlayAnimCallBack(mMainDlg.UpdateVillageData));
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
            


        // Shows the current totals once, then registers for changes to the "mCoin" and "money"
        // fields so that OnPlayerFieldValueChange keeps both labels current.
        NvPlayer p = NvPlayerManager.getInstance().CurrentPlayer;
        coinLabel.text = p.mCoin.ToString();
        moneyLabel.text = p.money.ToString();
        NvPlayerManager.getInstance().AddPlayerValueListener("mCoin", this);
        NvPlayerManager.getInstance().AddPlayerValueListener("money", this);

    }

    void Update()
    {

        switch (mState)
        {
            // In a pending state the animation is played once and the state advances to its
            // playing state. If mAnimC is unassigned, the state stays pending and is tried again
            // every frame.
            case NvVillageSState.WillOpenReward:
            case NvVillageSState.WillCloseReward:
                if (mAnimC != null)
                {
                    // 播放开启和关闭的动画
                    string strAnimName = (mState == NvVillageSState.WillOpenReward
                            ? "common_in"
                            : "common_out");

                    if (mState == NvVillageSState.WillOpenReward)
                    {
                        // The panel object is switched on only when opening; when closing it stays
                        // active until its animation has finished.
                        mAnimC.gameObject.SetActive(true);
                    }
                    mAnimC.Play(strAnimName);


                    ++mState;
                }
                break;
            // In a playing state, nothing changes until the clip stops, then the state returns to
            // Null; after closing, the panel object is also hidden.
            case NvVillageSState.RewardOpening:
            case NvVillageSState.RewardClosing:
                if (mAnimC != null)
                {
                    string strAnimName = (mState == NvVillageSState.RewardOpening
                        ? "common_in"
                        : "common_out");

                    if (!mAnimC.IsPlaying(strAnimName))
                    {
                        if (mState == NvVillageSState.RewardOpening)
                        {
                             mState = NvVillageSState.Null;

                        }
                        else
                        {
                            mAnimC.gameObject.SetActive(false);
                            mState = NvVillageSState.Null;
                        }
                    }
                }
                break;
        }

        // Runs every frame, whatever the panel state, so the experience bar keeps moving toward
        // its target.
        UpdateBarSlideEffect();
    }

    #region 雕像的数据
    public void OnUpdateInfo(MsgUnionStatue msgInfo)
    {
        lastLevel = msgInfo.statue.lv;
        // The slide starts from whatever the bar shows now, so a refresh after a visit animates
        // from the old value.
        now_bar_scale = progressBar.sliderValue;

        // The target fill is a fraction: exp 30 of exp_require 120 gives 0.25, and the label reads
        // "30/120". progressBar2 jumps straight to it, while UpdateBarSlideEffect moves
        // progressBar there.
        progress_bar_scale = (float)msgInfo.statue.exp / msgInfo.statue.exp_require;
        progressBar2.sliderValue = (float)msgInfo.statue.exp / msgInfo.statue.exp_require;

        barLable.text = msgInfo.statue.exp.ToString() + "/" + msgInfo.statue.exp_require;

        // The default icon name is kept when the message has no resource entry for res_id.
        string iconName = "diaoxiang_1";
        CommonRes resRes = msgInfo.GetCommRes(msgInfo.statue.res_id.ToString(), "0");
        if (resRes != null)
        {
            iconName = resRes.res_filename;
        }
        (Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).LoadSingleAsset("UI Prefabs/UnionVillage/" + iconName, delegate(System.Object obj, AssetLoadHandle args, bool isError){
				
			// The texture loads asynchronously, so statueTexture changes some time after
			// OnUpdateInfo returns, and only if the loaded object is a Texture.
			Texture icon = obj as Texture;
			if(icon != null)
	        {
	            statueTexture.mainTexture = icon;
	        }
		} , null);


        // The buttons are filled in the order extreme, advanced, normal; each call also stores
        // that visit's coin cost, which OnClickBtn checks.
        UpdateLv(msgInfo.statue.lv);
        UpdateVisit(VisitType.HighGold, msgInfo.extreme_visit);
        UpdateVisit(VisitType.Gold, msgInfo.advanced_visit);
        UpdateVisit(VisitType.Nomal, msgInfo.normal_visit);

        UpdateReward(msgInfo);
    }

    /// <summary>
    /// Coin cost of each visit kind, set by UpdateVisit and reset to 0 by OpenBegin. With a cost of
    /// 0, the click check passes and never leads to charging.
    /// </summary>
    private int ncoin_cost_advanced;
    private int ncoin_cost_normal;
    private int ncoin_cost_extreme;

    #endregion

    #region

    public void OnVisitEnd(MsgUnionStatueVisitAction msgInfo)
    {
        // Turning the slide on makes the data requested next animate the gained experience instead
        // of snapping to it.
        Need_SlideEffect = true;
        (Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController).SendRequestStatue(NvPlayerManager.getInstance().CurrentPlayer.guild_id);
    }

    #endregion

    #region 方法
    /// <summary>
    /// Runs when the open animation begins. It creates or reuses the eight reward slots with their
    /// widgets hidden, resets both bars and the three visit costs, and requests fresh statue data
    /// for the player's guild; the reply reaches OnUpdateInfo.
    /// </summary>
    private void OpenBegin()
    {
        
        for (int i = 0; i < 8; ++i)
        {
            GameObject go = CreateRewardItemObj(i);
            go.GetComponent<NvVillageStatueRewardItem>().SetDisplay(false);
        }
    
        // With the slide off, the first data after opening snaps the bar into place.
        Need_SlideEffect = false;
        progressBar.sliderValue = 0;
        progressBar2.sliderValue = 0;
        progress_bar_scale = now_bar_scale = 0;
        ncoin_cost_advanced = 0;
        ncoin_cost_normal = 0;
        ncoin_cost_extreme = 0;
        (Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController).SendRequestStatue(mPlayer.guild_id);
    }

    /// <summary>
    /// Set only by OnVisitEnd and cleared by OpenBegin, so only a refresh that follows a visit
    /// animates the bar.
    /// </summary>
    private bool Need_SlideEffect = false;
    private float progress_bar_scale = 0.0f;
    private float now_bar_scale = 0.0f;
    /// <summary>
    /// Moves now_bar_scale toward progress_bar_scale at a fifth of a full bar per second, so an
    /// empty-to-full slide takes five seconds. Values within 0.000001 count as equal and end the
    /// call. When the slide flag is off, the bar jumps straight to the target.
    /// </summary>
    private void UpdateBarSlideEffect()
    {
        if (UnityEngine.Mathf.Abs(now_bar_scale - progress_bar_scale) <= 0.000001f)//==0
        {
            return;
        }
        else if (Need_SlideEffect == false)
        {
            now_bar_scale = progress_bar_scale;
            progressBar.sliderValue = now_bar_scale;
            return;
        }
        else
        {
            if (now_bar_scale < progress_bar_scale)
            {
                now_bar_scale += Time.deltaTime / 5.0f;
                if (now_bar_scale > progress_bar_scale)
                {                   
                    now_bar_scale = progress_bar_scale;
                }

                progressBar.sliderValue = now_bar_scale;

            }
            else
            {
                // A target below the current value is reached by going round: the bar rises to 1,
                // wraps to 0, then climbs in the branch above. For example, from 0.8 to 0.3 at
                // deltaTime 0.02 it gains 0.004 per frame, wraps after 50 frames and reaches 0.3
                // after 75 more.
                now_bar_scale += Time.deltaTime / 5.0f;

                if (now_bar_scale > 1.0f)
                {
                    now_bar_scale = 0.0f;

                }
                progressBar.sliderValue = now_bar_scale;
            }

        }
        return;
    }

    /// <summary>
    /// Only the last two digits are shown, so level 123 shows 23. Values of 10 and up use
    /// m_nvNumber2 and values below 10 use m_nvNumber1, with the other display hidden.
    /// </summary>
    private void UpdateLv(int level)
    {
        int level_real = level % 100;
        if (level_real >= 10)
        {
            m_nvNumber2.gameObject.SetActive(true);
            m_nvNumber1.gameObject.SetActive(false);
            m_nvNumber2.setNumber(level_real);
        }
        else
        {
            m_nvNumber2.gameObject.SetActive(false);
            m_nvNumber1.gameObject.SetActive(true);
            m_nvNumber1.setNumber(level_real);
        }

    }

    /// <summary>
    /// 根据type来确定那个按钮，利用MsgUnionStatueVisit来设置信息
    /// </summary>
    /// <param name="type"></param>
    /// <param name="msg"></param>
    private void UpdateVisit(VisitType type, MsgUnionStatueVisit msg)
    {
        // The localized help text is a format string filled with the visit's exp, its wealth, an
        // empty third argument and its point.
        NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string desc = lm.GetValue("VillageStatueBtnHelp");

        switch (type)
        {
            case VisitType.HighGold:
                UpdateVisitBtn(btn1, msg);
                btnLabel1.text = string.Format(desc, msg.exp, msg.wealth, string.Empty, msg.point);
                // A cost_type of 0 stores a cost of 0, so this visit passes the coin check in
                // OnClickBtn whatever cost_num holds.
                ncoin_cost_extreme = msg.cost_type == 0 ? 0 : msg.cost_num;
                break;
            case VisitType.Gold:
                UpdateVisitBtn(btn2, msg);
                btnLabel2.text = string.Format(desc, msg.exp, msg.wealth, string.Empty, msg.point);
                ncoin_cost_advanced = msg.cost_type == 0 ? 0 : msg.cost_num;
                break;
            case VisitType.Nomal:
                UpdateVisitBtn(btn3, msg);
                btnLabel3.text = string.Format(desc, msg.exp, msg.wealth, string.Empty, msg.point);
                ncoin_cost_normal = msg.cost_type == 0 ? 0 : msg.cost_num;
                break;
            default:
                break;
        } 
    }

    /// <summary>
    /// A button without an NvVisitButton component is left unchanged.
    /// </summary>
    private void UpdateVisitBtn(GameObject btn, MsgUnionStatueVisit msg)
    {
        NvVisitButton com = btn.GetComponent<NvVisitButton>();
        if (com != null)
        {
            com.SetMsg(msg);
        }
    }

    /// <summary>
    /// First hides all eight slots, then puts half_reward into slots 0 to 3 and full_reward into
    /// slots 4 to 7. Entries past the fourth in either list are not shown, and slots left unused
    /// stay hidden.
    /// </summary>
    public void UpdateReward(MsgUnionStatue msg)
    {
        List<NvItemInfo> mCRList_1;	  // 雕像奖励列表_1
        List<NvItemInfo> mCRList_2;	  // 雕像奖励列表_2
        
        mCRList_1 = new List<NvItemInfo>();
        mCRList_2 = new List<NvItemInfo>();

        _process_reward(msg, msg.half_reward, mCRList_1);
        _process_reward(msg, msg.full_reward, mCRList_2);

        // One srInfo is refilled for every slot; SetRewardItemValue reads its fields into that
        // slot's widgets during the call.
        StatueRewardInfo srInfo; 
          srInfo= new StatueRewardInfo();
        int index = 0;

        for (int i = 0; i < 8; ++i)
        {
            m_StatueRewardList[i].GetComponent<NvVillageStatueRewardItem>().SetDisplay(false);
        }

        foreach (NvItemInfo info in mCRList_1)
        {
            if (index >= 4)
                break;
             
            srInfo.icon_name = info.iconName;
            srInfo.reward_name = info.itemName;
            srInfo.reward_num = info.itemMaxNum;

            m_StatueRewardList[index].GetComponent<NvVillageStatueRewardItem>().SetRewardItemValue(srInfo);
            m_StatueRewardList[index].GetComponent<NvVillageStatueRewardItem>().SetDisplay(true);
            ++index;
        }
        // The full-reward list always starts at slot 4, even when the half list filled fewer than
        // four slots.
        index = 4;
        foreach (NvItemInfo info in mCRList_2)
        {
            if (index >= 8)
                break;
            srInfo.icon_name = info.iconName;
            srInfo.reward_name = info.itemName;
            srInfo.reward_num = info.itemMaxNum;
            m_StatueRewardList[index].GetComponent<NvVillageStatueRewardItem>().SetRewardItemValue(srInfo);
            m_StatueRewardList[index].GetComponent<NvVillageStatueRewardItem>().SetDisplay(true);
            ++index;
        }


    }


    /// <summary>
    /// Handles the "mCoin" and "money" registrations made in Start; any other field name is
    /// ignored.
    /// </summary>
    public void OnPlayerFieldValueChange(string fieldName, System.Object oldValue, System.Object newValue)
    {
        Utility.DebugLogWarning("=======OnPlayerFieldValueChange" + fieldName);
        if (fieldName == "mCoin")
        {
            coinLabel.text = newValue.ToString();
        }
        else if (fieldName == "money")
        {
            moneyLabel.text = newValue.ToString();
        }
    }

    #endregion

    #region  事件
    /// <summary>
    /// Shared click handler for the three visit buttons. The sender is compared with btn1 and btn2,
    /// and anything else is handled as btn3. If mPlayer.mCoin is below that visit's stored cost,
    /// the charge flow opens; otherwise a visit request of the matching VisitType goes to the
    /// controller.
    /// </summary>
    void OnClickBtn(System.Object obj)
    {
        if ((GameObject)obj == btn1)
        {
            Utility.DebugLog("======btn1");
            // Costs stay 0 until UpdateVisit has run, so a click before the first data arrives
            // passes this check for any non-negative coin total.
            if (mPlayer.mCoin < ncoin_cost_extreme) //不足消耗的点券，要充值了
            {
                this.Charge();

            }
            else
            {
                (Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController).SendRequestVisit(mPlayer.guild_id, VisitType.HighGold); 
            }
        }

        else if ((GameObject)obj == btn2)
        {
            Utility.DebugLog("======btn2");
            if (mPlayer.mCoin < ncoin_cost_advanced) //不足消耗的点券，要充值了
            {
                this.Charge();

            }
            else
            {
                (Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController).SendRequestVisit(mPlayer.guild_id, VisitType.Gold); 

            }
        }

        else
        {
            Utility.DebugLog("======btn3");
            if (mPlayer.mCoin < ncoin_cost_normal) //不足消耗的点券，要充值了
            {
                this.Charge();

            }
            else
            {
                (Singlton.getInstance("NvUnionVillageStatueController") as NvUnionVillageStatueController).SendRequestVisit(mPlayer.guild_id, VisitType.Nomal); 

            }
        }
    }

    /// <summary>
    /// Both reward buttons open the same panel. A click while an open or close animation is pending
    /// or playing is ignored.
    /// </summary>
    private void OnClick50Percent()
    {
        Utility.DebugLog("OnClick50Percent");
        if (mState == NvVillageSState.Null)
        {
            mState = NvVillageSState.WillOpenReward;
        }

    }

    private void OnClick100Percent()
    {
        Utility.DebugLog("OnClick100Percent");
        if (mState == NvVillageSState.Null)
        {
            mState = NvVillageSState.WillOpenReward;
        }
    }


    /// <summary>
    /// A close request is likewise ignored unless the panel state is Null.
    /// </summary>
    public void OnRewardClose()
    {
        if (mState == NvVillageSState.Null)
        {
            mState = NvVillageSState.WillCloseReward;
        }
    }


    #endregion

    #region 私有方法
   
    /// <summary>
    /// Returns the slot object named after id (id 5 gives "statue_reward_item_005") and creates it
    /// only when no object with that name is in m_StatueRewardList. An id outside 0 to 7 that is
    /// not found returns null, as does a failed instantiate.
    /// </summary>
    GameObject CreateRewardItemObj(int id)
    {
        string name = "statue_reward_item_" + string.Format("{0:D3}", id);
        
        foreach (GameObject child in m_StatueRewardList)
        {
            if (child.name == name)
            {
                return child;
            }
        }
        if (id >= 8 || id < 0)
            return null;
        GameObject go = Utility.Instantiate(m_StatueRewardObj) as GameObject;
        if (go == null)
        {
            Utility.DebugLogError("VillageStatueDlg: CreateRewardItemObj Error!");
            return null;
        }
        // The new object sits at its slot's anchor with identity rotation, unit scale and zero
        // local position.
        go.transform.parent = mRewardPos[id].transform;
        go.transform.rotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.name = name;
        go.transform.localPosition = Vector3.zero;

        // Any UIPanel on the clone is destroyed before the object is added to the list.
        if (go.GetComponent<UIPanel>() != null)
        {
            UnityEngine.Object.Destroy(go.GetComponent<UIPanel>());
        }
        m_StatueRewardList.Add(go);
        return go;
    }

    /// <summary>
    /// Looks up a slot by the same name scheme as CreateRewardItemObj but returns null instead of
    /// creating one.
    /// </summary>
    GameObject GetRewardItemObj(int id)
    {
        string name = "statue_reward_item_" + string.Format("{0:D3}", id);
        foreach (GameObject child in m_StatueRewardList)
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears mRewardList, then appends one entry for each reward kind with a positive amount, in a
    /// fixed order: exp, gold, mcoin, maturity, PvE energy, PvP energy. Every entry of the
    /// material, equip, scroll, craft, item, trap, chara and pet dictionaries follows. Dictionary
    /// keys are ids parsed with Int32.Parse, so a non-numeric key throws FormatException; the name
    /// and icon come from msg by that id.
    /// </summary>
    private void _process_reward(MsgBase msg, RewardBase mReward, List<NvItemInfo> mRewardList)
    {
        NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        mRewardList.Clear();
        NvItemInfo itemInfo = new NvItemInfo();
        if (mReward.exp > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("ExpNoComma");
            itemInfo.iconName = "exp";
            itemInfo.itemMaxNum = mReward.exp;
            mRewardList.Add(itemInfo);
        }
        if (mReward.gold > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("GoldNoComma");
            itemInfo.iconName = "money";
            itemInfo.itemMaxNum = mReward.gold;
            mRewardList.Add(itemInfo);
        }
        if (mReward.mcoin > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("MCoin");
            itemInfo.iconName = "mcoin";
            itemInfo.itemMaxNum = mReward.mcoin;
            mRewardList.Add(itemInfo);
        }

        if (mReward.maturity > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("MaturityNoComma");
            itemInfo.iconName = "maturity";
            itemInfo.itemMaxNum = mReward.maturity;
            mRewardList.Add(itemInfo);
        }

        if (mReward.energy_pve > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("PveEnergy");
            itemInfo.iconName = "Rice";
            itemInfo.itemMaxNum = mReward.energy_pve;
            mRewardList.Add(itemInfo);
        }

        if (mReward.energy_pvp > 0)
        {
            itemInfo = new NvItemInfo();
            itemInfo.itemName = lm.GetValue("PvpEnergy");
            itemInfo.iconName = "pvpEnergy";
            itemInfo.itemMaxNum = mReward.energy_pvp;
            mRewardList.Add(itemInfo);
        }

        if (mReward.material_list != null && mReward.material_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.material_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }

        if (mReward.equip_list != null && mReward.equip_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.equip_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }
        if (mReward.scroll_list != null && mReward.scroll_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.scroll_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }
        if (mReward.craft_list != null && mReward.craft_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.craft_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }

        if (mReward.item_list != null && mReward.item_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.item_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }
        if (mReward.trap_list != null && mReward.trap_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.trap_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }
        if (mReward.chara_list != null && mReward.chara_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.chara_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                // Character and pet entries also carry their id in itemPrice.
                itemInfo.itemPrice = Int32.Parse(info.Key);
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }
        if (mReward.pet_list != null && mReward.pet_list.Count > 0)
        {
            foreach (KeyValuePair<string, RewardItemBase> info in mReward.pet_list)
            {
                itemInfo = new NvItemInfo();
                itemInfo.itemName = msg.GetDictName(Int32.Parse(info.Key));
                itemInfo.iconName = msg.GetResIconName(Int32.Parse(info.Key));
                itemInfo.itemPrice = Int32.Parse(info.Key);
                itemInfo.itemMaxNum = info.Value.amount;
                mRewardList.Add(itemInfo);
            }
        }

    }



    /// <summary>
    /// 调整至商店的充值点券窗口
    /// </summary>
    private void Charge()
    {
        // If the charge controller is missing, the player manager is asked again. If it is still
        // missing, the "ASyncBuy" coroutine, started by name, waits for it and then finishes the
        // same work.
        if (mChargeSceneCtrl == null)
        {
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
            if (mChargeSceneCtrl == null)
            {
                StartCoroutine("ASyncBuy", 0);
                return;
            }
        }

        if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
        {
            // Removing the handler before adding it keeps a single subscription however many times
            // Charge runs.
            IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
            IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
        }
        mChargeSceneCtrl.InsuffientNCoin();
    }


    /// <summary>
    /// Checks once at each frame end until the player manager supplies a charge controller, then
    /// does the same subscription and InsuffientNCoin call as Charge. The flag argument is not
    /// read.
    /// </summary>
    IEnumerator ASyncBuy(int flag)
    {
        while (mChargeSceneCtrl == null)
        {
            yield return new WaitForEndOfFrame();
            mChargeSceneCtrl = mPlayerMgr.ChargeController;
        }

        if (mChargeSceneCtrl != null && mChargeSceneCtrl.m_IxdalorBalanceCtrl != null)
        {
            IxdalorBalanceController.m_EventOK -= HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
            IxdalorBalanceController.m_EventOK += HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK;
        }
        mChargeSceneCtrl.InsuffientNCoin();
    }


    /// <summary>
    /// After the balance controller reports OK, re-reads the player manager and current player so
    /// that later coin checks use the current player object.
    /// </summary>
    void HandleMChargeSceneControllerm_IxdalorBalanceCtrlm_EventOK(string message)
    {
        mPlayerMgr = NvPlayerManager.getInstance();
        mPlayer = mPlayerMgr.CurrentPlayer;
    }


    #endregion

    /// <summary>
    /// The values are set explicitly, so reordering the members does not change the number that
    /// SendRequestVisit receives.
    /// </summary>
    public enum VisitType
    {
        HighGold = 3,//贵宾
        Gold = 2,//高级
        Nomal = 1 //普通
    }
}
