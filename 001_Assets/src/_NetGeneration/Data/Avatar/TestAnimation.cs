/*
 * Plays the assigned animation on start and offers an on-screen button that switches the clip's
 * playback speed between 1 and 2, restarting playback each time. While the clip plays, Update logs
 * its current time every frame.
 */
using UnityEngine;

public class TestAnimation : MonoBehaviour {
	
	public Animation m_Anim = null;
	
	
	public TestAnimation() {
		
	}
	// Use this for initialization
	void Start () {
	
		if( m_Anim != null )
		{
		    m_Anim.Play();
			m_Anim[m_Anim.clip.name].wrapMode = WrapMode.Default;
			
		}
	}
	
	
	 void OnGUI()
  {
    float fButtonWidth = 150.0f;
    float fButtonHeight = 50.0f;
    float fBeginY = 70.0f;
    float fBeginX = Screen.width - fButtonWidth - 100;
    if (GUI.Button(new Rect(fBeginX, fBeginY, fButtonWidth, fButtonHeight), "ChangeSpeed"))
    {
  	    if (m_Anim != null)
  	    {
			float speed = m_Anim[m_Anim.clip.name].speed;
			
			// Any speed other than exactly 1 falls to the else branch, so the toggle also brings
			// any other speed back to 1.
			if( speed == 1.0f )
			{
				m_Anim[m_Anim.clip.name].speed  = 2.0f;
				
				m_Anim.Play();
				
				Debug.LogWarning("===>> speed 2.0: " + m_Anim[m_Anim.clip.name].length );
				
				
			}
			else
			{
				m_Anim[m_Anim.clip.name].speed  = 1.0f;
				
				m_Anim.Play();
				
				Debug.LogWarning("===>> speed 1.0: " + m_Anim[m_Anim.clip.name].length );
				
				
			}
			
			
  	    }
	    
    }

  }
	
	// Update is called once per frame
	void Update () {
		
		if( m_Anim != null && m_Anim.isPlaying )
		{
			Debug.Log( " time: " + m_Anim[m_Anim.clip.name].time );
		}
	
	}
}
