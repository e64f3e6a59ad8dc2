using System.Collections.Generic;
using UnityEngine;

// A camera animation of a battle (FightCamAnimCtr.PlayCameraAnim): the camera clip to play (empty: the camera's
// default clip), the fighters it shows by box index, and the box index of the one it watches.
public class CamAnimItem
{
	public string animname = string.Empty;
	public Dictionary<int, Transform> CareTrans = new Dictionary<int, Transform>();
	public int watchindex;
}
