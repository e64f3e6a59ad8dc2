using UnityEngine;

public class TestUnLoad : MonoBehaviour {
	
	public string m_Begin;
	
	public UISprite[] sprites;
	
	int count = 0;
	
	public NvUIBattleBegin objbegin;
	
	public TestUnLoad()
	{
	}
	// Use this for initialization
	void Awake () {
	
		
		// Logged at error level, naming the object this script is on.
		Debug.LogError("===>>>>>>> TestUnLoad :" + NvGlobalFunc.GetAllName(gameObject) );
		
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
