using UnityEngine;

public class TestForTrans : MonoBehaviour {
	
	
	public GameObject objparent;
	public GameObject objchild;
	
	public TestForTrans()
	{
	}
	// Use this for initialization
	void Start () {
	
		GameObject eeee = new GameObject("etat");
		eeee.transform.position = new Vector3(1,1,1);
		
		// Logs world point (1, 1, 1) in objparent's local space, so the result depends on that
		// object's position, rotation and scale.
		Debug.LogError(" InverseTransformPoint  ==>>>" + objparent.transform.InverseTransformPoint( new Vector3(1,1,1) ) );
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
