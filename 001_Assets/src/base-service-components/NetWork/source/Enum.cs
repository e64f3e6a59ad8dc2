using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace NetworkUtils
{
    public enum ENetworkCmd
    {
        // 测试消息ID
        eNC_MSG_TEST = 1001,
        // admin tools' login / initialize / data link (no client code registers them; their failures keep the title)
        eAdminLoginID = 1002,
        eAdminInitializeID = 1003,
        eAdminDataLinkID = 1004,

        // session关联消息
        eNC_MSG_CREATE_SESSION = 10000,

        // 盟战用户注册
        eNC_MSG_REG_USER = 100011,
        eNC_MSG_RECOVER_ENERGY = 100012,

        // Building Messages
        eNC_MSG_BLDG_CONSTRUCT = 10001,
        eNC_MSG_GET_BLDG_LIST = 10002,
        eNC_MSG_BLDG_UPGRADE = 10003,
        eNC_MSG_BLDG_SELL = 10004,
        eNC_MSG_BLDG_DETAIL = 10005,
        eNC_MSG_GET_BLDG_REQUIREMENTS = 10006,
        eNC_MSG_BLDG_HARVEST = 10007,

        // IXDALOR 认证函数，返回token
        eNC_MSG_AUTHORIZE = 10008,
        // IXDALOR 关闭Session并同步玩家数据
        eNC_MSG_SESSION_IXDALOR = 10009,

        // 创建transaction，记录玩家充值请求
        eNC_MSG_CREATE_TRANSCACTION = 10010,
        // IXDALOR 更新玩家充值情况
        eNC_MSG_COMMIT_TRANSCACTION = 10011,

        // 获取收获冷却时间
        eNC_MSG_HARVEST_CD = 10012,

        //SESSION检验
        eNC_MSG_CHK_SESSION = 10013,

        // Friend Msg
        eNC_MSG_FRIEND_LIST = 14000,			// 获取好友列表
        eNC_MSG_FRIEND_LIST_ALL = 14001,		// 获取全部列表
        eNC_MSG_REQUEST_FRIEND = 14002,		// 发起交友请求
        eNC_MSG_REQUEST_FRIEND_CANCEL = 14003,			// 取消交友请求
        eNC_MSG_REFUSE_FRIEND = 14004,		// 拒绝交友请求
        eNC_MSG_ACCEPT_FRIEND = 14005,		// 接受交友请求
        eNC_MSG_DELETE_FRIEND = 14006,		// 删除好友
        eNC_MSG_SEARCH_BY_LV = 14007,		// 查询指定等级范围内玩家
        eNC_MSG_SEARCH_BY_ID = 14008,        // 查询指定ID玩家信息

        // Challenge Msg
        eNC_MSG_CHALLENGE_INIT = 15000,		// 初始化
        eNC_MSG_CHALLENGE_BILLBOARD = 15001,	// 武道会排行榜

        // Fight Msg
        eNC_MSG_FIGHT_ROUND = 20000,
        eNC_MSG_ENTER_BATTLE_SCENE = 20001,
        eNC_MSG_EXPLORE_DUNGEON = 20002,
        eNC_MSG_PK_Battle = 20003,
        eNC_MSG_TRAIN_BATTLE = 20004,
        eNC_MSG_SKIP_BATTLE = 20005,
        eNC_MSG_BOSS_BATTLE_ASK_HELP = 20006,

        //rankup dungeon
        eNC_MSG_RANKUP_DUNGENONLIST = 21001,
        eNC_MSG_RANKUP_ACTION = 21002,
        eNC_MSG_RANK_AUTOBATTLE = 21003,

        //quest

        //任务初始化相关
        eNC_MSG_QUEST_AvailQUESTLIST = 30000,						//获取可接任务
        eNC_MSG_QUEST_CURRENTQUESTLIST = 30001,						//当前任务列表
        //任务操作相关
        eNC_MSG_QUEST_ACCEPT = 30002,								//接下任务
        eNC_MSG_QUEST_GIVEUP = 30003,								//放弃任务  
        eNC_MSG_QUEST_FINISH = 30004,								//完成任务，需要对其进行奖励判定
        //放在任务初始化
        eNC_MSG_QUEST_ALLQUESTLIST = 30005,							//获取玩家完成所有任务
        eNC_MSG_QUEST_AVAILANDCURRENTQUESTLIST = 30006,				//获取可领取和当前任务列表
        eNC_MSG_QUEST_REQUESTNEWDAILYQUEST = 30007,				//获取新的日常任务
        //user status
        eNC_MSG_USER_STATUS = 40000,
        eNC_MSG_USER_MATERIAL_INVENTORY = 40001,

        //Map msg
        eNC_MSG_GET_WORLD_MAP = 50000,
        eNC_MSG_GET_REGION_MAP = 50001,
        eNC_MSG_AUTO_EXPLORE = 50003,
        eNC_MSG_DUNGEON_AVAIL = 50004,


        // character msg
        eNC_MSG_CHARA_LIST = 60001,							// character list 
        eNC_MSG_CHARA_EQUIPED_LIST = 60002,					// character equiped list
        eNC_MSG_CHARA_EQUIP_LIST_INBAG = 60003,				// character equip list in bag
        eNC_MSG_CHARA_EQUIP_PUT_ON = 60004,					// 装备
        eNC_MSG_CHARA_EQUIP_TAKE_OFF = 60005,				// 脱装备
        eNC_MSG_CHARA_EQUIP_SELL = 60006,					// 卖装备
        eNC_MSG_CHARA_EQUIP_STRENGTHEN = 60007,				// 强化装备
        eNC_MSG_CHARA_EQUIP_BUY = 60008,					// 购买装备
        eNC_MSG_CHARA_EXTEND_SLOT = 60009,					// 扩展装备槽
        eNC_MSG_CHARA_CHANGE_POSITION = 60010,				// 交换位置
        eNC_MSG_LINEAGE_CHARA = 60012,						// 传承
        eNC_MSG_FIRE_CHARA = 60013,					        // 发带

        // craft msg
        eNC_MSG_CHARA_CRAFTED_LIST = 61001,					// character crafted list
        eNC_MSG_CHARA_CRAFT_LIST_INBAG = 61002,				// character craft list in bag
        eNC_MSG_CHARA_CRAFT_PUT_ON = 61003,					// 装备忍术
        eNC_MSG_CHARA_CRAFT_TAKE_OFF = 61004,				// 脱装忍术
        eNC_MSG_CHARA_CRAFT_STRENGTHEN = 61005,				// 强化装备
        eNC_MSG_CHARA_CRAFT_SELL = 61006,					// 卖装备
        eNC_MSG_CHARA_CRAFT_BUY = 61007,					// 购买装备
        eNC_MSG_CHARA_CRAFT_EXCHANGE = 61008,				// 交换位置
        eNC_MSG_CHARA_CRAFT_CHANGE_SLOT = 61009,			// 交换装备格

        // craft scroll msg(忍术卷轴)
        eNC_MSG_CHARA_SCROLL_LIST = 62001,					// 忍术卷轴列表
        eNC_MSG_CHARA_SCROLL_USE = 62002,					// 忍术卷轴使用(Old&Remove)
        eNC_MSG_CHARA_SCROLL_USE_EQUIP = 62003,				// 忍术卷轴使用_装备
        eNC_MSG_CHARA_SCROLL_USE_CRAFT = 62004,				// 忍术卷轴使用_忍术
        eNC_MSG_CHARA_SCROLL_USE_FUSE = 62005,				// 忍术卷轴使用_纯化

        eNC_MSG_PET_CHANGE_POSITION = 63001,                // 开始Pet位置换
        eNC_MSG_GET_RANDOM_CHARA_AND_PET = 63002,
        eNC_MSG_PET_STRENGTHEN = 63005,                     // 开始Pet强化
        eNC_MSG_PET_ADVANCE = 63003,                        // 开始Pet进阶
        eNC_MSG_NINJA_EVOLUTION = 63004,                    // Ninja进化

        // Shop msg
        eNC_MSG_SHOP_BUY = 70001,							// 购买
        eNC_MSG_SHOP_SELL = 70002,							// 出售	

        eNC_MSG_GET_REWARD_BY_ITEM = 70003,					// 道具领取礼物
        eNC_MSG_GET_REWARD_LIST = 70004,                     // 个人奖励列表
        eNC_MSG_USE_REWARD = 70005,                          // 领取个人奖励
        eNC_MSG_USE_EVENT_REWARD = 70006,                    // 使用唠叨语
        eNC_MSG_INVITE_INFO = 70007,                         // 邀请奖励信息
        eNC_MSG_ENTER_INVITE_CODE = 70008,                   // 输入邀请人码
        eNC_MSG_CODE_GIFT = 70009,					        // 通过前台激活码领取礼物
        eNC_MSG_SHOP_ITEM_LIST = 70010,						// 商店道具表
        eNC_MSG_IN_SHOP_BUY = 70011,			            //商店购买
        eNC_MSG_GET_REWARD_BY_MULTI_ITEM = 70012,			// 道具领取礼物(多个道具)

        //money tree msg
        eNC_MSG_INIT_MONEY_TREE = 70101,
        eNC_MSG_SHAKE_MONEY_TREE = 70102,
        eNC_MSG_WATER_MONEY_TREE = 70103,

        //公告
        eNC_MSG_GET_NOTICE = 80000,                //公告

        // 地图抢夺相关
        eNC_MSG_GET_COLLECTION_LIST = 90000,		// 争夺地图列表
        eNC_MSG_GET_COLLECTION_HOLDERS = 90001,    // 指定争夺地图选手名单列表
        eNC_MSG_COLLECTION_BATTLE = 90002,			// 开始争夺战
        eNC_MSG_COLLECTION_REVENGE = 900021,			// 仇杀
        eNC_MSG_COLLECTION_BATTLE_HISTORY = 90003,	// 战斗历史
        eNC_MSG_BUY_TRAP = 90004,					// 购买食物（陷阱）
        eNC_MSG_SET_TRAP = 90005,					// 设置食物（陷阱）
        eNC_MSG_GET_COMP_REWARD = 90006,			// 领取奖励
        eNC_MSG_RETRAIN = 90007,                   // 神兽回炉
        eNC_MSG_REPUTE_RANKING = 90008,            // 声望排行榜

        // 活动预告相关
        eNC_MSG_ACTIVITY_LIST = 91001,            // 活动列表
        eNC_MSG_GET_GIFT_LIST = 91002,            // 冲值/消费活动礼包查询
        eNC_MSG_USE_GIFT = 91003,                 // 使用礼包

        // RaidBoss
        eNC_MSG_RAID_BOSS_AREA = 100001,
        eNC_MSG_TRIG_RAID_BOSS = 100002,		// 天降秘宝
        eNC_MSG_RAID_BOSSLIST = 100003,		// 获取秘宝次数
        eNC_MSG_RAID_BOSSDETAIL = 100004,		// 秘宝详细列表
        eNC_MSG_RAID_BOSS_GIVEUP = 100005,
        eNC_MSG_RAID_BOSS_BATTLE = 100006,		// 开始讨伐
        eNC_MSG_TRIG_RAID_BOSS_FRIEND_GREET = 100007,		// 撞好
        eNC_MSG_TRIG_RAID_BOSS_SECRET_PURCHASE = 100008,	// 神秘购买
        eNC_MSG_RAID_BOSS_REWARD = 100009,		// 获得奖励

        eNC_MSG_RAID_BOSS_RANK_GUILD = 100010,		// 公会排行
        eNC_MSG_RAID_BOSS_RANK_PLAYER = 100014,		// 个人排行
        eNC_MSG_RAID_BOSS_RANK_GUILD_MEMBER = 100015,		//公会成员排行
        eNC_MSG_RAID_BOSS_GIVEUP_ALL = 100016,

        // Sign Msg
        eNC_MSG_SIGNDATA = 110001,   //监测补签信息
        eNC_MSG_SIGNDAILY = 110002,  //每日签到
        eNC_MSG_SIGNAGAIN = 110003,  //连续签到 
        eNC_MSG_HELP_INFO = 120001,  //问题类型

        // avatar url change
        eNC_MSG_PROD_CHK = 11001,		// 产品审核状态确认
        eNC_MSG_SESSION = 11003,		// SESSION索引
        eNC_MSG_WORLD_LIST = 11004,		// 玩家总数
        eNC_MSG_PLAYER_LIST = 11010,	// 玩家列表
        eNC_MSG_PLAYER_LOGIN = 11005,	// 玩家登陆

        // chat msg
        eNC_MSG_CHAT_COMMIT = 130001,		// 发送聊天
        eNC_MSG_CHAT_GET_MSG = 130002,		// 获取聊天内容

        // Guild Msg
        eNC_MSG_GUILD_LIST = 140001,		// 武道会头目一览
        eNC_MSG_GUILD_CREATE = 140002,		// 创建公会	
        eNC_MSG_GUILD_MAIN = 140003,			// 公会首页数据
        eNC_MSG_GUILD_BUILD = 140004,		// 公会建设度
        eNC_MSG_GUILD_SIGN = 140005,//签到
        eNC_MSG_GUILD_DONATE = 140006,		// 公会进献
        eNC_MSG_GUILD_MANAGE = 140007,		// 公会管理获取
        eNC_MSG_GUILD_APPLYJOIN = 140008,	// 提交申请
        eNC_MSG_GUILD_APPLYJOINHANDLE = 140009,	//申请处理
        eNC_MSG_GUILD_QUIT = 140010,	// 退出公会
        eNC_MSG_GUILD_LEVELUP = 140011,	// 公会等级提高
        eNC_MSG_GUILD_SAVEMESSAGE = 140012,	// 公会留言
        eNC_MSG_GUILD_ASSIGN = 140013,	// 任职
        eNC_MSG_GUILD_DROP = 140014,		// 开除

        // Village Msg 村庄
        eNC_MSG_VILLAGE_SHOP_MAINDATA = 150001,	// 商店界面数据
        eNC_MSG_VILLAGE_SHOP_BUY = 150002,// 商店购买
        eNC_MSG_VILLAGE_SHOP_LVUPDATA = 150003,	//商店升级
        eNC_MSG_VILLAGE_SHOP_LEVELUP = 150004,	//商店升级
        eNC_MSG_VILLAGE_TECHNOLOGY_MAINDATA = 150005,	// 技术院界面数据
        eNC_MSG_VILLAGE_TECHNOLOGY_DONATEDATA = 150006,	// 技术院界面数据-捐献面板
        eNC_MSG_VILLAGE_TECHNOLOGY_DONATE = 150007,		// 捐赠
        eNC_MSG_VILLAGE_TECHNOLOGY_LVUPDATA = 150008,	// 技术院升级
        eNC_MSG_VILLAGE_TECHNOLOGY_LEVELUP = 150009,	// 技术院升级
        eNC_MSG_VILLAGE_BUILDINGINFO = 150010,	// 请求村庄中建筑额外信息(目前只有技术院需要)

        // HuntMission 狩猎任务
        eNC_MSG_VILLAGE_HUNTGROUND = 151001,		// 创建狩猎场
        eNC_MSG_VILLAGE_HUNTBATTLE = 151002,		// 开始狩猎
        eNC_MSG_VILLAGE_HUNTGROUND_REFRESH = 151003,		// 刷新狩猎场

        // 石松信息
        eNC_MSG_VILLAGE_STATUESVISIT = 152001,		// 拜访石松
        eNC_MSG_VILLAGE_STATUESVISIT_VISIT = 152002,		// 拜访
    }

    public interface INetworkListener
    {
        void OnOk(System.Object obj);
        void OnError(string errMessage);
    }

    public delegate void NetworkGenericCallback(uint msgId, System.Object obj, System.Object userObj);
    public delegate void NetworkGenericErrorCallback(uint msgId, string errMessage, System.Object userObj);
}
