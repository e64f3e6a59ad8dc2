/*
 * Moves this object each frame along an arc from sunrise to sunset around a point 50 units below
 * their midpoint, and keeps a sphere, created on first use, at the same spot.
 */
using UnityEngine;

public class Sunmove : MonoBehaviour {
	
	
	public Transform sunrise;
	public Transform sunset;
	
	private Vector3 center;
	
	private Vector3 riseRelCenter;
	private Vector3 setRelCenter;
	
	private GameObject obj;
	
	// Use this for initialization
	
	public Sunmove()
	{
	}
	
	void start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
		
		center = (sunrise.position + sunset.position) * 0.5f;
		
		center -= new Vector3(0.0f, 50.0f, 0.0f);
		
		riseRelCenter = sunrise.position - center;
		setRelCenter = sunset.position - center;
		
		// Slerp clamps Time.time to 1, so the object reaches sunset one second in and stays there.
		transform.position = Vector3.Slerp(riseRelCenter, setRelCenter, Time.time);
		
		transform.position += center;
		
		if (obj == null)
			obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		obj.transform.position = transform.position;
	}
}
