/*
 * Fills a ninjutsu detail panel in two steps. SetCraftDataDisplay stores five strings in
 * mCraftBaseList. DisplayCraftData parses them back into the labels and school icon. Because that
 * list is the only state the two share, DisplayCraftData depends on an earlier
 * SetCraftDataDisplay.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NvNinjutsuDescription
{
    public NvUILabel mLblNinjutsuBaseLine;
    public NvUILabel mLblNinjutsuName;
    public NvUINumLabel mLblNinjutsuLevel;
    public NvUILabel mLblRequiredLevel;
    public NvUILabel mLblNinjutsuDescription;
    public NvUIImage mImgLv;
    public NvUIImage mImgRequiredType;

    /// <summary>
    /// Mid-grey tint for a school icon that differs from the character's; EmptyColor is plain
    /// white, which leaves the sprite untinted.
    /// </summary>
    private Color GrayColor = new Color(0.49803922f, 0.49803922f, 0.49803922f, 1.0f);
    private Color EmptyColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private List<string> mCraftBaseList = new List<string>();
    public List<string> CraftBaseList
    {
        get { return mCraftBaseList; }
    }

    /// <summary>
    /// Clears only the text values; icons, the baseline label and visibility stay as they are.
    /// </summary>
    public void ClearCraftDisplay()
    {
        mLblNinjutsuName.text = string.Empty;
        mLblNinjutsuLevel.Value = 0;
        mLblRequiredLevel.text = string.Empty;
        mLblNinjutsuDescription.text = string.Empty;
    }

    public void CraftDataVisible(bool flag)
    {
        mLblNinjutsuBaseLine.setVisible(flag);
        mLblNinjutsuName.setVisible(flag);
        mLblNinjutsuLevel.setVisible(flag);
        mLblRequiredLevel.setVisible(flag);
        mLblNinjutsuDescription.setVisible(flag);
        mImgLv.setVisible(flag);
        mImgRequiredType.setVisible(flag);
    }

    public void DisplayCraftData(NvLocalizationManager mLocalMgr, int mCharaLv, int mCharaSchool)
    {
        //根据等级，根据系别显示灰色，根据具体系别，换图标
        mLblNinjutsuName.text = mCraftBaseList[0];
        mLblNinjutsuLevel.Value = int.Parse(mCraftBaseList[1]);
        // A required school of 0 means no requirement, so the icon is hidden. A non-zero school
        // that differs from the character's is greyed, and a matching one stays white.
        if (int.Parse(mCraftBaseList[2]) != 0 && int.Parse(mCraftBaseList[2]) != mCharaSchool)
        {
            mImgRequiredType.spriteColor = GrayColor;
        }
        else
        {
            mImgRequiredType.spriteColor = EmptyColor;
        }

        if (int.Parse(mCraftBaseList[2]) == 0)
        {
            mImgRequiredType.setVisible(false);
        }
        else
        {
            mImgRequiredType.spriteName = Utility.School2IconSpriteName(int.Parse(mCraftBaseList[2]));
            mImgRequiredType.setVisible(true);
        }

        NvLocalizationManager mLocalizationManager = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string baseline = mLocalizationManager.GetValue("ItemBaseLine");
        mLblRequiredLevel.text = string.Empty;
        // The localized baseline has a %l placeholder for the required level. If the character is
        // below it, e.g. level 12 against 15, the number becomes [ff0000]15[-], which shows it in
        // red.
        if (mCharaLv < int.Parse(mCraftBaseList[3]))
        {
            baseline = baseline.Replace("%l", "[ff0000]" + mCraftBaseList[3] + "[-]");
        }
        else
        {
            baseline = baseline.Replace("%l", mCraftBaseList[3]);
        }

        mLblNinjutsuBaseLine.text = baseline;
        mLblNinjutsuDescription.text = mCraftBaseList[4];
    }

    public void SetCraftDataDisplay(NvPlayerData.NvCraftAttrData data, Dictionary<string, DictItem> craftDict)
    {
        // Order matters because DisplayCraftData reads by index: 0 name, 1 craft level, 2 required
        // school, 3 required level, 4 description. A craft id missing from the dictionary makes
        // the indexer throw.
        mCraftBaseList.Clear();
        mCraftBaseList.Add(craftDict[string.Empty + data.craft_id].name);
        mCraftBaseList.Add(string.Empty + data.craft_lv);
        mCraftBaseList.Add(string.Empty + data.req_school);
        mCraftBaseList.Add(string.Empty + data.req_lv);
        mCraftBaseList.Add(craftDict[string.Empty + data.craft_id].description);
    }
}
