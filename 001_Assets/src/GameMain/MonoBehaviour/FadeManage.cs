/*
 * Thin front for FadeController: on start it registers OnSceneLoad with the scene manager for
 * "FadeUIScene", finds the controller when that runs, and forwards fade requests to it. Until a
 * controller is found every call does nothing.
 */
using UnityEngine;

public class FadeManage : MonoBehaviour {

    public FadeController mController = null;
	private bool mbFinishLoad = false;
	
	// Use this for initialization
	void Start () {
        SceneManager sm = Singlton.getInstance("SceneManager") as SceneManager;
        sm.AddScene("FadeUIScene", OnSceneLoad, true);

	}
	
	// Update is called once per frame
	void Update () {
	}
	
    private void OnSceneLoad(string sName)
    {
        Utility.DebugLog("Scene Load: " + sName);

        // May stay null; the error is logged but mbFinishLoad is still set.
        mController = (FadeController) (FindObjectOfType(typeof(FadeController)));
        if(mController == null)
        {
            Utility.DebugLogError("Can't Find FadeController");
        }
        mbFinishLoad = true;
    }

	public void FadeIn(
		float fTime,
        FadeController.E_TYPE type = FadeController.E_TYPE.E_BLACK,
        string text = "",
        GameObject cbObj = null,
        string cbFunc = ""
	)
	{
		if(mController){
			mController.FadeIn(fTime, type, text, cbObj, cbFunc);
		}
	}
	
	public void FadeOut(
		float fTime,
        GameObject cbObj = null,
        string cbFunc = ""
	)
	{
		if(mController){
			mController.FadeOut(fTime, cbObj, cbFunc);
		}
	}
	
	// 퐇왹 줠 (0.0 ~ 1.0, S ~ H)
	public void FadeTo(GameObject o, string funcName, float amout, float time) {
		if(mController) {
			// amout 0.9 or more fades in black with no text, 0.1 or less fades out, and anything
			// between, such as 0.5, does nothing.
			if(amout >= 0.9f)// 월엉
			{
				mController.FadeIn(time, FadeController.E_TYPE.E_BLACK,string.Empty, o, funcName);
			} 
			else if(amout <= 0.1f) // 좖웄
			{
				mController.FadeOut(time, o, funcName);
			}
		}
	}
	
	public bool IsFadeWait()
	{
		if(mController)
		{
			return mController.IsFadeWait();
		}else{
			// With no controller it reports true, so a caller polling it does not wait.
			return true;
		}
	}
	
	public bool IsFinishLoad()
	{
		return mbFinishLoad;
	}
}
