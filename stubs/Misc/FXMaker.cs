// Stand-in for FXMaker (the effect authoring tool's runtime scripts): not the library itself, only NcEffectBehaviour
// and NgObject with the members the game calls.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	static GameObject s_RootInstance;

	// 1 while the effect's animation plays, 0 when it has ended, -1 when there is none.
	public virtual int GetAnimationState() { return -1; }

	public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime) { }

	public static float GetEngineTime() { return Time.time; }

	// The scene object that holds effect instances ("_InstanceObject"), made on first use.
	public static GameObject GetRootInstanceEffect()
	{
		if (s_RootInstance == null)
		{
			s_RootInstance = GameObject.Find("_InstanceObject");
			if (s_RootInstance == null) s_RootInstance = new GameObject("_InstanceObject");
		}
		return s_RootInstance;
	}
}

public class NgObject
{
	public static bool IsActive(GameObject target) { return target.activeInHierarchy && target.activeSelf; }
}
