/*
 * Reply payloads for listing technologies, previewing a level-up and donating materials. Each
 * carries MsgTechnologyItem entries and the sm_lv value. The donate request data also adds a list
 * of material id and amount pairs.
 */
using System.Collections.Generic;
using NvLitJson;
using UnityEngine;

public class MsgTechnologyListData : MsgBase
{
    public List<MsgTechnologyItem> science_list;
    public int sm_lv;
}

public class MsgTechnologyLvUpData : MsgBase
{
    /// <summary>
    /// Keyed by string because JSON object keys are strings; each key maps to a list of technology
    /// items.
    /// </summary>
    public Dictionary<string, List<MsgTechnologyItem>> sm_lvup_info;
    public int can_upgrade;
    public int village_point;
    public int next_lv_cost;
    public int sm_lv;
}

public class MsgTechnologyDonateData : MsgBase
{
    public MsgTechnologyItem science_info;
    public List<MsgMaterialListItem> material_list;
    public int sm_lv;
    /// <summary>
    /// is_max_lv and next_lv_need are repeated here at message level, alongside the same-named
    /// fields inside MsgTechnologyItem.
    /// </summary>
    public int is_max_lv;
    public int next_lv_need;
}

public class MsgTechnologyDonateBack : MsgBase
{
    public MsgTechnologyItem science_info;
    public int is_max_lv;
    public int sm_lv;
    public int next_lv_need;
}

public class MsgTechnologyItem
{
    public int buff;
    public int next_buff;
    public int science_lv;
    public int science_id;
    public int require_sm_lv;
    public int next_lv_need;
    public int is_max_lv;
    public int science_exp;
    public int min_exp;
    public int max_exp;
    public int science_type;
}

public class MsgMaterialListItem
{
    public int material_id;
    public int amount;
}
