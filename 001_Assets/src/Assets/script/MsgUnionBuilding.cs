/*
 * Union building reply. MsgUnionBuildingData extends MsgBase with a resource_info block of four
 * int counters and a guild_info block of guild attributes. All fields are public and named after
 * the JSON keys they receive.
 */
using NvLitJson;
using UnityEngine;

public class MsgUnionBuildingData : MsgBase
{
    public MsgResourceInfo resource_info;
    public MsgGuildInfo guild_info;
}

public class MsgResourceInfo
{
    public int shop = 0;
    public int hunteryard = 0;
    public int statue = 0;
    public int science_museum = 0;
}

public class MsgGuildInfo
{
    /// <summary>
    /// Numeric ids come paired with display strings, such as ceo with ceo_nick and creator_id with
    /// creator_nick.
    /// </summary>
    public int ceo;
    
    public string ceo_nick;
    
    public int creator_id;
    
    public string creator_nick;
    
    public int current_member;
    
    public int exp;
    
    public int flg;
    
    public int guild_id;
    
    public int guild_lv;
    
    public string guild_name;
    
    public int hy_exp;
    
    public int hy_lv;
    
    public string in_message;
    
    public int max_exp;
    
    public int max_member;
    
    public string out_message;
    
    public int reg_date;
    
    public int shop_lv;
    
    public int sm_lv;
    
    public int statue_exp;
    
    public int statue_lv;
    
    public int status;

    public int yard_dot;
}
