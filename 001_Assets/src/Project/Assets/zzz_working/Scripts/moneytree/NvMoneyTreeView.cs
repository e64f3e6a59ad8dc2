/*
 * Hosts the displayed money tree. Init must run first so the viewport follows the show's camera
 * and corners and the tree placement values are reachable. ResetMoneyTreeObj then picks a prefab
 * by index and rebuilds the tree only when none exists or the index changes. The watering-end
 * callback is stored here so it is attached to each newly created tree.
 */
using UnityEngine;

public class NvMoneyTreeView : MonoBehaviour
{
	#region Fields
	public Transform ModeNodeLink;
	public UIViewport Viewport;
	public NvMoneyTreeObjController[] MTObjPerfabList = new NvMoneyTreeObjController[1];

	private NvMoneyTreeObjController.CallBack mOnWateringEndHandler;
	private NvMoneyTreeShow mMTShow;
	private NvMoneyTreeObjController mCurrentTree;

	private int mIndex = -1;

	#endregion

	#region NGUI Attributes /Unity API Functions
	/// <summary>
	/// Setting this also updates the current tree, so the handler can be assigned before or after a
	/// tree exists.
	/// </summary>
	public NvMoneyTreeObjController.CallBack OnWateringEndHandler
	{
		get
		{
			return mOnWateringEndHandler;
		}
		set
		{
			mOnWateringEndHandler = value;
			if (mCurrentTree != null)
			{
				mCurrentTree.OnWateringEnd = mOnWateringEndHandler;
			}
		}
	}

	#endregion
	#region Public Methods

	public void Init(NvMoneyTreeShow show)
	{
		mMTShow = show;

		if (mMTShow != null && Viewport != null)
		{
			Viewport.sourceCamera = mMTShow.SourceCamera;
			Viewport.topLeft = mMTShow.TopLeft;
			Viewport.bottomRight = mMTShow.BottomRight;
		}
	}

	public void ResetMoneyTreeObj(int index)
	{
		// Example: a first call with 2 creates tree 2, a later call with 0 destroys it and creates
		// tree 0, and calling 0 again only resets the existing tree.
		if (mCurrentTree == null || mIndex != index && mIndex != -1)
		{
			mIndex = index;
			CreateMoneyTree(mIndex);
		}
		if (mCurrentTree != null)
		{
			mCurrentTree.Reset();
		}
	}

	public void ChangeMoneyTreeState(MoneyTreeState state)
	{
		if (mCurrentTree == null)
		{
			return;
		}
		mCurrentTree.ChangeState(state);
	}
	#endregion
	#region Private & Protected Methods

	/// <summary>
	/// Create and instantiate money tree
	/// </summary>
	private void CreateMoneyTree(int index)
	{
		if (mCurrentTree != null)
		{
			Destroy(mCurrentTree.gameObject);
			mCurrentTree = null;
		}

		// An out-of-range index leaves no tree, because the old one has already been destroyed
		// above.
		if (index < 0 || index >= MTObjPerfabList.Length)
		{
			return;
		}

		mCurrentTree = Utility.Instantiate(MTObjPerfabList[index]) as NvMoneyTreeObjController;
		if (mCurrentTree != null)
		{

			mCurrentTree.transform.parent = ModeNodeLink;
			mCurrentTree.transform.localPosition = mMTShow.TreePos;
			mCurrentTree.transform.localEulerAngles = mMTShow.TreeRotation;
		}
		if (mOnWateringEndHandler != null)
		{
			mCurrentTree.OnWateringEnd = mOnWateringEndHandler;
		}
	}

	private void OnDestroy()
	{
		if (mOnWateringEndHandler != null)
		{
			if (mCurrentTree != null && mCurrentTree.OnWateringEnd != null)
			{
				mCurrentTree.OnWateringEnd = null;
			}
			mOnWateringEndHandler = null;
		}
	}
	#endregion
}
