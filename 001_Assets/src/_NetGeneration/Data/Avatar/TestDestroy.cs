using UnityEngine;

public class TestDestroy : MonoBehaviour {
	
	
	public TestDestroy()
	{
	}
	// Use this for initialization
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
			
	}
	

	void OnDestroy()
	{
		Debug.LogError(" Destroy !!!! name: " + this.gameObject.name + " Tag: " + this.gameObject.tag );
		
		// Pauses the Editor right after logging, so the scene can be inspected at the moment of
		// destruction.
		Debug.Break();
	}

}
