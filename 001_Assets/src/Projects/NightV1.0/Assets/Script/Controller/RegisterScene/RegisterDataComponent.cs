using UnityEngine;

public class RegisterDataComponent : MonoBehaviour 
{
    public bool m_NinjaGender;
    public int m_NinjaSchool;
    public string m_NinjaName;
    public UISprite m_OnBg;
    // Use this for initialization
    void Start () 
    {
    }
   
    // Update is called once per frame
    void Update () 
    {
	
    }
}
