/*
 * Runs queued character loaders one at a time: Update calls Load on the first queued loader every
 * frame until IsLoadOver, then dequeues it. AddResEx instead hands the dictionary's keys to the
 * AssetBundleLoader singleton and forwards results to the loader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class NvCharacterLoaderManager : MonoBehaviour
{
	List<NvCharacterLoader> m_ResMap = new List<NvCharacterLoader>();
	
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () 
	{
		if(m_ResMap.Count > 0)
		{
			NvCharacterLoader charloader = m_ResMap[0];
			charloader.Load();
			if(charloader.IsLoadOver() )
			{
				// The loader stays at the head and gets Load every frame until it reports
				// finished.
				m_ResMap.RemoveAt(0);
			}
		}
	}

	// 加入角色资源加载
	public void AddRes(NvCharacterLoader loader)
	{
		if( loader != null && !m_ResMap.Contains(loader))
		{
			m_ResMap.Add(loader);
		}
	}

	//view中每次都创建一个loader会浪费内存，把mNeedLoadRes抽取出来；
	public void AddResEx(NvCharacterLoader loader, Dictionary<string, string> m_ResourcesNeedLoad)
	{
		var loaderRef = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
         loaderRef.LoadMultiAsset(m_ResourcesNeedLoad.Keys.ToArray(),
             (loadObj, args, isError) =>
             {
                 // Failed loads are skipped, so LoadRes only receives successful assets.
                 if (loader != null && !isError)
                     loader.LoadRes(loadObj, args.AssetPath);
             },
             (args, isError) =>
             {
                 if (loader != null && !isError)
                     loader.LoadEnd();
             },
             null);
	}
}
