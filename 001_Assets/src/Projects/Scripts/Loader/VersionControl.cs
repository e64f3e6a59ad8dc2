/*
 * Decides which downloadable assets the client needs by comparing a saved version record with the
 * server's. Init reads the local list of saved files and takes either the bundled default record
 * or the record for the saved version. BeginLoadVersion then fetches the version signal; on a new
 * version it loads that record, deletes files the new record drops or replaces, and stores the
 * version in PlayerPrefs. VersionCheckEnd closes the check by handing the scene map, preload list
 * and error flag to AssetBundleLoader, while LoopSave persists the saved-file set and
 * TryGetRealPath maps asset names to versioned file names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using KmConfig;
using NvLitJson;
using System.Runtime.InteropServices;

public class RuntimeVersionData
{
    /// <summary>
    /// Only entries whose level is above CUR_ASSET_LEVEL count as downloads, and preloading also
    /// requires a level of at most PRE_LOAD_LEVEL.
    /// </summary>
    public int Level;
    public int Ver;
    /// <summary>
    /// Optional suffix placed between the name and the version in the stored file name.
    /// </summary>
    public string ext;
    public int Size;
}
public class AssetVersionRecord 
{
    public int ver;
    public Dictionary<string, RuntimeVersionData> verDic = new Dictionary<string, RuntimeVersionData>();
}
public class VersionControl
{
    public static string VER_SIGNAL_NAME = "VERSION.html";
    public static string VER_FILE_NAME = "verRec";
    public static string VER_DELETE_NAME = "deleteList.txt";
    public static string VER_SAVED_NAME = "hasList.txt";
    public static string CLIENT_VER_SAVENAME = "curr_version";

    public static readonly int MAX_ASSET_LEVEL = 999;
    /// <summary>
    /// With the default of -1, every entry of level 0 or higher passes the download checks.
    /// </summary>
    public static int CUR_ASSET_LEVEL = -1;
    public static int PRE_LOAD_LEVEL = MAX_ASSET_LEVEL;

    AssetVersionRecord currRecord;
    string clientVersion;
    static float SAVE_PATH_INTERVAL = 15f;

	[DllImport ("__Internal", EntryPoint = "IOS_SkipBackupInternal")]
	static extern void IOS_SkipBackupInternal(string str);
	
    bool bPathSaveDirty = false;
    /// <summary>
    /// Paths relative to LOCAL_FILE_PATH that are queued for deletion; DeleteOldFiles can also fill
    /// this from deleteList.txt.
    /// </summary>
    HashSet<string> delOldPaths = new HashSet<string>();
    /// <summary>
    /// Full local paths of files already saved, persisted one per line in hasList.txt.
    /// </summary>
    HashSet<string> hasPaths = new HashSet<string>();
    AssetBundleLoader assetLoader;   

    public VersionControl(){
        // Empty on first run, which makes Init fall back to the bundled record.
        clientVersion = PlayerPrefs.GetString(CLIENT_VER_SAVENAME,string.Empty);
    }
    public void CheckVersion(string newVersion) {
        if (string.IsNullOrEmpty(newVersion))
            return;

        // ExArg carries the requested version so LoadRecordEnd can tell a reload of the saved
        // version from a new one.
        AssetLoadHandle loadHandle = new AssetLoadHandle()
        {
            AssetPath = VER_FILE_NAME+newVersion,
            ExArg = newVersion,
            OriginalRequests = new List<AssetLoadRequest>(),
            IsImmediateUnload = true,
        };
        loadHandle.loadWWW = new ExternalLoad(VER_FILE_NAME + newVersion, 0, loadHandle, this
            , new CachedAssetLoadEnd(LoadRecordEnd));
        // Uses assetLoader, so Init or FakeInit must run first.
        assetLoader.StartCoroutine(loadHandle.loadWWW.Load());
    }
    private AssetVersionRecord GetDefaultRec()
    {
        TextAsset verData = Resources.Load("verRec") as TextAsset;
        return JsonMapper.ToObject<AssetVersionRecord>(verData.text);
    }
    public void Init(AssetBundleLoader loader) {
        assetLoader = loader;
        // The saved-file list is read before any record work so the preload filter and CalOldPaths
        // can see it.
        LoadLocalPath();
        IOSSkipBackup();

        if (string.IsNullOrEmpty(clientVersion)) {
            currRecord = GetDefaultRec();
        }
        else
        {
            // Loads the saved version's record asynchronously; currRecord stays null until
            // LoadRecordEnd sets it, and BeginLoadVersion waits for that.
            CheckVersion(clientVersion);
        }
    }
    public void FakeInit(AssetBundleLoader loader)
    {
        assetLoader = loader;
        currRecord = GetDefaultRec();
        // Skips the server check entirely: no signal fetch and no deletions, just the bundled
        // record.
        VersionCheckEnd(false);
    }
    public void VersionCheckEnd(bool bError = false) {
        // currRecord must already be set when this runs.
        assetLoader.bStart = true;

        Dictionary<string,string> loadScene = new Dictionary<string,string>();
        foreach (KeyValuePair<string, RuntimeVersionData> kv in currRecord.verDic)
        {
            if (kv.Value.Level > CUR_ASSET_LEVEL)
            {
                if (kv.Key.StartsWith(AssetConst.BATTLE_SCENCE_PATH) || kv.Key.StartsWith(AssetConst.UI_SCENE_PATH))
                {
                    try
                    {
                        // Keys the map by the text after the last '/'; if two scenes share that
                        // name, Add throws, the catch logs it and the first entry is kept.
                        loadScene.Add(kv.Key.Substring(kv.Key.LastIndexOf("/") + 1), kv.Key);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("error:" + ex + "  ||is it use same scenename???");
                    }
                }
            }
        }
        assetLoader.loadScene = loadScene;
        assetLoader.loadList = GetPreloadPaths();

        assetLoader.bInitError = bError;
    }

    public static bool IsSceneAsset(string path) {
        if (path.StartsWith(AssetConst.UI_SCENE_PATH) || path.StartsWith(AssetConst.BATTLE_SCENCE_PATH)) {
            return true;
        }
        return false;
    }

    public long GetPreloadSize() {
        long result = 0;
        foreach (KeyValuePair<string, RuntimeVersionData> kv in currRecord.verDic) 
        {
            // Same filter as GetPreloadPaths; an entry counts only if its versioned,
            // space-corrected file under LOCAL_FILE_PATH is not yet in hasPaths.
            if (kv.Value.Level <= PRE_LOAD_LEVEL && kv.Value.Level > CUR_ASSET_LEVEL
                    && !hasPaths.Contains(AssetConst.LOCAL_FILE_PATH + RectifyPath(GetRealPath(kv.Key,kv.Value)))) {
                result += kv.Value.Size;
            }
        }
        return result;
    }

    public HashSet<string> GetPreloadPaths() {
        HashSet<string> loadsList = new HashSet<string>();
        foreach (KeyValuePair<string, RuntimeVersionData> kv in currRecord.verDic) 
        {
            if (kv.Value.Level <= PRE_LOAD_LEVEL && kv.Value.Level > CUR_ASSET_LEVEL
                    && !hasPaths.Contains(AssetConst.LOCAL_FILE_PATH + RectifyPath(GetRealPath(kv.Key,kv.Value)))) {
                loadsList.Add(kv.Key);
            }
        }
        return loadsList;
    }
    public IEnumerator BeginLoadVersion() {
        WWW signalWWW = null;
        int errorCount = 0;
        bool bSucceed = false;
        do
        {
            // Counted before each try, so with LOADING_TRY_COUNT = 3 up to 4 requests are made.
            errorCount++;
            signalWWW = new WWW(AssetConst.NET_FILE_PATH + VER_SIGNAL_NAME + AssetConst.GetRandowParams());
            yield return signalWWW;
            if (signalWWW != null && string.IsNullOrEmpty(signalWWW.error))
            {
                bSucceed = true;
                break;
            }
            Utility.DebugLogWarning("version signal load error" + (signalWWW != null ? signalWWW.error:string.Empty));
        }
        while (errorCount <= AssetConst.LOADING_TRY_COUNT && !bSucceed);

        // Waits for the record from Init so the comparison and VersionCheckEnd have data.
        while (currRecord == null) {
            yield return null;
        }
        if (bSucceed)
        {
            string newVersion = signalWWW.text.Trim();
            // A new version leaves finishing to the record load; the same version clears files
            // queued by an earlier run and finishes here.
            if (clientVersion != newVersion)
            {
                CheckVersion(newVersion);
            }
            else
            {
                DeleteOldFiles();
                VersionCheckEnd();
            }
        }
        else
        {
            Utility.DebugLogError("version signal load error" + (signalWWW != null ? signalWWW.error : string.Empty));
            // A failed signal still finishes the check, with the error flag set.
            VersionCheckEnd(true);
        }
    }

    /// <summary>
    /// Loops forever and saves at most once per interval; the caller must start it as a coroutine.
    /// </summary>
    public IEnumerator LoopSave() {
        while (true)
        {
            yield return new WaitForSeconds(SAVE_PATH_INTERVAL);
            if (bPathSaveDirty) {
                SaveNewFileList();
            }
        }
    }
    internal void LoadRecordEnd(AssetLoadHandle handle) {
        if (!handle.IsLoadError)
        {
            TextAsset recordData = handle.loadWWW.resouceObject as TextAsset;
            if (recordData != null)
            {
                AssetVersionRecord newRec = JsonMapper.ToObject<AssetVersionRecord>(recordData.text);
                // This is a reference comparison: it matches only when ExArg is the same string
                // instance as clientVersion, as when Init passes clientVersion itself, while a
                // version read from the server is a separate string.
                if (handle.ExArg != (object)clientVersion)
                {
                    if (currRecord != null)
                    {
                        // Files the new record drops or updates are queued and deleted before the
                        // record is replaced.
                        CalOldPaths(currRecord, newRec, true);
                    }
                    currRecord = newRec;
                    clientVersion = (handle.ExArg as string);
                    PlayerPrefs.SetString(CLIENT_VER_SAVENAME, clientVersion);
                    VersionCheckEnd();
                }
                else
                {
                    // Reload of the saved version: only the record is set, and BeginLoadVersion
                    // finishes the check.
                    currRecord = newRec;
                }
                // The text is already parsed, so the bundle is unloaded together with its loaded
                // objects.
                handle.loadWWW.assetBundle.Unload(true);
            }
            else
            {
                Utility.DebugLogError("version control load error! TextAsset is null !");
                if (currRecord == null) {
                    currRecord = GetDefaultRec();
                }
                // Only a new-version request reports the failure; a failed reload of the saved
                // version leaves BeginLoadVersion to finish.
                if (handle.ExArg != (object)clientVersion) {
                    VersionCheckEnd(true);
                }
            }
        }
        else
        {
            Utility.DebugLogError("version control load error!");
            if (currRecord == null) {
                currRecord = GetDefaultRec();
            }
            if (handle.ExArg != (object)clientVersion) {
                VersionCheckEnd(true);
            }
        }
    }

    public bool TryGetRealPath(string name, out string loadPath, out int version,out int loadSize)
    {
        RuntimeVersionData verRec;
        if (AssetConst.USE_ASSET_DOWNLOAD && currRecord.verDic.TryGetValue(name, out verRec))
        {
            if (!string.IsNullOrEmpty(verRec.ext))
            {
                // Example: name "ui/main" with ext "hd" and Ver 3 gives "ui/main_hd.v3"; with no
                // ext it gives "ui/main.v3".
                loadPath = name + "_" + verRec.ext + ".v" + verRec.Ver;
            }
            else
            {
                loadPath = name + ".v" + verRec.Ver;
            }
            version = verRec.Ver;
            loadSize = verRec.Size;

            // The out values are filled from the record even when the level check fails and false
            // is returned.
            if (CUR_ASSET_LEVEL < verRec.Level)
                return true;
            else
                return false;
        }
        // An unknown name, or download switched off, keeps the plain name with version 0 and size
        // 1.
        version = 0;
        loadSize = 1;
        loadPath = name;
        return false;
    }
    public bool HasPath(string path)
    {
        if (currRecord.verDic.ContainsKey(path)) 
            return true;

        return false;
    }
   
    string GetRealPath(string name, AssetVersionRecord verRec)
    {
        RuntimeVersionData verDate;
        if (verRec.verDic.TryGetValue(name, out verDate))
        {
            return GetRealPath(name, verDate);
        }
        return string.Empty;
    }
    string GetRealPath(string name, RuntimeVersionData verDate) {
        if (verDate != null)
        {
            if (!string.IsNullOrEmpty(verDate.ext))
            {
                return name + "_" + verDate.ext + ".v" + verDate.Ver;
            }
            return name + ".v" + verDate.Ver;
        }
        return string.Empty;
    }
    public void RegisterSavedFile(string filePath) {
        // HashSet.Add returns false for a duplicate, so only real changes mark the list for
        // saving.
        if (hasPaths.Add(filePath))
        {
            bPathSaveDirty = true;
        }
    }
    public void RemoveSaveFile(string filePath) {
        if (hasPaths.Remove(filePath))
        {
            bPathSaveDirty = true;
        }
    }

    public bool HasSavedFile(string filePath) {
        return hasPaths.Contains(filePath);
    }
    public void SaveNewFileList() {
        if (bPathSaveDirty)
        {
            // Overwrites the file with the whole current set, one path per line.
            using (StreamWriter sw = new StreamWriter(AssetConst.LOCAL_FILE_PATH + VER_SAVED_NAME))
            {
                foreach (string saveLocal in hasPaths)
                {
                    sw.WriteLine(saveLocal);
                }
                sw.Flush();
                sw.Close();
            }
            bPathSaveDirty = false;
        }
    }
    public void LoadLocalPath()
    {
        if (File.Exists(AssetConst.LOCAL_FILE_PATH + VER_SAVED_NAME))
        {
            using (StreamReader sr = new StreamReader(AssetConst.LOCAL_FILE_PATH + VER_SAVED_NAME))
            {
                while (!sr.EndOfStream) {
                    // Each line is trimmed so surrounding whitespace does not stop it matching
                    // registered paths.
                    hasPaths.Add(sr.ReadLine().Trim());
                }
                sr.Close();
            }
        }
    }

	public void IOSSkipBackup()
	{
	}
	

    void CalOldPaths(AssetVersionRecord oldRec, AssetVersionRecord newRec, bool IsImmediateDelete) {
        foreach (KeyValuePair<string, RuntimeVersionData> kv in oldRec.verDic)
        {
            RuntimeVersionData value;
            // An old entry is stale when the new record drops it or has a higher Ver; for example,
            // old Ver 2 against new Ver 3 queues the old ".v2" file.
            if (!newRec.verDic.TryGetValue(kv.Key, out value) || value.Ver > kv.Value.Ver) {
                string delPath = RectifyPath(GetRealPath(kv.Key,kv.Value));
                delOldPaths.Add(delPath);
                RemoveSaveFile(AssetConst.LOCAL_FILE_PATH + delPath);
            }
        }
        // The old record's own file is also queued and dropped from the saved set.
        delOldPaths.Add(VER_FILE_NAME + oldRec.ver);
        RemoveSaveFile(AssetConst.LOCAL_FILE_PATH + VER_FILE_NAME + oldRec.ver);
        if (delOldPaths.Count > 0)
        {
            if (IsImmediateDelete)
            {
                // Deletes now from the in-memory set only, without reading or removing
                // deleteList.txt.
                DeleteOldFiles(false);
            }
            else
            {
                SaveOldDeletePaths();
            }
        }
    }
    void SaveOldDeletePaths()
    {
        using (StreamWriter sw = new StreamWriter(AssetConst.LOCAL_FILE_PATH + VER_DELETE_NAME))
        {
            foreach (string delPath in delOldPaths)
            {
                sw.WriteLine(delPath);
            }
            sw.Flush();
            sw.Close();
        }
    }
    void DeleteOldFiles(bool bDeleteFromFile = true)
    {
        string deletePaths = AssetConst.LOCAL_FILE_PATH + VER_DELETE_NAME;
        // When true, paths written by SaveOldDeletePaths in an earlier run are merged in first.
        if (bDeleteFromFile)
        {
            if (File.Exists(deletePaths))
            {
                using (StreamReader sr = new StreamReader(deletePaths))
                {
                    while (!sr.EndOfStream) {
                        delOldPaths.Add(sr.ReadLine().Trim());
                    }
                    sr.Close();
                }
            }
        }
        if (delOldPaths.Count == 0)
            return;
        
        foreach (string delPath in delOldPaths)
        {
            string delFullPath = AssetConst.LOCAL_FILE_PATH + delPath;
            if (File.Exists(delFullPath))
            {
                File.Delete(delFullPath);
            }
        }
        // The set is emptied after deleting, and the list file is removed only in file mode.
        delOldPaths.Clear();
        if (bDeleteFromFile && File.Exists(deletePaths))
        {
            File.Delete(deletePaths);
        }
    }
    public static string RectifyPath(string rawPath)
    {
        // Spaces become underscores, so "my file.v3" becomes "my_file.v3"; saved and deleted paths
        // are stored in this form.
        return rawPath.Replace(" ","_");
    }
}
