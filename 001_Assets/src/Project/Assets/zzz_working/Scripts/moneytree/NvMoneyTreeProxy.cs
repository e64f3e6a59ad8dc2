using System.Collections.Generic;
using NetworkUtils;

// Money tree data proxy (NvPlayer slot ePT_MoneyTree): 70101 _slg_initMoneytree gives the player's shake and
// watering counters, the mcoin cost of a paid shake, the page's message and a page of friends whose trees can be
// watered. The shake (70102) and the watering (70103) go through NvGetRewardProxy.
public class NvMoneyTreeProxy : NvProxy
{
	// free shakes left today (the view counts it down after a free shake)
	public int FreeShakeNum;
	// times the player's tree has been watered by friends
	public int WateredNum;
	// waterings the player may still give (the view counts it down after a watering)
	public int RemainWaterNum;

	private int mMCoin;
	private string mNetworkMsg = string.Empty;
	private List<FriendWaterData> mFriendList = new List<FriendWaterData>();
	private int mCurrentPage = 0;
	private int mPageSize = 0;
	private bool mHaveNextPage = false;

	// mcoin cost of a paid shake
	public int MCoin
	{
		get { return mMCoin; }
	}

	// the message of the money tree page (description of the reply's description_id)
	public string NetworkMsg
	{
		get { return mNetworkMsg; }
	}

	// friends of the page received last
	public List<FriendWaterData> FriendList
	{
		get { return mFriendList; }
	}

	// true while the pages received so far were full: the next page may hold more friends
	public bool HaveNextFriendListPage
	{
		get { return mHaveNextPage; }
	}

	// requests the next page of friends; false when there is none
	public bool RequestInitMoneyTree()
	{
		if (!mHaveNextPage)
		{
			return false;
		}

		RequestInitMoneyTree(mCurrentPage + 1);
		return true;
	}

	// requests the money tree data with the given page of friends (1 = first)
	public void RequestInitMoneyTree(int page)
	{
		NetworkArgument arg = NvNetworkHandler.getInstance().queryNetworkArgument((uint)ENetworkCmd.eNC_MSG_INIT_MONEY_TREE);
		arg.modifyField("page", page.ToString());
		arg.userObj = page;

		NvNetworkHandler.getInstance().postCommand((uint)ENetworkCmd.eNC_MSG_INIT_MONEY_TREE, arg,
			new NetworkGenericCallback(this.OnOk), new NetworkGenericErrorCallback(this.OnFailed));
	}

	private void OnOk(uint msgId, object obj, object userObj)
	{
		MsgBase msg = obj as MsgBase;

		if (msg.isSuccess)
		{
			switch ((ENetworkCmd)msgId)
			{
				case ENetworkCmd.eNC_MSG_INIT_MONEY_TREE:
					UpdateMoneyTree(obj as MsgInitMoneyTree, (int)userObj);
					break;
				default:
					break;
			}
		}

		NotifySuccess(msgId, obj, userObj);
	}

	private void OnFailed(uint msgId, string errMessage, object userObj)
	{
		NotifyFailed(msgId, errMessage, userObj);
	}

	private void UpdateMoneyTree(MsgInitMoneyTree msg, int page)
	{
		FreeShakeNum = msg.free_shake_num;
		WateredNum = msg.watered_num;
		RemainWaterNum = msg.remained_water_num;
		mMCoin = msg.mcoin;
		mNetworkMsg = msg.GetDictDesc(msg.description_id);

		mFriendList.Clear();
		if (msg.friend_list != null)
		{
			mFriendList.AddRange(msg.friend_list);
		}

		// the reply does not tell the page count: the first page gives the page size, a shorter page is the last
		if (page <= 1)
		{
			mPageSize = mFriendList.Count;
		}
		mCurrentPage = page;
		mHaveNextPage = mPageSize > 0 && mFriendList.Count >= mPageSize;
	}
}
