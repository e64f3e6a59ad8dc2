/*
 * Shop reply payloads. The main data gives the shop level, the player's contribution, a remaining
 * time, the purchasable items, the owner record, and a current buy count against a limit. The
 * level-up data gives the requirements, a can_level_up code, and the item lists before and after
 * the upgrade.
 */
using System.Collections.Generic;
using NvLitJson;
using UnityEngine;

public class VillageShopItem
{
    public int init_hold_num;           /* 初回人数に保有する枚数 */
    public int item_type;               /* 商品タイプ */
    public int remain_num;              //0初回人数の枚数と同じ
    public int visible;                 /* 1で見える */
    public int sort_order;              /* 表示順 */
    public int status;                  /* 1であり*/
    public int wealth_cost;             /* 財宝必要数*/
    public int mcoin_cost;              /* リアルコイン*/
    public int item_id;                 /* 商品ID */
    public int contribution_require;    /* アジト貢献度*/
    public int gold_cost;               /* ゴールド*/
    public int shop_level_require;      /* アジト情報の商店街LV必要*/
    public int new_flag;                /* 1であればNEWアイコン表示 */
}

public class MsgVillageShopMainData : MsgBase
{
    public int shop_lv;
    public int contribution;
    public int left_time;
    public List<VillageShopItem> item_list;
    public UserBaseData owner;
    public int current_buy;
    public int buy_limit;
}

public class MsgVillageShopLvUpData : MsgBase
{
    public int shop_lv;
    public int dot_require;
    public int yard_dot;
    public int can_level_up;            /* 0:条件満足 1:貢献ポイントを満たされていない 2:拠点の徳を満たされていない */
    /// <summary>
    /// shop_items and next_shop_items share the VillageShopItem shape, so the current and
    /// post-upgrade lineups can be compared item by item.
    /// </summary>
    public List<VillageShopItem> shop_items;
    public List<VillageShopItem> next_shop_items;
    public UserBaseData owner;
}
