/*
 * Reply payloads for guild donation, guild management data and guild level-up. Each extends
 * MsgGuildBase with public fields that the JSON mapper fills by matching their names.
 */
using System.Collections.Generic;
using NvLitJson;
using UnityEngine;

public class MsgGuildDonate : MsgGuildBase
{
    public int guild_exp;
    public int contribution;
    public UserBaseData owner;
}

public class MsgGuildManageData : MsgGuildBase
{
    public int current_time;
    public int guild_max_lv;
    public int forbidden;
    public Guild_Info guild_info;
    public List<Guild_ApplyMember> apply_list;
}

public class MsgGuildLevelUp : MsgGuildBase
{
    public int status;  // 0- can level up 1- gold not enough else others
    public int lv;
    public int old_lv;
    public int exp;
    public int max_exp;
}
