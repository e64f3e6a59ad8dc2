/*
 * Declares plain data holders with public fields and no logic apart from two Clone methods. Most
 * are message classes deriving from MsgBase (one derives from MsgError). They carry nested records
 * for buildings, characters, pets, gifts, raid bosses, dungeons, shop items and guilds, as single
 * fields, lists or string-keyed dictionaries. No state is shared and no call order is required;
 * each object simply holds whatever is assigned to it. Some collections are created at
 * declaration, while every other reference field starts null and must be checked before use.
 */
using System.Collections.Generic;
using IxdalorUnity;
using IxdalorUnity.IxdalorResponse;

/// <summary>
/// Flat set of cost and limit values. All are ints except six doubles: the three mcoin_extend_rate
/// fields and gold_training, gold_training_pet and gold_retrain. MsgGetBldgList carries one as
/// const_value.
/// </summary>
public class CostConst
{
	public int mcoin_hire;
	public int daily_challenge;
	public int mcoin_energy_pvp;
    public int max_energy_pve;
    public int recover_mcoin_energy_pvp;
    public int mcoin_cd_clear_factor_mine;
    public int recover_time_energy_pvp;
    public int max_energy_pvp;
    public int recover_interval_pve;
    public int mcoin_cd_clear_factor_farm;
    public int mcoin_energy_pve;
    public int maturity_hire;
    public int recover_interval_pvp;
    public double mcoin_extend_rate_craft;
    public int daily_buy_energy_pve;
    public int daily_buy_energy_pvp;
    public int recover_time_energy_pve;
    public double gold_training;
    public double gold_training_pet;
    public double gold_retrain;
    public double mcoin_extend_rate_equip;
    public double mcoin_extend_rate_chara;
    public int challenge_cost_energy_pvp;
    public int daily_farm_harvest;
    public int daily_mine_harvest;
    public int daily_quest_num;
    public int daily_spring_harvest;
    public int mcoin_change_daily_quest;
    public int battle_cost_energy_pvp;
    public int daily_quest_start_level;
    public int max_hero_id;
    public int storage_ninja_page;
    public int storage_pet_page;
    public int mcoin_skip_battle;
    public int mcoin_continue;
    public int pvp_energy_normal;
    public int pvp_energy_strengthen;
	public int boss_list_max;
    public int mcoin_cd_clear_factor_spring;
    public int recover_mcoin_energy_pve;
    
    /// <summary>
    /// Builds a new instance and copies all 40 fields one by one. Every field is an int or a
    /// double, so the copy shares nothing with the source and edits to either leave the other
    /// unchanged. A field added to the class must also be added here, or clones will hold its
    /// default of 0 or 0.0.
    /// </summary>
    public CostConst Clone()
    {
        return new CostConst
        {
            mcoin_hire = this.mcoin_hire,
            daily_challenge = this.daily_challenge,
            mcoin_energy_pvp = this.mcoin_energy_pvp,
            max_energy_pve = this.max_energy_pve,
            recover_mcoin_energy_pvp = this.recover_mcoin_energy_pvp,
            mcoin_cd_clear_factor_mine = this.mcoin_cd_clear_factor_mine,
            recover_time_energy_pvp = this.recover_time_energy_pvp,
            max_energy_pvp = this.max_energy_pvp,
            recover_interval_pve = this.recover_interval_pve,
            mcoin_cd_clear_factor_farm = this.mcoin_cd_clear_factor_farm,
            mcoin_energy_pve = this.mcoin_energy_pve,
            maturity_hire = this.maturity_hire,
            recover_interval_pvp = this.recover_interval_pvp,
            mcoin_extend_rate_craft = this.mcoin_extend_rate_craft,
            daily_buy_energy_pve = this.daily_buy_energy_pve,
            daily_buy_energy_pvp = this.daily_buy_energy_pvp,
            recover_time_energy_pve = this.recover_time_energy_pve,
            gold_training = this.gold_training,
            gold_retrain = this.gold_retrain,
            gold_training_pet = this.gold_training_pet,
            mcoin_extend_rate_equip = this.mcoin_extend_rate_equip,
            mcoin_extend_rate_chara = this.mcoin_extend_rate_chara,
            challenge_cost_energy_pvp = this.challenge_cost_energy_pvp,
            daily_farm_harvest = this.daily_farm_harvest,
            daily_mine_harvest = this.daily_mine_harvest,
            daily_quest_num = this.daily_quest_num,
            daily_spring_harvest = this.daily_spring_harvest,
            mcoin_change_daily_quest = this.mcoin_change_daily_quest,
            battle_cost_energy_pvp = this.battle_cost_energy_pvp,
            daily_quest_start_level = this.daily_quest_start_level,
            max_hero_id = this.max_hero_id,
            storage_ninja_page = this.storage_ninja_page,
            storage_pet_page = this.storage_pet_page,
            mcoin_skip_battle = this.mcoin_skip_battle,
            mcoin_continue = this.mcoin_continue,
            pvp_energy_normal = this.pvp_energy_normal,
            pvp_energy_strengthen = this.pvp_energy_strengthen,
            boss_list_max = this.boss_list_max,
            mcoin_cd_clear_factor_spring = this.mcoin_cd_clear_factor_spring,
            recover_mcoin_energy_pve = this.recover_mcoin_energy_pve,
        };
    }
}
/// <summary>
/// bldg_id is a uint here, while BldgCondition.BuildingCondObj and MsgGetBldgRequirements declare
/// bldg_id as int, so comparing them needs an explicit cast.
/// </summary>
public class BuildingInfo
{
    public int bldg_lv;
    public int material2_id;
    public int status;
    public uint bldg_id;
    public int max_num;
    public int maturity;
    public int harvest_cd;
    public int reward_id;
    public int sell_price;
    public int is_removable;
    public int player_id;
    public int amount2;
    public int req_bldg_lv;
    public int sell_maturity;
    public int mod_date;
    public int location;
    public int last_harvest;
    public int amount1;
    public int req_bldg_id;
    public int reg_date;
    public int price;
    public int req_lv;
    public int material1_id;
}

/// <summary>
/// Only avail_quest_list and current_quest_list start as empty lists. dialog, building_list, both
/// notice lists, daily_activity, owner and const_value stay null until assigned, so readers must
/// null-check them.
/// </summary>
public class MsgGetBldgList: MsgBase
{
	public List<MsgQuestItem> avail_quest_list = new List<MsgQuestItem>();
    public List<MsgMyQuestItem> current_quest_list = new List<MsgMyQuestItem>();
    public DailyQuestItemDesc daily_activity;
    public List<MsgItem> dialog;
    public List<BuildingInfo> building_list;
    public List<NoticeData> system_notice;
    public List<NoticeData> player_notice;
    public int friend_request_num;
    public UserBaseData owner;
    public int exp;
    public int max_exp;
    public int min_exp;
    public int rank;
    public int time_stamp;
    /// <summary>
    /// CostConst.Clone gives a copy that later changes to this message's const_value cannot affect.
    /// </summary>
    public CostConst const_value;
    public int main_quest_id;
    public int event_num;
    public int first_login;
    public int chara_id;
    public int raidboss;
	public int guild_id;
	public int new_message;
}
/// <summary>
/// Holds scalar thresholds plus two lists: buildings required at a given level (req_bList) and
/// materials with amounts (req_mList). Neither list is created here, so both are null until
/// assigned.
/// </summary>
public class BldgCondition
{
    public int price;
    public int maturity;
    public int req_lv;
    public int max_num;
    public List<BuildingCondObj> req_bList;
    public List<MaterialCondObj> req_mList;
    public class MaterialCondObj
    {
        public int material_id;
        public int amount;
    }
    public class BuildingCondObj
    {
        public int bldg_lv;
        public int bldg_id;
    }
}
public class MsgGetBldgRequirements: MsgBase
{
	public int bldg_id;
    //建造,升级条件
    public BldgCondition cond;
}
/// <summary>
/// Has the same stat names as CharaData (base stats, elements, level, exp bounds, point caps) but
/// no ownership, star or date fields. CharaData.training and the training and retrain messages hold
/// it.
/// </summary>
public class TrainingData
{
    public int str;
    public int hp;
    public int spr;
    public int mp;
    public int water;
    public int res;
    public int wiz;
    public int earth;
    public int def;
    public int dex;
    public int fire;
    public int air;
    public int thunder;
    public int chara_id;
    public int chara_lv;
    public int max_exp;
    public int min_exp;
    public int school;
    public int single_max_pts;
    public int rank;
    public int total_max_pts;
}

/// <summary>
/// training nests a TrainingData and owner a UserBaseData; both references stay null until set.
/// </summary>
public class CharaData
{
    public int chara_id;
    public int chara_lv;
    public int star;
    public int star_exp;
    public int star_exp_max;
    public int mp;
    public int res;
    public int wiz;
    public int def;
    public int school;
    public int hp;
    public int str;
    public int dex;
    public int reg_date;
    public int rank;
    public int position;
    public int flg;
    public int max_exp;
    public int earth;
    public int fire;
    public int min_exp;
    public int exp;
    public int spr;
    public int water;
    public int single_max_pts;
    public int air;
    public int total_max_pts;
    public int thunder;
    public int status;
    public TrainingData training;
    public int player_id;
    public int mod_date;
    public int pts;
    public UserBaseData owner;
}
/// <summary>
/// Uses CharaData's stat names under pet_id and pet_lv. It has no spr, no star fields, no nested
/// training and no mod_date, so code that handles charas and pets alike cannot read those here.
/// </summary>
public class PetData
{
    public int pet_id;
    public int pet_lv;
    public int player_id;
    public int mp;
    public int hp;
    public int school;
    public int rank;
    public int exp;
    public int max_exp;
    public int min_exp;
    public int flg;
    public int status;
    public int position;
    public int res;
    public int wiz;
	public int earth;
	public int def;
	public int fire;
	public int str;	
	public int dex;
	public int water;
	public int air;
	public int thunder;
	public int reg_date;
	public int pts;
	public int single_max_pts;
	public int total_max_pts;
	public UserBaseData owner;
}
public class MsgGetRandomChara : MsgBase
{
	public CharaData chara;
	public UserBaseData owner;
}
/// <summary>
/// Carries both a chara_list and a pet_list. Neither is initialized, so either can be null when the
/// other is filled.
/// </summary>
public class MsgGetRandomList: MsgBase
{
    public List<CharaData> chara_list;
    public List<PetData> pet_list;
    public UserBaseData owner;
    public RewardBase reward;
    public SearchButtonData next_chara_hire_param;
}
public class MsgGetRandomPet : MsgBase
{
    public PetData pet;
    public UserBaseData owner;
}

/// <summary>
/// Extends ItemAtom with an owner reference. MsgGetReward, MsgGetRewardMulti and MsgGetGift hold it
/// as their item field.
/// </summary>
public class ItemInfo : ItemAtom
{
    public UserBaseData owner;
}
public class MsgGetReward : MsgBase
{	
	public RewardBase reward;
	public ItemInfo item;
}

/// <summary>
/// Has the same reward and item fields as MsgGetReward plus use_num. It is declared separately
/// rather than inherited, so it cannot be passed where a MsgGetReward is expected.
/// </summary>
public class MsgGetRewardMulti : MsgBase
{
	public int use_num;
	public RewardBase reward;
	public ItemInfo item;
}

public class DailyRewardBase
{
	public int status;
	public int reg_date;
	public int drop_id;
	public int player_id;
	public int expire;
}
/// <summary>
/// Display form of DailyRewardBase. It keeps expire, drop_id and reg_date, drops status and
/// player_id, and adds two icon strings that stay null until set.
/// </summary>
public class DailyRewardDisplayData
{
    public string iconName;
    public string iconImgName;
    public int expire;
    public int drop_id;
    public int reg_date;
}
public class EventRewardBase
{
    public int event_id;
    public int reg_date;
    public int status;
    public int drop_id;
    public int expire;
}
/// <summary>
/// Display form of EventRewardBase. It keeps event_id, expire, drop_id and reg_date, drops status,
/// and adds two icon strings that start null.
/// </summary>
public class EventRewardDisplayData
{
    public string iconName;
    public string iconImgName;
    public int expire;
    public int drop_id;
    public int event_id;
    public int reg_date;
}
public class MsgRewardList : MsgBase
{
    public List<DailyRewardBase> daily_reward;
    public List<EventRewardBase> event_reward;
    public int gift_num;
    public int daily_reward_num;
    public int event_reward_num;
}

/// <summary>
/// Adds per-player fields (amount, status, dates, player_id) to the GiftRewardBase fields it
/// inherits.
/// </summary>
public class GiftReward : GiftRewardBase
{
    public int mod_date;
    public int status;
    public int amount;
    public int reg_date;
    public int player_id;
}
public class GiftRewardBase
{
    public int fetch_cd;
    public int gift_id;
    public int end_date;
    public int is_repeatable;
    public int start_date;
    public int stack_max;
    public int gift_type;
    public int logic_id;
    public int group_id;
};
/// <summary>
/// Repeats every field of GiftReward and GiftRewardBase flat, plus two bools and three strings. It
/// shares no base with them, so filling it from a GiftReward is a field-by-field copy.
/// </summary>
public class GiftRewardDisplayData
{
    public bool is_fetched;
    public bool enable_fetch;
	public string iconName;
	public string iconImgName;
    public string giftdes;
    public int fetch_cd;
    public int mod_date;
    public int status;
    public int stack_max;
    public int gift_type;
    public int gift_id;
    public int amount;
    public int reg_date;
    public int end_date;
    public int player_id;
    public int is_repeatable;
    public int start_date;
    public int logic_id;
    public int group_id;
};
/// <summary>
/// gift_num is a string, unlike the int counts elsewhere here, so numeric use needs parsing.
/// </summary>
public class InviteGiftData : GiftRewardDisplayData
{
    public string gift_num;
}
/// <summary>
/// gift_master is keyed by string, so looking up an int gift_id from gift_list or fetched_gift
/// needs the id's string form.
/// </summary>
public class MsgGiftList : MsgBase
{
    public List<GiftReward> gift_list;
    public Dictionary<string, GiftRewardBase> gift_master;
    public List<int> fetched_gift;
}
/// <summary>
/// Flat gift record that repeats the GiftRewardDisplayData numeric fields and adds owner and flg;
/// it is not derived from any gift class.
/// </summary>
public class GiftInfo
{
    public UserBaseData owner;
    public int fetch_cd;
    public int mod_date;
    public int status;
    public int stack_max;
    public int gift_type;
    public int gift_id;
    public int amount;
	public int reg_date;
	public int end_date;
	public int player_id;
	public int is_repeatable;
	public int start_date;
    public int flg;
}

public class MsgGetGift: MsgBase
{
    public GiftInfo gift;
    public ItemInfo item;
}

// 招待ギフト

public class RewardGiftBase
{
    public int gift_id;
}

/// <summary>
/// reward_hash is a string-keyed dictionary that is not initialized here, so it is null until
/// assigned.
/// </summary>
public class InviteRewardBase
{
    public RewardGiftBase reward_interval_gift;
    public RewardGiftBase been_invite_reward;
    public int reward_interval_num;
    public Dictionary<string, RewardGiftBase> reward_hash;
}


public class ShareInfoData
{
    public string ios91;
    public string android;
    public string ios;
}

public class PlayerInviteInfo
{
    public int invite_num;
    public int mod_date;
    public int reg_date;
    public int player_id;
    public string invite_code;
}
/// <summary>
/// Combines reward settings, the player's own invite record and share strings. All three reference
/// fields start null.
/// </summary>
public class MsgInviteInfo : MsgBase
{
    public InviteRewardBase reward_info;
    public PlayerInviteInfo player_invite_info;
    public ShareInfoData share_info;
    public int been_invited;
    public int system_time;
}

//コード入力
public class MsgEnterInviteCode : MsgBase
{
    public string invite_player_nickname;
}

// 招待コード受信報酬受取
public class MsgCodeGift : MsgBase
{
    public RewardItemBase item;
}
// 収穫CD
public class MsgHarvestCoolDown : MsgBase
{
    public int mcoin;   //所有マコイン
    public BuildingData building;   //建物状態
}

// help 信息
public class MsgHelpInfo : MsgBase
{
    public string base_url;
    /// <summary>
    /// Created empty at declaration, so it is never null unless something assigns null to it.
    /// </summary>
    public Dictionary<string, MsgHelpCell> list = new Dictionary<string, MsgHelpCell>();
}

public class MsgHelpCell
{
    public int category_id;
    /// <summary>
    /// Starts as an empty list, so iterating it is valid even when nothing is added.
    /// </summary>
    public List<int> detail = new List<int>();
}

// 忍者hire
public class MsgHireChara : MsgBase
{
    public UserBaseData player;
    public CharaData chara;
}

// 换钱树亲友水
public class FriendWaterData : FriendBase
{
    /// <summary>
    /// Adds only can_water, an int, to the FriendBase fields it inherits.
    /// </summary>
    public int can_water;
}

public class MsgInitMoneyTree : MsgBase
{
    public int exchange_num;
    public int remained_water_num;
    public int watered_num;
    public int mcoin;
    public int description_id;
    public int free_shake_num;
    /// <summary>
    /// Created empty at declaration, unlike most lists in these messages.
    /// </summary>
    public List<FriendWaterData> friend_list = new List<FriendWaterData>();
}

/// <summary>
/// Inherits reward and item from MsgGetReward and adds mcoin_next, so it can be handled anywhere a
/// MsgGetReward is accepted.
/// </summary>
public class MsgShakeMoneyTree : MsgGetReward
{
    public int mcoin_next;
}


// notice
public class NoticeData
{
    public int priority;
    public int notice_type;
    public int ignore_newuser;
    public int player_id;
    public string title;
    public string message;
    public int broadcast_num;
}
public class MsgNoticeFetch : MsgBase
{
    public List<NoticeData> system_notice;
    public List<NoticeData> player_notice;    
}

public class  MsgPetAdvance:MsgBase
{    
	public PetData pet;    
}




public class DialogList
{
    public string title;
    public string message;
}


public class MsgNinjaEvolution : MsgBase
{
    public CharaData chara;
}



/// <summary>
/// Flat quest record with three target slots and three item slots, each spread over separate id,
/// amount (and for targets, num) fields rather than arrays. Code over all slots must name each one.
/// quest_type is a plain int matched against the nested QuestType enum.
/// </summary>
public class MsgQuestItemBase
{
	public int item2_amount;
	public int item2_id;
	public int target3_id;
	public int target2_amount;
	public int maturity;
	public int quest_rank;
	public int gold;
	public int target2_id;
	public int target1_num;
	public int item1_amount;
	public int item1_id;
	public int exp;
	public int item3_amount;
	public int target1_amount;
	public int target3_amount;
	public int item3_id;
	public int target2_num;
    public int relate_id;
    public int target1_id;
    public int target3_num;
	public int mcoin;
    public int quest_type;
    public int quest_id;
    public int relate_dungeon_id;

	/// <summary>
	/// Only MAIN has an explicit value; the others count up from it, giving SECONDLY=1, EVERYDAY=2,
	/// ADVENTURE=3 and UNKNOW=4. For example, a quest_type of 2 cast to QuestType yields EVERYDAY.
	/// Inserting or reordering members would shift these numbers.
	/// </summary>
	public enum QuestType
    {
        MAIN = 0,
        SECONDLY,
        EVERYDAY,   //第三种任务显示为特殊任务
        ADVENTURE,
        UNKNOW
    }
}

/// <summary>
/// Adds level, school, quest and achievement requirement fields to the MsgQuestItemBase fields.
/// </summary>
public class MsgQuestItem:MsgQuestItemBase
{
	public int req_quest_id;
	public int req_achieve_lv;
	public int req_school;
	public int req_lv_min;
	public int req_lv_max;
	public int req_achieve_id;
}

public class DailyQuestItemDesc
{
	public int quest_num;
}

/// <summary>
/// Has the same shape as MsgAvailQuestList. Both start with an empty quest_list, but they are
/// unrelated types.
/// </summary>
public class MsgQuestAllList: MsgBase
{	
	public List<MsgQuestItem> quest_list = new List<MsgQuestItem>();
}

public class MsgAvailQuestList : MsgBase
{
    public List<MsgQuestItem> quest_list = new List<MsgQuestItem>();
}

//boss流程
public class MsgRaidBossArea:MsgBase
{
	public int trigger_progress;
	public int trigger_cost_pve;
	public int remain_normal_rb_num;	
}

//随机播放的cell
public class MsgRaidBossCaseInfo
{
	public int case_rate_acc;
	public int event_id;
	public int case_type;
	public int case_rate;
}

//秘密商品
public class SecretItemInfo
{
	public int present_price;
	public int original_price;
	public int event_id;
	public int item_id;
}

/// <summary>
/// One message holds fields for every kind of outcome: case rewards, a met friend, a pvp target, a
/// secret item and a boss. Reference fields such as boss, meet_friend, pvp_tgt, secret_item and the
/// reward fields are null unless set, so each must be checked before use.
/// </summary>
public class MsgTrigRaidBoss:MsgBase
{
	public int remain_normal_rb_num;	//本日剩余的普通遭遇boss次数
	

	public int progress_coeff;
	public int progress_after;
	public int case_type;		//下一个遭遇的情况
	public RewardBase case_reward_0;
	public RewardBase case_reward_1;	


	//打招呼
	public UserBaseData meet_friend;
	public UserBaseData pvp_tgt;	//对战对象
	public int greet_desc_id;
	public SecretItemInfo secret_item;

	public BossDetail boss;
	public int pvp_energy_normal;
	public int pvp_energy_strengthen;
	public int strengthen_percent;
	public int random_pvp_energy;
	public int win_reward;
	public int lose_punish;

	public int chara_id;
	public RewardBase progress_reward;


	public string checksum;
	public int system_time;
}

public class MsgTrigRaidBossFriendGreet:MsgBase
{
	public RewardBase greet_reward;		//打招呼的报酬
}

/// <summary>
/// Boss record held as values in the string-keyed MsgRaidBossList.boss_list.
/// </summary>
public class RaidBossBase
{
	public int hurt_acc;
	public int expire_date;
	public int beat_flag;
	public int player_id;
	public int second_damage;
	public int mvp_damage;
	public int requestor_id;
	public int instance_id;
	public int mod_date;
	public int boss_id;
	public int boss_lv;
	public int beat_player_id;	//最后一击攻击的人
	public int meet_player_id;
	public int mvp_player_id;
	public int second_player_id;
	public int meet_date;
	public int beat_date;
	public int confirm_flag;
	public int remain_hp;
	public int origin_hp;
	public int update_date;
	public int boss_type;
	public int boss_status;
	public int request_date;
	public int chara_id;
}

public class MsgRaidBossList:MsgBase
{
	public int system_time;
	/// <summary>
	/// Starts empty and is keyed by string, so int ids must be converted before lookup.
	/// </summary>
	public Dictionary<string,RaidBossBase> boss_list = new Dictionary<string, RaidBossBase>();
}


public class BossHurtInfo
{
	public int instance_id;
	public int hurt_acc;
	public int player_id;
}

/// <summary>
/// Has every field of RaidBossBase except beat_flag. It is not related to RaidBossBase by
/// inheritance, so converting between them is a field-by-field copy.
/// </summary>
public class BossDetail
{
	public int hurt_acc;
	public int expire_date;
	public int player_id;
	public int second_damage;
	public int mvp_damage;
	public int requestor_id;
	public int instance_id;
	public int mod_date;
	public int boss_id;
	public int boss_lv;
	public int beat_player_id;	//最后一击攻击的人
	public int meet_player_id;
	public int mvp_player_id;
	public int second_player_id;
	public int meet_date;
	public int beat_date;
	public int confirm_flag;
	public int remain_hp;
	public int origin_hp;
	public int update_date;
	public int boss_type;
	public int boss_status;
	public int request_date;
	public int chara_id;
}

/// <summary>
/// nickname and portraitName start as string.Empty, so they are non-null unless assigned null.
/// BossFightHelper has the same fields plus rank but no such defaults, so its strings can be null.
/// </summary>
public class BossRaidPlayerInfo
{
	public int player_id;
    public string nickname = string.Empty;
    public string portraitName = string.Empty;
    public int chara_id;
    public int user_id;
    public int school;
    public int gender;
    public int lv;
}
public class MsgRaidBossDetail:MsgBase
{
	public BossDetail boss_info;
	/// <summary>
	/// Both dictionaries start empty and are keyed by string.
	/// </summary>
	public Dictionary<string,BossHurtInfo> hurt_info = new Dictionary<string, BossHurtInfo>();
	public Dictionary<string,BossRaidPlayerInfo> player_info = new Dictionary<string, BossRaidPlayerInfo>();
	public int pvp_normal;
	public int pvp_strengthen;
	public int battle_mem_num;
	public int system_time;

}
public class BossFightHelper
{
    public string nickname;
    public int player_id;
    public int chara_id;
    public string portraitName;
    public int user_id;
    public int lv;
    public int rank;
    public int school;
    public int gender;
}
public class MsgBossFightAskHelper : MsgBase
{
    /// <summary>
    /// Created empty at declaration, so an absent helper list reads as zero entries rather than
    /// null.
    /// </summary>
    public List<BossFightHelper> player_list = new List<BossFightHelper>();
    
}


//MsgRaidBossScore ------- boss战完毕后的奖励信息
public class MsgRaidBossScore:MsgBase
{
	public int raid_boss_score;		//个人拿到多少分
	public int base_score;
	public double meet_percent;		//遭遇率
	public double mvp_percent;
	public double second_percent;
	public double beat_percent;
	public double team_reward_percent;
	public int team_reward_limit;		//team_reward上限

}

//龙族骑士团排名榜
public class MsgRaidBossGuildInfo:MsgBase
{
	/// <summary>
	/// guild_score_list is not initialized. page and max_page describe the current slice of a paged
	/// ranking.
	/// </summary>
	public List<RaidBossGuildCell> guild_score_list;
	public RaidBossRankEvent guild_event;
	public int page;
	public int max_page;
}

public class MsgRaidBossGuildMemberInfo:MsgBase
{
	/// <summary>
	/// Like MsgRaidBossPlayerInfo, holds a player_score_list, a RaidBossRankEvent and paging
	/// fields; the two are separate types with the same field set.
	/// </summary>
	public List<RaidBossPlayerCell> player_score_list;	//工会每个人的信息
	public RaidBossRankEvent player_event;
	public int page;
	public int max_page;
}

//个人排名榜
public class MsgRaidBossPlayerInfo:MsgBase
{
	public List<RaidBossPlayerCell> player_score_list;	//个人的排名情况
	public RaidBossRankEvent player_event;	//世界排名
	public int page;
	public int max_page;
}


public class RaidBossPlayerCell
{
	public int player_id;
	public string nickname;		//别名
	public string guild_name;
	public int raid_boss_score;
	public RaidBossReward reward;
}

/// <summary>
/// item_list is string-keyed and not initialized, so it is null until assigned.
/// </summary>
public class RaidBossReward
{
	public int gold;
	public int mcoin;
	public Dictionary<string,RaidBossRewardItem> item_list;
}

public class RaidBossRewardItem
{
	public int amount;
	public int item_id;
}

public class RaidBossGuildCell
{
	public int raid_boss_score;
	public string guild_name;
	public int guild_lv;
	public string nickname;
	public RaidBossReward reward;
}

public class RaidBossRankEvent
{
	public int position;
	public int raid_boss_score;
	public int max_position;
	public int get_info_flag;
}
/// <summary>
/// Same seven fields as PlayerDungeonBase under a different type; the two are not interchangeable
/// without copying.
/// </summary>
public class CurRankUpItemdesc
{
	public int mod_date;
	public int region_id;
	public int status;
	public int progress;
	public int reg_date;
	public int dungeon_id;
	public int player_id;
}
/// <summary>
/// Shares RegionMapBase's scheduling and requirement fields but has item_id in place of event_id,
/// reward and monster_info.
/// </summary>
public class RankUpDungenonItem
{
	public int energy_cost;
	public int req_quest_id;
	public int region_id;
	public int end_date;
	public int dungeon_id;
	public int pos;
	public int req_dungeon_id;
	public int start_date;
	public int max_battle;
	public int item_id;
	
}

/// <summary>
/// All three dictionaries start empty.
/// </summary>
public class MsgRankUpDungenonList:MsgBase
{
	public int can_auto_rankup;
	public int auto_rankup_num;
	public int auto_rankup_cost;
	public Dictionary<string,RankUpDungenonItem> region_map=new Dictionary<string, RankUpDungenonItem>();
	public Dictionary<string,CurRankUpItemdesc> player_dungeon=new Dictionary<string, CurRankUpItemdesc>();
	/// <summary>
	/// Defaults to 1 rather than 0, so an unset value reads as level 1.
	/// </summary>
	public int cur_require_lv=1;
	public Dictionary<string, int> battle_log = new Dictionary<string, int>();
}

public class MsgRankAutoDungenonList : MsgBase
{
	public int item_id;
	public int num;
}

// 恢复伙伴能量
public class MsgRecoverEnergy : MsgBase
{
    public UserBaseData owner;
    public int energy;
    public DailyActivity daily_activity;
    public int mcoin;
}

// 初始化新玩家
public class MsgRegUser : MsgBase
{
	public UserBaseData owner;
}


// 获取地区
public class RegionReward
{
	public int exp;
	public int gold;
}

public class RegionMonster
{
	/// <summary>
	/// Not initialized, so it is null until assigned; keys are strings and values are ints.
	/// </summary>
	public Dictionary<string, int>monsters;
}

public class PlayerDungeonBase
{
	public int mod_date;
	public int region_id;
	public int status;
	public int progress;
	public int reg_date;
	public int dungeon_id;
	public int player_id;
}


/// <summary>
/// reward and monster_info are nested references that stay null unless set.
/// </summary>
public class RegionMapBase
{
	public int energy_cost;
	public int req_quest_id;
	public int event_id;
    public int region_id;
    public int end_date;
    public int dungeon_id;
    public int pos;
    public int req_dungeon_id;
    public int start_date;
    public int max_battle;
	public RegionReward reward;
	public RegionMonster monster_info;
}

/// <summary>
/// Unlike MsgRankUpDungenonList, its dictionaries are not initialized, so player_dungeon and
/// region_map can be null.
/// </summary>
public class MsgRegionMap: MsgBase
{
	
	public Dictionary<string,PlayerDungeonBase> player_dungeon;
	public Dictionary<string, RegionMapBase> region_map;
	public int cur_equip_num;
	public int cur_craft_num;
    public UserBaseData owner;
}

//名望排名
public class ReputeInfo
{
	public int player_id;
	public int win_count;
	public int lv;
	public int maturity;
	public int datetime;
	public int chara_rank;
    public string nickname;
    public string portraitName;
    public int chara_id;
    public int user_id;
    public int school;
    public int gender;
}

public class ReputeBonusInfo
{
	public int drop_id;
	public int maturity;
}

/// <summary>
/// Holds a current and a last set of the same four values: a top-10 list, win count, maturity and
/// rank. Both lists and bonus_list start null.
/// </summary>
public class MsgReputeRanking:MsgBase
{
	
	public List<ReputeInfo> current_maturity_top10;
	public int current_win_count;
	public int current_maturity;
	public int current_rank;

	public List<ReputeInfo> last_maturity_top10;
	public int last_win_count;
	public int last_maturity;
	public int last_rank;
	public List<ReputeBonusInfo> bonus_list;
	public int description_id;
}


// 再学习
public class MsgRetrain : MsgBase
{
    public int retrain_price;
    public CharaData chara;
    public TrainingData chara_orig;
    /// <summary>
    /// String-keyed counts that are not initialized.
    /// </summary>
    public Dictionary<string, int> retrain_materials_count;
}
//登入时数据取得
public class MsgSessionIxdalor: MsgError
{
	public string session_id;
    public UserBaseData owner;
}
public class ShopItemInfo
{
	public int item_type;
	public int lv_required;
	public int present_price;
	public int good_id;
	public int sort_order;
	public int original_price;
	public int num;
	public int event_id;
	public int status;
	public int start_time;
	public int item_id;
	public int end_time;
	public int pay_type;
	public int classify;
	public int current_time;

    /// <summary>
    /// Builds a new instance copying all 15 int fields, so the copy is fully independent of the
    /// source. Fields added to ShopItemInfo must be added here too.
    /// </summary>
    public ShopItemInfo Clone()
    {
        return new ShopItemInfo
        {
            item_type = this.item_type,
            lv_required = this.lv_required,
            present_price = this.present_price,
            good_id = this.good_id,
            sort_order = this.sort_order,
            original_price = this.original_price,
            num = this.num,
            event_id = this.event_id,
            status = this.status,
            start_time = this.start_time,
            item_id = this.item_id,
            end_time = this.end_time,
            pay_type = this.pay_type,
            classify = this.classify,
            current_time = this.current_time,
        };
    }
}

public class MsgShopItemList:MsgBase
{
	public List<ShopItemInfo> common_item_list;
	public int current_time;
	/// <summary>
	/// Starts as string.Empty, while common_item_list starts null.
	/// </summary>
	public string shop_message = string.Empty;
}





public class MsgShopSellResult:MsgBase
{
	//宝石追加购入ID
	public int purchased_id;
}


/// <summary>
/// Extends MaterialAtom with an owner reference; MsgShopBuy holds it as purchased_item.
/// </summary>
public class PurchaseMaterial:MaterialAtom
{
    public UserBaseData owner;
}
public class MsgShopBuy : MsgBase
{
    public PurchaseMaterial purchased_item;
}
public class LogData
{
    public int amount;
    public int reg_date;
    public int item_lv;
    public int player_id;
    public int price;
    public int item_id;
}
public class MsgShopSell : MsgBase
{
    public UserBaseData owner;
    /// <summary>
    /// sell_log is not initialized, so it can be null.
    /// </summary>
    public List<LogData> sell_log;
}



/// <summary>
/// Stores one int per weekday from mon to sun, alongside the daily and weekly sign counters.
/// reward_list is string-keyed and starts null.
/// </summary>
public class MsgSignData : MsgBase
{
    public int mon;
    public int tues;
    public int wed;
    public int thur;
    public int fri;
    public int sat;
    public int sun;
    public int is_weekly_last_sign;
    public int can_sign;
    public int can_resign;
    public int fetched_num;
    public int sign;
    public int weekly_sign;
    public int resign_consume;
    public string sign_desc;
    public int current_item_id;
    public Dictionary<string, int> reward_list;
    public RewardBase reward;
}
public class MsgSignDaily : MsgBase
{
    public RewardBase reward;
}
public class MsgSignAgain : MsgBase
{
    public RewardBase reward;
    public UserBaseData owner;
}

// 训练
public class MsgTraining : MsgBase
{
    public int training_price;
    /// <summary>
    /// Pairs a full CharaData with a bare TrainingData, the same pairing MsgRetrain uses as chara
    /// and chara_orig.
    /// </summary>
    public CharaData t_chara;
    public TrainingData t_chara_orig_training;
}

public class MsgPetTraining : MsgBase
{
    public int training_price;
    /// <summary>
    /// Only a PetData is returned. PetData has no nested training block, so there is no counterpart
    /// to t_chara_orig_training.
    /// </summary>
    public PetData t_pet;
}
#region guild


/// <summary>
/// Summary row in MsgGuildListData.guild_list. Guild_Info is a separate, fuller record with
/// max_exp, reg_date and creator fields but no applied field.
/// </summary>
public class guild_item
{
	public int guild_id;
	public string guild_name;
	public int guild_lv;
	public int exp;
	public int ceo;
	public string ceo_nick;
	public string in_message;
	public string out_message;
	public int current_member;
	public int max_member;
	public int applied;
}

public class MsgGuildListData:MsgBase
{
	public List<guild_item> guild_list;
	public int guild_num;
	public int player_guild_id;
	public int create_limit_lv;
}

public class MsgGuildCreateData:MsgBase
{
    public UserBaseData owner;
	public int guild_id;
}

public class Guild_Info
{
	public int exp;
	public int max_exp;
	public string in_message;
	public string ceo_nick;
	public int guild_id;
	public int current_member;
	public string guild_name;
	public int ceo;
	public int max_member;
	public int reg_date;
	public string creator_nick;
	public int creator_id;
	public string out_message;
	public int guild_lv;
}

public class Guild_Member
{
	public string nickname;
	public int guild_id;
    public int login_date;
	public int position;
	public int join_time;
	public int lv;
	public int leave_time;
	public int last_sign_time;
	public int player_id;
    public int school;
    public int contribution;
    public int signed_num;
}


public class Guild_ApplyMember
{
	public string nickname;
	public int login_date;
	public int reg_date;
	public int lv;
	public int player_id;
    public int school;
}
/// <summary>
/// Gives player_guild_id and player_guild_position to MsgGuildMainData, MsgGuildBuildData and
/// MsgGuildSign. MsgGuildListData and MsgGuildCreateData derive straight from MsgBase and declare
/// their own id fields instead.
/// </summary>
public class MsgGuildBase:MsgBase
{
    public int player_guild_id;
    public int player_guild_position;
}
//工会主页面
public class MsgGuildMainData : MsgGuildBase
{
	public int relation;
    public int current_time;
	public Guild_Info guild;
	/// <summary>
	/// members is not initialized, so it is null until assigned; the same holds in
	/// MsgGuildBuildData.
	/// </summary>
	public List<Guild_Member> members;
    
	
}

//工会建设页面
public class MsgGuildBuildData : MsgGuildBase
{
	public List<Guild_Member> members;
    public int guild_donate_mcoin;
    public int can_sign;
    public int can_donate;
    public string sign_desc;
    public string donate_desc;
}

//工会签到
public class MsgGuildSign : MsgGuildBase
{
    public UserBaseData owner;
	public RewardBase reward;
	public int guild_exp;
}

#endregion
