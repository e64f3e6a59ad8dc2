/*
 * Payloads for world-server selection and login. They cover a production check with a download
 * URL, and auth and session replies that add nothing to MsgBase. They also cover a world list
 * keyed by string, a player login that returns a session id and owner record, a player list, and a
 * list of region ids.
 */
using System;
using System.Collections.Generic;
using NvLitJson;
using UnityEngine;

public class MsgWorldProdChk : MsgBase
{
    public int goto_test_prod;
    public string download_url;
}

public class MsgWorldAuth : MsgBase
{
}

public class MsgWorldSession : MsgBase
{
}

public class WorldServerStatus
{
    /// <summary>
    /// status and open_flag are stored as ints, and these enums name their values. Counting from
    /// NONE = 0, a status of 4 is E_STATUS_MAINTAIN.
    /// </summary>
    public enum EServerStatus { E_STATUS_NONE = 0, E_STATUS_NEW, E_STATUS_RECOMMEND, E_STATUS_NORMAL, E_STATUS_MAINTAIN, E_STATUS_CROWD }
    public enum EFlag { E_FLAG_NO = 0, E_FLAG_YES = 1, E_FLAG_NEW = 2 }	// open_flag: 0 closed (maintenance), 1 open, 2 new

    public int status;
    public int open_flag;
    public string name;
    public int id;
    public string description;
    public int display_weight;
    public int isPLayerIn;/*0:no player 1:has players*/

    /// <summary>
    /// Copies every field one by one. All fields are ints or strings, so the copy shares nothing
    /// mutable with its source.
    /// </summary>
    public WorldServerStatus Clone()
    {
        return new WorldServerStatus()
        {
                status= this.status,
                open_flag= this.open_flag,
                name= this.name,
                id= this.id,
                description= this.description,
                display_weight= this.display_weight,
                isPLayerIn = this.isPLayerIn
        };
    }
}

public class UserPlayerInfo
{
    public int world_id;
    public int status;
    public int player_id;
    public int user_id;
}

public class MsgWorldList : MsgBase
{
    public Dictionary<string, WorldServerStatus> world_list;
}

public class MsgWorldPlayerLogin : MsgBase
{
    public String player_session_id;
    public UserBaseData owner;
}

public class MsgPlayerList : MsgBase
{
    public List<PlayerInfo> player_list;
}

public class PlayerInfo
{
    public string nickname;
    public int lv;
    public int chara_id;
    public int player_id;
    public int school;
}

public class MsgWorldMap : MsgBase
{
    public List<int> region_ids;
}
