/*
 * Data shapes for the hunt-ground replies. MsgUnionHuntGround carries the enemy list, the ground
 * info, the current and next buff, and timing values. MsgUnionHuntGroundRefresh carries only the
 * enemy list and the ground info. MsgUnionHuntBattle carries a battle result and a reward. Fields
 * are public and named like the JSON keys they receive.
 */
using System;
using System.Collections.Generic;
using NvLitJson;
using UnityEngine;

public class MsgHuntEnemyInfo
{
    public int enemy_id;               // 狩猟場の敵ID
    public int mod_date;               // 狩猟場の敵データの最終更新時刻
    public int last_battle;            // 最後に攻撃した時刻
    public int flush_time;             // 敵のダミートラッパー（OFF時で参照）
    public int player_id;              // プレイヤーID（ONの時で参照）
    public int phye_id;                // フィジカルモデルID
    public int battle_cd;              // バトルのCD時間

    /// <summary>
    /// Unlike the int fields, this is a DateTime property, and nothing in these classes sets it.
    /// </summary>
    public DateTime cdTime { get; set; }
}

public class MsgHuntGroundInfo
{
    /// <summary>
    /// The five enemy slots are held as separate fields rather than as a list.
    /// </summary>
    public int enemy1;
    public int enemy2;
    public int enemy3;
    public int enemy4;
    public int enemy5;
    public int buff_id;
    public int guild_id;
    public int rare_rate;
    public int hy_exp_rare;
    public int full_reward;
    public int exp_require;
    public int yard_dot;
    public int hy_res_id;
    public int hy_lv;
    public int rare_enemy;
    public int hy_exp_normal;
    public int hy_exp;
    public int guild_lv;
}

public class MsgHuntgroundBuff
{
    /// <summary>
    /// Each stat appears both as a flat value and as a _rate variant, such as str and str_rate or
    /// hp and hp_rate.
    /// </summary>
    public int spr_rate;
    public int buff_id;
    public int fire_rate;
    public int dex_rate;
    public int thunder_rate;
    public int mp;
    public int buff_lv;
    public int res;
    public int wiz;
    public int earth;
    public int wiz_rate;
    public int fire;
    public int def;
    public int earth_rate;
    public int mp_rate;
    public int hp_rate;
    public int hp;
    public int str;
    public int spr;
    public int str_rate;
    public int water_rate;
    public int air_rate;
    public int dex;
    public int water;
    public int air;
    public int thunder;
    public int res_rate;
    public int def_rate;
}

public class MsgUnionHuntGround : MsgBase
{
    public List<MsgHuntEnemyInfo> hy_enemy_list;
    public MsgHuntGroundInfo hy_info;
    public MsgHuntgroundBuff buff_info;
    public MsgHuntgroundBuff next_buff_info;
    /// <summary>
    /// These two timing values are doubles, while the other time fields in these classes are ints.
    /// </summary>
    public double next_flush;
    public double system_time;
    public int is_max_lv;
    
    /// <summary>
    /// Turns the integer flag into a bool: 0 gives false, and any other value, such as 1, gives
    /// true.
    /// </summary>
    public bool IsMaxLv { get { return is_max_lv != 0; } }
}

public class MsgUnionHuntGroundRefresh : MsgBase
{
    public List<MsgHuntEnemyInfo> hy_enemy_list;
    public MsgHuntGroundInfo hy_info;
}

public class MsgUnionHuntBattle : MsgBase
{
    public DungeonBattleBase hy_battle;
    public RewardBase reward;
    public int finish;       /* 残エネミー数 */
}
