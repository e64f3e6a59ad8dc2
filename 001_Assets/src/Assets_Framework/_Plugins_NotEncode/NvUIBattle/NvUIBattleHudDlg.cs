/*
 * Shows a battle HUD line for one acting unit. An ActionShowItem holds the unit's name, level,
 * rank, school, side and a three-entry skill queue, and SetValues hands it to NvUIBattleHudDlg.
 * When the open effect begins, Apply resets the highlight colours, activates that side's node, and
 * fills the name, level, school sprite, skill icons and highlight or disable markers, then hides
 * the other side's node. OnDlgInit plays or stops the highlight twinkle depending on whether the
 * current skill succeeded. ClearUI drops the item and blanks all six skill icons.
 */
using UnityEngine;

[System.Serializable]
public class SkillGroup
{
    public UISprite m_Icon;
    private string m_IconRes = string.Empty;

    public string GetRes()
    {
        return m_IconRes;
    }

    public void SetRes(string iconres)
    {
        m_IconRes = iconres;
    }

    public void ApplySkillIcon()
    {
        // An empty resource name hides the icon object instead of showing a blank sprite.
        if (m_IconRes != string.Empty)
        {
            m_Icon.gameObject.SetActiveRecursively(true);
            m_Icon.spriteName = m_IconRes;
        }
        else
            m_Icon.gameObject.SetActiveRecursively(false);
    }
}


public class ActionShowItem
{
    public string name = string.Empty;
    public int Lv;
    public int school = 1;
    public int rank = 0;
    /// <summary>
    /// Side 0 or 1; it indexes the dialog's two-element arrays and selects icon slots sideindex*3
    /// to sideindex*3+2.
    /// </summary>
    public int sideindex;
    /// <summary>
    /// Used directly as an index into the three-entry skill queue, so only 0 to 2 are usable; it
    /// starts at -1.
    /// </summary>
    public int m_SkillIndex = -1;

    public SkillQueueItem[] m_SkillQueueItemList = new SkillQueueItem[3];

    public ActionShowItem()
    {
        for (int i = 0; i < 3; i++)
        {
            // Every slot starts as an item with an empty icon resource, so unused slots hide their
            // icons.
            m_SkillQueueItemList[i] = new SkillQueueItem(string.Empty, false);
        }
    }

    public string GetShowNameText()
    {
        string colorcode = Utility.RankBattleColorCode(rank);

        string Nametext = colorcode + name;
        return Nametext;
    }

    public string GetShowLvText()
    {
        string colorcode = Utility.RankBattleColorCode(rank);
        NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string m_llmstr = loc.GetValue("BattelHudLv");
        // Builds the colour code, then the localized "BattelHudLv" text, then the number; e.g.
        // level 12 ends in "12".
        string Lvtext = colorcode + m_llmstr + Lv;
        return Lvtext;
    }

    public string GetSchoolTypeSpriteName()
    {
        // Schools 1, 2 and 6 share one sprite; any other value, including 0, gets the other.
        if (school == 1 || school == 2 || school == 6)
        {
            return "wp_lz_wh_21";
        }
        else
        {
            return "wp_fx_wh_41";
        }
    }
}

public class NvUIBattleHudDlg : NvUIDialogBase
{
    public delegate void FuncForCloseEfxOver();
    public event FuncForCloseEfxOver m_FucOverEfx;



    /// <summary>
    /// All two-element arrays here are indexed by ActionShowItem.sideindex.
    /// </summary>
    public UISprite[] m_DisableSprite = new UISprite[2];
    public UISprite[] m_HighLightSprite = new UISprite[2];

    public UILabel[] m_TeamNameLabs = new UILabel[2];
    public UILabel[] m_TeamLvLabs = new UILabel[2];

    /// <summary>
    /// Six icon slots: 0 to 2 belong to side 0 and 3 to 5 to side 1.
    /// </summary>
    public SkillGroup[] m_SkillIconGroup = new SkillGroup[6];

    public UISprite[] m_SchoolType = new UISprite[2];

    public GameObject[] m_SideNodePair = new GameObject[2];

    private ActionShowItem m_NameShowText;

    protected override void OnDlgCreate()
    {
    }

    protected override void OnDlgInit()
    {
        if (m_NameShowText != null)
        {
            // On success, listen for the animation stop and restart the twinkle from time 0; on
            // failure, just stop it.
            if (m_NameShowText.m_SkillQueueItemList[m_NameShowText.m_SkillIndex].m_IsUseSkillSucess)
            {
                NvAnimListenStop  tempListen = m_HighLightSprite[m_NameShowText.sideindex].gameObject.GetComponent<NvAnimListenStop>();
                tempListen.evtAnimStop += OnHightLightAnimOver;
                m_HighLightSprite[m_NameShowText.sideindex].gameObject.animation.Stop();
                m_HighLightSprite[m_NameShowText.sideindex].gameObject.animation["battlehudhightnight_TwinklingAnim"].time = 0;
                m_HighLightSprite[m_NameShowText.sideindex].gameObject.animation.Play("battlehudhightnight_TwinklingAnim");
            }
            else
            {
                m_HighLightSprite[m_NameShowText.sideindex].gameObject.animation.Stop();
            }
        }
        else
        {
            Utility.DebugLogError("======> m_NameShowText == null!! b");
        }
    }

    void OnHightLightAnimOver(string name, GameObject obj)
    {
        NvAnimListenStop tempListen = obj.GetComponent<NvAnimListenStop>();
        // The handler unsubscribes itself, so it runs once per play, then restores full alpha on
        // the current side's highlight.
        tempListen.evtAnimStop -= OnHightLightAnimOver;

        NvUIWidgetAnimColorChange tempChange = m_HighLightSprite[m_NameShowText.sideindex].GetComponent<NvUIWidgetAnimColorChange>();
        if (tempChange != null)
        {
            tempChange.m_WidgetColor = new Color(tempChange.m_WidgetColor.r, tempChange.m_WidgetColor.g, tempChange.m_WidgetColor.b, 1);
        }
    }


    protected override void OnDlgEndEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_CloseEffect && m_FucOverEfx != null)
            m_FucOverEfx();
    }

    protected override void OnDlgBeginEffect(EDialogEffect effect)
    {
        if (effect == EDialogEffect.eDE_OpenEffect)
        {
            Apply();
        }
    }

    protected void Apply()
    {
        // ResetColor runs first and CloseNode last; CloseNode hides only the opposite side's node,
        // after this side's node has been opened and filled.
        ResetColor();
        OpenNode();
        UpdateTeamName();
        UpdateSchool();
        UpdateSkill();
        CloseNode();
    }

    private void ResetColor()
    {
        NvUIWidgetAnimColorChange tempChange = m_HighLightSprite[0].GetComponent<NvUIWidgetAnimColorChange>();
        if (tempChange != null)
        {
            tempChange.m_WidgetColor = new Color(tempChange.m_WidgetColor.r, tempChange.m_WidgetColor.g, tempChange.m_WidgetColor.b, 1);
            // Both highlights go back to alpha 1 and a fixed scale before any update.
            tempChange.gameObject.transform.localScale = new Vector3 (60.7f, 60.7f, 1f);
        }

        tempChange = m_HighLightSprite[1].GetComponent<NvUIWidgetAnimColorChange>();
        if (tempChange != null)
        {
            tempChange.m_WidgetColor = new Color(tempChange.m_WidgetColor.r, tempChange.m_WidgetColor.g, tempChange.m_WidgetColor.b, 1);
            tempChange.gameObject.transform.localScale = new Vector3(60.7f, 60.7f, 1f);
        }

        if (m_NameShowText != null)
        {
            m_HighLightSprite[m_NameShowText.sideindex].gameObject.animation.Stop();
        }
    }

    private void UpdateSchool()
    {
        if (m_NameShowText != null)
        {
            m_SchoolType[m_NameShowText.sideindex].spriteName = m_NameShowText.GetSchoolTypeSpriteName();
        }
    }

    private void OpenNode()
    {
        if (m_NameShowText != null)
        {
            m_SideNodePair[m_NameShowText.sideindex].SetActiveRecursively(true);
        }
    }

    private void CloseNode()
    {
        if (m_NameShowText != null)
        {
            // With sideindex 1, node 0 is hidden; with no item, both nodes are hidden.
            m_SideNodePair[1 - m_NameShowText.sideindex].SetActiveRecursively(false);
        }
        else
        {
            m_SideNodePair[0].SetActiveRecursively(false);
            m_SideNodePair[1].SetActiveRecursively(false);
        }
    }

    private void UpdateTeamName()
    {
        if (m_NameShowText != null)
        {
            m_TeamNameLabs[m_NameShowText.sideindex].text = m_NameShowText.GetShowNameText();
            m_TeamLvLabs[m_NameShowText.sideindex].text = m_NameShowText.GetShowLvText();
        }
        else
        {
            m_TeamNameLabs[0].text = string.Empty;
            m_TeamNameLabs[1].text = string.Empty;

            m_TeamLvLabs[0].text = string.Empty;
            m_TeamLvLabs[1].text = string.Empty;
        }
    }

    private void UpdateSkill()
    {
        if (m_NameShowText != null)
        {
            // Picks the slot of the current skill among the six; e.g. sideindex 1 and skill index
            // 2 give slot 5.
            int tempnowindex = m_NameShowText.sideindex * 3 + m_NameShowText.m_SkillIndex;

            // Fills only the acting side's three slots; the other side's slots keep their earlier
            // resource until ClearUI or a null item blanks them.
            for (int i = m_NameShowText.sideindex * 3; i < m_NameShowText.sideindex * 3 + 3; i++)
            {
                if (m_NameShowText.m_SkillQueueItemList[i - m_NameShowText.sideindex * 3] == null)
                {
                    m_SkillIconGroup[i].SetRes(string.Empty);
                }
                else
                {
                    m_SkillIconGroup[i].SetRes(m_NameShowText.m_SkillQueueItemList[i - m_NameShowText.sideindex * 3].m_IconRes);
                }
            }

            // Apply all six slots, so icons show or hide from their current resource names.
            for (int i = 0; i < 6; i++)
            {
                m_SkillIconGroup[i].ApplySkillIcon();
            }

            m_HighLightSprite[m_NameShowText.sideindex].gameObject.SetActiveRecursively(true);

            Vector3 urooturnpos = m_SkillIconGroup[tempnowindex].m_Icon.transform.position;

            // Moves the highlight onto the current icon's x and y while keeping its own z.
            m_HighLightSprite[m_NameShowText.sideindex].transform.position = 
                new Vector3(urooturnpos.x, urooturnpos.y, 
                            m_HighLightSprite[m_NameShowText.sideindex].transform.position.z);

            // The disable marker covers the current icon only when the skill failed and that slot
            // has an icon.
            if (!m_NameShowText.m_SkillQueueItemList[m_NameShowText.m_SkillIndex].m_IsUseSkillSucess &&
                m_SkillIconGroup[tempnowindex].GetRes() != null && m_SkillIconGroup[tempnowindex].GetRes() != string.Empty)
            {

                m_DisableSprite[m_NameShowText.sideindex].gameObject.SetActiveRecursively(true);

                m_DisableSprite[m_NameShowText.sideindex].gameObject.transform.position =
                    new Vector3(urooturnpos.x, urooturnpos.y,
                                m_DisableSprite[m_NameShowText.sideindex].gameObject.transform.position.z);
            }
            else
            {
                m_DisableSprite[m_NameShowText.sideindex].gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            // With no item, both highlights are hidden and all six icons are blanked.
            m_HighLightSprite[0].gameObject.SetActiveRecursively(false);
            m_HighLightSprite[1].gameObject.SetActiveRecursively(false);

            for (int i = 0; i < 6; i++)
            {
                m_SkillIconGroup[i].SetRes(string.Empty);
                m_SkillIconGroup[i].ApplySkillIcon();
            }
        }
    }

    public void SetValues(ActionShowItem showlist)
    {
        // Only stores the reference; the HUD changes on the next Apply, which runs when the open
        // effect begins.
        m_NameShowText = showlist;

        if (m_NameShowText != null)
        {

        }
    }

    public void ClearUI()
    {
        // Labels, nodes and highlights are left as they are; the next Apply with a null item
        // clears them.
        m_NameShowText = null;
        for (int i = 0; i < 6; i++)
        {
            m_SkillIconGroup[i].SetRes(string.Empty);
            m_SkillIconGroup[i].ApplySkillIcon();
        }
    }
}
