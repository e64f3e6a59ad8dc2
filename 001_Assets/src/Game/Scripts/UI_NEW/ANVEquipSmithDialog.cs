/*
 * Shows an equipment panel with an icon, a school, a level, base info labels and attribute rows
 * that toggle between base and other attributes. init sets the camera for the anchors and hooks up
 * the toggle button, so it must run before the button is used. Play stores the caller's data and
 * draws it through ShowAttr, and the toggle calls ShowAttr again with the other list. Visibility
 * changes are passed down to child widgets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EquipSmithUIItem
{
    public NvUILabel m_Namelb;
    public NvUILabel m_Valuelb;
}
public class NvEquipSmithDialog : NvUIBase
{
    public NvUIImage mItemIcon;
    public NvUIImage mItemSchool;
    public NvUINumLabel mItemLevel;
    public NvUIButton mBtnOk;
    public NvUIButton mBtnShowOtherAttr;
    public UIAnchor mMainAr;
    public UIAnchor mBtnAr;

    private int m_EquipLevel;

    /// <summary>
    /// Label i shows equipBaseInfo[i], so the base list given to Play needs at least as many
    /// entries as there are labels here.
    /// </summary>
    public List<NvUILabel> mItemBaseInfo = new List<NvUILabel>();
    public List<EquipSmithUIItem> mAttrShowList = new List<EquipSmithUIItem>();
    private bool m_IsShowBase = true;

    private List<NvEquipmentAttrItem> mAttrBaseList = new List<NvEquipmentAttrItem>();
    private List<NvEquipmentAttrItem> mAttrOtherList = new List<NvEquipmentAttrItem>();
    private List<string> mEquipBaseList = new List<string>();

    private string m_EquipIconRes = string.Empty;
    private string m_EquipSchoolRes = string.Empty;

    public void init(NvCommonUIManager mgr)
    {
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localRotation = Quaternion.identity;
        this.gameObject.transform.localScale = Vector3.one;

        mMainAr.uiCamera = mgr.SystemUICamera;
        mBtnAr.uiCamera = mgr.SystemUICamera;

        mBtnShowOtherAttr.eventOnClick += new OnElementTriggered(OnBtnShowAttr);
    }

    public void Play(string equipIconRes,string equipSchool, int equipLv, List<string> equipBaseInfo, List<NvEquipmentAttrItem> equipBaseAttrInfo, List<NvEquipmentAttrItem> equipOtherAttrInfo)
    {
        m_IsShowBase = true;
        // The lists are kept by reference, not copied, so later changes to the caller's lists show
        // up on the next ShowAttr.
        mEquipBaseList = equipBaseInfo;
        m_EquipSchoolRes = equipSchool;
        m_EquipLevel = equipLv;
        mAttrBaseList = equipBaseAttrInfo;
        mAttrOtherList = equipOtherAttrInfo;
        m_EquipIconRes = equipIconRes;
        ShowAttr();
    }


    void OnBtnShowAttr(object sender, object context)
    {
        // Flips between base and other attributes and redraws from the stored data.
        m_IsShowBase = !m_IsShowBase;
        ShowAttr();
    }

    void ShowAttr()
    {
        string res = m_EquipIconRes;
        List<NvEquipmentAttrItem> baseAttr = mAttrBaseList;
        List<NvEquipmentAttrItem> otherAttr = mAttrOtherList;
        if (res != null && baseAttr != null && baseAttr != null)
        {
            setVisible(true);
            mItemIcon.spriteName = res;
            mItemSchool.spriteName = m_EquipSchoolRes;
            mItemLevel.Value = m_EquipLevel;
            for (int i = 0; i < mItemBaseInfo.Count; ++i)
            {
                mItemBaseInfo[i].text = mEquipBaseList[i];
            }
            if (m_IsShowBase)
            {
                // Only curname and curvalue are shown, and rows past the attribute count are
                // blanked. Example: 8 base items with 10 rows leave rows 8 and 9 empty.
                for (int i = 0; i < mAttrShowList.Count; ++i)
                {
                    if (i < baseAttr.Count)
                    {
                        mAttrShowList[i].m_Namelb.text = baseAttr[i].curname;
                        mAttrShowList[i].m_Valuelb.text = baseAttr[i].curvalue;
                    }
                    else
                    {
                        mAttrShowList[i].m_Namelb.text = string.Empty;
                        mAttrShowList[i].m_Valuelb.text = string.Empty;
                    }
                }
            }
            else
            {
                for (int i = 0; i < mAttrShowList.Count; ++i)
                {
                    if (i < otherAttr.Count)
                    {
                        mAttrShowList[i].m_Namelb.text = otherAttr[i].curname;
                        mAttrShowList[i].m_Valuelb.text = otherAttr[i].curvalue;
                    }
                    else
                    {
                        mAttrShowList[i].m_Namelb.text = string.Empty;
                        mAttrShowList[i].m_Valuelb.text = string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs for each child transform. Another NvUIBase toggles itself; a plain object gets its
    /// collider and active flag set directly.
    /// </summary>
    bool setVisibleCallback(Transform tr, object args)
    {
        bool flag = (bool)args;
        NvUIBase uiobj = tr.GetComponent<NvUIBase>();
        if (uiobj != null) { uiobj.setVisible(flag); return true; }	// should stop enum once any Nv UIBase found
        if (tr.collider != null) tr.collider.enabled = flag;
        tr.gameObject.active = flag;
        return false;
    }

    public override void setVisible(bool flag)
    {
        // Sets the base state first, then passes the same flag to the child widgets.
        base.setVisible(flag);
        Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
    }
}
