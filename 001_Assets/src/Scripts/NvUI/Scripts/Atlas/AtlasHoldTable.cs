/*
 * Caches atlas textures loaded from asset bundles under "AtlasTexture/", and counts per-user
 * references to each atlas so that atlases can be unloaded once nobody uses them. Common atlases
 * are preloaded in batches of up to four, each batch's completion callback starting the next.
 * Callers register use with SetAtlasUse, release it with PreUnLoadAtlasAndRemoveListen, which
 * returns the atlases that are cached, unreferenced and allowed to go, and then pass that list to
 * ClearAtlas to drop and unload the textures. Common atlases are never returned for unloading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AtlasHoldTable : NvTimerListener
{
    public string[] m_AtlasList;
    /// <summary>
    /// Maps atlas name to a map of user name to use count; users are removed at zero and atlases
    /// when they have no users left.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> m_UseTable = new Dictionary<string, Dictionary<string, int>>();

    private List<string> m_CommonAtlas = new List<string>();
    private List<string> m_ConstruAtlas = new List<string>();
    public static readonly string ATLAS_TEX_PATH = "AtlasTexture/";
    private Dictionary<string, Texture> atlasTextures = new Dictionary<string, Texture>();
    /// <summary>
    /// Position in m_CommonAtlas where the next preload batch starts; it is never reset.
    /// </summary>
    private int m_WaitForLoadedIndex = 0; 

    private SceneManager m_SceneMgr;
    void Awake()
    {
        m_SceneMgr = Singlton.getInstance("SceneManager") as SceneManager;

        m_CommonAtlas.Add("Portrait");
        m_CommonAtlas.Add("Common");
        m_CommonAtlas.Add("CardBackUI");
        m_CommonAtlas.Add("ItemIcon");
        m_CommonAtlas.Add("CardUI");
        m_CommonAtlas.Add("ArtNumber");
        m_CommonAtlas.Add("OnSelect");
    }

    public static void SetAllAtlas()
    {
        FontLoadHolder.Inst.SetFont();
    }

    public void PreLoadConstructionAtlas()
    {
    }

    public void PreLoadCommonAtlas()
    {
        PreLoadCommonOnce();
    }

    private void PreLoadCommonOnce()
    {
        // With the seven common names, the first call submits indices 0–3 and leaves the index at
        // 3. The second call starts again at 3 and submits 3–6. Index 6 is the last, so no further
        // callback is chained. A later call would submit only index 6.
        if (m_CommonAtlas.Count > 0)
        {
            List<string> lSubmit = new List<string>();
            int indexadd = 0;
            for (int i = m_WaitForLoadedIndex; i < m_CommonAtlas.Count; i++)
            {
                if (indexadd < 4)
                {
                    lSubmit.Add(m_CommonAtlas[i]);
                    m_WaitForLoadedIndex = i;
                }
                else
                {
                    break;
                }
                indexadd++;
            }

            if (m_WaitForLoadedIndex < m_CommonAtlas.Count - 1)
            {
                PreLoadAtlasTex(lSubmit, PreLoadCommonOnce);
            }
            else
            {
                // The final batch passes no callback, which ends the chain.
                PreLoadAtlasTex(lSubmit, null);
            }
        }
    }

    public void PreLoadAtlasTex(IEnumerable<string> atlasNames, System.Action callback)
    {            
        // A null list still runs the callback, so a chain of batches never stalls here.
        if ( atlasNames == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        List<string> listAtlasNames = new List<string>();

        foreach (string res in atlasNames)
        {
			Debug.LogError("===?>>>PreLoadAtlasTex :  " + res);
            Texture tex;
            // Names whose cached texture is present and non-null are skipped; a cached null entry
            // is loaded again.
            if ((!atlasTextures.TryGetValue(res, out tex) || tex == null))
            {
                listAtlasNames.Add(ATLAS_TEX_PATH + res);
            }
        }

        if (listAtlasNames.Count > 0)
        {
            AssetBundleLoader bundleLoader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;

            bundleLoader.LoadMultiAsset(listAtlasNames.ToArray(), 
				OnOneTexLoad, 
				delegate(object args, bool isError)
                {
                   // The callback still runs after a load error, so callers continue even with
                   // missing textures.
                   if (isError)
                   {
                       Utility.DebugLogError("Atlas load error!!!");
                   }

                   if(callback!=null)
                   {
                       callback();
                   }
                });
        }
        else
        {
            // With nothing left to load, the callback runs synchronously before this method
            // returns.
            if (callback != null)
            {
                callback();
            }
        }
    }
    /// <summary>
    /// Only reads the cache; it never starts a load and returns null for an atlas that is not yet
    /// loaded.
    /// </summary>
    public Texture LoadAtlasTexture(string name)
    {
        Texture tex;
        if (atlasTextures.TryGetValue(name, out tex))
        {
            return tex;
        }

        return null;
    }
    /// <summary>
    /// Sets the atlas use. 就是给图集记数的
    /// </summary>
    /// <param name="username">Username.</param>
    /// <param name="atlases">Atlases.</param>
    public void SetAtlasUse(string username, string[] atlases)
    {
        if (atlases == null || atlases.Length == 0)
        {
            return;
        }

        // A name repeated in the array is counted once per occurrence.
        foreach (string atlastName in atlases)
        {
            if (!m_UseTable.ContainsKey(atlastName))//没图集就添加空壳
            {
                m_UseTable[atlastName] = new Dictionary<string, int>();
            }

            if (!m_UseTable[atlastName].ContainsKey(username))//没用户的用户名就添加
            {
                m_UseTable[atlastName][username] = 0;
            }

            m_UseTable[atlastName][username] += 1;
        }
    }
    /// <summary>
    /// 找到最方便卸载的图集的列表
    /// </summary>
    /// <returns>The un atlas.</returns>
    /// <param name="username">Username.</param>
    /// <param name="atlases">Atlases.</param>
    public List<string> PreUnLoadAtlasAndRemoveListen(string username, List<string> atlases)
    {
        List<string> realUnloadAtlases = new List<string>();

        if (atlases == null || atlases.Count <= 0)
        {
            return realUnloadAtlases;
        }

        foreach (string atlas in atlases)
        {
            if (m_UseTable.ContainsKey(atlas))//确实是包含这个 atlas的
            {
                if (m_UseTable[atlas].ContainsKey(username))
                {
                    // Each listing removes one use, so a user registered twice must be released
                    // twice.
                    m_UseTable[atlas][username]--;
                    if (m_UseTable[atlas][username] <= 0)
                    {
                        m_UseTable[atlas].Remove(username);
                    }
                }

                // An atlas with no users is dropped from the table even when this user was never
                // in it. Its texture stays cached until ClearAtlas runs on the returned list.
                if (m_UseTable[atlas].Count <= 0)
                {
                    m_UseTable.Remove(atlas);//移除这个atlas

                    if (atlasTextures.ContainsKey(atlas) && IsCanUnloadAtlas(atlas))
                    {
                        realUnloadAtlases.Add(atlas);
                    }
                }
            }
        }

        return realUnloadAtlases;
    }

    public void ClearAtlas(List<string> realunloadatlases)
    {
        if (realunloadatlases == null || realunloadatlases.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < realunloadatlases.Count; i++)
        {
            // The entry is removed from the cache before the asset is unloaded, so
            // LoadAtlasTexture returns null for it afterwards.
            if (atlasTextures.ContainsKey(realunloadatlases[i]))
            {
                Texture tex = atlasTextures[realunloadatlases[i]];
                atlasTextures.Remove(realunloadatlases[i]);
                Resources.UnloadAsset(tex);
            }
        }
    }

    private void Print()
    {
        Utility.DebugLogWarning("====>>>>>>>>Begin Print=======>>>>>>>>>");
        foreach (var o in m_UseTable)
        {
            string s = " user: ";
            foreach(var p in o.Value)
            {
                s += (p.Key + " num: " + p.Value);
            }
            Utility.DebugLogWarning("====>>>>>>>>Res: " + o.Key + s);
        }
        Utility.DebugLogWarning("====>>>>>>>>End Print=======>>>>>>>>>");
    }

    public void OnGUI()
    {
    }

    public bool IsCanUnloadAtlas(string atlasname)
    {
        // Without a SceneManager, every atlas is kept. Common atlases are always kept.
        if (m_SceneMgr == null || m_CommonAtlas.Contains(atlasname))
        {
            return false;
        }
        // Atlases in m_ConstruAtlas are kept while the previous scene is the construction site.
        if (m_SceneMgr.msPreSceneName == "Scene - ConstructionSite" && m_ConstruAtlas.Contains(atlasname))
        {
            return false;
        }
        return true;
    }

    public void ClearAll(bool bResClear = false)
    {
		// Dropping the cached references lets UnloadUnusedAssets free the textures when the flag
		// is set.
		atlasTextures.Clear();
		if(bResClear)
		{
			Resources.UnloadUnusedAssets();
		}
    }

    private void OnOneTexLoad(object loadObj, AssetLoadHandle args, bool isError)
    {
        if (!isError)
        {
            var tex = loadObj as Texture;
            if (tex != null)
            {
                // The cache is keyed by the loaded texture's own name, not the requested path.
                // Lookups by atlas name find it only when the texture is named after its atlas.
                atlasTextures[tex.name] = tex;
            }
        }
        else
        {
            Utility.DebugLogError("one atlas texture load error");
        }
    }
}
