using UnityEngine;

public class SignDailyEffect : MonoBehaviour
{
    // Use this for initialization
	void Start () 
    {
	    	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    //设置当前Dart所在位置
    public void SetDartPositionID(Vector3 v)
    {
        transform.position = v;
        animation.Play("Take 001");
    }
}
