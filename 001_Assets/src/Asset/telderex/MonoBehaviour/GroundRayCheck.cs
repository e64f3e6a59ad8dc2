/*
 * Snaps this object, at start and every frame, onto the "Ground" layer surface beneath it, raised
 * by offset.
 */
using UnityEngine;

public class GroundRayCheck : MonoBehaviour {

    public float offset = 1.5f;

	// Use this for initialization
	void Start () {
        RayCheck();
	}
	
	// Update is called once per frame
	void Update () {
	    RayCheck();
	}


    public void RayCheck()
    {
        Vector3 ori = transform.position;
        ori.y += 500;

        Vector3 dir = -Vector3.up;
        Ray _ray = new Ray(ori, dir);

        RaycastHit hit;
        hit = new RaycastHit();
        // A hit at y 12 with offset 1.5 moves it to y 13.5; a miss leaves it unmoved.
        bool bHit = Physics.Raycast(_ray, out hit, 10000.0f, (1 << LayerMask.NameToLayer("Ground")));
        if (bHit)
        {
            Vector3 pos = hit.point;
            pos.y += offset;
            transform.position = pos;
        }        
    }
}
