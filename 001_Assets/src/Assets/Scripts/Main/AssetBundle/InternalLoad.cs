/*
 * Loads one asset from Resources behind the same load-process interface as the bundle loads, with
 * no asset bundle involved.
 */
using UnityEngine;
using Object = UnityEngine.Object;

internal class InternalLoad : ResourceLoadProcess
{
    //原始加载路径
    private string rawPath;

    private VersionControl verCtr;

    private Object resObj;

    private AssetLoadHandle holdHandle;
    private CachedAssetLoadEnd endCallback;

    public InternalLoad(string loadPath, AssetLoadHandle handle, VersionControl verControl, CachedAssetLoadEnd callback)
    {
        holdHandle = handle;
        endCallback = callback;

        rawPath = loadPath;
        verCtr = verControl;
    }

    public System.Collections.IEnumerator Load()
    {
        // A repeat call reuses the object already loaded instead of loading it again.
        if (resObj == null)
        {
            resObj = Resources.Load(rawPath);
        }
        // Yields one frame before reporting, so the end callback never fires inside the first step
        // of the coroutine.
        yield return null;
        if (resObj == null)
        {
            Utility.DebugLogError("==========load fx error:" + rawPath);
            // A missing resource sets the Load error, but the callback still runs.
            holdHandle.errorType = AssetLoadHandle.ErrorType.Load;
        }
        if (endCallback != null)
        {
            endCallback(holdHandle);
        }
    }

    public AssetBundle assetBundle
    {
        get {  return null; }
    }

    public Object resouceObject
    {
        get { return resObj; }
    }
}
