using UnityEngine;
using System.Collections.Generic;

// One asset (or scene) being loaded by AssetBundleLoader: its path, the requests waiting for it, its load
// process (ExternalLoad from the asset server or the local cache, InternalLoad from Resources), the bundle
// it came in and what went wrong.
public class AssetLoadHandle
{
	public enum ErrorType
	{
		None,
		Load,	// the asset could not be loaded
		Save,	// it was loaded but could not be saved to the local cache
	}

	// the weight of the largest assets (a weight is 256 KB): one of them takes the whole loading budget
	public static readonly int MAX_SIZE_WEIGHT = AssetConst.LOADING_MAX_COUNT;

	public string AssetPath;
	public object ExArg;
	internal List<AssetLoadRequest> OriginalRequests;
	public bool IsImmediateUnload;
	public bool IsScene;
	public bool IsPreLoad;		// only downloaded to the local cache
	public int SizeWeight;
	internal ResourceLoadProcess loadWWW;
	public AssetBundle Bundle;
	public ErrorType errorType = ErrorType.None;

	public bool IsLoadError
	{
		get { return errorType == ErrorType.Load; }
	}

	// a preload has failed when the file did not come or could not be kept
	public bool IsPreLoadError
	{
		get { return errorType != ErrorType.None; }
	}

	// a load must bring an asset bundle; a preload only fetches the file
	public bool IsNeedCheckObj
	{
		get { return !IsPreLoad; }
	}
}
