/*
 * Builds the client's table of server request types in one pass. A single static method creates a
 * NetworkCommand per protocol id, sets its endpoint, a class name given as a string, a compression
 * flag and, for many commands, a NetworkArgument holding named string fields with starting values,
 * then hands it to the NvNetworkHandler singleton under that same id. A static flag turns later
 * calls into no-ops once a full run has finished. The blocks run in one fixed order. Each block
 * calls getInstance itself, so the handler must be usable before initialize is first called.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////////////////
//	PURPOSE	:		Register command and its argument in NetworkHandler
//					All command information config here.
//////////////////////////////////////////////////////////////////////////

namespace NetworkUtils
{
	/// <summary>
	/// Holds no instance state. Everything goes through the static flag and the static initialize
	/// method, so callers never need to create an instance, and all calls share the one flag.
	/// </summary>
	public class NvNetworkUtilsInitializer 
	{
		/// <summary>
		/// Starts false and becomes true only at the very end of initialize, after the last
		/// registration has returned. If any step before that throws, the flag stays false, and a
		/// later call starts again from the first block.
		/// </summary>
		public static bool		s_bDone = false;

		/// <summary>
		/// Takes no arguments and returns nothing. Its only effects are the sequence of
		/// registerCommand calls below and setting s_bDone. The blocks are grouped by id range
		/// under divider comments, but run strictly top to bottom.
		/// </summary>
		public static void initialize()
		{
			// Guard for repeated calls. Once a run has finished and set s_bDone, the method
			// returns before creating any command, so the same ids are not passed to
			// registerCommand a second time. Before the first full run the check falls through.
			if( s_bDone == true )
				return;

			// Protocol 1001

			NetworkCommand command = null;
			
			// Every block follows the same pattern: new command, id, endpoint, class-name string,
			// compression flag, optional argument, then registration. The local variable is
			// reused, but a new object is created at the top of each block. Without that, the next
			// block's assignments would land on the object already handed over under the previous
			// id.
			command = new NetworkCommand();
			// The id is written twice, once here and once as the key passed to registerCommand. In
			// every block of this method the two hold the same number, so changing an id takes
			// both edits. For example, 1001 appears in both places.
			command.m_id = 1001;
			command.m_url = "http://api.game.example/_slg_test";
			// The base class name is used here. The same string is reused later by many commands
			// that set no class of their own, such as the friend cancel, withdraw, accept and
			// delete commands and several guild and trap commands.
			command.m_runtimeClass = "MsgBase";
			// Every block in this method sets m_compress to true. No command here is registered
			// with compression off, so turning it off for one command is a one-line change in that
			// block only.
			command.m_compress = true;
			// getInstance is called afresh in each block rather than stored once in a local. Each
			// registration goes to whatever object the call returns at that moment. This block
			// sets no m_arg, so the command keeps the type's default for that field.
			NvNetworkHandler.getInstance().registerCommand( 1001, command );
			
			

			// Protocol 10000

			command = new NetworkCommand();
			// Blocks that need parameters differ from 1001 only by the extra argument lines that
			// follow the compression flag.
			command.m_id = 10000;
			command.m_url = "http://api.game.example/_slg_createSession";
			command.m_runtimeClass = "MsgCreateSession";
			command.m_compress = true;
			// Creating the argument must come before the first addField. The command is brand new,
			// so until this assignment m_arg holds only the NetworkCommand default, and the
			// addField calls below would have no argument of their own to fill. Fields are added
			// in the order written: user_id, token, token_secret.
			command.m_arg = new NetworkArgument();
			// Every value passed to addField in this method is a string literal, including
			// numeric-looking ones such as this user_id. No conversion happens here.
			command.m_arg.addField("user_id", "2004");
			command.m_arg.addField("token", "DUMMY");
			command.m_arg.addField("token_secret", "DUMMY");
			// Registered under 10000. The same endpoint is registered again later under 11003,
			// with a different class name and a different set of four fields, so the two ids are
			// separate entries for one path.
			NvNetworkHandler.getInstance().registerCommand( 10000, command );
			
			// Protocol 100011
			command = new NetworkCommand();
			// This id has six digits, yet it is registered right after 10000 and before 10001.
			// Registration order in this method does not follow numeric order, and 100011 is
			// unrelated to 10011 further down.
			command.m_id = 100011;
			command.m_url = "http://api.game.example/_slg_regUser";
			command.m_runtimeClass = "MsgRegUser";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// Five fields, all with fixed starting values, are attached in this order: school,
			// gender, nickname, device_id, affcode. device_id recurs in several later commands
			// with the same starting value.
			command.m_arg.addField("school", "1");
			command.m_arg.addField("gender", "0");
			command.m_arg.addField("nickname", "DUMMY");
			command.m_arg.addField("device_id", "0");
			command.m_arg.addField("affcode", "0");
			NvNetworkHandler.getInstance().registerCommand( 100011, command );
			
			// Protocol 100012
			command = new NetworkCommand();
			// 100012 is also a six-digit id registered early in the method, well away from the
			// other 100000-range ids in the raid boss group near the end.
			command.m_id = 100012;
			command.m_url = "http://api.game.example/_slg_recoverEnergy";
			command.m_runtimeClass = "MsgRecoverEnergy";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// Two fields. type starts at 2 here, while most other commands that carry type start
			// it at 0 or 1. The short key d recurs, spelled the same way, in daily quest,
			// strengthen, slot, shop, trap and cooldown commands.
			command.m_arg.addField("type", "2");
			command.m_arg.addField("d", "0");
			NvNetworkHandler.getInstance().registerCommand( 100012, command );
			
			// Protocol 10001

			command = new NetworkCommand();
			// Building commands 10001, 10003 and 10004 share one class name and the same two
			// fields, bldg_id and location, with identical starting values. Only the id and the
			// endpoint differ between them.
			command.m_id = 10001;
			command.m_url = "http://api.game.example/_slg_bldgConstruct";
			command.m_runtimeClass = "MsgBldgConstruct";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// bldg_id starts at the same value in every building command from 10001 to 10007. The
			// cooldown command 10012 starts it at 0 instead.
			command.m_arg.addField("bldg_id", "600001");
			command.m_arg.addField("location", "0");
			NvNetworkHandler.getInstance().registerCommand( 10001, command );
			
					
			
			// Protocol 10002
			command = new NetworkCommand();
			// Building list lookup. Unlike the other building commands, its single field is
			// tgt_player_id rather than bldg_id, and that field starts at the same value as
			// user_id in 10000.
			command.m_id = 10002;
			command.m_url = "http://api.game.example/_slg_getBldgList";
			command.m_runtimeClass = "MsgGetBldgList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "2004");
			NvNetworkHandler.getInstance().registerCommand( 10002, command );
			
			
			// Protocol 10003
			command = new NetworkCommand();
			command.m_id = 10003;
			command.m_url = "http://api.game.example/_slg_bldgUpgrade";
			// The upgrade command reuses the construct class name rather than one of its own, so
			// 10001, 10003 and 10004 all name the same class while pointing at three different
			// endpoints.
			command.m_runtimeClass = "MsgBldgConstruct";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("bldg_id", "600001");
			command.m_arg.addField("location", "0");
			NvNetworkHandler.getInstance().registerCommand( 10003, command );
			
			// Protocol 10004
			command = new NetworkCommand();
			command.m_id = 10004;
			command.m_url = "http://api.game.example/_slg_bldgSell";
			// The sell command repeats the construct and upgrade field set exactly. A change to
			// one of these three field sets does not carry over to the others, because each block
			// builds its own argument.
			command.m_runtimeClass = "MsgBldgConstruct";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("bldg_id", "600001");
			command.m_arg.addField("location", "0");
			NvNetworkHandler.getInstance().registerCommand( 10004, command );

			// Protocol 10005
			command = new NetworkCommand();
			// The detail command starts location at 1. The construct, upgrade and sell commands
			// above start it at 0, so the building commands do not share one default location.
			command.m_id = 10005;
			command.m_url = "http://api.game.example/_slg_getBldgDetail";
			command.m_runtimeClass = "MsgConstructionContents";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("bldg_id", "600001");
			command.m_arg.addField("location", "1");
			NvNetworkHandler.getInstance().registerCommand( 10005, command );
			
			// Protocol 10006
			command = new NetworkCommand();
			// Only bldg_id is added here, and location is not part of this argument. This makes it
			// the only building command from 10001 to 10007 with a single field.
			command.m_id = 10006;
			command.m_url = "http://api.game.example/_slg_getBldgCond";
			command.m_runtimeClass = "MsgGetBldgRequirements";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("bldg_id", "600001");
			NvNetworkHandler.getInstance().registerCommand( 10006, command );
			
			
			// Protocol 10007
			command = new NetworkCommand();
			// The harvest command uses the same two fields as the detail command 10005, with
			// location again starting at 1.
			command.m_id = 10007;
			command.m_url = "http://api.game.example/_slg_bldgHarvest";
			command.m_runtimeClass = "MsgBldgHarvest";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("bldg_id", "600001");
			command.m_arg.addField("location", "1");		
			NvNetworkHandler.getInstance().registerCommand( 10007, command );
			
			// Protocol 10008
			
			command = new NetworkCommand();
			// Sets no argument, like 1001. The authorize command carries only its id, endpoint,
			// class name and compression flag.
			command.m_id = 10008;
			command.m_url = "http://api.game.example/_slg_authorize";
			command.m_runtimeClass = "MsgAuth";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 10008, command );
			
			// Protocol 10009
			
			command = new NetworkCommand();
			// Four fields: verifier, oauth_token, version and device_id. 11003, registered much
			// later, uses the same names and starting values but a different endpoint and class
			// name. version starts as a text value rather than a number.
			command.m_id = 10009;
			command.m_url = "http://api.game.example/_slg_createSessionIxdalor";
			command.m_runtimeClass = "MsgSessionIxdalor";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("verifier", "0");
			command.m_arg.addField("oauth_token", "0");
			command.m_arg.addField("version", "Rev 0.1.0.x");
			command.m_arg.addField("device_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 10009, command );
			
			// Protocol 10010
			
			command = new NetworkCommand();
			// Transaction pair. 10010 carries only itemData, while 10011 below keeps itemData and
			// adds verifier, transactionId and device_id, each starting at 0.
			command.m_id = 10010;
			command.m_url = "http://api.game.example/_slg_createTransaction";
			command.m_runtimeClass = "MsgCreateTransc";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("itemData", "0");
			
			// The blank line before this call holds nothing, so the argument has just the one
			// itemData field.
			NvNetworkHandler.getInstance().registerCommand( 10010, command );
			

			// Protocol 10011
			
			command = new NetworkCommand();
			command.m_id = 10011;
			command.m_url = "http://api.game.example/_slg_commitTransaction";
			command.m_runtimeClass = "MsgCommitTransc";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("itemData", "0");
			command.m_arg.addField("verifier", "0");
			command.m_arg.addField("transactionId", "0");
			command.m_arg.addField("device_id", "0");
			// Four fields, all starting at 0, registered under 10011. This is not the same id as
			// 100011 near the top.
			NvNetworkHandler.getInstance().registerCommand( 10011, command );
			
			
			// Protocol 10012
			
			command = new NetworkCommand();
			// Three fields. d starts at 1 here, while bldg_id and location start at 0. The class
			// name is specific to this cooldown command and is not shared.
			command.m_id = 10012;
			command.m_url = "http://api.game.example/_slg_clearBldgCD";
			command.m_runtimeClass = "MsgHarvestCoolDown";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("d", "1");
			command.m_arg.addField("bldg_id", "0");
			command.m_arg.addField("location", "0");
			NvNetworkHandler.getInstance().registerCommand( 10012, command );
			
			
			// Protocol 10013
			
			command = new NetworkCommand();
			// Session check takes no argument, so only the id, endpoint, class name and
			// compression flag are set.
			command.m_id = 10013;
			command.m_url = "http://api.game.example/_slg_checkSession";
			command.m_runtimeClass = "MsgChkSession";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 10013, command );
			
			
			//========================================
			// Account command
			//
			//=======================================
			
			
			// Protocol 14000
			command = new NetworkCommand();
			// The account group begins at 14000. Within it, 14003 to 14006 all use the base class
			// name and the same single tgt_player_id field with the same starting value; only the
			// endpoint differs.
			command.m_id = 14000;
			command.m_url = "http://api.game.example/_slg_friendList";
			command.m_runtimeClass = "MsgFriendList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// type starts at 3 here, the highest starting value for a type field in this method.
			command.m_arg.addField("type", "3");
			
			NvNetworkHandler.getInstance().registerCommand( 14000, command );
			
			// Protocol 14001
			command = new NetworkCommand();
			// 14001 and 14002 share the class name MsgFriendListAll. 14001 has no argument, while
			// 14002 adds tgt_player_id.
			command.m_id = 14001;
			command.m_url = "http://api.game.example/_slg_friendListAll";
			command.m_runtimeClass = "MsgFriendListAll";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 14001, command );
			
			// Protocol 14002
			command = new NetworkCommand();
			command.m_id = 14002;
			command.m_url = "http://api.game.example/_slg_friendRequest";
			command.m_runtimeClass = "MsgFriendListAll";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// tgt_player_id starts at the same value in 14002 to 14006 and in 14008. Starting
			// values are not shared objects, so editing one block leaves the others as they are.
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14002, command );
			
			// Protocol 14003
			command = new NetworkCommand();
			command.m_id = 14003;
			command.m_url = "http://api.game.example/_slg_friendCancel";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14003, command );
			
			// Protocol 14004
			command = new NetworkCommand();
			// Same shape as 14003: base class name and one tgt_player_id field.
			command.m_id = 14004;
			command.m_url = "http://api.game.example/_slg_friendWithdraw";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14004, command );
			
			// Protocol 14005
			command = new NetworkCommand();
			// Same shape again; this block differs from 14003 and 14004 only in id and endpoint.
			command.m_id = 14005;
			command.m_url = "http://api.game.example/_slg_friendAccept";		
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14005, command );
			
			// Protocol 14006
			command = new NetworkCommand();
			// Last of the four base-class friend commands; same single field.
			command.m_id = 14006;
			command.m_url = "http://api.game.example/_slg_friendDelete";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14006, command );
			
			// Protocol 14007
			command = new NetworkCommand();
			// Search by level registers no argument. Search by player id below adds tgt_player_id,
			// so only 14008 of the two carries a field.
			command.m_id = 14007;
			command.m_url = "http://api.game.example/_slg_searchByLevel";
			command.m_runtimeClass = "MsgSearchByLevel";
			command.m_compress = true;			
			NvNetworkHandler.getInstance().registerCommand( 14007, command );
			
			// Protocol 14008
			command = new NetworkCommand();
			command.m_id = 14008;
			command.m_url = "http://api.game.example/_slg_searchByPlayerId";
			command.m_runtimeClass = "MsgSearchById";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "10000001");
			NvNetworkHandler.getInstance().registerCommand( 14008, command );
			
			//=========================================
			//
			// Battle command
			//
			//========================================
			
			// Protocol 15000
			command = new NetworkCommand();
			// The battle group's first command names MsgFriendList, the same class string as
			// account command 14000, with a battle endpoint and no argument.
			command.m_id = 15000;
			command.m_url = "http://api.game.example/_slg_initChallenge";
			command.m_runtimeClass = "MsgFriendList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 15000, command );
			
			// Protocol 15001
			command = new NetworkCommand();
			// No argument.
			command.m_id = 15001;
			command.m_url = "http://api.game.example/_slg_challengeBillboard";
			command.m_runtimeClass = "MsgChallengeBillboard";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 15001, command );
			
			// Protocol 20000
			command = new NetworkCommand();
			// Battle ids jump from 15001 to 20000. Ids are not contiguous across groups, and
			// nothing here checks that they are.
			command.m_id = 20000;
			command.m_url = "http://api.game.example/_slg_testBattle";
			command.m_runtimeClass = "MsgFightRound";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 20000, command );
			
			// Protocol 20001
			command = new NetworkCommand();
			// No argument.
			command.m_id = 20001;
			command.m_url = "http://api.game.example/_slg_getBattleScene";
			command.m_runtimeClass = "MsgEnterBattleScene";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 20001, command );
			
			// Protocol 20002
			command = new NetworkCommand();
			// Dungeon exploration carries three fields: dungeon_id, step and cont. 20004 below
			// names the same class but drops cont and starts dungeon_id at a different value.
			command.m_id = 20002;
			command.m_url = "http://api.game.example/_slg_dungeonExplore";
			command.m_runtimeClass = "MsgExploreDungeon";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("dungeon_id", "610101");
			command.m_arg.addField("step", "1");
			command.m_arg.addField("cont", "0");
			NvNetworkHandler.getInstance().registerCommand( 20002, command );
			
			// Protocol 20003
			command = new NetworkCommand();
			// Three fields, all starting at 0. The class name is specific to this command.
			command.m_id = 20003;
			command.m_url = "http://api.game.example/_slg_challengeBattle";
			command.m_runtimeClass = "MsgPKRound";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "0");
			command.m_arg.addField("tgt_player_rank", "0");
			command.m_arg.addField("rank", "0");
			NvNetworkHandler.getInstance().registerCommand( 20003, command );
			
			// Protocol 20004
			command = new NetworkCommand();
			// Shares its class name with 20002 but registers two fields rather than three, so the
			// two commands cannot be treated as interchangeable argument sets.
			command.m_id = 20004;
			command.m_url = "http://api.game.example/_slg_rankupBattle";
			command.m_runtimeClass = "MsgExploreDungeon";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("dungeon_id", "619001");
			command.m_arg.addField("step", "1");
			NvNetworkHandler.getInstance().registerCommand( 20004, command );
			
			// Protocol 20005
			command = new NetworkCommand();
			// 20005 and 20006 both register without an argument.
			command.m_id = 20005;
			command.m_url = "http://api.game.example/_slg_skipBattle";
			command.m_runtimeClass = "MsgBattleSkip";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 20005, command );
			
			// Protocol 20006
			command = new NetworkCommand();
			command.m_id = 20006;
			command.m_url = "http://api.game.example/_slg_askAssistance";
			command.m_runtimeClass = "MsgBossFightAskHelper";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 20006, command );
			
			// Protocol 21001
			command = new NetworkCommand();
			// 21001 and 21002 share a class name, but only 21001 carries the region_id field.
			// 21003 uses its own class and also has no argument.
			command.m_id = 21001;
			command.m_url = "http://api.game.example/_slg_initDungeonRankup";
			command.m_runtimeClass = "MsgRankUpDungenonList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("region_id", "619000");
			NvNetworkHandler.getInstance().registerCommand( 21001, command );
			
			// Protocol 21002
			command = new NetworkCommand();
			command.m_id = 21002;
			command.m_url = "http://api.game.example/_slg_heroRankUp";
			command.m_runtimeClass = "MsgRankUpDungenonList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 21002, command );
			
			// Protocol 21003
			command = new NetworkCommand();
			command.m_id = 21003;
			command.m_url = "http://api.game.example/_slg_autoRankupBattle";
			command.m_runtimeClass = "MsgRankAutoDungenonList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 21003, command );
			
			//========================================
			//
			// Quest command
			//
			//========================================
			
			// Protocol 30000
			command = new NetworkCommand();
			// Quest group. 30000, 30001, 30005 and 30006 take no argument. 30002 to 30004 each
			// carry a single quest_id starting at 0.
			command.m_id = 30000;
			command.m_url = "http://api.game.example/_slg_availQuestList";
			command.m_runtimeClass = "MsgAvailQuestList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 30000, command );
			
			// Protocol 30001
			command = new NetworkCommand();
			command.m_id = 30001;
			command.m_url = "http://api.game.example/_slg_currentQuestList";
			command.m_runtimeClass = "MsgCurrentQuestList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 30001, command );
			
			// Protocol 30002
			command = new NetworkCommand();
			// Accept, give-up and finish below each build a separate argument with the same single
			// quest_id field.
			command.m_id = 30002;
			command.m_url = "http://api.game.example/_slg_acceptQuest";
			command.m_runtimeClass = "MsgAcceptQuestInfo";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("quest_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 30002, command );
			
			// Protocol 30003
			command = new NetworkCommand();
			command.m_id = 30003;
			command.m_url = "http://api.game.example/_slg_giveupQuest";
			command.m_runtimeClass = "MsgGiveUpQuest";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("quest_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 30003, command );
			
			// Protocol 30004
			command = new NetworkCommand();
			// Finish quest has the same single field as accept and give-up. Each of the three
			// names its own class.
			command.m_id = 30004;
			command.m_url = "http://api.game.example/_slg_finishQuest";
			command.m_runtimeClass = "MsgFinishQuestInfo";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("quest_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 30004, command );
			
			// Protocol 30005
			command = new NetworkCommand();
			command.m_id = 30005;
			command.m_url = "http://api.game.example/_slg_allQuestList";
			command.m_runtimeClass = "MsgQuestAllList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 30005, command );
			
			// Protocol 30006
			command = new NetworkCommand();
			command.m_id = 30006;
			command.m_url = "http://api.game.example/_slg_getQuestList";
			command.m_runtimeClass = "MsgCurAndAvailQuestList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 30006, command );
			
			command = new NetworkCommand();
			// Daily quest change is the only quest command whose quest_id starts at a non-zero
			// value. It also carries d.
			command.m_id = 30007;
			command.m_url = "http://api.game.example/_slg_changeDailyQuest";
			command.m_runtimeClass = "MsgNewDailyQuest";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("quest_id", "400706");
			command.m_arg.addField("d", "0");
			NvNetworkHandler.getInstance().registerCommand( 30007, command );
			
			//========================================
			// User command
			//
			//========================================
			
			// Protocol 40000
			command = new NetworkCommand();
			// The user group has two commands, and neither takes an argument.
			command.m_id = 40000;
			command.m_url = "http://api.game.example/_slg_getUserStatus";
			command.m_runtimeClass = "MsgUserStatus";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 40000, command );
			
			// Protocol 40001
			command = new NetworkCommand();
			command.m_id = 40001;
			command.m_url = "http://api.game.example/_slg_getMaterialList";
			command.m_runtimeClass = "MsgUserInventory";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 40001, command );
			
			//========================================
			//
			// World map command
			//
			//========================================
			
			// Protocol 50000
			command = new NetworkCommand();
			// World map group. 50000 has no argument, while 50001 carries region_id. No 50002 is
			// registered in this method, so ids in a group can have gaps.
			command.m_id = 50000;
			command.m_url = "http://api.game.example/_slg_worldMap";
			command.m_runtimeClass = "MsgWorldMap";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 50000, command );
			
			command = new NetworkCommand();
			// One field, region_id. 21001 in the battle group also carries region_id, but with a
			// different starting value.
			command.m_id = 50001;
			command.m_url = "http://api.game.example/_slg_regionMap";
			command.m_runtimeClass = "MsgRegionMap";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("region_id", "610100");
			NvNetworkHandler.getInstance().registerCommand( 50001, command );
			
			// Protocol 50003
			command = new NetworkCommand();
			// Auto explore starts dungeon_id at the same value as 20002 and 50004, and adds a
			// round field starting at 1.
			command.m_id = 50003;
			command.m_url = "http://api.game.example/_slg_autoExplore";
			command.m_runtimeClass = "MsgAutoExplore";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("dungeon_id", "610101");
			command.m_arg.addField("round", "1");
			NvNetworkHandler.getInstance().registerCommand( 50003, command );
			
			// Protocol 50004
			command = new NetworkCommand();
			// Dungeon availability carries dungeon_id alone.
			command.m_id = 50004;
			command.m_url = "http://api.game.example/_slg_isDungeonAvail";
			command.m_runtimeClass = "MsgDungeonAvail";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("dungeon_id", "610101");
			NvNetworkHandler.getInstance().registerCommand( 50004, command );
			
			//==========================================
			//
			// Character command
			//
			//==========================================
			
			// Protocol 60001
			command = new NetworkCommand();
			// Character group. 60001's single tgt_player_id field starts at the same number that
			// 60002 uses for reg_date.
			command.m_id = 60001;
			command.m_url = "http://api.game.example/_slg_getCharaList";
			command.m_runtimeClass = "MsgCharaList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "1335178220");
			NvNetworkHandler.getInstance().registerCommand( 60001, command );
			
			// Protocol 60002
			command = new NetworkCommand();
			// Two fields, chara_id and reg_date. The field name reg_date recurs in most character,
			// craft and pet commands with different starting values.
			command.m_id = 60002;
			command.m_url = "http://api.game.example/_slg_getEquipList";
			command.m_runtimeClass = "MsgCharaEquipedList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("reg_date", "1335178220");
			NvNetworkHandler.getInstance().registerCommand( 60002, command );
			
			// Protocol 60003
			command = new NetworkCommand();
			// No argument.
			command.m_id = 60003;
			command.m_url = "http://api.game.example/_slg_equipList";
			command.m_runtimeClass = "MsgCharaEquipListinBag";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 60003, command );
			
			// Protocol 60004
			command = new NetworkCommand();
			// Put-on and take-off (60004 and 60005) carry the same four fields with the same
			// starting values. Only the id, endpoint and class name differ.
			command.m_id = 60004;
			command.m_url = "http://api.game.example/_slg_equipPutOn";
			command.m_runtimeClass = "MsgCharaEquipPutOn";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("equip_id", "100001");
			command.m_arg.addField("equip_reg_date", "1333006351");
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("chara_reg_date", "1332148341");
			NvNetworkHandler.getInstance().registerCommand( 60004, command );
			
			// Protocol 60005
			command = new NetworkCommand();
			// Mirrors 60004 exactly in its fields. Keep both blocks in step if the field list
			// changes.
			command.m_id = 60005;
			command.m_url = "http://api.game.example/_slg_equipTakeOff";
			command.m_runtimeClass = "MsgCharaEquipTakeOff";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("equip_id", "100001");
			command.m_arg.addField("equip_reg_date", "1333006351");
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("chara_reg_date", "1332148341");
			NvNetworkHandler.getInstance().registerCommand( 60005, command );
			
			// Protocol 60006
			command = new NetworkCommand();
			// Sell, strengthen and buy each carry a type field starting at 0. Strengthen also adds
			// d, and buy uses equip_lv where the other two use reg_date.
			command.m_id = 60006;
			command.m_url = "http://api.game.example/_slg_equipSell";
			command.m_runtimeClass = "MsgCharaEquipSell";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("equip_id", "100001");
			command.m_arg.addField("reg_date", "1333006351");
			command.m_arg.addField("type", "0");
			NvNetworkHandler.getInstance().registerCommand( 60006, command );
			
			// Protocol 60007
			command = new NetworkCommand();
			// Four fields, the most among these three equipment commands.
			command.m_id = 60007;
			command.m_url = "http://api.game.example/_slg_equipStrengthen";
			command.m_runtimeClass = "MsgCharaEquipStrengthen";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("equip_id", "100001");
			command.m_arg.addField("reg_date", "1333006351");
			command.m_arg.addField("type", "0");
			command.m_arg.addField("d", "0");
			NvNetworkHandler.getInstance().registerCommand( 60007, command );
			
			// Protocol 60008
			command = new NetworkCommand();
			// Three fields. equip_lv starts at 0, and the block has no reg_date field.
			command.m_id = 60008;
			command.m_url = "http://api.game.example/_slg_equipBuy";
			command.m_runtimeClass = "MsgCharaEquipBuy";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("equip_id", "100001");
			command.m_arg.addField("equip_lv", "0");
			command.m_arg.addField("type", "0");
			NvNetworkHandler.getInstance().registerCommand( 60008, command );
			
			// Protocol 60009
			command = new NetworkCommand();
			// Slot extension carries only type and d, both starting at 0.
			command.m_id = 60009;
			command.m_url = "http://api.game.example/_slg_extendSlot";
			command.m_runtimeClass = "MsgExtendSlot";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("type", "0");
			command.m_arg.addField("d", "0");
			NvNetworkHandler.getInstance().registerCommand( 60009, command );
			
			// Protocol 60010
			command = new NetworkCommand();
			// Position change uses the base class name with three fields. Pet command 63001 has
			// the same shape and the same reg_date and position starting values, with pet_id in
			// place of chara_id.
			command.m_id = 60010;
			command.m_url = "http://api.game.example/_slg_changePosition";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("chara_id", "0");
			command.m_arg.addField("reg_date", "1333164916");
			command.m_arg.addField("position", "3");
			NvNetworkHandler.getInstance().registerCommand( 60010, command );
			
			// Protocol 60012
			command = new NetworkCommand();
			// No 60011 is registered, and 60012 follows 60010 directly. Training carries chara_id
			// and reg_date.
			command.m_id = 60012;
			command.m_url = "http://api.game.example/_slg_training";
			command.m_runtimeClass = "MsgTraining";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("chara_id", "500012");
			command.m_arg.addField("reg_date", "1341312812");
			NvNetworkHandler.getInstance().registerCommand( 60012, command );
			
			// Protocol 60013
			command = new NetworkCommand();
			// Uses the field name id rather than chara_id, with reg_date alongside it, and names
			// the base class.
			command.m_id = 60013;
			command.m_url = "http://api.game.example/_slg_fire";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("id", "500012");
			command.m_arg.addField("reg_date", "1340164082");
			NvNetworkHandler.getInstance().registerCommand( 60013, command );
			
			//==========================================
			//
			// Craft command
			//
			//==========================================
			
			// Protocol 61001
			command = new NetworkCommand();
			// Craft group. It follows the equipment commands' pattern of list, bag list, put-on,
			// take-off, strengthen, sell and buy, with craft_ in place of equip_ in the field
			// names.
			command.m_id = 61001;
			command.m_url = "http://api.game.example/_slg_getCraftList";
			command.m_runtimeClass = "MsgCharaCraftedList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("reg_date", "1333164916");
			NvNetworkHandler.getInstance().registerCommand( 61001, command );
			
			// Protocol 61002
			command = new NetworkCommand();
			// No argument, like the equipment bag list 60003.
			command.m_id = 61002;
			command.m_url = "http://api.game.example/_slg_craftList";
			command.m_runtimeClass = "MsgCharaCraftListinBag";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 61002, command );
			
			// Protocol 61003
			command = new NetworkCommand();
			// Unlike equipment put-on, craft put-on adds a fifth field, slot, starting at 1.
			command.m_id = 61003;
			command.m_url = "http://api.game.example/_slg_craftPutOn";
			command.m_runtimeClass = "MsgCharaCraftPutOn";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "100001");
			command.m_arg.addField("craft_reg_date", "1333006351");
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("chara_reg_date", "1332148341");
			command.m_arg.addField("slot", "1");
			NvNetworkHandler.getInstance().registerCommand( 61003, command );
			
			// Protocol 61004
			command = new NetworkCommand();
			// Four fields, matching 61003 except that slot is left out.
			command.m_id = 61004;
			command.m_url = "http://api.game.example/_slg_craftTakeOff";
			command.m_runtimeClass = "MsgCharaCraftTakeOff";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "100001");
			command.m_arg.addField("craft_reg_date", "1333006351");
			command.m_arg.addField("chara_id", "500001");
			command.m_arg.addField("chara_reg_date", "1332148341");
			NvNetworkHandler.getInstance().registerCommand( 61004, command );
			
			// Protocol 61005
			command = new NetworkCommand();
			// Craft strengthen starts reg_date at a different value from craft sell below,
			// although both describe the same craft_id starting value.
			command.m_id = 61005;
			command.m_url = "http://api.game.example/_slg_craftStrengthen";
			command.m_runtimeClass = "MsgCharaCraftStrengthen";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "100001");
			command.m_arg.addField("reg_date", "1332148341");
			command.m_arg.addField("type", "0");
			command.m_arg.addField("d", "0");
			NvNetworkHandler.getInstance().registerCommand( 61005, command );
			
			// Protocol 61006
			command = new NetworkCommand();
			command.m_id = 61006;
			command.m_url = "http://api.game.example/_slg_craftSell";
			command.m_runtimeClass = "MsgCharaCraftSell";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "100001");
			command.m_arg.addField("reg_date", "1333006351");
			command.m_arg.addField("type", "0");
			NvNetworkHandler.getInstance().registerCommand( 61006, command );
			
			// Protocol 61007
			command = new NetworkCommand();
			// Craft buy carries craft_lv where sell carries reg_date, the same split as in
			// equipment buy 60008.
			command.m_id = 61007;
			command.m_url = "http://api.game.example/_slg_craftBuy";
			command.m_runtimeClass = "MsgCharaCraftBuy";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "100001");
			command.m_arg.addField("craft_lv", "0");
			command.m_arg.addField("type", "0");
			NvNetworkHandler.getInstance().registerCommand( 61007, command );
			
			// Protocol 61008
			command = new NetworkCommand();
			// Exchange carries two craft id and date pairs, and the t_ pair starts equal to the
			// first pair.
			command.m_id = 61008;
			command.m_url = "http://api.game.example/_slg_craftExchange";
			command.m_runtimeClass = "MsgCharaCraftExchange";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "300010");
			command.m_arg.addField("craft_reg_date", "1345017178");
			command.m_arg.addField("t_craft_id", "300010");
			command.m_arg.addField("t_craft_reg_date", "1345017178");
			NvNetworkHandler.getInstance().registerCommand( 61008, command );
			
			// Protocol 61009
			command = new NetworkCommand();
			// Slot change starts slot at 3, where craft put-on above starts it at 1.
			command.m_id = 61009;
			command.m_url = "http://api.game.example/_slg_craftChangeSlot";
			command.m_runtimeClass = "MsgCharaCraftChangeSlot";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("craft_id", "300010");
			command.m_arg.addField("craft_reg_date", "1345017178");
			command.m_arg.addField("slot", "3");
			NvNetworkHandler.getInstance().registerCommand( 61009, command );
			
			//==========================================
			//
			// Scroll command
			//
			//==========================================
			
			// Protocol 62001
			command = new NetworkCommand();
			// Scroll group. The list command takes no argument.
			command.m_id = 62001;
			command.m_url = "http://api.game.example/_slg_getScrollList";
			command.m_runtimeClass = "MsgCharaScrollList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 62001, command );
			
			// Protocol 62002
			command = new NetworkCommand();
			// 62002 to 62005 all point at one endpoint and carry a single scroll_id field. Each id
			// differs from the others only in class name and in the starting scroll_id.
			command.m_id = 62002;
			command.m_url = "http://api.game.example/_slg_useScroll";
			command.m_runtimeClass = "MsgCharaScrollUse";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("scroll_id", "202001");
			NvNetworkHandler.getInstance().registerCommand( 62002, command );
			
			// Protocol 62003
			command = new NetworkCommand();
			// Starts scroll_id at a different value from 62002, 62004 and 62005, which share one
			// starting value.
			command.m_id = 62003;
			command.m_url = "http://api.game.example/_slg_useScroll";
			command.m_runtimeClass = "MsgCharaScrollUseEquip";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("scroll_id", "201001");
			NvNetworkHandler.getInstance().registerCommand( 62003, command );
			
			// Protocol 62004
			command = new NetworkCommand();
			command.m_id = 62004;
			command.m_url = "http://api.game.example/_slg_useScroll";
			command.m_runtimeClass = "MsgCharaScrollUseCraft";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("scroll_id", "202001");
			NvNetworkHandler.getInstance().registerCommand( 62004, command );
			
			// Protocol 62005
			command = new NetworkCommand();
			// Last of the four scroll commands that share one endpoint.
			command.m_id = 62005;
			command.m_url = "http://api.game.example/_slg_useScroll";
			command.m_runtimeClass = "MsgCharaScrollUseFuse";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("scroll_id", "202001");
			NvNetworkHandler.getInstance().registerCommand( 62005, command );
			
			//==========================================
			//
			// Pet command
			//
			//==========================================
			
			// Protocol 63001
			command = new NetworkCommand();
			// Pet group. The registration order is 63001, 63002, 63005, 63003, 63004, so ids here
			// do not run in ascending order.
			command.m_id = 63001;
			command.m_url = "http://api.game.example/_slg_petChangePosition";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("pet_id", "550001");
			command.m_arg.addField("reg_date", "1333164916");
			command.m_arg.addField("position", "3");
			NvNetworkHandler.getInstance().registerCommand( 63001, command );
			
			// Protocol 63002
			command = new NetworkCommand();
			// Three fields. The keys c and event_id are kept under these names as written, and
			// type starts at 1.
			command.m_id = 63002;
			command.m_url = "http://api.game.example/_slg_getRandomNinjaEx";
			command.m_runtimeClass = "MsgGetRandomList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("type", "1");
			command.m_arg.addField("c", "1");
			command.m_arg.addField("event_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 63002, command );
			
			// Protocol 63005
			command = new NetworkCommand();
			// Pet training carries pet_id and reg_date, the same two starting values used in
			// 63001.
			command.m_id = 63005;
			command.m_url = "http://api.game.example/_slg_petTraining";
			command.m_runtimeClass = "MsgPetTraining";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("pet_id", "550001");
			command.m_arg.addField("reg_date", "1333164916");
			NvNetworkHandler.getInstance().registerCommand( 63005, command );
			
			// Protocol 63003
			command = new NetworkCommand();
			// Two pet id and date pairs, a and b, with both dates starting at the same value.
			command.m_id = 63003;
			command.m_url = "http://api.game.example/_slg_petRankUp";
			command.m_runtimeClass = "MsgPetAdvance";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("pet_a_id", "550001");
			command.m_arg.addField("pet_a_reg_date", "1333164916");
			command.m_arg.addField("pet_b_id", "500001");
			command.m_arg.addField("pet_b_reg_date", "1333164916");
			NvNetworkHandler.getInstance().registerCommand( 63003, command );
			
			// Protocol 63004
			command = new NetworkCommand();
			// No argument for this pet command.
			command.m_id = 63004;
			command.m_url = "http://api.game.example/_slg_starUp";
			command.m_runtimeClass = "MsgNinjaEvolution";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 63004, command );
			
			//==========================================
			//
			// Item Command
			//
			//==========================================
			
			// Protocol 70001
			command = new NetworkCommand();
			// Item group. The buy command carries five fields, the most of any command in this
			// group.
			command.m_id = 70001;
			command.m_url = "http://api.game.example/_slg_buy";
			command.m_runtimeClass = "MsgShopBuy";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("shop_id", "600020");
			command.m_arg.addField("item_id", "200302");
			command.m_arg.addField("amount", "1");
			command.m_arg.addField("d", "1");
			command.m_arg.addField("type", "1");
			NvNetworkHandler.getInstance().registerCommand( 70001, command );
			
			
			// Protocol 70002
			command = new NetworkCommand();
			// Sell carries item_id, reg_date (starting at 0) and amount.
			command.m_id = 70002;
			command.m_url = "http://api.game.example/_slg_sell";
			command.m_runtimeClass = "MsgShopSell";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("item_id", "202001");
			command.m_arg.addField("reg_date", "0");
			command.m_arg.addField("amount", "1");
			NvNetworkHandler.getInstance().registerCommand( 70002, command );
			
			// Protocol 70003
			command = new NetworkCommand();
			// Reward fetch carries item_id alone. 70005, 70006 and 70103 name the same class.
			command.m_id = 70003;
			command.m_url = "http://api.game.example/_slg_getReward";
			command.m_runtimeClass = "MsgGetReward";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("item_id", "203001");
			NvNetworkHandler.getInstance().registerCommand( 70003, command );
			
			// Protocol 70004
			command = new NetworkCommand();
			// No argument.
			command.m_id = 70004;
			command.m_url = "http://api.game.example/_slg_getRewardList";
			command.m_runtimeClass = "MsgRewardList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 70004, command );
			
			// Protocol 70005
			command = new NetworkCommand();
			// 70005 and 70006 share an endpoint and a class name. 70006 adds event_id to the same
			// drop_id and reg_date fields, so the two ids differ by one field.
			command.m_id = 70005;
			command.m_url = "http://api.game.example/_slg_useReward";
			command.m_runtimeClass = "MsgGetReward";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("drop_id", "701001");
			command.m_arg.addField("reg_date", "0");
			NvNetworkHandler.getInstance().registerCommand( 70005, command );
			
			// Protocol 70006
			command = new NetworkCommand();
			command.m_id = 70006;
			command.m_url = "http://api.game.example/_slg_useReward";
			command.m_runtimeClass = "MsgGetReward";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("drop_id", "701001");
			command.m_arg.addField("reg_date", "0");
			command.m_arg.addField("event_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 70006, command );
			
			// Protocol 70007
			command = new NetworkCommand();
			// No argument.
			command.m_id = 70007;
			command.m_url = "http://api.game.example/_slg_getInviteInfo";
			command.m_runtimeClass = "MsgInviteInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 70007, command );
			
			// Protocol 70008
			command = new NetworkCommand();
		    command.m_id = 70008;
			command.m_url = "http://api.game.example/_slg_enterInviteCode";
			command.m_runtimeClass = "MsgEnterInviteCode";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("invite_code", "aaa");
			NvNetworkHandler.getInstance().registerCommand( 70008, command );
			
			// Protocol 70009
			command = new NetworkCommand();
			// code starts as an eleven-digit string. 10000000000 is above the 2147483647 limit of
			// a 32-bit int, but as a string literal it needs no conversion here.
			command.m_id = 70009;
			command.m_url = "http://api.game.example/_slg_fetchCodeGift";
			command.m_runtimeClass = "MsgCodeGift";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("code", "10000000000");
			NvNetworkHandler.getInstance().registerCommand( 70009, command );
			
			// Protocol 70010
			command = new NetworkCommand();
			command.m_id = 70010;
			command.m_url = "http://api.game.example/_slg_getShopItemList";
			command.m_runtimeClass = "MsgShopItemList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 70010, command );
			
			// Protocol 70011
			command = new NetworkCommand();
			// The shop buy command names MsgShopSellResult. Its good_id starts with the same
			// eleven-digit string as code in 70009, and event_id starts at a non-zero value.
			command.m_id = 70011;
			command.m_url = "http://api.game.example/_slg_shopBuy";
			command.m_runtimeClass = "MsgShopSellResult";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("good_id", "10000000000");
			command.m_arg.addField("amount", "1");
			command.m_arg.addField("event_id", "710001");
			NvNetworkHandler.getInstance().registerCommand( 70011, command );
			
			// Protocol 70012
			command = new NetworkCommand();
			// No argument.
			command.m_id = 70012;
			command.m_url = "http://api.game.example/_slg_getMultiReward";
			command.m_runtimeClass = "MsgGetRewardMulti";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 70012, command );
			
			// Protocol 70101
			command = new NetworkCommand();
			// Money tree commands 70101 to 70103 are numbered apart from 70001 to 70012. Each
			// carries a single field.
			command.m_id = 70101;
			command.m_url = "http://api.game.example/_slg_initMoneytree";
			command.m_runtimeClass = "MsgInitMoneyTree";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("page", "1");
			NvNetworkHandler.getInstance().registerCommand( 70101, command );
			
			// Protocol 70102
			command = new NetworkCommand();
			command.m_id = 70102;
			command.m_url = "http://api.game.example/_slg_shakeMoneytree";
			command.m_runtimeClass = "MsgShakeMoneyTree";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("type", "0");
			NvNetworkHandler.getInstance().registerCommand( 70102, command );
			
			// Protocol 70103
			command = new NetworkCommand();
			// Watering names MsgGetReward, shared with 70003, 70005 and 70006.
			command.m_id = 70103;
			command.m_url = "http://api.game.example/_slg_waterMoneytree";
			command.m_runtimeClass = "MsgGetReward";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("tgt_player_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 70103, command );
			
			//==================================================
			//
			// Notice command
			//
			//=================================================
			
			// Protocol 80000
			command = new NetworkCommand();
			// Notice fetch takes no argument and is the only command in its group.
			command.m_id = 80000;
			command.m_url = "http://api.game.example/_slg_noticeFetch";
			command.m_runtimeClass = "MsgNoticeFetch";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 80000, command );
			
			//==============================================
			//
			// Series command
			//
			//=============================================
			
			//Protocol 90000
			command = new NetworkCommand();
			// Series group. series_id starts at 0 here but at a non-zero value in 90006.
			command.m_id = 90000;
			command.m_url = "http://api.game.example/_slg_getCollectionList";
			command.m_runtimeClass = "MsgCollectionList";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("series_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 90000, command );
			
			// Protocol 90001
			command = new NetworkCommand();
			// Two fields. page starts at 1, as it also does in 70101 and 90003.
			command.m_id = 90001;
			command.m_url = "http://api.game.example/_slg_getCollectionHolders";
			command.m_runtimeClass = "MsgCollectionHolders";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("collection_id", "230001");
			command.m_arg.addField("page", "1");
			NvNetworkHandler.getInstance().registerCommand( 90001, command );
			
		
			// Protocol 90002
			command = new NetworkCommand();
			// Collection battle carries collection_id and tgt_player_id.
			command.m_id = 90002;
			command.m_url = "http://api.game.example/_slg_collectionBattle";
			command.m_runtimeClass = "MsgCollectionBattle";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("collection_id", "230001");
			command.m_arg.addField("tgt_player_id", "123456");
			NvNetworkHandler.getInstance().registerCommand( 90002, command );
			
			
			// Protocol 900021
			command = new NetworkCommand();
			// Id 900021 has six digits, though it is registered between 90002 and 90003. It reuses
			// 90002's class name and both fields with the same starting values, under a different
			// endpoint.
			command.m_id = 900021;
			command.m_url = "http://api.game.example/_slg_revengeBattle";
			command.m_runtimeClass = "MsgCollectionBattle";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("collection_id", "230001");
			command.m_arg.addField("tgt_player_id", "123456");
			NvNetworkHandler.getInstance().registerCommand( 900021, command );
						
			
			// Protocol 90003
			command = new NetworkCommand();
			// Battle history carries only page, starting at 1.
			command.m_id = 90003;
			command.m_url = "http://api.game.example/_slg_collectionBattleHistory";
			command.m_runtimeClass = "MsgBattleHistory";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("page", "1");
			NvNetworkHandler.getInstance().registerCommand( 90003, command );
			
			// Protocol 90004
			command = new NetworkCommand();
			// Trap purchase carries three fields. setTrap below uses the base class name with
			// collection_id and trap_id, and both commands start trap_id at the same value.
			command.m_id = 90004;
			command.m_url = "http://api.game.example/_slg_buyTrap";
			command.m_runtimeClass = "MsgBuyTrap";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("trap_id", "201001");
			command.m_arg.addField("amount", "1");
			command.m_arg.addField("d", "1");
			NvNetworkHandler.getInstance().registerCommand( 90004, command );
			
			// Protocol 90005
			command = new NetworkCommand();
			command.m_id = 90005;
			command.m_url = "http://api.game.example/_slg_setTrap";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("collection_id", "203001");
			command.m_arg.addField("trap_id", "201001");
			NvNetworkHandler.getInstance().registerCommand( 90005, command );
			
			// Protocol 90006
			command = new NetworkCommand();
			// One field, series_id, starting at a non-zero value.
			command.m_id = 90006;
			command.m_url = "http://api.game.example/_slg_getCompReward";
			command.m_runtimeClass = "MsgSeriesReward";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("series_id", "203000");
			NvNetworkHandler.getInstance().registerCommand( 90006, command );
			
			// Protocol 90007
			command = new NetworkCommand();
			// Retrain carries three fields. locked_attrs starts as a short text value rather than
			// a number.
			command.m_id = 90007;
			command.m_url = "http://api.game.example/_slg_retrain";
			command.m_runtimeClass = "MsgRetrain";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("chara_id", "500002");
			command.m_arg.addField("reg_date", "1340000000");
			command.m_arg.addField("locked_attrs", "wiz");
			NvNetworkHandler.getInstance().registerCommand( 90007, command );
			
			// Protocol 90008
			command = new NetworkCommand();
			// No argument.
			command.m_id = 90008;
			command.m_url = "http://api.game.example/_slg_maturityBillboard";
			command.m_runtimeClass = "MsgReputeRanking";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 90008, command );
			
			//=================================
			//
			// Event modules
			//===================================
			
			// Protocol 91001
			command = new NetworkCommand();
			// This is the only command whose endpoint uses a different host from every other
			// block. Changing the host shared by the rest leaves this one as it is.
			command.m_id = 91001;
			command.m_url = "http://api2.game.example/_slg_eventsBillboard";
			command.m_runtimeClass = "MsgActivityList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 91001, command);
			
			// Protocol 91002
			command = new NetworkCommand();
			// No argument.
			command.m_id = 91002;
			command.m_url = "http://api.game.example/_slg_getGiftList";
			command.m_runtimeClass = "MsgGiftList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 91002, command);
			
			// Protocol 91003
			command = new NetworkCommand();
			// One field, gift_id.
			command.m_id = 91003;
			command.m_url = "http://api.game.example/_slg_giftFetch";
			command.m_runtimeClass = "MsgGetGift";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("gift_id", "203304");
			NvNetworkHandler.getInstance().registerCommand( 91003, command);

			//=================================
			//
			// Raid boss
			//===================================
			
			// Protocol 100001
			command = new NetworkCommand();
			// Raid boss group. Of 100001 to 100016, only 100007 and 100008 carry a field,
			// checksum, and both start it with the same literal.
			command.m_id = 100001;
			command.m_url = "http://api.game.example/_slg_initBossWorldMap";
			command.m_runtimeClass = "MsgRaidBossArea";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100001, command);
			
			// Protocol 100002
			command = new NetworkCommand();
			// No argument.
			command.m_id = 100002;
			command.m_url = "http://api.game.example/_slg_caseTrigger";
			command.m_runtimeClass = "MsgTrigRaidBoss";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100002, command);
			
			// Protocol 100003
			command = new NetworkCommand();
			// No argument.
			command.m_id = 100003;
			command.m_url = "http://api.game.example/_slg_getBossList";
			command.m_runtimeClass = "MsgRaidBossList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100003, command);
			
			// Protocol 100004
			command = new NetworkCommand();
			// No argument.
			command.m_id = 100004;
			command.m_url = "http://api.game.example/_slg_getBossDetail";
			command.m_runtimeClass = "MsgRaidBossDetail";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100004, command);
			
			// Protocol 100005
			command = new NetworkCommand();
			// Give-up names the base class, as do 100008 and 100016.
			command.m_id = 100005;
			command.m_url = "http://api.game.example/_slg_giveUp";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100005, command);
			
			// Protocol 100006
			command = new NetworkCommand();
			// No argument.
			command.m_id = 100006;
			command.m_url = "http://api.game.example/_slg_bossBattle";
			command.m_runtimeClass = "MsgBossBattle";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100006, command);
			
			// Protocol 100007
			command = new NetworkCommand();
			// One field, checksum.
			command.m_id = 100007;
			command.m_url = "http://api.game.example/_slg_friendGreet";
			command.m_runtimeClass = "MsgTrigRaidBossFriendGreet";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("checksum", "aaa");
			NvNetworkHandler.getInstance().registerCommand( 100007, command);
			
			// Protocol 100008
			command = new NetworkCommand();
			// Names the base class, with the same checksum field as 100007.
			command.m_id = 100008;
			command.m_url = "http://api.game.example/_slg_secretPurchase";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("checksum", "aaa");
			NvNetworkHandler.getInstance().registerCommand( 100008, command);
			
			// Protocol 100009
			command = new NetworkCommand();
			// No argument.
			command.m_id = 100009;
			command.m_url = "http://api.game.example/_slg_gainScore";
			command.m_runtimeClass = "MsgRaidBossScore";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100009, command);
			
			// Protocol 100010
			command = new NetworkCommand();
			// 100010, 100014 and 100015 share one endpoint and differ only in id and class name.
			// 100011 and 100012 are registered near the top of the method for other endpoints, and
			// 100013 is not registered anywhere in this method.
			command.m_id = 100010;
			command.m_url = "http://api.game.example/_slg_getRaidbossScoreList";
			command.m_runtimeClass = "MsgRaidBossGuildInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100010, command);
			
			// Protocol 100014
			command = new NetworkCommand();
			// Same endpoint as 100010, with a different class name.
			command.m_id = 100014;
			command.m_url = "http://api.game.example/_slg_getRaidbossScoreList";
			command.m_runtimeClass = "MsgRaidBossPlayerInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100014, command);
			
			// Protocol 100015
			command = new NetworkCommand();
			// Third command on the same score-list endpoint.
			command.m_id = 100015;
			command.m_url = "http://api.game.example/_slg_getRaidbossScoreList";
			command.m_runtimeClass = "MsgRaidBossGuildMemberInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100015, command);
			
			// Protocol 100016
			command = new NetworkCommand();
			// Names the base class and takes no argument.
			command.m_id = 100016;
			command.m_url = "http://api.game.example/_slg_allGiveUp";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 100016, command);
			
			
			//=================================
			//
			// Actvity modules
			//===================================
			
			// Protocol 110001
			command = new NetworkCommand();
			// Activity group: three commands, none with an argument.
			command.m_id = 110001;
			command.m_url = "http://api.game.example/_slg_dailyLoginBillboard";
			command.m_runtimeClass = "MsgSignData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 110001, command);
			
			// Protocol 110002
			command = new NetworkCommand();
			command.m_id = 110002;
			command.m_url = "http://api.game.example/_slg_dailySign";
			command.m_runtimeClass = "MsgSignDaily";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 110002, command);
			
			// Protocol 110003
			command = new NetworkCommand();
			command.m_id = 110003;
			command.m_url = "http://api.game.example/_slg_reSign";
			command.m_runtimeClass = "MsgSignAgain";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 110003, command);
			
			//=================================
			//
			// Guide
			//===================================
			
			// Protocol 120001
			command = new NetworkCommand();
			// Guide list takes no argument.
			command.m_id = 120001;
			command.m_url = "http://api.game.example/_slg_getGuideList";
			command.m_runtimeClass = "MsgHelpInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 120001, command);
			

			//=======================================
			
			// Protocol 11001
			command = new NetworkCommand();
			// Registered after ids as high as 120001, though its ids run from 11001 to 11010.
			// 11001 carries two fields, client_version and sdk_name, with fixed string starting
			// values.
			command.m_id = 11001;
			command.m_url = "http://api.game.example/_slg_gotoTestProd";
			command.m_runtimeClass = "MsgWorldProdChk";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			// client_version is a dotted string and is not parsed here. It is stored as given.
			command.m_arg.addField("client_version", "1.0.5");

			command.m_arg.addField("sdk_name", "android_cn");
			NvNetworkHandler.getInstance().registerCommand( 11001, command);
			
			// Protocol 11003
			command = new NetworkCommand();
			// Shares the endpoint of 10000 but names MsgSession and carries the same four fields
			// as 10009.
			command.m_id = 11003;
			command.m_url = "http://api.game.example/_slg_createSession";
			command.m_runtimeClass = "MsgSession";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("verifier", "0");
			command.m_arg.addField("oauth_token", "0");
			command.m_arg.addField("version", "Rev 0.1.0.x");
			command.m_arg.addField("device_id", "0");
			NvNetworkHandler.getInstance().registerCommand( 11003, command);
			
			// Protocol 11004
			command = new NetworkCommand();
			// No argument.
			command.m_id = 11004;
			command.m_url = "http://api.game.example/_slg_getWorldList";
			command.m_runtimeClass = "MsgWorldList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 11004, command );
			
			// Protocol 11010
			command = new NetworkCommand();
			// 11010 is registered before 11005, so block order does not need to match id order.
			command.m_id = 11010;
			command.m_url = "http://api.game.example/_slg_getPlayerList";
			command.m_runtimeClass = "MsgPlayerList";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 11010, command );
			
			// Protocol 11005
			command = new NetworkCommand();
			// Player login carries world_id, device_id and player_id, all starting at 1, where
			// most other id-like fields in this method start at 0.
			command.m_id = 11005;
			command.m_url = "http://api.game.example/_slg_playerLogin";
			command.m_runtimeClass = "MsgWorldPlayerLogin";
			command.m_compress = true;
			command.m_arg = new NetworkArgument();
			command.m_arg.addField("world_id", "1");
			command.m_arg.addField("device_id", "1");
			command.m_arg.addField("player_id", "1");
			NvNetworkHandler.getInstance().registerCommand( 11005, command );


			//=======================================
			//
			// Chat Module //
			//=======================================
			
			// Protocol 130001
			command = new NetworkCommand();
			// Chat: both commands register without an argument.
			command.m_id = 130001;
			command.m_url = "http://api.game.example/_slg_commitChat";
			command.m_runtimeClass = "MsgChatSendInfo";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 130001, command );
			
			// Protocol 130002
			command = new NetworkCommand();
			command.m_id = 130002;
			command.m_url = "http://api.game.example/_slg_getChatList";
			command.m_runtimeClass = "MsgChatRecord";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 130002, command );


			//========================================
			//
			// Guild
			//=========================================
			
			// Protocol 140001
			command = new NetworkCommand();
			// Guild group: every command from 140001 to 140014 registers without an argument.
			// MsgGuildBase is named by 140009, 140010, 140012 and 140013, and the base class by
			// 140008 and 140014.
			command.m_id = 140001;
			command.m_url = "http://api.game.example/_slg_getGuildList";
			command.m_runtimeClass = "MsgGuildListData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140001, command );
			
			// Protocol 140002
			command = new NetworkCommand();
			command.m_id = 140002;
			command.m_url = "http://api.game.example/_slg_createMyGuild";
			command.m_runtimeClass = "MsgGuildCreateData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140002, command );
			
			// Protocol 140003
			command = new NetworkCommand();
			command.m_id = 140003;
			command.m_url = "http://api.game.example/_slg_getGuildInfo";
			command.m_runtimeClass = "MsgGuildMainData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140003, command );
			
			// Protocol 140004
			command = new NetworkCommand();
			command.m_id = 140004;
			command.m_url = "http://api.game.example/_slg_guildBuildBillboard";
			command.m_runtimeClass = "MsgGuildBuildData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140004, command );
						
			// Protocol 140005
			command = new NetworkCommand();
			// No argument.
			command.m_id = 140005;
			command.m_url = "http://api.game.example/_slg_dailyGuildSign";
			command.m_runtimeClass = "MsgGuildSign";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140005, command );
			
			// Protocol 140006
			command = new NetworkCommand();
			command.m_id = 140006;
			command.m_url = "http://api.game.example/_slg_guildDonate";
			command.m_runtimeClass = "MsgGuildDonate";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140006, command );
			
			// Protocol 140007
			command = new NetworkCommand();
			command.m_id = 140007;
			command.m_url = "http://api.game.example/_slg_guildManageBillboard";
			command.m_runtimeClass = "MsgGuildManageData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140007, command );
			
			// Protocol 140008
			command = new NetworkCommand();
			// Names the base class.
			command.m_id = 140008;
			command.m_url = "http://api.game.example/_slg_applyJoinGuild";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140008, command );
			
			// Protocol 140009
			command = new NetworkCommand();
			// Names MsgGuildBase.
			command.m_id = 140009;
			command.m_url = "http://api.game.example/_slg_handleGuildApply";
			command.m_runtimeClass = "MsgGuildBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140009, command );
			
			// Protocol 140010
			command = new NetworkCommand();
			command.m_id = 140010;
			command.m_url = "http://api.game.example/_slg_quitGuild";
			command.m_runtimeClass = "MsgGuildBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140010, command );
			
			// Protocol 140011
			command = new NetworkCommand();
			// Guild level-up has a class of its own and no argument.
			command.m_id = 140011;
			command.m_url = "http://api.game.example/_slg_guildLevelUp";
			command.m_runtimeClass = "MsgGuildLevelUp";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140011, command );
			
			// Protocol 140012
			command = new NetworkCommand();
			command.m_id = 140012;
			command.m_url = "http://api.game.example/_slg_changeGuildMessage";
			command.m_runtimeClass = "MsgGuildBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140012, command );
			
			// Protocol 140013
			command = new NetworkCommand();
			command.m_id = 140013;
			command.m_url = "http://api.game.example/_slg_changeMemberPosition";
			command.m_runtimeClass = "MsgGuildBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140013, command );
			
			// Protocol 140014
			command = new NetworkCommand();
			// Names the base class and is the last id in the 140000 range.
			command.m_id = 140014;
			command.m_url = "http://api.game.example/_slg_cancelGuild";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 140014, command );
			
			// Protocol 150001
			command = new NetworkCommand();
			// The 150000 range continues without a divider of its own. Like the guild commands,
			// none of these register arguments, and 150002, 150004 and 150009 name the base class.
			command.m_id = 150001;
			 command.m_url = "http://api.game.example/_slg_guildShopBillboard";
			command.m_runtimeClass = "MsgVillageShopMainData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150001, command );
			
			// Protocol 150002
			command = new NetworkCommand();
			command.m_id = 150002;
			command.m_url = "http://api.game.example/_slg_guildShopBuyItem";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150002, command );
			
			// Protocol 150003
			command = new NetworkCommand();
			command.m_id = 150003;
			command.m_url = "http://api.game.example/_slg_guildShopLevelUpBillboard";
			command.m_runtimeClass = "MsgVillageShopLvUpData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150003, command );
			
			// Protocol 150004
			command = new NetworkCommand();
			command.m_id = 150004;
			command.m_url = "http://api.game.example/_slg_guildShopLevelUp";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150004, command );
			
			// Protocol 150005
			command = new NetworkCommand();
			// No argument.
			command.m_id = 150005;
			command.m_url = "http://api.game.example/_slg_scienceMuseum";
			command.m_runtimeClass = "MsgTechnologyListData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150005, command );
			
			// Protocol 150006
			command = new NetworkCommand();
			command.m_id = 150006;
			command.m_url = "http://api.game.example/_slg_getSmDonateBillboard";
			command.m_runtimeClass = "MsgTechnologyDonateData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150006, command );
			
			// Protocol 150007
			command = new NetworkCommand();
			command.m_id = 150007;
			command.m_url = "http://api.game.example/_slg_scienceDonate";
			command.m_runtimeClass = "MsgTechnologyDonateBack";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150007, command );
			
			// Protocol 150008
			command = new NetworkCommand();
			command.m_id = 150008;
			command.m_url = "http://api.game.example/_slg_smLvUpBillboard";
			command.m_runtimeClass = "MsgTechnologyLvUpData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150008, command );
			
			// Protocol 150009
			command = new NetworkCommand();
			command.m_id = 150009;
			command.m_url = "http://api.game.example/_slg_scienceMuseumLvUp";
			command.m_runtimeClass = "MsgBase";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150009, command );
			
			// Protocol 150010
			command = new NetworkCommand();
			command.m_id = 150010;
			command.m_url = "http://api.game.example/_slg_yardScene";
			command.m_runtimeClass = "MsgUnionBuildingData";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 150010, command );
			
			// Protocol 151001
			command = new NetworkCommand();
			// 151001 to 151003 take no argument.
			command.m_id = 151001;
			command.m_url = "http://api.game.example/_slg_initHunteryard";
			command.m_runtimeClass = "MsgUnionHuntGround";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 151001, command );
			
			// Protocol 151002
			command = new NetworkCommand();
			command.m_id = 151002;
			command.m_url = "http://api.game.example/_slg_hunteryardBattle";
			command.m_runtimeClass = "MsgUnionHuntBattle";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 151002, command );
			
			// Protocol 151003
			command = new NetworkCommand();
			command.m_id = 151003;
			command.m_url = "http://api.game.example/_slg_refreshHy";
			command.m_runtimeClass = "MsgUnionHuntGroundRefresh";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 151003, command );
			
			// Protocol 152001
			command = new NetworkCommand();
			// 152001 and 152002 are the last registrations before the flag is set.
			command.m_id = 152001;
			command.m_url = "http://api.game.example/_slg_yardStatueBillboard";
			command.m_runtimeClass = "MsgUnionStatue";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 152001, command );
			
			// Protocol 152002
			command = new NetworkCommand();
			command.m_id = 152002;
			command.m_url = "http://api.game.example/_slg_yardStatueVisit";
			command.m_runtimeClass = "MsgUnionStatueVisitAction";
			command.m_compress = true;
			NvNetworkHandler.getInstance().registerCommand( 152002, command );
	
			// Set only after the last registerCommand call returns. A throw anywhere above leaves
			// the method able to run again from the start, and any call after this point returns
			// at the guard.
			s_bDone = true;
		}		
	}
}
