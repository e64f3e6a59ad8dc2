using UnityEngine;

/// <summary>
/// Holds no state, and every callback is empty.
/// </summary>
public class FightPointTool : MonoBehaviour {

    public FightPointTool() { }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
