// The game's constants: server addresses, build switches, motion ids, hurt results, resource names.
public static class NvConst
{
	// The game server's address comes from the setting GAME_SERVER_URL (e.g. http://127.0.0.1:8080);
	// PlatformRegister may switch kUrlRelease to the test server (kUrlSandbox).
	public static string kUrlRelease = ServerUrl("GAME_SERVER_URL");
	/// <summary>
	/// All three read the same setting, so they hold the same address until one is reassigned.
	/// </summary>
	public static string kUrlDevelop = ServerUrl("GAME_SERVER_URL");
	public static string kUrlSandbox = ServerUrl("GAME_SERVER_URL");
	// The version file, the asset root and the activity pictures: the setting GAME_ASSET_URL, else the game server.
	public static string kUrlAssets = ServerUrl("GAME_ASSET_URL") != string.Empty ? ServerUrl("GAME_ASSET_URL") : kUrlRelease;

	public static bool kIsDebugBuild = false;		// saves the battle scripts it receives (Assets/TmpJSON)
	public static bool kIsWriteMsg = false;			// with kIsDebugBuild, NvGlobalFunc.SaveJson writes its files

	// the forming screen opens as a scene of its own (FormingSceneSingltonControler), not as a dialog
	public static bool IsChangeSceneOpenForm = true;

	public const string kSDKName = "android_cn";

	// ImageLoader: downloads at a time, textures kept
	public const int kStreamloaderChannels = 4;
	public const int kMaxStreamedTexture = 32;

	// the player's own characters are 500001 .. kPlayerCharaIdRangeMax (3 schools x 2 genders)
	public const int kPlayerCharaIdRangeMax = 500006;

	// motion ids
	public const int WAIT_MOTION_ID = 1000;
	public const int RUN_MOTION_ID = 1004;
	public const int DEAD_MOTION_ID = 1003;
	// the character whose motion table answers for a character that lacks a motion
	public const int DEFAULT_MOTION_SKILLID = NvCharacterSetting.defaultCharId;

	// motions every fighter needs at the start of a battle
	public enum RoleActionIndex
	{
		/// <summary>
		/// IdleIndex equals WAIT_MOTION_ID (1000); change both together.
		/// </summary>
		IdleIndex = 1000,			// waiting
		PassiveActionIndex = 1002,	// being hit
		WinActionIndex = 1009,		// winning pose
	}

	// results of a hit as the battle script gives them
	public const string HURT_RESULT_HIT = "hit";
	/// <summary>
	/// These must equal the battle script's strings character for character.
	/// </summary>
	public const string HURT_RESULT_CRT = "critical";
	public const string HURT_RESULT_DODGE = "dodge";
	public const string HURT_RESULT_BUFFHIT = "buffhit";

	// billboard animation states for a hit and a critical hit
	public const string ANIM_CHAR_ATK = "char_atk";
	public const string ANIM_CHAR_CRTI = "char_crti";

	// the billboard (hp bar, damage numbers) over a fighter
	public const string FIGHT_BB_RESNAME = "Combat Prefabs/FightBB2";

	// appearance parts, the keys of Appearance.m_allItems as NvAvatar uses them: the model (2), the weapons in the
	// left (4) and right (5) hand
	public static class EAppearPartType
	{
		public const int BODY = 2;
		public const int LEFT_WEAPON = 4;
		public const int RIGHT_WEAPON = 5;
	}

	// the access code of NvFormingProxy.RequestCharaList
	public enum eCharacterType
	{
		Ninja = 0,
	}

	/// <summary>
	/// Game until SetRunType changes it; being static, the choice lasts across scene loads.
	/// </summary>
	private static RunType m_RunType = RunType.Game;

	public static RunType GetRunType()
	{
		return m_RunType;
	}

	public static void SetRunType(RunType type)
	{
		m_RunType = type;
	}

	/// <summary>
	/// An unset or empty setting gives string.Empty; a trailing '/' is cut, so callers can append a
	/// path that starts with '/'.
	/// </summary>
	private static string ServerUrl(string setting)
	{
		string url = System.Environment.GetEnvironmentVariable(setting);
		return string.IsNullOrEmpty(url) ? string.Empty : url.TrimEnd('/');
	}
}
