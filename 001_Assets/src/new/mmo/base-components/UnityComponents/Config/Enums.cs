/*
 * Gathers shared enums and one constants class for quests, characters, combat motion and effects,
 * localization, guilds, activities, panels and tutorials. Most enums rely on implicit numbering,
 * so a member's value is its position after the last explicit value, and inserting or reordering a
 * member shifts every later value. Error-code enums pin explicit numbers instead. Several enums
 * end with a MAX, UNKNOW or _NUM member whose value equals the count of members before it.
 */
using UnityEngine;

public enum QuestType
{
    MAIN = 0,
    SECONDLY,
    EVERYDAY,
    ADVENTURE,
    UNKNOW,
}

public enum QuestTotalType
{
    TODAYQUEST = 0,
    CURQUEST,
    UNKNOW,
}

/// <summary>
/// Members carry explicit values 501 to 506, so the default value 0, or any other integer outside
/// that span, casts to an unnamed value rather than a member.
/// </summary>
public enum CharJobType
{
    yaren = 501,
    jiaoren = 502,
    xiren = 503,
    liren = 504,
    dieren = 505,
    xiongren = 506,
}

/// <summary>
/// MAX is 4, one past PVE_RECOVERY at 3, which matches the number of real members before it.
/// </summary>
public enum TechnologyType
{
    MONEY_PROMOTION = 0,
    MATURITY_PROMOTION,
    PVP_RECOVERY,
    PVE_RECOVERY,
    MAX
}

public enum EquipPos
{
    HAIR = 0,
    FACE,
    UPBODY,
    DOWNBODY,
    LEFTWEAPON,
    RIGHTWEAPON,
    LEFTSHOULDER,
    RIGHTSHOULDER,
    OTHER1,
    OTHER2,
    OTHER3,
    UNKNOW,
}

public enum MotionType
{
    IDLE,
    FIGHT_IDLE,
    WALK,
    RUN,
    ATTACK,
    HURT,
    DEAD,
    STUN,
    PREPARESKILL,
    Win,
    MAX
}

public enum SkillType
{
    common,
	soilskill,
	waterskill,
	fireskill,
	windskill,
	thunderskill,
	ghostskill,
	hpormpaddskill,
	buffaddskill,
	phyiscskill,
	unknow
}

public enum WeaponType
{
	NOWEAPON,
	SHARPWEAPON,
	BLUNTWEAPON,
	THROWWEAPON
}

public enum AppearanceType
{
    BOY,
    UNCLE,
    NINJIA,
    LADYBOY,
    GIRL,
    LADY,
    KUNNOICHI,
    WOLF,
    SNAKE,
    FROG,
    ANT,
    SAND,
    FOX,
    GHOSTFIRE,
    ZOMBIE,
    SKELETON,
    STONE,
    DEVIL,
    GHOST,
    MONKEY,
    TREE,
    MONST,
    CHICK,
    WEAPON,
    UNKNOW    
}

public enum AttachType
{
    Root,
    Head,
    LeftHand,
    RightHand,
    Waist,
    Base,
    Max,
}

public enum RunType
{
	Game,
	AvatarEditor,
    Other,
}

public enum GDLogicType
{
    GDLT_DEFAULT = 0,
    GDLT_KEEP_FETCH_SINGLE = 1,
}

public enum MotionEvtType
{
    AnimEnd,
    HitPoint,
    SoundEffect,
    GoAnimEfx,
    FadeOut,
    BuffActionUp,
    BuffBeginUp,
    Efx,
    MAX
}

public enum MotionEvtListernerType
{
    Common,
    Fighting,
    Special,
    MAX
}

public enum EfxType
{
    Attach,
    Hunt,
    OneBoxPosMoveList,
    BoxMoveList,
    WorldPosList,
    Max
}

public enum OneBoxPosMoveType
{
    Row,
    Column,
    Monomer,
    World,
}

public enum FlyType
{
    Line,
    Parabola,
}

public enum EDevelopMode
{
    eDM_Develop = 0,
    eDM_Sandbox,
    eDM_Release,
    eDM_Reservered1
}

public enum RaidBossType
{
    NORMAL = 0,
    MULTI,
    UNION
}

public enum RAIDBOSSRANK
{
    RANK_PLAYER = 0,
    RAND_GUID,
    RAND_GUID_MEMBER,
}

public enum E_IOS_VERSION
{
    I_NORMAL = 0,
    I_91,
    I_EDITOR,
}

/// <summary>
/// CN is 0 and EU is 5, so REV_MAX is 6, the count of regions listed.
/// </summary>
public enum E_LOCALIZATION_REV
{
    CN = 0,
    TW,
    KR,
    JP,
    US,
    EU,
    REV_MAX,
}

public enum BuffType
{
    PHYSICAL_ATTACKS,
	SPELL_ATTACKS,
	PHYSICAL_RESISTANCE,
	SPELL_RESISTANCE,
	THE_FIVE_ELEMENTS_ATTACKS_AND_RESITANCE,
    HP_PERSISTENT
}

public enum MoneyTreeState
{
    MTS_NIL,
    MTS_IDE,
    MTS_WATERING
}

/// <summary>
/// Values are explicit and not in numeric order (720033, then 720058, then 720004), so a new code
/// needs its own explicit number; E_ERR_NULL at 0 is also the enum's default value.
/// </summary>
public enum MSG_ERR_CODE
{
    E_ERR_NULL = 0,
    E_ERR_INSUFFICIENT_NCOIN = 720033,
    E_ERR_MAX_EXCEED = 720058,
    E_ERR_CANT_HARVEST_NOW = 720004,
    E_ERR_NO_NEED_CD = 720073,
    E_ERR_INVENTORY_FULL = 720011,
    E_ERR_HARVEST_FULL = 720084,
    E_ERR_QUSET_FULL = 720068,      //任务已满
    E_ERR_UNVAILD_VERSION = 720087, // 不可用版本
    E_ERR_THE_PLAYER_IS_NOT_FOUND = 720043, // 不存在
    E_ERR_HARVEST_STACKFULL = 720109,     //仓库满    
    E_ERR_SEARCH_EVENT_OUT_DATE = 720132,   // 事件已过期
}

/// <summary>
/// Guild codes run from 720170 to 720182 and shop codes from 723041 to 723048, with NULL at 0 as
/// the default. An integer not listed here still casts to this type but matches no member.
/// </summary>
public enum GUILD_NETWORK_ERROR
{
    NULL = 0,
    Can_not_join = 720170,   // /已经加入公会&退出冷却时间未结束),
    Name_has_existed = 720171,   // /公会名称已存在),
    Guild_abnormal = 720172,   // /公会未找到/ 账号有两个公会),
    Guild_invalid = 720173,   // /公会未找到),
    Member_invalid = 720174,   // /帮会成员未找到),
    Member_full = 720175,   // /已满员),
    Apply_not_exist = 720176,   // /申请列表中不存在),
    No_authority = 720177,   // /无权限操作),
    Apply_has_commit = 720178,   // /已提交申请),
    Can_not_create = 720179,   // /未达到创建公会要求),
    Ceo_can_not_quit = 720180,   // /会长不能退出公会),
    Can_not_sign = 720181,   // /已签到),
    Can_not_donate = 720182,    // /贡献度已经满级),
    Find_not_shopitem = 723041, // 商品不存在 
    ShopItem_insufficient = 723042,//商品数量不足 
    Shop_level_Over = 723043,//商品库存达到最大 
    Dot_insufficient = 723044,//绿玉不足 
    Shop_level_insufficient = 723045,//商店等级
    Statue_level_insufficient = 723046,//石松等级不足
    ShopItem_refresh = 723047,// 商品数量不足 
    ShopItem_info_lacking = 723048,// 商品数量不足
}

public enum GuildPosition
{
    Rangers = 0,
    Stranger,
    Member,
    VP,
    Ceo,
}

public enum FadeState
{
    FadeOut,
    FadeIn,
    FadeOver,
}

/// <summary>
/// Every value is a compile-time const, so code that reads one gets the number built in and must be
/// rebuilt to see a change.
/// </summary>
public static class NvCharacterSetting
{
    public const int kTestFightUserId = 155009061;

    /// <summary>
    /// The move, card and select ranges sit back to back, each beginning one after the previous
    /// ends (10020 then 10021, 10040 then 10041). Widening one range would therefore make it
    /// overlap the next unless that range moves too.
    /// </summary>
    public const int moveCharabegin = 10002;
    public const int moveCharaend = 10020;
    public const int cardCharabegin = 10021;
    public const int cardCharaend = 10040;
    public const int selectCharabegin = 10041;
    public const int selectCharaend = 10060;

    public const int defaultCharId = 500001;
    public const int defaultSkillId = 5100010;
}

public enum CamerEfxType
{
    ChangeSceneObjectColor,
    KeepOutSceneObject,
}

public enum CameraEfxOverType
{
    SkillHit,
    TimeOver,
    SkillOver,
    None,
}

public enum ArrangeDirection
{
    horizontal,
    vertical
}

public enum E_SLOT_TYPE
{
    E_EQUIPMENT = 0,
    E_NINJUTSU,
    _E_SLOT_NUM,
}

/// <summary>
/// _EST_NUMBER is 3, counting EST_EQUIP, EST_CRAFT and EST_FUSE.
/// </summary>
public enum EScrollType
{
    EST_EQUIP = 0,
    EST_CRAFT,
    EST_FUSE,
    _EST_NUMBER,
}

public enum E_ENERGY_TYPE
{
    E_PVP = 0,
    E_PVE,
}

public enum E_ACTIVITY_DLG_TYPE
{
    E_NULL = 0,
    E_NOT_OPEN,
    E_OPEN_RANK,
    E_OPEN_INFO,
    E_OPEN_BONUS,
}

public enum E_ACTIVITY_STATUS
{
    E_NOT_START = 0,
    E_IN_PROCESS,
    E_END,
}

public enum E_ACTIVITY_TYPE
{
    E_SCORE = 0,
    E_MATERIAL,
    E_NOSCORE_NORANK,
    E_SCORE_NORANK,
}

/// <summary>
/// An enum member does not convert to int implicitly, so reading this limit takes a cast:
/// (int)GUILD_CONST.ENTER_LEVEL_MIN gives 11.
/// </summary>
public enum GUILD_CONST
{
    ENTER_LEVEL_MIN = 11,// 允许进入公会的等级>=11
}

public enum RankType
{
    LOW = 0,
    MEDIUM,
    HIGH,
    EARTH,
    HEAVEN,
    SHADOW,
    ENDLESS,
    MAX,
}

public enum SIGN_BONUS_ITEM_STATE 
{
	E_HIDE,		// 不显示
	E_ENABLE,	// 可点击
	E_DISABLE,	// 不可点击
}

public enum ScenarioBackgroudType
{
	talktype,
	asidetype,
	max,
}

public enum ScenariogSideType
{
	Left,
	Right,
}

public enum TeamType
{
    unknow = 0,
    myteam,
    otherteam,
    max,
}

public enum PlayerVisableType
{
    Owner = 0,
    OwnerTeam,
    HunterTeam,
    OwnerAndHuntTargets,
    None,
}

public enum fightstate
{
    idle = 0,
    prepare,
	move,
	fight,
	hurt,
	returnhome,
    buffhurt,
    max
}

/// <summary>
/// Numbering starts at 1, so E_HIDE is 1 and E_PROGRESS_TO_HIDE is 4. A field of this type that is
/// never assigned holds 0, which names no member.
/// </summary>
public enum E_PANEL_STATE
{
    E_HIDE = 1,
    E_PROGRESS_TO_SHOW,
    E_SHOW,
    E_PROGRESS_TO_HIDE
}

public enum TeamTabType
{
    RECURIT = 0,
    FORM_NINJA,
    FORM_PET,
    NINJA_LINEAGE,
    NINJA_RETRAIN,
    NINJA_EVOLUTION,
    PET_STRENGTHEN,
    PET_ADVANCE,
    MAX,
}

/// <summary>
/// STEP_0_NULL is 0 and STEP_10_TREASURE is 10, so the numbered steps match their values. The
/// unnamed-number steps that follow take 11 through 16, and _STEP_NUM is 17.
/// </summary>
public enum E_TUTORIAL_STEP
{
    STEP_0_NULL = 0,
    STEP_1_MISSION, 
    STEP_2_BUILDING, 
    STEP_3_EQUIP, 
    STEP_4_FORMING, 
    STEP_5_CRAFT, 
    STEP_6_LINEAGE, 
    STEP_7_FIGHT, 
    STEP_8_PATROL, 
    STEP_9_DAILYMISSION, 
    STEP_10_TREASURE, 
    STEP_PREVENTHELP, 
    STEP_KILLCAPTAIN, 
    STEP_ARENA,
    STEP_STRENGTHEQUIPMENT, 
    STEP_ANIMAL,
    STEP_APPLY_TASK,
    _STEP_NUM
}

/// <summary>
/// Numbering runs on through every group without restarting, so the number inside a name is not its
/// value: STEP_1_11_ENSURE_SELECT is 11 and STEP_2_1_SELECT_ITEM is 12. Adding a sub-step anywhere
/// shifts all later values.
/// </summary>
public enum E_TUTORIAL_SUB_STEP
{
    STEP_1_0_SUMMARY = 0,
    STEP_1_1_TO_MAINHOUSE,
    STEP_1_2_SELECT_ITEM, 
    STEP_1_3_ENSURE_SELECT,
    STEP_1_4_CLOSE_DLG,
    STEP_1_5_TO_MISSION,
    STEP_1_6_TO_FIGHT,
    STEP_1_7_TO_BATTLE_STAGE,
    STEP_1_8_CLOSE_DLG,
    STEP_1_9_SUBMIT_MISSION,
    STEP_1_10_SELECT_ITEM,
    STEP_1_11_ENSURE_SELECT,

    STEP_2_1_SELECT_ITEM, 
    STEP_2_2_ENSURE_SELECT,
    STEP_2_3_CLOSE_DLG,
    STEP_2_4_BUILD_MINE,
    STEP_2_5_ENSURE_BUILD,
    STEP_2_6_CLICK_BUILD,
    STEP_2_7_ACCE_BUILD,
    STEP_2_8_TAKE_MONEY,
    STEP_2_9_GATHER_BUILD,
    STEP_2_10_TO_ITEM_SCENE,
    STEP_2_E_11_TO_MAINHOUSE,

    STEP_3_1_TO_EQUIP,
    STEP_3_2_EQUIP_SUMMARY,
    STEP_3_3_EQUIP_GUIDE,

    STEP_4_1_TO_BAR,
    STEP_4_2_RECRUIT_NOR_SUMMARY,
    STEP_4_3_TO_FIND_PLAYER,
    STEP_4_4_FORMING_PLAYER,
    STEP_4_5_ON_TEAM,
    STEP_4_6_TO_BAR,
    STEP_4_7_TO_FIND_PLAYER,
    STEP_4_8_RECRUIT_INFO_SUMMARY,
    STEP_4_9_FORMING_PLAYER,
    STEP_4_10_E_TO_BAR,
    STEP_4_11_E_TO_BAR,

    STEP_5_1_TO_CRAFT,
    STEP_5_2_TO_ENCHANT,
    STEP_5_3_COMPOUND_SUMMARY,
    STEP_5_4_USE_SCROLL,
    STEP_5_5_TO_CRAFT,
    STEP_5_6_CRAFT_SUMMARY,
    STEP_5_7_CRAFT_GUIDE,
    STEP_5_8_TO_CRAFT,
    STEP_5_9_UPGRADE_CRAFT,
    STEP_5_10_TO_UPGRADE,
    STEP_5_E_11_TO_CRAFT,
    STEP_5_12_CLOSE_UI,
    STEP_5_13_CLICK_TASK,
    STEP_5_14_DO_TASK,
    STEP_5_15_GO_TASK,
    STEP_5_16_APPLY_TASK,
    STEP_5_17_OBTAIN_BUNUS,

    STEP_6_1_TO_BAR,
    STEP_6_2_TO_FIND_PLAYER,
    STEP_6_3_LINEAGE_PLAYER,
    STEP_6_4_LINEAGE_SUMMARY,
    STEP_6_5_MOVE_RECEIVER,
    STEP_6_6_MOVE_LINEAGER,
    STEP_6_7_E_TO_BAR,
    STEP_6_8_LINEAGE_OK,

    STEP_7_1_TO_ARENA,
    STEP_7_2_SELECT_OPPONENT,
    /// <summary>
    /// This member shares the 7_2 prefix with the one above, but as a separate member it takes the
    /// next value.
    /// </summary>
    STEP_7_2_TO_APPLY_FRIEND,
    STEP_7_3_CLOSE_DLG,
    STEP_7_3_TO_MENU,
    STEP_7_4_TO_FRIEND_LIST,
    STEP_7_5_SHOW_FRIEND,

    STEP_8_1_TO_WORLD,
    STEP_8_2_TO_STATE,
    STEP_8_3_TO_PATROL,
    STEP_8_4_TO_START,
    STEP_8_5_TO_CLOSE,

    STEP_9_1_TO_MISSION,
    STEP_9_2_TO_DAILY,

    STEP_10_1_TO_CHALLENGE,
    STEP_10_2_TO_TREASURE,

    STEP_11_1_CLICK_EQUIPMENT,
    STEP_11_2_CLICK_ONE,
    STEP_11_3_CLICK_STRENGTHEN,
    STEP_11_4_CLICK_OK,
    STEP_11_5_CLOSE_STR,

    STEP_12_1_CLICK_TEAM,
    STEP_12_2_CLICK_MANAGE,
    STEP_12_3_CLICK_ANIMAL,
    STEP_12_4_ON_TEAM,

    STEP_13_1_CLICK_ARENA,
    STEP_13_2_TAB_ARENA,
    /// <summary>
    /// This sentinel comes out at 89, the total count of sub-steps listed above it.
    /// </summary>
    _STEP_NUM
}
