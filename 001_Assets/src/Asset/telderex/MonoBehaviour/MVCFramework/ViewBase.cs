using UnityEngine;

// A view of the MVC framework: the counterpart of ControllerBase and ModelBase. addView sets its Controller;
// the controller talks to it with SendMessage ("initialize", "updateData" ... as the view defines them).
public class ViewBase : MonoBehaviour
{
	public ControllerBase Controller;

	// a model of the same controller
	public ModelBase findModel(string modelName)
	{
		if (Controller != null)
		{
			return Controller.findModel(modelName);
		}
		return null;
	}

	// clean up: stop the view's pending work
	public virtual void reset()
	{
		StopAllCoroutines();
		CancelInvoke();
	}
}
