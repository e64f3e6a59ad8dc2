/*
 * Turns one piece of equipment's attribute data into display strings and writes them into a fixed
 * set of labels. SetEquipDataDisplay must run first: it fills the base list (name, level, school,
 * required level) and the attribute lists, and can compare each value with the currently equipped
 * item. DisplayEquipData then fills the header, resets to the basic view and calls
 * DisplayEquipDetail, which copies the basic list (six attributes) or the element list (five
 * attributes) into the six label pairs. The more-attributes button flips between those two views.
 * SetEquipStrengthenDisplayData separately builds before/after attribute items for the strengthen
 * feedback panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class NvEquipDescription : MonoBehaviour
{
    /// <summary>
    /// Receives the localized base-line template after DisplayEquipData replaces its %l placeholder
    /// with the required level.
    /// </summary>
    public NvUILabel mLblEquipBaseLine;

    public NvUILabel mLblEquipName;
    public NvUINumLabel mLblEquipLevel;
    public NvUILabel mLblRequiredLevel;

    /// <summary>
    /// Six name/value label pairs. DisplayEquipDetail fills all six from the basic list, or the
    /// first five from the element list with the sixth left blank.
    /// </summary>
    public NvUILabel mLblAttrName0;
    public NvUILabel mLblAttrValue0;
    public NvUILabel mLblAttrName1;
    public NvUILabel mLblAttrValue1;
    public NvUILabel mLblAttrName2;
    public NvUILabel mLblAttrValue2;
    public NvUILabel mLblAttrName3;
    public NvUILabel mLblAttrValue3;
    public NvUILabel mLblAttrName4;
    public NvUILabel mLblAttrValue4;
    public NvUILabel mLblAttrName5;
    public NvUILabel mLblAttrValue5;

    public NvUIImage mImgLv;
    
    //图标
    public NvUIImage mImgRequiredType;
    
    //更多属性按钮。
    public NvUIButton mButtonMoreAttr;

    /// <summary>
    /// Index 0 is the active more-attributes sprite. Index 1 is the greyed sprite used when the
    /// equipment has no element attributes.
    /// </summary>
    public string[] mWuxingSpriteName = new string[] { "wuxing_on", "wuxing_off" };
    /// <summary>
    /// Sprite put on the button while the element list is displayed.
    /// </summary>
    public string[] mBaseSpriteName = new string[] { "jiben" };

    /// <summary>
    /// Colour tags that are put in front of text; a following [-] closes the tag.
    /// </summary>
    private string RedColor = "[ff0000]";
    private string GreenColor = "[068406]";
    private string BlackColor = "[000000]";

    /// <summary>
    /// Grey tint for the school icon when the item requires a different school. EmptyColor is plain
    /// white, which leaves the sprite untinted.
    /// </summary>
    private Color GrayColor = new Color(0.49803922f, 0.49803922f, 0.49803922f, 1f);
    private Color EmptyColor = new Color(1f, 1f, 1f, 1f);
    
    /// <summary>
    /// Holds four strings in a fixed order: colour-tagged name, equip level, required school,
    /// required level. DisplayEquipData parses indices 1 to 3 with int.Parse.
    /// </summary>
    private List<string> mEquipBaseList = new List<string>();
    /// <summary>
    /// Name/value pairs for non-zero attributes only, so its length varies from item to item.
    /// </summary>
    private List<string> mEquipDataList = new List<string>();
    /// <summary>
    /// After SetEquipDataDisplay it holds 12 entries: a name and a value for HP, STR, WIZ, DEF, RES
    /// and DEX. A zero attribute gets placeholder text as its value. DisplayEquipDetail reads
    /// indices 0 to 11 directly.
    /// </summary>
    private List<string> mEquipBasicDataList = new List<string>();
    /// <summary>
    /// After SetEquipDataDisplay it holds 10 entries: a name and a value for FIRE, WATER, AIR,
    /// EARTH and THUNDER, in that order.
    /// </summary>
    private List<string> mEquipMoreDataList = new List<string>();

    //是否显示基础属性方式。
    private bool isShowBasic = true;
    /// <summary>
    /// Set from data.HasMagicAttr() in SetEquipDataDisplay. DisplayEquipData uses it to decide
    /// whether the more-attributes button can be clicked.
    /// </summary>
    private bool hasMagicAttr = true;

    //装备强化领悟回馈面板属性。
    public List<NvEquipmentAttrItem> m_EquipBaseAttr = new List<NvEquipmentAttrItem>();
    /// <summary>
    /// Rebuilt by SetEquipStrengthenDisplayData, along with m_EquipBaseAttr, each time it is
    /// called.
    /// </summary>
    public List<NvEquipmentAttrItem> m_EquipWXAttr = new List<NvEquipmentAttrItem>();

    /// <summary>
    /// Returns the live list, so a caller holding it sees the contents change on the next
    /// SetEquipDataDisplay.
    /// </summary>
    public List<string> EquipBaseList
    {
        get { return mEquipBaseList; }
    }

    public List<string> EquipDataList
    {
        get { return mEquipDataList; }
    }

    /// <summary>
    /// Same list object as the public field m_EquipBaseAttr.
    /// </summary>
    public List<NvEquipmentAttrItem> _equipBaseAttr
    {
        get { return m_EquipBaseAttr; }
    }

    public List<NvEquipmentAttrItem> _equipWXAttr
    {
        get { return m_EquipWXAttr; }
    }

    void Awake()
    {
        if (mButtonMoreAttr != null)
        {
            // The handler reads the display lists, so clicks only work properly after
            // SetEquipDataDisplay has filled them.
            mButtonMoreAttr.eventOnClick += new OnElementTriggered(OnBtnMoreAttrClicked);
        }
    }

    //更多属性按钮点击
    private void OnBtnMoreAttrClicked(object sender, object context)
    {
        // Toggles between the basic and element views. The lists must already be filled, because
        // DisplayEquipDetail indexes them directly.
        isShowBasic = !isShowBasic;
        SetEnableImgIndex(0);
        if (isShowBasic)
        {
            mButtonMoreAttr.Background.getImage(0).spriteName = mWuxingSpriteName[0];
        }
        else
        {
            mButtonMoreAttr.Background.getImage(0).spriteName = mBaseSpriteName[0];
        }
        // Copies the chosen sprite into the skin's normal style, so the normal-state skin matches
        // the background image.
        mButtonMoreAttr.m_skin.normalStyle[0].spriteName = mButtonMoreAttr.Background.getImage(0).spriteName;
        DisplayEquipDetail();
    }

    /// <summary>
    /// Shows background image i and hides image 1 - i; any i above 1 is ignored. Example: i = 0
    /// shows image 0 and hides image 1.
    /// </summary>
    private void SetEnableImgIndex(int i)
    {
         if (i > 1)
        {
            return;
        }
        
         NvUIImage img = mButtonMoreAttr.Background.getImage(i);
         if (img != null)
         {
             img.setVisible(true);
         }
         img = mButtonMoreAttr.Background.getImage(1 - i);
         if (img != null)
         {
             img.setVisible(false);
         }
    }


    public void ClearEquipDisplay()
    {
        // Hides the icons, the name and the level, and empties every text. The attribute labels
        // stay visible but blank, and the level number is reset to 0.
        mImgRequiredType.setVisible(false);
        mImgLv.setVisible(false);

        mLblEquipBaseLine.text = string.Empty;

        mLblEquipName.setVisible(false);
        mLblEquipLevel.setVisible(false);

        mLblEquipName.text = string.Empty;
        mLblEquipLevel.Value = 0;
        mLblRequiredLevel.text = string.Empty;
        mLblAttrName0.text = string.Empty;
        mLblAttrValue0.text = string.Empty;
        mLblAttrName1.text = string.Empty;
        mLblAttrValue1.text = string.Empty;
        mLblAttrName2.text = string.Empty;
        mLblAttrValue2.text = string.Empty;
        mLblAttrName3.text = string.Empty;
        mLblAttrValue3.text = string.Empty;
        mLblAttrName4.text = string.Empty;
        mLblAttrValue4.text = string.Empty;
        mLblAttrName5.text = string.Empty;
        mLblAttrValue5.text = string.Empty;
    }

    //控制各控件是否可见
    public void EquipDataVisible(bool flag)
    {
        // Unlike ClearEquipDisplay, this changes visibility only and leaves the texts as they are.
        mLblEquipBaseLine.setVisible(flag);
        mLblEquipName.setVisible(flag);
        mLblEquipLevel.setVisible(flag);
        mLblRequiredLevel.setVisible(flag);

        mLblAttrName0.setVisible(flag);
        mLblAttrValue0.setVisible(flag);
        mLblAttrName1.setVisible(flag);
        mLblAttrValue1.setVisible(flag);
        mLblAttrName2.setVisible(flag);
        mLblAttrValue2.setVisible(flag);
        mLblAttrName3.setVisible(flag);
        mLblAttrValue3.setVisible(flag);
        mLblAttrName4.setVisible(flag);
        mLblAttrValue4.setVisible(flag);
        mLblAttrName5.setVisible(flag);
        mLblAttrValue5.setVisible(flag);
        mImgLv.setVisible(flag);
        mImgRequiredType.setVisible(flag);
        mButtonMoreAttr.setVisible(flag);
    }

    /// <summary>
    /// A colon is added after each name. In the element view the sixth pair is blanked, because
    /// only five element attributes exist.
    /// </summary>
    private void DisplayEquipDetail()
    {
        if (isShowBasic)
        {
            mLblAttrName0.text = mEquipBasicDataList[0] + ":";
            mLblAttrValue0.text = mEquipBasicDataList[1];
            mLblAttrName1.text = mEquipBasicDataList[2] + ":";
            mLblAttrValue1.text = mEquipBasicDataList[3];
            mLblAttrName2.text = mEquipBasicDataList[4] + ":";
            mLblAttrValue2.text = mEquipBasicDataList[5];
            mLblAttrName3.text = mEquipBasicDataList[6] + ":";
            mLblAttrValue3.text = mEquipBasicDataList[7];
            mLblAttrName4.text = mEquipBasicDataList[8] + ":";
            mLblAttrValue4.text = mEquipBasicDataList[9];
            mLblAttrName5.text = mEquipBasicDataList[10] + ":";
            mLblAttrValue5.text = mEquipBasicDataList[11];
        }
        else
        {
            mLblAttrName0.text = mEquipMoreDataList[0] + ":";
            mLblAttrValue0.text = mEquipMoreDataList[1];
            mLblAttrName1.text = mEquipMoreDataList[2] + ":";
            mLblAttrValue1.text = mEquipMoreDataList[3];
            mLblAttrName2.text = mEquipMoreDataList[4] + ":";
            mLblAttrValue2.text = mEquipMoreDataList[5];
            mLblAttrName3.text = mEquipMoreDataList[6] + ":";
            mLblAttrValue3.text = mEquipMoreDataList[7];
            mLblAttrName4.text = mEquipMoreDataList[8] + ":";
            mLblAttrValue4.text = mEquipMoreDataList[9];
            mLblAttrName5.text = string.Empty;
            mLblAttrValue5.text = string.Empty;
        }
    }

    /// <summary>
    /// 渲染装备数据
    /// </summary>
    public void DisplayEquipData(NvLocalizationManager mLocalMgr, int mCharaLv, int mCharaSchool)
    {
        // Every new display starts in the basic view, whatever the button was last toggled to.
        isShowBasic = true;
        SetEnableImgIndex(0);
        // Without element attributes, the button gets the off sprite and its collider is disabled
        // so it cannot be clicked.
        if (hasMagicAttr)
        {
            mButtonMoreAttr.Background.getImage(0).spriteName = mWuxingSpriteName[0];
            mButtonMoreAttr.buttonCollider.enabled = true;
        }
        else
        {
            mButtonMoreAttr.Background.getImage(0).spriteName = mWuxingSpriteName[1];
            mButtonMoreAttr.buttonCollider.enabled = false;
        }
        mButtonMoreAttr.m_skin.normalStyle[0].spriteName = mButtonMoreAttr.Background.getImage(0).spriteName;

        mLblEquipName.text = mEquipBaseList[0];
        mLblEquipLevel.Value = int.Parse(mEquipBaseList[1]);
        // Required school 0 means there is no requirement, and the icon is hidden below. A
        // non-zero school that differs from the character's tints the icon grey; a matching school
        // leaves it white.
        if (int.Parse(mEquipBaseList[2]) !=0  && int.Parse(mEquipBaseList[2]) != mCharaSchool)
        {
            mImgRequiredType.spriteColor = GrayColor;
        }
        else
        {
            mImgRequiredType.spriteColor = EmptyColor;
        }
        if (int.Parse(mEquipBaseList[2]) == 0)
        {
            mImgRequiredType.setVisible(false);
        }
        else
        {
            // For a non-zero school the icon sprite comes from the school number and the icon is
            // shown.
            mImgRequiredType.spriteName = Utility.School2IconSpriteName(int.Parse(mEquipBaseList[2]));
            mImgRequiredType.setVisible(true);
        }

        NvLocalizationManager localeMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // The template comes from the localization singleton, and %l marks where the required
        // level goes.
        string baseLine = localeMgr.GetValue("ItemBaseLine");

        mLblRequiredLevel.text = string.Empty;
        // Example: required level 30 with character level 25 replaces %l with [ff0000]30[-], which
        // shows the level in red. At character level 30 or above, the plain 30 is used.
        if (mCharaLv < int.Parse(mEquipBaseList[3]))
        {
            baseLine = baseLine.Replace("%l", RedColor + mEquipBaseList[3] + "[-]");
        }
        else
        {
            baseLine = baseLine.Replace("%l", mEquipBaseList[3]);
        }

        mLblEquipBaseLine.text = baseLine;

        // Attribute rows are written last, after the view was reset to basic above.
        DisplayEquipDetail();
    }

    /// <summary>
    /// 获取属性对比值
    /// </summary>
    /// <param name="name"></param>
    /// <param name="curvalue"></param>
    /// <param name="newvalue"></param>
    /// <param name="cost"></param>
    /// <returns></returns>
    NvEquipmentAttrItem GetAttrItem(string name, int curvalue, int newvalue,int cost)
    {
        // Green marks an increase, but cost 0 forces black even then. Example: cur 10, new 15,
        // cost 5 gives newvalue [068406]15; the same values with cost 0 give [000000]15.
        string color = BlackColor;
        if (newvalue > curvalue)
        {
            color = GreenColor;
        }
        if (cost == 0)
        {
            color = BlackColor;
        }
        NvEquipmentAttrItem item = new NvEquipmentAttrItem();
        NvLocalizationManager mgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // curname is the plain localized name plus the localized colon. newname has the colour tag
        // in front.
        item.curname = mgr.GetValue(name) + mgr.GetValue("Colon");
        item.newname = color+mgr.GetValue(name) + mgr.GetValue("Colon");
        string str = mgr.GetValue("showAttrNull");
        // A new value of 0 replaces both values with the placeholder text, even when curvalue is
        // non-zero. NvEquipmentStrengthenInfo.HasMagicAttr checks for this placeholder.
        item.curvalue = newvalue == 0 ? str:curvalue.ToString();
        item.newvalue = newvalue == 0 ? str : color +newvalue;
        return item;
    }
    /// <summary>
    /// 设置装备强化领悟属性面板数据
    /// </summary>
    /// <param name="data"></param>
    public void SetEquipStrengthenDisplayData(NvLocalizationManager mLocalMgr, NvPlayerData.NvEquipAttrData curData, NvPlayerData.NvEquipAttrData data)
    {
        // Both lists are cleared first, so a repeated call replaces the items instead of
        // appending. Every item uses curData.cost to decide its colour.
        m_EquipBaseAttr.Clear();
        m_EquipWXAttr.Clear();
        //基础属性
        NvEquipmentAttrItem ce = GetAttrItem("HP", curData.hp,data.hp,curData.cost);
        // The base list ends up with eight items in the order HP, STR, WIZ, DEF, RES, DEX, SPR,
        // MP.
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("STR", curData.str, data.str, curData.cost); ;
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("WIZ", curData.wiz, data.wiz, curData.cost);
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("DEF", curData.def, data.def, curData.cost);
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("RES", curData.res, data.res, curData.cost);
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("DEX", curData.dex, data.dex, curData.cost);
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("SPR", curData.spr, data.spr, curData.cost);
        m_EquipBaseAttr.Add(ce);
        ce = GetAttrItem("MP", curData.mp, data.mp, curData.cost);
        m_EquipBaseAttr.Add(ce);

        //五行属性
        ce = GetAttrItem("FIRE", curData.fire, data.fire, curData.cost);
        // Element items are added in the order FIRE, WATER, EARTH, AIR, THUNDER.
        // mEquipMoreDataList puts AIR before EARTH instead.
        m_EquipWXAttr.Add(ce);
        ce = GetAttrItem("WATER", curData.water, data.water, curData.cost);
        m_EquipWXAttr.Add(ce);
        ce = GetAttrItem("EARTH", curData.earth, data.earth, curData.cost);
        m_EquipWXAttr.Add(ce);
        ce = GetAttrItem("AIR", curData.air, data.air, curData.cost);
        m_EquipWXAttr.Add(ce);
        ce = GetAttrItem("THUNDER", curData.thunder, data.thunder, curData.cost);
        m_EquipWXAttr.Add(ce);
    }
    /// <summary>
    /// 渲装备
    /// </summary>
    public void SetEquipDataDisplay(NvLocalizationManager mLocalMgr, NvPlayerData.NvEquipAttrData data, Dictionary<string,DictItem> equipDict, NvPlayerData.NvEquipAttrData onFieldData = null)
    {
        //基础属性
        hasMagicAttr = data.HasMagicAttr();
        //第一排，名称、装备等级、学校
        mEquipBaseList.Clear();
        // The dictionary key is the equip id as a string. An id that is missing makes the indexer
        // throw, which leaves mEquipBaseList empty and the attribute lists unchanged.
        string tmpName = equipDict[string.Empty + data.equip_id].name;
        // The name is wrapped in the quality colour tag for the item's rank, and [-] closes it.
        mEquipBaseList.Add(Utility.SetItemQualityColor(data.rank) + tmpName + "[-]");

        mEquipBaseList.Add(string.Empty + data.equip_lv);
        mEquipBaseList.Add(string.Empty + data.req_school);
        mEquipBaseList.Add(string.Empty + data.req_lv);

        // All three attribute lists are cleared. Each block below then appends the name first,
        // followed by the value or the placeholder.
        mEquipDataList.Clear();
        mEquipBasicDataList.Clear();
        mEquipMoreDataList.Clear();
        //generating string description for weapon attributes, in short high or low
        //血量对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("HP"));
        // A zero attribute is left out of mEquipDataList, but it still gets a placeholder value in
        // the basic list, so every pair stays at a fixed position.
        if (data.hp != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("HP"));
            // With no equipped item to compare against, the raw value is shown.
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.hp);
                mEquipBasicDataList.Add(string.Empty + data.hp);
            }
            else
            {
                // The difference is measured against the equipped item. Example: 120 vs 100 gives
                // 120[068406](+20)[-], and 80 vs 100 gives 80[ff0000](-20)[-], since the negative
                // number brings its own minus sign. Equal values give plain 120.
                int cost = data.hp - onFieldData.hp;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.hp + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.hp + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.hp;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //力量对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("STR"));
        if (data.str != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("STR"));
            if (onFieldData  == null)
            {
                mEquipDataList.Add(string.Empty + data.str);
                mEquipBasicDataList.Add(string.Empty + data.str);
            }
            else
            {
                int cost = data.str - onFieldData.str;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.str + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.str + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.str;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //智力对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("WIZ"));
        if (data.wiz != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("WIZ"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.wiz);
                mEquipBasicDataList.Add(string.Empty + data.wiz);
            }
            else
            {
                int cost = data.wiz - onFieldData.wiz;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.wiz + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.wiz + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.wiz;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //防御对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("DEF"));
        if (data.def != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("DEF"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.def);
                mEquipBasicDataList.Add(string.Empty + data.def);
            }
            else
            {
                int cost = data.def - onFieldData.def;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.def + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.def + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.def;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //魔防 对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("RES"));
        if (data.res != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("RES"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.res);
                mEquipBasicDataList.Add(string.Empty + data.res);
            }
            else
            {
                int cost = data.res - onFieldData.res;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.res + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.res + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.res;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //敏捷 对比
        mEquipBasicDataList.Add(mLocalMgr.GetValue("DEX"));
        // DEX is the last of the six basic attributes; SPR and MP get no row in this tooltip.
        if (data.dex != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("DEX"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.dex);
                mEquipBasicDataList.Add(string.Empty + data.dex);
            }
            else
            {
                int cost = data.dex - onFieldData.dex;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.dex + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.dex + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.dex;
                }
                mEquipDataList.Add(str);
                mEquipBasicDataList.Add(str);
            }
        }
        else
        {
            mEquipBasicDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //火属性对比
        mEquipMoreDataList.Add(mLocalMgr.GetValue("FIRE"));
        // Element attributes go into mEquipMoreDataList instead of the basic list. mEquipDataList
        // keeps collecting all non-zero attributes in one sequence.
        if (data.fire!= 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("FIRE"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.fire);
                mEquipMoreDataList.Add(string.Empty + data.fire);
            }
            else
            {
                int cost = data.fire - onFieldData.fire;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.fire + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.fire + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.fire;
                }
                mEquipDataList.Add(str);
                mEquipMoreDataList.Add(str);
            }
        }
        else
        {
            mEquipMoreDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //水属性对比
        mEquipMoreDataList.Add(mLocalMgr.GetValue("WATER"));
        if (data.water != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("WATER"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.water);
                mEquipMoreDataList.Add(string.Empty + data.water);
            }
            else
            {
                int cost = data.water - onFieldData.water;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.water + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.water + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.water;
                }
                mEquipDataList.Add(str);
                mEquipMoreDataList.Add(str);
            }
        }
        else
        {
            mEquipMoreDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //风属性对比
        mEquipMoreDataList.Add(mLocalMgr.GetValue("AIR"));
        // AIR is added before EARTH here, so the fourth element row shows AIR.
        if (data.air != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("AIR"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.air);
                mEquipMoreDataList.Add(string.Empty + data.air);

            }
            else
            {
                int cost = data.air - onFieldData.air;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.air + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.air + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.air;
                }
                mEquipDataList.Add(str);
                mEquipMoreDataList.Add(str);
            }
        }
        else
        {
            mEquipMoreDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //土属性对比
        mEquipMoreDataList.Add(mLocalMgr.GetValue("EARTH"));
        if (data.earth != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("EARTH"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.earth);
                mEquipMoreDataList.Add(string.Empty + data.earth);
            }
            else
            {
                int cost = data.earth - onFieldData.earth;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.earth + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.earth + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.earth;
                }
                mEquipDataList.Add(str);
                mEquipMoreDataList.Add(str);
            }
        }
        else
        {
            mEquipMoreDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        //雷属性对比
        mEquipMoreDataList.Add(mLocalMgr.GetValue("THUNDER"));
        // THUNDER completes the ten entries that DisplayEquipDetail reads from the element list.
        if (data.thunder != 0)
        {
            mEquipDataList.Add(mLocalMgr.GetValue("THUNDER"));
            if (onFieldData == null)
            {
                mEquipDataList.Add(string.Empty + data.thunder);
                mEquipMoreDataList.Add(string.Empty + data.thunder);
            }
            else
            {
                int cost = data.thunder - onFieldData.thunder;
                string str = string.Empty;
                if (cost > 0)
                {
                    str = string.Empty + data.thunder + GreenColor + "(+" + cost + ")[-]";
                }
                else if (cost < 0)
                {
                    str = string.Empty + data.thunder + RedColor + "(" + cost + ")[-]";
                }
                else if (cost == 0)
                {
                    str = string.Empty+data.thunder;
                }
                mEquipDataList.Add(str);
                mEquipMoreDataList.Add(str);
            }
        }
        else
        {
            mEquipMoreDataList.Add(mLocalMgr.GetValue("showAttrNull"));
        }
        
    }
}
