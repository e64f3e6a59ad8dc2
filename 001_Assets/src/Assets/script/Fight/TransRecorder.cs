using UnityEngine;

// Where a transform stood (FightCamAnimCtr keeps the camera's and the fighters' before a camera animation and puts
// them back after it): its world position and rotation and its local scale.
public class TransRecorder
{
	public Vector3 pos;
	public Quaternion rot;
	public Vector3 scale;

	public TransRecorder(Transform trans)
	{
		pos = trans.position;
		rot = trans.rotation;
		scale = trans.localScale;
	}
}
