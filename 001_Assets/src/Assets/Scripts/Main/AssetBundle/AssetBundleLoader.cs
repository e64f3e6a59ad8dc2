using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public class AssetBundleLoader : MonoBehaviour, SceneSwitchListener
{
    private VersionControl versionCtr;

    /// <summary>
    /// Maps each path to its handle from enqueue until LoadProcessEnd, so a repeated request for
    /// that path joins the existing handle instead of starting a second load.
    /// </summary>
    private Dictionary<string, AssetLoadHandle> loadingDic = new Dictionary<string, AssetLoadHandle>();
    private LinkedList<AssetLoadHandle> waitingQueue = new LinkedList<AssetLoadHandle>();
    /// <summary>
    /// Handles whose load coroutine is running; the sum of their SizeWeight is the budget Update
    /// checks.
    /// </summary>
    private List<AssetLoadHandle> loadingAssets = new List<AssetLoadHandle>();

    /// <summary>
    /// Bundles loaded with ImmediateUnload false (scene loads), keyed by asset path, kept until
    /// UnloadScene or Clear unloads them.
    /// </summary>
    private Dictionary<string, AssetBundle> holdonBundle = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Scene name to the asset path of its bundle; IsDownloadScene and GetSceneAssetPath read it.
    /// </summary>
    public Dictionary<string, string> loadScene = new Dictionary<string, string>();

    /// <summary>
    /// Preload paths not yet finished; SingleCallback removes each one, so IsNeedPreload turns
    /// false once the set is empty.
    /// </summary>
    public HashSet<string> loadList = new HashSet<string>();

    /// <summary>
    /// Called once per path of a request, with the loaded object (or, for preloads, the asset
    /// path), the handle and an error flag.
    /// </summary>
    internal delegate void AssetLoadCallbak(object loadObj, AssetLoadHandle args, bool isError);
    /// <summary>
    /// Called once per request, after every path in it has reported, with the request's ExArg and
    /// whether any path failed.
    /// </summary>
    internal delegate void AssetsAllLoadCallback(object args, bool isError);
    /// <summary>
    /// Total number of preload paths, used only as the denominator in SingleCallback's progress
    /// log.
    /// </summary>
    int Count;

    public bool bSkipPreLoad; // 用于直接跳过预加载流程
    public bool bPreLoading; // 用于预加载一系列配置表时, 查看配置表是否加载完成
    public bool bStart; // 用于触发 AssetBundleLoader 开始工作
    bool bInit; // 查看初始化流程是否已经执行
    bool bPause; // 程序是否已切换到后台
    public bool bInitError;

    private void Awake()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        bPause = pauseStatus;
        // Disabling the component stops Update from running while in the background; the bPause
        // check in Update covers a frame that still runs.
        this.enabled = !bPause;
    }

    /// <summary>
    /// Later calls do nothing. Registering with SceneManager is what lets OnPreSceneSwitch release
    /// held scene bundles.
    /// </summary>
    public void Init()
    {
        if (bInit)
            return;

        (Singlton.getInstance("SceneManager") as SceneManager).registerCallbackListener(this);

        versionCtr = new VersionControl();
        versionCtr.Init(this);

        StartCoroutine(versionCtr.BeginLoadVersion());
        StartCoroutine(versionCtr.LoopSave());
        bInit = true;
        // 初始化字体
        StartCoroutine(FontLoadHolder.Inst.CheckLoadFont());
    }

    public void Retry()
    {
        // Acts only after a start that ended in an init error. Clearing bStart stops Update from
        // dispatching until the version load starts the loader again.
        if (bStart && bInitError)
        {
            bStart = false;
            StartCoroutine(versionCtr.BeginLoadVersion());
        }
    }

    // a scene started on its own (no boot before it): the loader works from the record shipped with the game
    public void FakeInit()
    {
        // Unlike Init, this neither registers for scene switches nor starts the version-loading
        // coroutines.
        if (bInit)
            return;

        versionCtr = new VersionControl();
        versionCtr.FakeInit(this);
        bInit = true;
    }

    /// <summary>
    /// Total weight of the loads now in flight.
    /// </summary>
    int Sum(List<AssetLoadHandle> list)
    {
        int sum = 0;
        foreach (var val in list)
        {
            sum += val.SizeWeight;
        }
        return sum;
    }

    void Update()
    {
        // Nothing is dispatched until bStart is set, or while the app is paused.
        if (!bStart || bPause)
            return;

        #region add single load handle
        try
        {
            int nCurWeight = Sum(loadingAssets);
            // The budget is checked before a handle is added, so the last one admitted can
            // overshoot it: with a limit of 10 and 8 in flight, a handle of weight 5 still starts,
            // making 13.
            while (nCurWeight < AssetConst.LOADING_MAX_COUNT && waitingQueue.Count > 0)
            {
                AssetLoadHandle handle = waitingQueue.First.Value;
                waitingQueue.RemoveFirst();

                string loadPath;
                int loadVer, loadSize;
                if (GetRealLoadPath(handle.AssetPath, out loadPath, out loadVer, out loadSize))
                {
                    // Also sets the timeout: the largest weight gets 60*60, any other weight gets
                    // weight times ExternalLoad.ONE_WEIGHT_OUTTIME.
                    handle.SizeWeight = GetSizeWeight(loadSize);
                    handle.loadWWW = new ExternalLoad(loadPath, loadVer, handle, versionCtr, LoadProcessEnd)
                    {
                        outTime = handle.SizeWeight == AssetLoadHandle.MAX_SIZE_WEIGHT? 60*60 : handle.SizeWeight * ExternalLoad.ONE_WEIGHT_OUTTIME
                    };
                }
                else
                {
                    handle.SizeWeight = 1; // 本地加载无影响权重
                    handle.loadWWW = new InternalLoad(handle.AssetPath, handle, versionCtr, LoadProcessEnd);
                }

                nCurWeight += handle.SizeWeight;
                loadingAssets.Add(handle);
                StartCoroutine(handle.loadWWW.Load());
            } 
        }
        catch (Exception err)
        {
            // An exception ends this frame's dispatching, and handles still waiting are tried
            // again next frame.
            Utility.DebugLogError(err.ToString(), null, true);
        }
        #endregion
    }

    internal void LoadProcessEnd(AssetLoadHandle handle)
    {// 开始处理结果
        // Removing the path first means a callback that asks for the same path again gets a fresh
        // handle instead of being attached to the one that has just finished.
        loadingDic.Remove(handle.AssetPath);
        if (handle.IsPreLoad)
        {
            OnDisposePreLoad(handle, handle.IsPreLoadError);
        }
        else
        {
            OnDisposeLoad(handle, handle.IsLoadError);
        }
        // The slot's weight is freed only after all callbacks have run, so Update can admit more
        // work on its next frame.
        loadingAssets.Remove(handle);
    }

    /// <summary>
    /// Scene bundles are loaded with ImmediateUnload false, so OnDisposeLoad stores them in
    /// holdonBundle instead of unloading them.
    /// </summary>
    internal void LoadScene(string path, AssetLoadCallbak loadedCallback, object arg = null)
    {
        AssetLoadRequest request = new AssetLoadRequest()
        {
            LoadPaths = new string[] { path },
            Callback = loadedCallback,
            ExArg = arg,
        };
        LoadAsset(request, false);
    }

    internal void LoadSingleAsset(string path, AssetLoadCallbak loadedCallback, object arg = null)
    {
        AssetLoadRequest request = new AssetLoadRequest()
       {
           LoadPaths = new string[] { path },
           Callback = loadedCallback,
           ExArg = arg,
       };
        LoadAsset(request);
    }

    internal void LoadMultiAsset(string[] paths, AssetLoadCallbak loadedCallback, AssetsAllLoadCallback allLoadedCallback, object arg = null)
    {
        AssetLoadRequest request = new AssetLoadRequest()
        {
            LoadPaths = paths,
            Callback = loadedCallback,
            AllCallback = allLoadedCallback,
            ExArg = arg,
        };
        LoadAsset(request);
    }

    /// <summary>
    /// Empty paths are logged and skipped. A path that is already pending only gains this request
    /// as another listener, and its handle keeps the ExArg and unload mode of the first request.
    /// </summary>
    internal void LoadAsset(AssetLoadRequest request,bool ImmediateUnload = true)
    {
        foreach (string path in request.LoadPaths)
        {
            if (string.IsNullOrEmpty(path))
            {
                Utility.DebugLogError("load asset path is empty string!!!");
                continue;
            }

            AssetLoadHandle handle = null;
            if (loadingDic.TryGetValue(path, out handle))
            {
                handle.OriginalRequests.Add(request);
                continue;
            }

            bool isScene = VersionControl.IsSceneAsset(path);
            handle = new AssetLoadHandle
            {
                AssetPath = path,
                ExArg = request.ExArg,
                OriginalRequests = new List<AssetLoadRequest>() { request },
                IsImmediateUnload = ImmediateUnload,
                IsScene = isScene,
            };

            waitingQueue.AddLast(handle);
            loadingDic.Add(path, handle);
        }
    }

    internal void InsertLoadSingleAsset(string path, AssetLoadCallbak loadedCallback, object arg = null)
    {
        AssetLoadRequest request = new AssetLoadRequest()
        {
            LoadPaths = new string[] { path },
            Callback = loadedCallback,
            ExArg = arg,
        };
        InsertLoadAsset(request);
    }

    internal void InsertLoadMultiAsset(string[] paths, AssetLoadCallbak loadedCallback, AssetsAllLoadCallback allLoadedCallback, object arg = null)
    {
        AssetLoadRequest request = new AssetLoadRequest()
        {
            LoadPaths = paths,
            Callback = loadedCallback,
            AllCallback = allLoadedCallback,
            ExArg = arg,
        };
        InsertLoadAsset(request);
    }

    /// <summary>
    /// Same as LoadAsset but puts work at the front of the queue. A path still waiting is moved to
    /// the front, while a path already loading keeps running and gets this request as another
    /// listener.
    /// </summary>
    internal void InsertLoadAsset(AssetLoadRequest request, bool ImmediateUnload = true)
    {
        foreach (string path in request.LoadPaths)
        {
            if (string.IsNullOrEmpty(path))
            {
                Utility.DebugLogError("load asset path is empty string!!!");
                continue;
            }

            AssetLoadHandle handle = null;
            if (loadingDic.TryGetValue(path, out handle))
            {
                handle.OriginalRequests.Add(request);
                // LinkedList.Find is a linear search by equality over the waiting queue.
                var node = waitingQueue.Find(handle);
                if (node != null)
                {
                    waitingQueue.Remove(node);
                    waitingQueue.AddFirst(handle);
                }
                else
                {
                    Utility.DebugLogWarning("request:" + string.Join(",", request.LoadPaths) + "  in loading dic but not in waiting queue!!!!!!!!");
                }
                continue;
            }

            bool isScene = VersionControl.IsSceneAsset(path);
            handle = new AssetLoadHandle
            {
                AssetPath = path,
                ExArg = request.ExArg,
                OriginalRequests = new List<AssetLoadRequest>() { request },
                IsImmediateUnload = ImmediateUnload,
                IsScene = isScene,
            };

            waitingQueue.AddFirst(handle);
            loadingDic.Add(path, handle);
        }
    }

    /// <summary>
    /// only call in register prelaod list
    /// </summary>
    internal void PreLoadAsset(string[] preLoadPaths, AssetLoadCallbak loadedCallback, AssetsAllLoadCallback allLoadedCallback)
    {
        AssetLoadRequest request = new AssetLoadRequest()
        {
            LoadPaths = preLoadPaths,
            Callback = loadedCallback,
            AllCallback = allLoadedCallback,
        };
        AssetLoadHandle handle = null;
        // Each handle is marked IsPreLoad, so LoadProcessEnd sends it to OnDisposePreLoad, which
        // passes the asset path rather than a loaded object to the callback.
        foreach(var path in preLoadPaths)
        {
            if (loadingDic.TryGetValue(path, out handle ))
            {// 已经存在加载队列
                handle.OriginalRequests.Add(request);
                continue;
            }
            handle = new AssetLoadHandle
            {
                AssetPath = path,
                OriginalRequests = new List<AssetLoadRequest>() { request },
                IsImmediateUnload = true,
                IsPreLoad = true
            };
            
            waitingQueue.AddLast(handle);
            loadingDic.Add(path, handle);
        }
    }

    public bool IsDownloadScene(string sceneName)
    {
        // True only when downloads are enabled, the scene has a mapped bundle path, and that
        // bundle is not already held.
        if (AssetConst.USE_ASSET_DOWNLOAD)
            return loadScene.ContainsKey(sceneName) && !holdonBundle.ContainsKey(loadScene[sceneName]);
        return false;
    }

    public string GetSceneAssetPath(string sceneName)
    {
        string path;
        if (loadScene.TryGetValue(sceneName, out path))
            return path;
        return string.Empty;
    }

    public bool IsDownloadAsset(string asset)
    {
        // True when downloads are enabled, version control has been set up, and its record
        // contains the asset.
        if (AssetConst.USE_ASSET_DOWNLOAD && versionCtr != null && versionCtr.HasPath(asset))
            return true;
        return false;
    }

    public bool IsNeedPreload()
    {
        return !bSkipPreLoad && loadList.Count > 0;
    }
    public int GetPreLoadListCount()
    {
        return versionCtr.GetPreloadPaths().Count;
    }
    /// <summary>
    /// 获取剩余预加载字节数
    /// </summary>
    public long GetPreLoadSize()
    {
        return versionCtr.GetPreloadSize();
    }

    public void RemovePreLoadPath(string path)
    {
        loadList.Remove(path);
    }

    /// <summary>
    /// Each waiting handle gets ErrorType.Load and goes through LoadProcessEnd, so its requests get
    /// error callbacks instead of being left hanging. Handles already loading are left to finish.
    /// </summary>
    public void StopWatingLoad()
    {
        foreach(var watingHandle in waitingQueue)
        {
            watingHandle.errorType = AssetLoadHandle.ErrorType.Load;
            LoadProcessEnd(watingHandle);
            // 结束等待加载请求队列（模拟加载失败回调）
        }
        waitingQueue.Clear();
    }

    internal int AllPreDownload(AssetLoadCallbak loadedCallback = null, AssetsAllLoadCallback allLoadedCallback = null)
    {
        bPreLoading = true;
        // The preload set is kept as loadList, so SingleCallback's removals track how many preload
        // paths are left.
        HashSet<string> paths = loadList = versionCtr.GetPreloadPaths();

        Count = paths.Count;
        // When no callbacks are given, the built-in logging callbacks are used; SingleCallback is
        // what empties loadList.
        PreLoadAsset(paths.ToArray(), loadedCallback ?? SingleCallback, allLoadedCallback ?? AllLoadedCallback);
        return Count;
    }

    // 游戏退出时 调用
    internal void ForceSaveNewFileList()
    {
        if (versionCtr != null)
        {
            versionCtr.SaveNewFileList();
        }
    }

    internal void SingleCallback(object loadObj, AssetLoadHandle args, bool isError)
    {
        if (!isError)
        {
            // A preload callback receives the asset path as loadObj, which is what removes the
            // entry from loadList.
            string filePath = loadObj as string;
            if (filePath != null)
            {
                loadList.Remove(filePath);
            }
            else
            {
                Utility.DebugLogError("=========path:" + args.AssetPath);
                Utility.DebugBreak();
            }
        }
        else
        {
            Utility.DebugLog("===============load error");
            Utility.DebugBreak();
        }
        
        Utility.DebugLogWarning("============path" + args.AssetPath + "  count:" + loadList.Count + "/" + Count);

    }

    internal void AllLoadedCallback(object args, bool isError)
    {
        // Cleared whether or not any path failed, so bPreLoading marks completion only, not
        // success.
        bPreLoading = false;

        if (!isError)
        {
            Utility.DebugLogError("succees");
        }
        else
        {
            Utility.DebugLog("===============allload error");
            Utility.DebugBreak();
        }
        
    }

    #region help function

    private int GetSizeWeight(int bytesSize)
    {
        // One weight unit per 256 KiB (bytes >> 18), plus one, clamped to [1, MAX_SIZE_WEIGHT].
        // For example, 600,000 bytes >> 18 = 2, giving weight 3; 0 bytes gives 1.
        return Mathf.Clamp((bytesSize >> 18) + 1, 1, AssetLoadHandle.MAX_SIZE_WEIGHT);
    }

    private bool GetRealLoadPath(string path,out string loadPath,out int loadVersion,out int loadSize)
    {
        return versionCtr.TryGetRealPath(path, out loadPath, out loadVersion, out loadSize);
    }

    private void OnDisposeLoad(AssetLoadHandle handle,bool isError)
    {
        if (!isError)
        {
            // The bundle is taken only on success; on failure handle.Bundle stays as set by the
            // load, and the unload step below skips it if null.
            handle.Bundle = handle.loadWWW.assetBundle;
        }
        // One handle can serve several merged requests. Each request gets its own ExArg put back
        // on the handle before its callback, and its loadCount rises by one per finished path
        // until the AllCallback fires.
        foreach (var request in handle.OriginalRequests)
        {
            if (request.Callback != null)
            {
                try
                {
                    handle.ExArg = request.ExArg;
                    request.Callback(handle.loadWWW != null ? handle.loadWWW.resouceObject : null, handle, isError);
                }
                catch (System.Exception e)
                {
                    // The exception is caught and logged so that the remaining requests on this
                    // handle are still notified and counted.
                    Utility.DebugLogError("===============load error path" + handle.AssetPath + "  excption:" + e);
                }

            }

            if (isError && !request.IsError)
            {
                request.IsError = true;
            }
            request.loadCount++;
            if (request.loadCount == request.LoadPaths.Length && request.AllCallback != null)
            {
                request.AllCallback(request.ExArg, request.IsError);
            }

        }
        // Runs after all callbacks, so callers can use the bundle's assets before a non-scene
        // bundle is unloaded with Unload(false), which keeps already-loaded objects.
        if (handle.Bundle != null)
        {
            if (handle.IsImmediateUnload)
            {
                handle.Bundle.Unload(false);
            }
            else
            {
                holdonBundle.Add(handle.AssetPath, handle.Bundle);
            }
        }
    }

    private void OnDisposePreLoad(AssetLoadHandle handle, bool isError)
    {
        // Same fan-out as OnDisposeLoad, but callback exceptions are not caught here and no bundle
        // is stored or unloaded.
        foreach (var request in handle.OriginalRequests)
        {
            if (request.Callback != null)
            {
                handle.ExArg = request.ExArg;
                request.Callback(handle.AssetPath, handle, isError);
            }
            if (isError && !request.IsError)
            {
                request.IsError = true;
            }
            request.loadCount++;
            if (request.loadCount == request.LoadPaths.Length && request.AllCallback != null)
            {
                request.AllCallback(request.ExArg, request.IsError);
            }
        }
    }
    #endregion

    public void UnloadScene(string sceneName)
    {
        // Unloads and forgets every held bundle whose key ends with the scene name. Keys are
        // collected first because the dictionary cannot change while it is being enumerated.
        if (IsDownloadScene(sceneName))
        {
            List<string> bundleKeys = new List<string>();
            foreach (var v in holdonBundle)
            {
                if (v.Key.EndsWith(sceneName))
                {
                    v.Value.Unload(false);
                    bundleKeys.Add(v.Key);
                }
            }
            foreach (var v in bundleKeys)
            {
                holdonBundle.Remove(v);
            }
        }
    }

    public void OnSceneSwitch(string name)
    {
    }

    /// <summary>
    /// Fires before the scene changes, so every held scene bundle is unloaded on each switch.
    /// </summary>
    public void OnPreSceneSwitch(string name)
    {
        Clear();
    }

    void OnApplicationQuit()
    {
        Clear();
    }

    /// <summary>
    /// Unload(false) frees each held bundle's data but keeps objects already loaded from it, and
    /// then the map is emptied.
    /// </summary>
    void Clear()
    {
        foreach (var v in holdonBundle)
        {
            v.Value.Unload(false);
        }
        holdonBundle.Clear();
    }
}
