/*
 * Calls NvGlobalFunc.SetAtlasTexture on its own GameObject when the component wakes.
 */
using UnityEngine;

public class NvAtlasAdd : MonoBehaviour {
	public string m_RecorderName = string.Empty;
	void Awake () {
        NvGlobalFunc.SetAtlasTexture(gameObject);
	}
	
	void Start () {
	}
	
	void Update () 
    {
	}
	
	void OnDestroy ()
	{

	}
}
