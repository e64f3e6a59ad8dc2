// One call to AssetBundleLoader (LoadSingleAsset, LoadMultiAsset, PreLoadAsset ...): the paths it asked for,
// the callback for each asset, the callback when all have come (with IsError if any failed), the caller's
// argument and how many of the paths have been answered.
internal class AssetLoadRequest
{
	public string[] LoadPaths;
	public AssetBundleLoader.AssetLoadCallbak Callback;
	public AssetBundleLoader.AssetsAllLoadCallback AllCallback;
	public object ExArg;
	public bool IsError;
	public int loadCount;
}
