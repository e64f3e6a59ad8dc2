/*
 * Empties the sprite list of the assigned atlas when this object awakes.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	
	public UIAtlas m_atlas;
	
	public Test()
	{
	}
	
	public void Awake()
	{
	
		m_atlas.sprites.Clear();
	}
}
