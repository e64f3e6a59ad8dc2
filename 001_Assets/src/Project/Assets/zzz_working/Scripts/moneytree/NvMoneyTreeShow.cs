/*
 * Spawns one view from a prefab at start and hands it this component's camera, corner transforms
 * and tree placement. It then forwards tree selection, watering and callback registration to that
 * view.
 */
using UnityEngine;

public class NvMoneyTreeShow : MonoBehaviour
{
	public NvMoneyTreeView MTCameraPerfab;
	public Transform TopLeft;
	public Transform BottomRight;
	public Camera SourceCamera;

	public Vector3 TreePos;
	public Vector3 TreeRotation;

	private NvMoneyTreeView mMTView;

	void Start()
	{
		if (mMTView == null && MTCameraPerfab != null)
		{
			mMTView = Utility.Instantiate(MTCameraPerfab) as NvMoneyTreeView;
			if (mMTView != null)
			{
				mMTView.Init(this);
			}
		}
	}

	/// <summary>
	/// Calls made before Start has created the view, or after Clear, are silently ignored; the same
	/// holds for the methods below.
	/// </summary>
	public void SetOnWateringEndHandler(NvMoneyTreeObjController.CallBack callback)
	{
		if (mMTView == null)
		{
			return;
		}
		mMTView.OnWateringEndHandler = callback;
	}

	public void UpdateMoneyTreeView(int index)
	{
		if (mMTView == null)
		{
			return;
		}
		mMTView.ResetMoneyTreeObj(index);
	}

	public void WateringOfTree()
	{
		if (mMTView == null)
		{
			return;
		}
		mMTView.ChangeMoneyTreeState(MoneyTreeState.MTS_WATERING);
	}

	public void Clear()
	{
		if (mMTView != null && mMTView.gameObject != null)
		{
			Destroy(mMTView.gameObject);
			mMTView = null;
		}
	}
}
