/*
 * Static settings for asset downloading: retry and concurrency limits, the bundle extension, and
 * the remote and local root paths used to build file locations.
 */
using System;
using UnityEngine;
using AssetLoadCallbak = AssetBundleLoader.AssetLoadCallbak;

public class AssetConst {
    public static readonly bool USE_ASSET_DOWNLOAD = true;
    public static readonly string BUNDLE_EXT = ".bat";

    /// <summary>
    /// 最大下载数量
    /// </summary>
    public static readonly int LOADING_MAX_COUNT = 15;

    /// <summary>
    /// 单个资源超时尝试下载重数
    /// </summary>
    public static readonly int LOADING_TRY_COUNT = 3;

    public static string BATTLE_SCENCE_PATH = "BattleScene/";
    public static string UI_SCENE_PATH = "UIScene/";

    //资源根地址
    private static string LOCALIZE_ROOT_URL { get { return NvConst.kUrlAssets + "/game"; } }
    //官方地址
    private static string DOWNLOAD_ROOT_URL { get { return LOCALIZE_ROOT_URL; } }
    //资源顶级下载地址
    private static string DOWNLOAD_URL_SUFFIX = "_V107";
	/// <summary>
	/// Evaluates to "android_cn" followed by the suffix.
	/// </summary>
	public static string DOWNLOAD_TOP_PATH = "android_" + E_LOCALIZATION_REV.CN.ToString ().ToLower () + DOWNLOAD_URL_SUFFIX;

    public static string NET_FILE_PATH { get { return DOWNLOAD_ROOT_URL + "/" + DOWNLOAD_TOP_PATH + "/"; } }

    /// <summary>
    /// Local copies live under a fixed folder inside the persistent data path.
    /// </summary>
    public static string LOCAL_FILE_PATH { get { return Application.persistentDataPath + "/TESTA/"; } }

    public static string GetRandowParams()
    {
        // Joins the current millisecond (0 to 999) and a random float as text, so 417 and 0.25
        // give "?time=4170.25".
        return "?time=" + DateTime.Now.Millisecond + UnityEngine.Random.value;
    }
}
