/*
 * Downloads or reads one asset bundle with WWW, retrying and caching it locally. The constructor
 * picks a local file registered with VersionControl if there is one, and the network URL
 * otherwise. Load is a coroutine that polls the request each frame, retries on error or timeout,
 * saves network downloads to disk through Save, and always ends by passing the handle, with its
 * error type set, to the end callback. A local file that fails is removed from VersionControl, and
 * later attempts use the network.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

internal class ExternalLoad : ResourceLoadProcess
{
    private enum LoadStatus
    {
        Begin,
        Download,
        Succees,
    }

    private enum LoadType
    {
        Local,
        Net,
    }

    private WWW internalWWW;

    private string rawPath;

    /// <summary>
    /// Seconds, summed from Time.deltaTime, that a network attempt may run before it counts as
    /// timed out.
    /// </summary>
    public float outTime = 100;

    private LoadType loadType;

    private int reloadCount;

    private VersionControl verCtr;
    private int resVersion;

    private AssetLoadHandle holdHandle;
    private CachedAssetLoadEnd endCallback;

    public static readonly float ONE_WEIGHT_OUTTIME = 50;

    public ExternalLoad(string loadPath,int ver, AssetLoadHandle handle, VersionControl verControl,CachedAssetLoadEnd callback)
    {
        holdHandle = handle;
        endCallback = callback;

        rawPath = loadPath;
        verCtr = verControl;
        resVersion = ver;
        string fileName = GetLocalFilePath(rawPath);
        // loadType must be set before CreatWWW runs, because CreatWWW chooses the request kind
        // from this field.
        if (CheckLocalFile(fileName))
        {
            loadType = LoadType.Local;
            internalWWW = CreatWWW("file://" + fileName, resVersion);
        }
        else
        {
            loadType = LoadType.Net;
            internalWWW = CreatWWW(GetNetUrl(rawPath), resVersion + 1);
        }
    }

    private WWW CreatWWW(string url,int resVersion)
    {
        if (loadType == LoadType.Net)
            return new WWW(url);
        else return WWW.LoadFromCacheOrDownload(url, resVersion);
    }

    private bool CheckResTimeout (float checkTime, float checkCount)
    {
        // Times out only on network loads during attempts 1 and 2 (count below 3). From attempt 3
        // on, and for local loads, the wait has no limit.
        if (checkCount < AssetConst.LOADING_TRY_COUNT && loadType == LoadType.Net && checkTime> outTime)
        {
            Utility.DebugLogError("========|| time out asset :" + rawPath + " time:" + checkTime);

            return false;
        }
        return true;
    }

    public IEnumerator Load()
    {
        bool bSuccees = false; //加载成功
        int errorCount = 0;
        // errorCount goes from 1 to 4 before the condition fails, so at most four attempts run.
        while (errorCount <= AssetConst.LOADING_TRY_COUNT && !bSuccees)
        {
            errorCount++;
            float checkTime = 0f;

            bool CheckTimeSuc = true;

            // The assignment inside the condition keeps the timeout result, so the check below can
            // tell a timeout from a finished request.
            while (!internalWWW.isDone && string.IsNullOrEmpty (internalWWW.error)
                && (CheckTimeSuc = CheckResTimeout (checkTime, errorCount)))
            {
                checkTime += Time.deltaTime;
                yield return null;
                if (!string.IsNullOrEmpty(internalWWW.error))
                {
                    Utility.DebugLogError("====count" + errorCount + " :" +internalWWW.error);
                }
            }

            // Success needs no timeout, no WWW error and, when the handle requires an object, a
            // loaded bundle.
            if (CheckTimeSuc && internalWWW != null && string.IsNullOrEmpty(internalWWW.error)
                && !(holdHandle.IsNeedCheckObj && internalWWW.assetBundle == null))
            {
                 bool bSave = Save();
                // A failed save still counts as a successful load; only the handle's error type
                // records it.
                if (!bSave)
                {
                    holdHandle.errorType = AssetLoadHandle.ErrorType.Save;
                }

                bSuccees = true;
            }
            else
            {
                if (holdHandle.IsNeedCheckObj  && resouceObject == null)
                {
                    Utility.DebugLogError("========|" + rawPath + "||"+assetBundle+" ||"+ resouceObject);

                }
                Utility.DebugLogError("===asset " + rawPath + " www error:" + internalWWW.error);
                if (loadType == LoadType.Local)
                {// 删除本地出问题文件
                    verCtr.RemoveSaveFile(GetLocalFilePath(rawPath));
                    loadType = LoadType.Net;
                }
                // Each retry starts a new request from the network URL.
                internalWWW = CreatWWW(GetNetUrl(rawPath), resVersion);

            }
        }

        if (!bSuccees)
        {
            // Unload(false) drops the bundle while keeping any objects already loaded from it.
            if (internalWWW != null && internalWWW.assetBundle != null)
            {
                internalWWW.assetBundle.Unload(false);
            }
            holdHandle.errorType = AssetLoadHandle.ErrorType.Load;
            Utility.DebugLogError(" asset " + rawPath + " load error!!!!", null, true);
        }
        // The callback runs on success and failure alike; callers read holdHandle.errorType to
        // tell them apart.
        if (endCallback != null)
        {
            endCallback(holdHandle);
        }
        if (internalWWW != null)
        {
            internalWWW = null;
        }
    }

    public bool Save()
    {
        // Local loads already have their file, so only network downloads are written.
        if (loadType == LoadType.Net)
        {
            string desFilePath = GetLocalFilePath(rawPath);
            try
            {
                if (File.Exists(desFilePath))
                {//释放文件占用
                    File.Delete(desFilePath);
                }
                string dirPath = Path.GetDirectoryName(desFilePath);
                DirectoryInfo dInfo = new DirectoryInfo(dirPath);
                if (!dInfo.Exists)
                {
                    Directory.CreateDirectory(dirPath);
                }
                // A write failure deletes the partial file and leaves it unregistered, yet Save
                // still returns true. Only failures while deleting the old file or creating the
                // directory return false.
                try
                {//直接写入文件（自动创建文件）
                    using (FileStream fs = File.Create(desFilePath))
                    {
                        fs.Write(internalWWW.bytes, 0, internalWWW.bytes.Length);
                        fs.Close();
                    }
                    verCtr.RegisterSavedFile(desFilePath);
                }
                catch
                {
                    if (File.Exists(desFilePath))
                    {
                        File.Delete(desFilePath);
                    }
                }
            }
            catch (System.Exception e)
            {
                Utility.DebugLogError("[ Fetal :] create a file failed :" + e + " path :" + desFilePath, null, true);
                return false;
            }
        }
        return true;
    }

    public bool IsDone
    {
        get
        {
            if (internalWWW != null && internalWWW.isDone)
                return true;
            return false;
        }
    }

    public string Error
    {
        get
        {
            if (internalWWW != null)
                return internalWWW.error;
            return string.Empty;
        }
    }

    public float Progress
    {
        get
        {
            float progress = 0;
            // Starts from 0, so the result spans 0 to 0.5; a WWW progress of 0.8 reports 0.4.
            if (internalWWW != null)
                progress = (progress + internalWWW.progress) / 2;
            return progress;
        }
    }
    public bool IsFatalError()
    {// 致命错误 在 assetloadhandle 标记
        // With LOADING_TRY_COUNT at 3, this is true once reloadCount reaches 4.
        if (reloadCount > AssetConst.LOADING_TRY_COUNT)
            return true;
        return false;
    }

    private bool CheckLocalFile(string filePath)
    {
        return verCtr.HasSavedFile(filePath);
    }

    public AssetBundle assetBundle
    {
        get
        {
            if (internalWWW != null)
                return internalWWW.assetBundle;
            return null;
        }
    }

    public UnityEngine.Object resouceObject
    {
        get
        {
            // The bundle's main asset, or null when no bundle is loaded.
            if (assetBundle != null)
                return assetBundle.mainAsset;
            return null;
        }
    }

    #region helper function

    private string GetLocalFilePath(string loadPath)
    {
        Utility.DebugLog("local path:" + AssetConst.LOCAL_FILE_PATH + loadPath, null, true);
        // The raw path is passed through VersionControl.RectifyPath before joining, while the log
        // line shows it unchanged.
        return AssetConst.LOCAL_FILE_PATH + VersionControl.RectifyPath(loadPath);
    }

    private string GetNetUrl(string loadPath)
    {
        Utility.DebugLog("net path:" + AssetConst.NET_FILE_PATH + loadPath, null, true);
        return AssetConst.NET_FILE_PATH + VersionControl.RectifyPath(loadPath);
    }
    #endregion
}
