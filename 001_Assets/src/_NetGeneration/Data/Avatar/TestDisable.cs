using UnityEngine;

public class TestDisable : MonoBehaviour {
	
	
	public TestDisable()
	{
	}
	// Use this for initialization
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
			
	}
	void OnDisable()
	{
		Debug.LogError("===>>>OnDisable " + NvGlobalFunc.GetAllName( this.gameObject ));
		
		// Pauses the Editor on every disable, after logging the object.
		Debug.Break();
	}

}
