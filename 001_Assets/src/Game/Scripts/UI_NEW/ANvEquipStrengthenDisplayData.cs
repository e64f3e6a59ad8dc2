/*
 * Plain data holders for the equipment strengthen feedback: the result info with its attribute
 * item lists, a before/after text item, and the label and sprite references for one displayed row.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//装备强化领悟反馈。
public class NvEquipmentStrengthenInfo
{
    public string equipName;
    public string iconName;
    public Vector3 iconScale;
    public int curLv;
    public int newLv;
    public int rank;
    public string coinName;
    public string coinNum;
    public string strMax;
    public bool isMax;
    public bool HasRate;
    
    //基础属性
    public List<NvEquipmentAttrItem> m_EquipBaseAttr = new List<NvEquipmentAttrItem>();
    //五行属性
    public List<NvEquipmentAttrItem> m_EquipWXAttr = new List<NvEquipmentAttrItem>();

    /// <summary>
    /// Returns true at the first element item whose newvalue does not contain the localized
    /// placeholder. GetAttrItem stores that placeholder when the new value is 0. An empty list
    /// gives false.
    /// </summary>
    public bool HasMagicAttr()
    {
        NvLocalizationManager localMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string playType = localMgr.GetValue("showAttrNull");
        for (int i = 0; i < m_EquipWXAttr.Count; ++i)
        {
            if (!m_EquipWXAttr[i].newvalue.Contains(playType))
            {
                return true;
            }
        }
        return false;
    }
}


public class NvEquipmentAttrItem
{
    /// <summary>
    /// All four strings start out empty rather than null, so Contains and label assignment work
    /// before they are filled.
    /// </summary>
    public string curvalue = string.Empty;
    public string newvalue = string.Empty;
    public string curname = string.Empty;
    public string newname = string.Empty;

}
[Serializable]
public class NvEquipmentAttrUIItem
{
    public UILabel m_NameLb;
    public UILabel m_CurValueLb;
    public UILabel m_NewValueLb;
    public UISprite m_Img;
    public UILabel m_MaxValueLb;
}
