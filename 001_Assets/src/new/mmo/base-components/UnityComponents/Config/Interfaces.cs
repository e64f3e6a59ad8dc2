/*
 * Declares the contracts for loading resources and asset bundles, reporting loaded resources,
 * announcing scene switches and reloading config data; it holds no state or logic.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

internal interface ResourceLoadProcess
{
    IEnumerator Load();
    AssetBundle assetBundle { get; }

    UnityEngine.Object resouceObject { get; }
}

internal delegate void CachedAssetLoadEnd(AssetLoadHandle handle);

public interface ResourceListener
{
    void OnResourceLoaded(ResourceHandle handle, UnityEngine.Object resObj);
}

public interface SceneSwitchListener
{
    void OnPreSceneSwitch(string levelName);
    void OnSceneSwitch(string levelName);
}

public interface ResourceLoader
{
    /// <summary>
    /// Passing by ref lets an implementation change the caller's request context in place.
    /// </summary>
    void loadResource(ref ResourceManager.ResourceRequestContext ctx);
}

public interface IConfigStore
{
    void ReloadConfigData();
}
