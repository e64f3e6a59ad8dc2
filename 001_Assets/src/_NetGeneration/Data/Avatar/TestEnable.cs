using UnityEngine;

public class TestEnable : MonoBehaviour {
	
	
	public TestEnable()
	{
	}
	// Use this for initialization
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
			
	}
	
	void OnEnable()
	{
		Debug.LogError("===>>>OnEnable " + NvGlobalFunc.GetAllName(this.gameObject) );
		
		// Pauses the Editor on every enable, after logging the object.
		Debug.Break();
	}


}
