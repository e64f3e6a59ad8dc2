/*
 * Plain data containers for the technology donation screen: a technology list with its level
 * field, per-technology entries with level, experience and buff figures, the donation request and
 * response payloads, and the material entries that slots display.
 */
using System.Collections.Generic;

public class TechnologyListData
{
    public int sm_lv = 0;
    /// <summary>
    /// Starts as an empty list rather than null, so it can be iterated before anything fills it.
    /// </summary>
    public List<TechnologyItemData> science_list = new List<TechnologyItemData>();  
}

public class TechnologyItemData
{
    public string item_name = string.Empty;
    public string item_disc = string.Empty;
    public int buff = 0;
    public int next_buff = 0;
    public int science_lv = 0;
    public int require_sm_lv = 0;
    public int next_lv_need = 0;
    public int min_exp = 0;
    public int max_exp = 0;
    public int science_exp = 0;
    public bool is_max_lv = false;
    public int science_id = 0;
    public int science_type = 0; //科技类型

}


public class TechnologydDonateData
{
    public int sm_lv = 0;
    public bool is_max_lv = false;
    public int next_lv_need = 0;

    /// <summary>
    /// Both members are created up front, so their fields and the list can be read without a null
    /// check even when nothing assigns them.
    /// </summary>
    public TechnologyItemData science_info = new TechnologyItemData();
    public List<MaterialListItemData> material_list = new List<MaterialListItemData>();
}

public class TechnologyDonateBackData
{
    public bool is_max_lv = false;
    public int sm_lv = 0;
    public int next_lv_need = 0;
    public TechnologyItemData science_info = new TechnologyItemData();
}




public class MaterialListItemData
{
    public string material_name = string.Empty;
    public int material_id = 0 ;
    public int amount = 0;
    public string material_disc = string.Empty;
    public string material_icon = string.Empty;

    /// <summary>
    /// Copies all five fields into a new instance. Strings are immutable, so sharing their
    /// references cannot let one copy's text change the other's.
    /// </summary>
    public MaterialListItemData Clone()
    {
        MaterialListItemData ans = new MaterialListItemData();
        ans.material_name = this.material_name;
        ans.material_id = this.material_id;
        ans.amount = this.amount;
        ans.material_disc = this.material_disc;
        ans.material_icon = this.material_icon;
        return ans;
    }

   
}
