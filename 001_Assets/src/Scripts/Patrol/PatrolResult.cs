/*
 * Fills the result view from the reply stored on the shared PatrolModel. Awake builds five reward
 * slots and sets the localized captions. Refresh, called by PatrolController when a run ends,
 * shows each currency amount only when it is positive. SearchItem then merges the seven reward
 * lists into mResult, and its first five entries fill the slots with icon and amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolResult : MonoBehaviour {
	/// <summary>
	/// Number of reward slots; entries of mResult beyond this count are not shown.
	/// </summary>
	private const int mItemNum = 5;

	public PatrolModel mModel;

	public UILabel mExp;										//あげた経験値
	public UILabel mMoney;										//あげた金
	public UILabel mYuan;										//あげた円
	public UILabel mYue;
	public UILabel ExpAdd;
	public UILabel MaturityAdd;
	public UILabel MCoinAdd;
	public UILabel GoldAdd;

	public GameObject mRewardNode;								//報酬アイテムのプレハブが生成した時に位置の基準になるオブジェクト
	public GameObject mRewardPrefab;							//報酬プレハブ

	public GameObject mExpNode;
	public GameObject mMCoinNode;
	public GameObject mMoneyNode;
	public GameObject mYueNode;

	//報酬アイテムのリスト
	public List<GameObject> mRewardsList = new List<GameObject>();

	/// <summary>
	/// Reward name to amount, rebuilt by SearchItem on each Refresh.
	/// </summary>
	private Dictionary<string, int> mResult = new Dictionary<string, int>();		//全部の報酬
	
	private void Awake() {
		CreateRewardItems();
		NvLocalizationManager lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		ExpAdd.text = lm.GetValue("ExpAdd");
		MaturityAdd.text = lm.GetValue("MaturityAdd");
		MCoinAdd.text = lm.GetValue("MCoinAdd");
		GoldAdd.text = lm.GetValue("GoldAdd");
	}

	private void OnEnable() {

	}

	private void Update() {
		
	}

	/// リフレッシュ
	public void Refresh() {
		SearchItem();

		if(mModel.mExploreModel.reward.exp <= 0) {
			mExpNode.SetActiveRecursively(false);
		}
		else {
			mExpNode.SetActiveRecursively(true);
			mExp.text = mModel.mExploreModel.reward.exp.ToString();
		}

		if(mModel.mExploreModel.reward.gold <= 0) {
			mMoneyNode.SetActiveRecursively(false);
		}
		else {
			mMoneyNode.SetActiveRecursively(true);
			mMoney.text = mModel.mExploreModel.reward.gold.ToString();
		}

		if(mModel.mExploreModel.reward.mcoin <= 0) {
			mMCoinNode.SetActiveRecursively(false);
		}
		else {
			mMCoinNode.SetActiveRecursively(true);
			mYuan.text = mModel.mExploreModel.reward.mcoin.ToString();
		}

		if(mModel.mExploreModel.reward.maturity <= 0) {
			mYueNode.SetActiveRecursively(false);
		}
		else {
			mYueNode.SetActiveRecursively(true);
			mYue.text = mModel.mExploreModel.reward.maturity.ToString();
		}
		
		int i = 0;
		// Every slot is hidden first so slots filled by an earlier, larger result do not stay
		// visible.
		DeactiveReward();
		foreach(string name in mResult.Keys) {
			if(i == mItemNum) {
				break;
			}
			Utility.DebugLog("Name: " + name);
			// The icon sprite name comes from the reply's resource entry for the reward name.
			string resName = mModel.mExploreModel.GetCommRes(name, "0").res_filename;
			Utility.DebugLog("ResName: " + resName);
			mRewardsList[i].SetActiveRecursively(true);
			mRewardsList[i].transform.Find("Icon").GetComponent<UISprite>().spriteName = resName;
			mRewardsList[i].transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
			mRewardsList[i].transform.Find("Num").GetComponent<UILabel>().text = "+" + mResult[name].ToString();
			++i;
		}
	}

	/// 報酬調査
	private void SearchItem() {
		// Cleared so each Refresh starts from the current reply; Dictionary.Add throws
		// ArgumentException if the same name appears in two of the lists.
		mResult.Clear();
		if(mModel.mExploreModel.reward.equip_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.equip_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.equip_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.material_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.material_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.material_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.craft_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.craft_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.craft_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.item_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.item_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.item_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.scroll_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.scroll_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.scroll_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.collection_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.collection_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.collection_list[name].amount);
			}
		}
		if(mModel.mExploreModel.reward.trap_list.Keys.Count > 0) {
			foreach(string name in mModel.mExploreModel.reward.trap_list.Keys) {
				mResult.Add(name, mModel.mExploreModel.reward.trap_list[name].amount);
			}
		}
	}
	
	/// <summary>
	/// 座標マニュアル調整必要
	/// </summary>
	private void CreateRewardItems() {
		for(int i = 0; i < mItemNum; ++i) {
			GameObject reward = NGUITools.AddChild(mRewardNode, mRewardPrefab);
			reward.name = "RewardItem" + i;
			// Each slot is offset 80 units along x from the prefab's position, so slot 2 sits 160
			// units right of slot 0.
			reward.transform.localPosition = new Vector3(reward.transform.localPosition.x + 80 * i, reward.transform.localPosition.y, reward.transform.localPosition.z);
			mRewardsList.Add(reward);
		}
	}

	/// <summary>
	/// Hides every slot; Refresh re-enables only those it fills.
	/// </summary>
	private void DeactiveReward() {
		foreach(GameObject obj in mRewardsList) {
			obj.SetActiveRecursively(false);
		}
	}
}
