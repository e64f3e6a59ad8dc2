/*
 * Shows the chosen round count and its energy cost each frame, and routes the plus, minus, minimum
 * and maximum buttons to the shared PatrolModel, which applies the limits.
 */
using UnityEngine;

public class PatrolSelect : MonoBehaviour {
	public PatrolController mPatrolController;
	public PatrolModel mModel;

	public UILabel mEnerge;

	public UILabel mCostEnergy;
	
	public UISprite mTen;
	public UISprite mDigit;

	private void Start() {
		mCostEnergy.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("mCostEnergy");
	}

	private void Update() {
		// Total cost over current energy, e.g. 4 rounds at cost 5 with 30 energy shows "20 / 30".
		mEnerge.text = (mModel.miTimes * mModel.miCost).ToString() + " / " + mModel.miEnerge.ToString();
		// Tens and units digits are sprites named by the digit: 12 rounds give "1" and "2".
		mTen.spriteName = (mModel.miTimes / 10).ToString();
		mTen.MakePixelPerfect();
		mDigit.spriteName = (mModel.miTimes % 10).ToString();
		mDigit.MakePixelPerfect();
	}

	private void OnPlus(GameObject obj) {
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		mModel.AddTimes();
	}

	private void OnMinus(GameObject obj) {
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
		mModel.MinusTimes();
	}

	private void OnLeft(GameObject obj) {
		mModel.Min();
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
	}

	private void OnRight(GameObject obj) {
		mModel.Max();
		(Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
	}
}
