using UnityEngine;

// A group of UI parts shown and hidden together: setVisible reaches every element below it (an NvUI element
// shows or hides itself; any other object is activated or deactivated, its collider with it).
public class NvUIGroup : NvUIBase
{
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase element = tr.GetComponent<NvUIBase>();
		if (element != null)
		{
			element.setVisible(flag);
			return true;
		}
		if (tr.collider != null)
		{
			tr.collider.enabled = flag;
		}
		tr.gameObject.active = flag;
		return false;
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
	}
}
