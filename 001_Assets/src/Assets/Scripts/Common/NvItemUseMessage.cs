/*
 * Shows a reward popup in one of two modes: Play fills a single item, gift or character panel,
 * while PlayMulti pages a reward list through up to six reusable unit objects. init must run first
 * to bind every anchor to the system UI camera and hook the page buttons. Both Play methods first
 * make the whole tree visible and then hide the areas their mode does not use. PlayMulti sets the
 * paging state that OnPageUp, OnPageDown and update_ui_multi share; each redraw clears every unit,
 * fills those for the current page and re-parents the first three when the page holds three or
 * fewer entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class NvItemUseMessage : NvUIBase
{
    public NvUILabel    mItemName;
    public NvUILabel    mItemNumber;
    public NvUIImage    mItemImg;

    public NvUILabel    mCharaName;
    public NvUILabel    mCharaSchool_Rank;
    public NvUIImage    mCharaImg;
	public NvUIImage	mCharaSchoolImg;

    public NvUIButton   mBtnOk;
    public NvUIButton   mBtnMultiOK;
    public NvUIButton   mBtnMultiPageDown;
    public NvUIButton   mBtnMultiPageUp;

    public NvUILabel    mGiftDescription;
    public NvUIImage    mGiftImg;
        
    public UIAnchor     mBtnAr;
    public UIAnchor     mMainAr;
    public UIAnchor     mCharaAr;
    public UIAnchor     mGiftAr;
    public UIAnchor     mMultiAr;

    public GameObject   mMultiBackground;
    /// <summary>
    /// Units per page and the length of m_Grid; CreateUnitObj compares against a literal 6, so the
    /// two must stay equal.
    /// </summary>
    public static int LIST_DISP_MAX = 6;
    

    //-------------------------------------------------------------

    public Transform[] m_Grid = new Transform[LIST_DISP_MAX];
    /// <summary>
    /// Alternate parents that SortGrid uses when a page holds one to three entries.
    /// </summary>
    public Transform[] m_GridNotFull = new Transform[3];

    public Object m_UnitObj;
    /// <summary>
    /// Units built by CreateUnitObj, found later by their item_unit_NNN name rather than by list
    /// index.
    /// </summary>
    List<GameObject> m_UnitList     = new List<GameObject>();

    List<NvItemInfo> mRewardList    = null;
    int mRewardListMax              = 0;

    /// <summary>
    /// Page count and 1-based current page; both stay 0 when the list is empty.
    /// </summary>
    int mRewardPageMax = 0;
    int mRewardPageNow = 0;



    public void init(NvCommonUIManager mgr)
    {
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        mBtnAr.uiCamera = mgr.SystemUICamera;
        mMainAr.uiCamera = mgr.SystemUICamera;
        mCharaAr.uiCamera = mgr.SystemUICamera;
        mGiftAr.uiCamera = mgr.SystemUICamera;
        mMultiAr.uiCamera = mgr.SystemUICamera;

        // イベント登録
        mBtnMultiPageUp.eventOnClick -= OnPageUp;
        mBtnMultiPageUp.eventOnClick += OnPageUp;
        mBtnMultiPageDown.eventOnClick -= OnPageDown;
        mBtnMultiPageDown.eventOnClick += OnPageDown;
    }

    public void PlayMulti(List<NvItemInfo> item_list)
    {
        setVisible(true);

        // setVisible(true) has just shown everything, so the single-reward areas are hidden to
        // leave only the multi area.
        Utility.enumWidgets(mBtnAr.transform, setVisibleCallback, false);
        Utility.enumWidgets(mMainAr.transform, setVisibleCallback, false);
        Utility.enumWidgets(mCharaAr.transform, setVisibleCallback, false);
        Utility.enumWidgets(mGiftAr.transform, setVisibleCallback, false);

        // All six units are built or reused up front so that the name lookups in SetUnitObjInfo
        // and SetUnitObjParent find them.
        for (int i = 0; i < LIST_DISP_MAX; i++ )
        {
            CreateUnitObj(i);
        }

        mRewardList = item_list;
        mRewardListMax = mRewardList.Count;
        
        if (mRewardListMax <= 0)
        {
            mRewardPageMax = 0;
            mRewardPageNow = 0;
        }
        else
        {
            // Rounds up: 13 rewards give 13 / 6 = 2 with remainder 1, so 3 pages.
            mRewardPageMax = mRewardListMax / LIST_DISP_MAX;
            if ((mRewardListMax % LIST_DISP_MAX) != 0)
            {
                ++mRewardPageMax;
            }
            mRewardPageNow = 1;
        }


        update_ui_multi();
    }

    public void Play(NvItemInfo info)
    {
        if (info != null)
        {
            setVisible(true);
            Utility.enumWidgets(mMultiAr.transform, setVisibleCallback, false);
                        
            // itemPrice 0 selects the item display; any other value is read as an encoded
            // character and its digits give rank and school.
            if (info.itemPrice == 0)          // アイテム
            {
                // A negative itemMaxNum switches to the gift area instead of the item name and
                // count.
                bool bGem = (info.itemMaxNum < 0);

                Utility.enumWidgets(mCharaAr.transform, setVisibleCallback, false);

                if (bGem)
                {
                    // Writes into the caller's object, so the passed info keeps this iconName
                    // afterwards.
                    info.iconName = "libao";
                    Utility.enumWidgets(mMainAr.transform, setVisibleCallback, false);

                    mGiftDescription.text = info.itemName;
                    mGiftImg.spriteName = info.iconName;
                }
                else
                {
                    Utility.enumWidgets(mGiftAr.transform, setVisibleCallback, false);

                    mItemName.text = info.itemName;
                    mItemNumber.text = "+" + info.itemMaxNum.ToString();
                    mItemImg.spriteName = info.iconName;
                }
            }
            else
            {                               // キャラ
                Utility.enumWidgets(mMainAr.transform, setVisibleCallback, false);
                Utility.enumWidgets(mGiftAr.transform, setVisibleCallback, false);


                // True for itemPrice 550000 to 559999; with 553407, nJob = 553 % 10 = 3, nRank = 3
                // % 5 = 3 and nSchool = 7 % 12 = 7, so the school sprite uses 107.
                bool ba = ((info.itemPrice / 10000) == 55);

                if (ba)
                {
                    int nJob = (info.itemPrice / 1000) % 10;

                    int nRank = nJob % 5;
                    // For non-negative prices this is itemPrice % 100, folded into 0 to 11.
                    int nSchool = ((info.itemPrice - info.itemPrice / 100 * 100) % 12);

                    mCharaName.text = Utility.Rank2ColorCode(nRank) + info.itemName + "[-]";
                    mCharaImg.spriteName = info.iconName;
                    mCharaSchoolImg.spriteName = Utility.School2SpriteName(nSchool + 100);

                    NvLocalizationManager LocMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

                    mCharaSchool_Rank.text = LocMgr.GetValue(Utility.School2LocKey(nSchool+100)) + "  " + LocMgr.GetValue(Utility.MonsterRank2LocKey(nRank));

                }
                else
                {
					// Other prices use single digits: 4300 gives rank 43 % 10 = 3 and school 4 %
					// 10 = 4.
					int nRank = (info.itemPrice / 100) % 10;
                    int nSchool = (info.itemPrice / 1000) % 10;

                    mCharaName.text = Utility.Rank2ColorCode(nRank) + info.itemName + "[-]";
                    mCharaImg.spriteName = info.iconName;
                    mCharaSchoolImg.spriteName = Utility.School2SpriteName(nSchool);

                    NvLocalizationManager LocMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;

					mCharaSchool_Rank.text = LocMgr.GetValue(Utility.School2LocKey(nSchool)) + "  " + LocMgr.GetValue(Utility.Rank2LocKey(nRank));
                }
            }
        }
    }

    /// <summary>
    /// Nodes carrying an NvUIBase get its setVisible and return true; other nodes have any collider
    /// and their GameObject toggled and return false.
    /// </summary>
    private bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;

        NvUIBase ui = tr.GetComponent<NvUIBase>();
        if (ui != null)
        {
            ui.setVisible(flag);
            return true;
        }

        if (tr.collider != null)
        {
            tr.collider.enabled = flag;
        }

        tr.gameObject.active = flag;

        return false;
    }
    public override void setVisible(bool flag)
    {
        base.setVisible(flag);
        // The base flag is set first, then every child widget is switched to the same state.
        Utility.enumWidgets(transform, setVisibleCallback, flag);
    }

    //------------------------------------------------------------------

    //ページ進む
    private void OnPageUp(object sender, object context)
    {
        Utility.DebugLog("OnPageUp");
        // Past the last page the counter is pulled back and nothing is redrawn; with an empty list
        // it goes 0 to 1 and back to 0.
        if (++mRewardPageNow > mRewardPageMax)
        {
            mRewardPageNow = mRewardPageMax;
        }
        else
        {
            update_ui_multi();
        }
    }

    //ページ戻る
    private void OnPageDown(object sender, object context)
    {
        Utility.DebugLog("OnPageDown");
        // Below page 1 the decrement is undone, so the view never leaves page 1.
        if (--mRewardPageNow < 1)
        {
            ++mRewardPageNow;
        }
        else
        {
            update_ui_multi();
        }
    }




    private void update_ui_multi()
    {
        ClearAllUnitObj();

        int nDisp = 0;

        // Starts at (page - 1) * 6: page 3 of 13 rewards starts at 12 and fills only slot 0. Page
        // 0 starts at -6, so the i >= 0 test shows nothing.
        for (int i = nDisp + (mRewardPageNow - 1) * LIST_DISP_MAX; i >= 0 && i < mRewardListMax && nDisp < LIST_DISP_MAX; ++i, ++nDisp)
        {
            NvItemInfo info = mRewardList[i];

            SetUnitObjInfo(nDisp, info);
        }

        SortGrid();

        // Each arrow shows only while a page exists in its direction.
        mBtnMultiPageDown.setVisible(mRewardPageNow > 1);
        mBtnMultiPageUp.setVisible(mRewardPageNow < mRewardPageMax);

        // A narrower background is used only for a single page with at most three rewards.
        if (mRewardPageMax <= 1 && mRewardListMax <= 3)
        {
            mMultiBackground.transform.localScale = new Vector3(450.0f, 400.0f, 1.0f);
        }
        else
        {
            mMultiBackground.transform.localScale = new Vector3(620.0f, 400.0f, 1.0f);
        }
    }




    GameObject CreateUnitObj(int id)
    {
        if (id >= 6)
        {
            return null;
        }

        // D3 pads the id, so slot 2 is named item_unit_002.
        string objName = "item_unit_" + string.Format("{0:D3}", id);

        // 既に作成している
        foreach (GameObject obj in m_UnitList)
        {
            if (obj.name == objName)
            {
                return obj;
            }
        }


        // 新規作成
        GameObject unitObj = Utility.Instantiate(m_UnitObj) as GameObject;
        if (unitObj == null)
        {
            Utility.DebugLogError("CreateUnitObj: CreateUnitObj Error!");
            return null;
        }

        unitObj.transform.parent = m_Grid[id];

        unitObj.transform.rotation = Quaternion.identity;
        unitObj.transform.localScale = Vector3.one;
        unitObj.name = objName;
        unitObj.transform.localPosition = Vector3.zero;

        // The instance keeps no UIPanel component of its own.
        if (unitObj.GetComponent<UIPanel>() != null)
        {
            Destroy(unitObj.GetComponent<UIPanel>());
        }


        m_UnitList.Add(unitObj);

        return unitObj;
    }

    /// <summary>
    /// Does nothing when no unit with that slot name exists.
    /// </summary>
    void SetUnitObjInfo(int id, NvItemInfo info)
    {
        string objName = "item_unit_" + string.Format("{0:D3}", id);

        foreach (GameObject obj in m_UnitList)
        {
            if (obj.name == objName)
            {
                NvItemUseUnit unit = obj.GetComponent<NvItemUseUnit>();
                unit.SetInfo(info);
                return;
            }
        }
    }

    void SetUnitObjParent(int id, Transform parent)
    {
        string objName = "item_unit_" + string.Format("{0:D3}", id);

        foreach (GameObject obj in m_UnitList)
        {
            if (obj.name == objName)
            {
                obj.transform.parent = parent;
                obj.transform.localPosition = Vector3.zero;
                return;
            }
        }
    }

    /// <summary>
    /// Clears every created unit, so slots past the current page's entries stay blank.
    /// </summary>
    void ClearAllUnitObj()
    {
        foreach (GameObject obj in m_UnitList)
        {
            NvItemUseUnit unit = obj.GetComponent<NvItemUseUnit>();
            unit.Clear();
        }
    }

    void SortGrid()
    {
        // Entries on the current page, capped at six: 13 rewards on page 3 give 13 - 12 = 1.
        int nListNum = mRewardListMax - (mRewardPageNow - 1) * LIST_DISP_MAX;
        if (nListNum > LIST_DISP_MAX)
        {
            nListNum = LIST_DISP_MAX;
        }

        // Only slots 0 to 2 are re-parented; slots 3 to 5 stay under m_Grid where CreateUnitObj
        // placed them. Counts of 0 or of four and above return slots 0 to 2 to m_Grid, undoing an
        // earlier short page.
        for (int i = 0; i < 3; i++)
        {
            Transform tParent = m_Grid[i];
            if (nListNum == 1)
            {
                if (i == 0)
                {
                    tParent = m_GridNotFull[1];
                }
            }
            else if (nListNum == 2)
            {
                if (i == 0)
                {
                    tParent = m_GridNotFull[1];
                }
                else if (i == 1)
                {
                    tParent = m_GridNotFull[2];
                }
            }
            else if (nListNum == 3)
            {
                // With two entries slot 2 stays under m_Grid[2], while slots 0 and 1 move to
                // m_GridNotFull[1] and [2].
                tParent = m_GridNotFull[i];
            }

            SetUnitObjParent(i, tParent);
        }
    }
}
