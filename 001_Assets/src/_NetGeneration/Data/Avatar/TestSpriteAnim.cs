/*
 * Starts the sprite's default animation on Awake and records its frame rate. An on-screen button
 * then toggles between normal and double speed by restarting that animation and setting the frame
 * rate to the recorded rate times the speed.
 */
using UnityEngine;

public class TestSpriteAnim : MonoBehaviour 
{
	public SpriteBase m_Sprite = null;
	
	float speed = 1.0f;
	
	float defaultfps = 15.0f;
	
		public TestSpriteAnim()
	{
	}
	
	void Awake()
	{
		
		m_Sprite.PlayAnim(  m_Sprite.defaultAnim ); 
		
		defaultfps = m_Sprite.GetFps();
		
	}
	
	public void OverAnim( SpriteBase sprite )
	{

	}
	
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	 void OnGUI()
  {
    float fButtonWidth = 150.0f;
    float fButtonHeight = 50.0f;
    float fBeginY = 70.0f;
    float fBeginX = Screen.width - fButtonWidth - 100;
    if (GUI.Button(new Rect(fBeginX, fBeginY, fButtonWidth, fButtonHeight), "ChangeSpeed"))
    {
  	    if (m_Sprite != null)
  	    {
				
				if( speed == 1.0f )
				{
					speed = 2.0f;
					
					m_Sprite.PlayAnim(  m_Sprite.defaultAnim ); 
					
					// With a recorded rate of 15 fps this gives 30 fps, and the next press returns
					// it to 15.
					m_Sprite.SetFramerate( defaultfps * speed );
				}
				else if( speed == 2.0f )
				{
					
					speed = 1.0f;
					m_Sprite.PlayAnim(  m_Sprite.defaultAnim ); 
					m_Sprite.SetFramerate( defaultfps * speed );
				}
      }
	    
    }

  }


}
