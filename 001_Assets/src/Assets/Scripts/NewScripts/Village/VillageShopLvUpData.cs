/*
 * Plain data for the village shop level-up view. It holds the shop level, a requirement value, a
 * current value, an upgrade flag and two initially empty item lists. Each item carries its costs,
 * an is_new flag and display strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class VillageShopLvUpItemData
{
    public int item_id;
    public int item_type;
    public int init_num;
    public int wealth_cost;
    public int mcoin_cost;
    public int contribution_require;
    public int gold_cost;
    public bool is_new;
    public string item_name;
    public string item_desc;
    public string item_icon_name;
}
public class VillageShopLvUpData
{
    public int village_shop_lv;
    public int dot_require;
    public int yard_dot;
    public bool can_levelup;
    public List<VillageShopLvUpItemData> shop_items = new List<VillageShopLvUpItemData>();
    public List<VillageShopLvUpItemData> shop_items_next = new List<VillageShopLvUpItemData>();
}
