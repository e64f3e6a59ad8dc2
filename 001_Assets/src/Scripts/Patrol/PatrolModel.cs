/*
 * Holds the round count for a patrol and runs its countdown. While idle, Update copies energy from
 * the area controller, and AddTimes, MinusTimes, Max and Min keep the count affordable and at most
 * 20. StartPatrol sets mbStart; Update then removes one round per mfTimer second and raises
 * mbFinish one tick after none are left, for PatrolController to pick up. Network errors go to the
 * controller's ErrorNtf.
 */
using UnityEngine;

/// 巡回の数据
public class PatrolModel : ModelBase {
	private const int miMaxTimes = 20;

	public MsgAutoExplore mExploreModel;			//巡回返ってきた情報
	
	public int mId;								//エリヤのID
	public int miCost;								//消費する体力
	public int miTimes;							//巡回回数
	public int miLastTimes;						//最後一回の巡回數
	public int miLeftTimes;						//まだ終わらない巡回數
	public int miEnerge;							//スタミナ
	
	public bool mbStart = false;					//もう始まりましたか
	public bool mbFinish = false;					//巡回はもう終わりますか
	public float mfTime = 0.0f;					//巡回中の時間記録用
	public float mfTimer = 1.0f;					//時間調整用

	public bool mbSuspend = false;					//戻らない巡回のため

	private void Start() {
		Min();
	}

	private void Update() {
		// Energy is refreshed each frame, so the affordability checks use the current value.
		miEnerge = (Controller as PatrolController).mAreaController.miEnerge;

		if(mbStart) {												//この項目は余計と思うが巡回中はこのように区分けておく	
			mfTime += Time.deltaTime;
			// With 3 rounds, ticks take miLeftTimes 3 to 2 to 1 to 0, and a fourth tick sets
			// mbFinish, about 4 seconds at mfTimer 1.
			if(mfTime > mfTimer) {
				if(miLeftTimes == 0) {
					mbStart = false;
					mfTime = 0.0f;
					mbFinish = true;
				}
				else {
					mfTime = 0.0f;
					--miLeftTimes;
				}
			}
		}
		else {															//非巡回中はこのように区分けておく
			// Lifts a count of 0 to 1 once energy covers one round.
			if((miEnerge >= miCost) && miTimes == 0) {
				miTimes = 1;
			}
		}
	}

	public void InitPatrolModel(int id, int iCost) {
		mId = id;
		miCost = iCost;
	}

	public void AddTimes() {
		if(miTimes == miMaxTimes) {
			return;
		}
		if(miEnerge >= miCost * (miTimes + 1)) {
			++miTimes;
		}
		else {
			(Controller as PatrolController).mAreaController.ShowNoEnergeMessage();
		}
	}

	public void MinusTimes() {
		if(miTimes > 0) {
			--miTimes;
		}
		if(miTimes == 0 && miEnerge >= miCost) {
			miTimes = 1;
		}
	}

	/// 最大
	public void Max() {
		int iMax = Mathf.FloorToInt((float)miEnerge / (float)miCost);
		if(iMax >= miMaxTimes) {
			iMax = miMaxTimes;
		}
		miTimes = iMax;
	}

	/// 最小
	public void Min() {
		if(miEnerge < miCost) {
			miTimes = 0;
		}
		else {
			miTimes = 1;
		}
	}

	public void ResetTimes() {
		if(miEnerge >= miLastTimes * miCost) {
			miTimes = miLastTimes;
		}
		else {
			Min();
		}
	}

	public void StartPatrol() {
		if(miTimes > 0) {
			mbStart = true;
			miLeftTimes = miLastTimes = miTimes;
		}
	}

	public void StartPatrol(int iTime) {
		if(iTime > 0) {
			mbStart = true;
			miLeftTimes = miTimes = miLastTimes = iTime;
		}
	}

	/// ネットワークエラーを処理する
	protected override void OnMessageErrorImpl(uint msgId, object errMsg, object userObj) {
		(Controller as PatrolController).ErrorNtf();
	}
}
