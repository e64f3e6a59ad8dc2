/*
 * Lazily created singleton that maps names to Unity objects. LoadAnimationObj returns an object
 * registered with AddAnimation, or otherwise loads the named asset from Resources. ClearAll drops
 * every registration.
 */
using UnityEngine;
using System.Collections.Generic;
using NvGlLog;
using NvUtil;

public class NvAnimationStore {
	private static NvAnimationStore _inst = null;
	
	Dictionary<string,Object> animationTable = new Dictionary<string,Object>();
	
	private NvAnimationStore()
	{}
	
	public static NvAnimationStore Inst{
		get {
			if(_inst == null)
				_inst = new NvAnimationStore();
			return _inst;
		}
	}
	
	public void AddAnimation( string name , Object resObj )
	{
		// This uses indexer assignment, so adding a name again replaces the earlier object instead
		// of throwing.
		animationTable[name] = resObj;
	}
	
	public void ClearAll(){
		animationTable.Clear();
	}
	
	public GameObject LoadAnimationObj( string name )
	{
		if( animationTable.ContainsKey(name) )
			return (GameObject)animationTable[name];
		else
			return Resources.Load(name) as GameObject;
	}
}
