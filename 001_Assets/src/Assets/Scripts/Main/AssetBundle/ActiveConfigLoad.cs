/*
 * Keeps one lazily created instance that maps config table names to assets from the downloaded
 * "configs" bundle, and to the IConfigStore objects that asked for them. Stores call LoadConfig,
 * which registers the store under the table name. It returns the bundled asset once that has
 * arrived, and the Resources copy before then. When the bundle load finishes, the callback refills
 * the asset table and asks each registered store whose table is in the bundle to reload, so stores
 * that read too early pick up the bundled data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class ActiveConfigLoad
{
    private static readonly string CONFIGS_LOAD_PATH = "configs";

    private static ActiveConfigLoad _inst;

    /// <summary>
    /// Maps each table name to its bundled asset, and is rebuilt on each successful bundle load.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> textTab = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Maps each table name to the first store that requested it; entries are only added, never
    /// replaced.
    /// </summary>
    private Dictionary<string, IConfigStore> storeTab = new Dictionary<string, IConfigStore>();

    public static ActiveConfigLoad Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new ActiveConfigLoad();
            }
            return _inst;
        }
    }

    private ActiveConfigLoad()
    {
        if (AssetConst.USE_ASSET_DOWNLOAD)
        {
            ReloadConfigs();
        }
    }

    public void ReloadConfigs()
    {
        AssetBundleLoader assetLoader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
        assetLoader.LoadSingleAsset(CONFIGS_LOAD_PATH, ConfigLoadCallbak);
    }

    private void ConfigLoadCallbak(object loadObj, AssetLoadHandle args, bool isError)
    {
        if (!isError)
        {
            List<IConfigStore> reloadStore = new List<IConfigStore>();
            ConfigBundle configBtdl = loadObj as ConfigBundle;
            if (configBtdl != null)
            {
                // Add throws if two entries share a name, including across configList and
                // preLoadList, which would stop the rebuild midway.
                textTab.Clear();
                foreach (var tao in configBtdl.configList)
                {
                    if (tao == null)
                        continue;
                    textTab.Add(tao.name, tao);
                    IConfigStore configStore;
                    if (storeTab.TryGetValue(tao.name, out configStore))
                    {
                        reloadStore.Add(configStore);
                    }
                    else
                    {
                        Utility.DebugLogWarning("config " + tao.name + " not have config Store???");
                    }
                }

                foreach (var tao in configBtdl.preLoadList)
                {
                    if (tao == null)
                        continue;
                    textTab.Add(tao.name, tao);
                    IConfigStore configStore;
                    if (storeTab.TryGetValue(tao.name, out configStore))
                    {
                        reloadStore.Add(configStore);
                    }
                    else
                    {
                        Utility.DebugLogWarning("config " + tao.name + " not have config Store???");
                    }
                }
            }
            // Distinct makes a store that owns several tables reload once. If loadObj is not a
            // ConfigBundle, the list stays empty and textTab keeps its old contents.
            foreach (var store in reloadStore.Distinct())
            {
                store.ReloadConfigData();
            }
        }
        else
        {
            Utility.DebugLogError("config bundle download ConfigLoadCallbak error!");
        }
    }

    private string GetConfigNameByPath(string str)
    {
        return NvGlobalFunc.GetLastString(str, new char[] { '/' });
    }

    public T LoadConfig<T>(IConfigStore sender, string loadPath) where T : UnityEngine.Object
    {
        if (AssetConst.USE_ASSET_DOWNLOAD)
        {
            string tableName = GetConfigNameByPath(loadPath);
            if (!string.IsNullOrEmpty(tableName))
            {
                if (!storeTab.ContainsKey(tableName))
                {
                    // Registers even when the asset is served from Resources, so a later bundle
                    // load can reload this sender.
                    storeTab.Add(tableName, sender);
                }

                if (textTab.ContainsKey(tableName))
                {
                    // A found asset of a different type yields null here, with no fallback to
                    // Resources.
                    return textTab[tableName] as T;
                }
            }
        }
        return Resources.Load(loadPath) as T;
    }
}
