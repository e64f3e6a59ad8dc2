using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The game's helper functions: logging, instantiating, walking widget trees, screen ratio, the school and rank
// tables (sprite names, text keys, colour codes), time stamps, hashing and unzipping the server's replies, and the
// few platform calls (menu bar, network, storage, quit).
public static class Utility
{
	// return true when the callback has handled the node's subtree itself (enumWidgets does not go into it)
	public delegate bool widgetCallback(Transform tr, object args);

	public delegate void InstCallBack(UnityEngine.Object realobj);

	// how the first version relates to the second
	public enum E_VERSION_COMPARE
	{
		E_EQUAL = 0,		// same version
		E_ADVANCE,			// newer than the other
		E_BEHIND,			// older than the other
	}

	public enum E_NETWORK_ENV
	{
		E_NETENV_WIFI = 0,
		E_NETENV_GPRS,
	}

	// the game's UI is laid out for this screen size
	private const float kDesignWidth = 960f;
	private const float kDesignHeight = 640f;

	// separates the parts of a dictionary description (seal rule | seal text, quest text | finished quest text)
	private const string kCuterWords = "|";

	// the Java side of the Android build (the native plugin); only the Android path calls it
	public static AndroidJavaObject m_JavaClass = new IxdalorNative();

	public static bool AuthSinaForce = false;
	public static bool AuthTencentForce = false;
	public static bool CanSendNotification = false;

	// the platform SDK's menu bar and back-key state as the game last set them
	private static bool m_MenuBarVisible = false;
	private static bool m_SdkKeyBackClosed = false;

	private static AsynInstantiator m_AsynHost = null;

	#region log
	public static void DebugLog(object message, UnityEngine.Object context = null, bool isBreak = false)
	{
		if (context != null)
		{
			Debug.Log(message, context);
		}
		else
		{
			Debug.Log(message);
		}
		if (isBreak)
		{
			DebugBreak();
		}
	}

	public static void DebugLogWarning(object message, UnityEngine.Object context = null, bool isBreak = false)
	{
		if (context != null)
		{
			Debug.LogWarning(message, context);
		}
		else
		{
			Debug.LogWarning(message);
		}
		if (isBreak)
		{
			DebugBreak();
		}
	}

	public static void DebugLogError(object message, UnityEngine.Object context = null, bool isBreak = false)
	{
		if (context != null)
		{
			Debug.LogError(message, context);
		}
		else
		{
			Debug.LogError(message);
		}
		if (isBreak)
		{
			DebugBreak();
		}
	}

	public static void DebugBreak()
	{
		Debug.Break();
	}
	#endregion

	#region objects
	public static UnityEngine.Object Instantiate(UnityEngine.Object original)
	{
		if (original == null)
		{
			DebugLogError("Utility.Instantiate: the object to instantiate is null");
			return null;
		}
		return UnityEngine.Object.Instantiate(original);
	}

	public static UnityEngine.Object Instantiate(UnityEngine.Object original, Vector3 position, Quaternion rotation)
	{
		if (original == null)
		{
			DebugLogError("Utility.Instantiate: the object to instantiate is null");
			return null;
		}
		return UnityEngine.Object.Instantiate(original, position, rotation);
	}

	// instantiates on a later frame and hands the copy (null when the original is gone) to the callback
	public static void InstantiateAsyn(UnityEngine.Object original, InstCallBack callback)
	{
		if (m_AsynHost == null)
		{
			GameObject go = new GameObject("UtilityInstantiateAsyn");
			UnityEngine.Object.DontDestroyOnLoad(go);
			m_AsynHost = go.AddComponent(typeof(AsynInstantiator)) as AsynInstantiator;
		}
		m_AsynHost.StartCoroutine(m_AsynHost.InstantiateLater(original, callback));
	}

	private class AsynInstantiator : MonoBehaviour
	{
		public IEnumerator InstantiateLater(UnityEngine.Object original, InstCallBack callback)
		{
			yield return null;
			UnityEngine.Object realobj = (original != null) ? Instantiate(original) : null;
			if (callback != null)
			{
				callback(realobj);
			}
		}
	}

	// calls the callback on every object under root (not root itself), depth first; a node whose callback
	// returns true is not entered
	public static void enumWidgets(Transform root, widgetCallback callback, object args = null)
	{
		if (root == null || callback == null)
		{
			return;
		}
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < root.childCount; ++i)
		{
			children.Add(root.GetChild(i));
		}
		foreach (Transform child in children)
		{
			if (child == null)
			{
				continue;
			}
			if (!callback(child, args))
			{
				enumWidgets(child, callback, args);
			}
		}
	}

	public static void SetLayer(GameObject go, int layer, bool recursive)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		if (recursive)
		{
			for (int i = 0; i < go.transform.childCount; ++i)
			{
				SetLayer(go.transform.GetChild(i).gameObject, layer, true);
			}
		}
	}

	// points every UIAnchor under the object at the camera that draws its layer
	public static void SetAnchorCamera(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		foreach (UIAnchor anchor in go.GetComponentsInChildren<UIAnchor>(true))
		{
			Camera cam = NGUITools.FindCameraForLayer(anchor.gameObject.layer);
			if (cam != null)
			{
				anchor.uiCamera = cam;
			}
		}
	}

	// the position of a widget in the space of its UI root
	public static Vector3 CalcuateWorldPosition(Transform tr)
	{
		if (tr == null)
		{
			return Vector3.zero;
		}
		return tr.root.InverseTransformPoint(tr.position);
	}

	// the screen size against the size the UI was made for
	public static Vector3 GetScreenRatio()
	{
		return new Vector3(Screen.width / kDesignWidth, Screen.height / kDesignHeight, 1f);
	}
	#endregion

	#region school and rank
	// school 1..8 are the player and ninja schools, 101.. the pets (monsters) of the same kinds
	private static readonly string[] s_SchoolNames = { "", "crow", "shark", "lizard", "fox", "butterfly", "bear", "", "ye" };
	private static readonly string[] s_SchoolKeys = { "", "Crow", "Shark", "Lizard", "Fox", "Butterfly", "Bear", "", "Ye" };
	// ranks 0..5: lower, middle, upper ninja, land, sky, shadow (ying)
	private static readonly string[] s_RankNames = { "lower", "middle", "up", "land", "sky", "ying" };
	private static readonly string[] s_RankKeys = { "Lower", "Middle", "Up", "Land", "Sky", "Ying" };
	private static readonly string[] s_RankColors = { "[000000]", "[32CD32]", "[0000ff]", "[800080]", "[ffa500]", "[ff0000]" };
	private static readonly string[] s_RankBattleColors = { "[ffffff]", "[00ff00]", "[0000ff]", "[800080]", "[ffa500]", "[ff0000]" };

	private static int SchoolIndex(int school)
	{
		int idx = school % 100;
		return (school > 0 && idx < s_SchoolNames.Length) ? idx : 0;
	}

	private static int RankIndex(int rank)
	{
		return Mathf.Clamp(rank, 0, s_RankNames.Length - 1);
	}

	// the school's icon ("crow", "shark" ...)
	public static string School2IconSpriteName(int school)
	{
		return s_SchoolNames[SchoolIndex(school)];
	}

	// the portrait frame of a character of that school (pets have their own frames)
	public static string School2SpriteName(int school)
	{
		string name = School2IconSpriteName(school);
		if (name == string.Empty)
		{
			return string.Empty;
		}
		return name + (school > 100 ? "_pet_frame" : "_frame");
	}

	public static string School2LocKey(int school)
	{
		string name = s_SchoolKeys[SchoolIndex(school)];
		if (name == string.Empty)
		{
			return string.Empty;
		}
		return (school > 100 ? "MonsterSchool" : "School") + name;
	}

	// a player's head icon: the school icon for a man (gender 0) or a woman
	public static string GetPlayerIconSpriteName(int school, int gender)
	{
		string name = School2IconSpriteName(school);
		if (name == string.Empty)
		{
			return string.Empty;
		}
		return name + (gender == 0 ? "_m" : "_f");
	}

	// a player's portrait texture, the same the battle's help attack shows
	public static string GetPlayerPortraitContextName(int school, int gender)
	{
		switch (school)
		{
			case 1:
				return (gender == 0) ? "yaren11M" : "yaren12F";
			case 2:
				return (gender == 0) ? "jiaoren06M" : "jiaoren05F";
			case 3:
				return (gender == 0) ? "xiren01M" : "xiren04F";
		}
		return "man2";
	}

	public static int MaxRank()
	{
		return s_RankNames.Length - 1;
	}

	public static string Rank2SpriteName(int rank)
	{
		return s_RankNames[RankIndex(rank)];
	}

	public static string Rank2LocKey(int rank)
	{
		return "Rank" + s_RankKeys[RankIndex(rank)];
	}

	public static string MonsterRank2LocKey(int rank)
	{
		return "MonsterRank" + s_RankKeys[RankIndex(rank)];
	}

	// the colour code of a character's name by its rank (NGUI "[rrggbb]")
	public static string Rank2ColorCode(int rank)
	{
		return s_RankColors[RankIndex(rank)];
	}

	// the colour code of a player's name by battle rank, on the battle and list screens
	public static string RankBattleColorCode(int rank)
	{
		return s_RankBattleColors[RankIndex(rank)];
	}

	// an item's name colour by its quality (rank)
	public static string SetItemQualityColor(int rank)
	{
		return Rank2ColorCode(rank);
	}

	// light name colours need a dark shadow to be read
	public static bool RankShadowColor(int rank, out Color shadowColor)
	{
		shadowColor = Color.black;
		string code = Rank2ColorCode(rank);
		int rgb = System.Convert.ToInt32(code.Substring(1, 6), 16);
		float r = ((rgb >> 16) & 0xff) / 255f;
		float g = ((rgb >> 8) & 0xff) / 255f;
		float b = (rgb & 0xff) / 255f;
		return (0.2126f * r + 0.7152f * g + 0.0722f * b) > 0.5f;
	}
	#endregion

	#region union
	// active time texts: 1 within a day, 2 XXX days, 3 XXX months, 4 XXX years
	public static string GetGuildMemberActiveKey(int type)
	{
		return "GuildMemberActive" + type;
	}

	// guild positions: 9 and above the leader, 8 a vice leader, below a member
	public static string GetGuildMemberLevelKey(int position)
	{
		if (position < 8)
		{
			return "GuildPositionMember";
		}
		if (position < 9)
		{
			return "GuildPositionVP";
		}
		return "GuildPositionCeo";
	}
	#endregion

	#region text
	public static string[] GetStrListByCuterWords(string str)
	{
		if (str == null)
		{
			return new string[0];
		}
		return str.Split(new string[] { kCuterWords }, System.StringSplitOptions.None);
	}

	// a quest's description before it is finished
	public static string GetQuestDetail(string desc)
	{
		string[] list = GetStrListByCuterWords(desc);
		return list.Length > 0 ? list[0] : string.Empty;
	}

	// a quest's description once it is finished
	public static string GetQuestFinDetail(string desc)
	{
		string[] list = GetStrListByCuterWords(desc);
		return list.Length > 0 ? list[list.Length - 1] : string.Empty;
	}

	// chat text without NGUI colour codes and without emoji (which the font cannot show)
	public static string TransformStringWithoutEmoticonsAndColors(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return string.Empty;
		}
		string text = System.Text.RegularExpressions.Regex.Replace(str, @"\[[0-9a-fA-F]{6}\]|\[-\]", string.Empty);
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (char.IsSurrogate(ch))
			{
				continue;
			}
			if ((ch >= '\u2600' && ch <= '\u27BF') || ch == '\uFE0F' || ch == '\u200D' || ch == '\u20E3')
			{
				continue;
			}
			sb.Append(ch);
		}
		return sb.ToString();
	}

	// a gift or invite code: letters and digits only
	public static bool InputStringChk(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return false;
		}
		foreach (char ch in str)
		{
			if (!((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')))
			{
				return false;
			}
		}
		return true;
	}

	// a player id typed on the title screen: a positive number
	public static bool InputPlayerIDChk(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return false;
		}
		foreach (char ch in str)
		{
			if (ch < '0' || ch > '9')
			{
				return false;
			}
		}
		int id;
		return int.TryParse(str, out id) && id > 0;
	}

	// lower-case hex MD5 of the UTF-8 text
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strToEncrypt ?? string.Empty);
		byte[] hashBytes;
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
		{
			hashBytes = md5.ComputeHash(bytes);
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder(32);
		for (int i = 0; i < hashBytes.Length; ++i)
		{
			sb.Append(hashBytes[i].ToString("x2"));
		}
		return sb.ToString();
	}

	// the server's gzip-compressed reply as text (a reply that is not compressed is read as it is)
	public static string UnzipString(byte[] data)
	{
		if (data == null || data.Length == 0)
		{
			return string.Empty;
		}
		if (data.Length < 2 || data[0] != 0x1f || data[1] != 0x8b)
		{
			return System.Text.Encoding.UTF8.GetString(data);
		}
		using (System.IO.MemoryStream input = new System.IO.MemoryStream(data))
		using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress))
		using (System.IO.StreamReader reader = new System.IO.StreamReader(zip, System.Text.Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
	#endregion

	#region time
	private static readonly System.DateTime s_UnixOrigin = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	// whole seconds since 1970-01-01 UTC
	public static double ConvertToUnixTimestamp(System.DateTime date)
	{
		System.DateTime utc = (date.Kind == System.DateTimeKind.Utc) ? date : date.ToUniversalTime();
		return System.Math.Floor((utc - s_UnixOrigin).TotalSeconds);
	}

	// the UTC time of a time stamp
	public static System.DateTime ConvertFromUnixTimestamp(double timestamp)
	{
		return s_UnixOrigin.AddSeconds(timestamp);
	}

	// seconds from now until the time stamp plus the cool-down (0 when it has passed)
	public static double GatherLeftSeconds(int timestamp, int coolDown = 0)
	{
		double left = (double)timestamp + coolDown - ConvertToUnixTimestamp(System.DateTime.Now);
		return left > 0 ? left : 0;
	}

	// a time stamp as local date/time; format flags: 1 year, 2 month, 4 day, 8 hour:minute
	// (7 = 2013/05/03, 14 = 05/03 12:30)
	public static string TimeDisplay(double timestamp, int format, NvLocalizationManager locMgr)
	{
		System.DateTime time = ConvertFromUnixTimestamp(timestamp).ToLocalTime();
		List<string> date = new List<string>();
		if ((format & 1) != 0)
		{
			date.Add(time.Year.ToString());
		}
		if ((format & 2) != 0)
		{
			date.Add(time.Month.ToString("00"));
		}
		if ((format & 4) != 0)
		{
			date.Add(time.Day.ToString("00"));
		}
		string text = string.Join("/", date.ToArray());
		if ((format & 8) != 0)
		{
			text += (text.Length > 0 ? " " : string.Empty) + time.ToString("HH:mm");
		}
		return text;
	}
	#endregion

	#region platform
	// compares dotted versions ("1.0.7.0.2") number by number; a missing number counts as 0
	public static E_VERSION_COMPARE VersionCompare(string version, string other)
	{
		string[] a = (version ?? string.Empty).Split('.');
		string[] b = (other ?? string.Empty).Split('.');
		int count = Mathf.Max(a.Length, b.Length);
		for (int i = 0; i < count; ++i)
		{
			int va = VersionPart(a, i);
			int vb = VersionPart(b, i);
			if (va != vb)
			{
				return (va > vb) ? E_VERSION_COMPARE.E_ADVANCE : E_VERSION_COMPARE.E_BEHIND;
			}
		}
		return E_VERSION_COMPARE.E_EQUAL;
	}

	private static int VersionPart(string[] parts, int index)
	{
		int value;
		if (index < parts.Length && int.TryParse(parts[index].Trim(), out value))
		{
			return value;
		}
		return 0;
	}

	// the desktop player is on a local network, as a phone on WiFi
	public static E_NETWORK_ENV GetNetworkEnvironment()
	{
		return E_NETWORK_ENV.E_NETENV_WIFI;
	}

	// free space (MB) where the game stores its downloads, -1 when unknown
	public static long GetStorageFreeSize()
	{
		try
		{
			string root = System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(Application.persistentDataPath));
			System.IO.DriveInfo drive = new System.IO.DriveInfo(root);
			return drive.AvailableFreeSpace / (1024 * 1024);
		}
		catch (System.Exception e)
		{
			DebugLogWarning("GetStorageFreeSize: " + e.Message);
			return -1;
		}
	}

	// the affiliate (channel) code the Android package carries; the desktop player has none
	public static string GetAffcode()
	{
		return string.Empty;
	}

	// the platform SDK's menu bar; the SDK stand-in has no menu bar, so the state is kept here
	public static void SetMenuBarVisible(bool visible)
	{
		m_MenuBarVisible = visible;
		DebugLog("SetMenuBarVisible: " + m_MenuBarVisible);
	}

	// tells the SDK the game takes the back key from now on (the SDK's start-up screens are over)
	public static void CloseSdkKeyBackFinish()
	{
		m_SdkKeyBackClosed = true;
		DebugLog("CloseSdkKeyBackFinish: " + m_SdkKeyBackClosed);
	}

	// quits the game: the engine ends the app
	public static void QuitGame()
	{
		DebugLog("QuitGame");
		Application.Quit();
	}
	#endregion
}
