/*
 * Passes each animation event on to a method named functionName on target through SendMessage,
 * with no error when target has no such method.
 */
using UnityEngine;

public class NvAnimationMessage : MonoBehaviour 
{
	public GameObject target;
	public string functionName;

	void OnAnimationEvent (AnimationEvent evt) {
		if(target != null && functionName != string.Empty)
		{
			target.SendMessage(functionName, evt, SendMessageOptions.DontRequireReceiver);
		}
	}
}
