/*
 * Runs the character-selection screen: it preloads the atlases the registration UI needs, loads
 * that UI as a scene, then drives a small state machine. When the scene's RegisterSceneController
 * appears, the state moves to E_START. The next Update loads the character for the model's school
 * and gender, places it at mPosition and moves to E_SELECT. Once that avatar finishes its reset,
 * BringInUI brings in the registration frame. Character buttons reload the avatar, while the start
 * button sets E_QUIT.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectCharacterController : MonoBehaviour
{
    public enum E_STATE
    {
        E_INIT,
        E_START,
        E_SELECT,
        E_QUIT,
    }
    public UnityEngine.Transform mPosition;
    public SelectCharacterModel mModel;
    public GameObject           mCharacter;
    public E_STATE              meState;
    private RegisterSceneController mRegisterController;
    // Use this for initialization

    void Start()
    {
        // pre load atlases.
	    SceneManager scnManage = Singlton.getInstance("SceneManager") as SceneManager;
		NvAtlasRecorder atlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
		AtlasHoldTable atlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
	    string[] needatlas = atlasRecorder.GetUINeedAtlas("RegisterScene_UI");
	    // The UI scene is added only from the preload callback, so it loads after the preload
	    // reports done.
	    atlasTable.PreLoadAtlasTex(needatlas, () =>
		{
			if( needatlas != null )
			{
			}
            scnManage.AddScene("RegisterScene_UI", this.onFinishLoad, true);
	    });
    }

    // Update is called once per frame
    void Update()
    {
        // Only E_START does work, and it switches to E_SELECT in the same frame, so the character
        // is loaded once per entry into E_START.
        switch (meState)
        {
            case E_STATE.E_START:
                {
                    {
                        mCharacter = LoadCharacter(mModel.miSchool, mModel.mbMale, new NvAvatarCreatedEventItem(new NvCharacterView.AvatarResetOver(BringInUI), true));
                        mCharacter.transform.position = mPosition.position;

                        meState = E_STATE.E_SELECT;
                    }
                    break;
                }
            case E_STATE.E_SELECT:
                break;
            case E_STATE.E_QUIT:
                break;
            default:
                break;
        }
    }

    private void onFinishLoad(string sceneName)
    {
        StartCoroutine(WaitForFinishLoad(sceneName));
    }

    private IEnumerator WaitForFinishLoad(string sceneName)
    {
        // Polls every 0.1 s, logging each miss, until the loaded scene's controller can be found.
        while (FindObjectOfType(typeof(RegisterSceneController)) == null)
        {
            Utility.DebugLogError("stack here WaitForFinishLoad");
            yield return new WaitForSeconds(0.1f);
        }
        mRegisterController = (RegisterSceneController)FindObjectOfType(typeof(RegisterSceneController));
        if (mRegisterController == null)
        {
            Utility.DebugLogError("Can't Find RegisterSceneController.");
        }
        meState = E_STATE.E_START;

        mRegisterController.SetOnPressCharacter(this.OnPressCharaterBtn);
        mRegisterController.SetOnPressStart(this.OnPressStartGame);
        mRegisterController.SetCharaDesc(mModel.miSchool, mModel.mbMale);
    }

    private void BringInUI(GameObject obj)
    {
        mRegisterController.BringInRegisterFrame();
        mRegisterController.SetInEndFunc(this.RemoveInFunc);
    }

    /// <summary>
    /// Handed to the register controller as its end function; it detaches BringInUI from the
    /// avatar's created events so that later avatar resets do not bring the frame in again.
    /// </summary>
    private void RemoveInFunc()
    {
        NvCharacterView tempView = mCharacter.GetComponent<NvCharacterView>();
        tempView.RemoveEventCreated(this.BringInUI);
    }

    private GameObject LoadCharacter(int iSchool, bool bMale, NvAvatarCreatedEventItem evt)
    {
        NvCharacterController Charactercontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        // The gender index is 0 when bMale is true and 1 otherwise, and the appearance id passed
        // on is always 1.
        int id = Charactercontroller.GetCharaIdByJobAndGender(iSchool, bMale ? 0 : 1);
        return Charactercontroller.CreateSelectCharacter(id, 1, evt);
    }

    private void OnPressCharaterBtn(GameObject o)
    {
        RegisterDataComponent tempDataCmpt = o.GetComponent<RegisterDataComponent>();
        if (mCharacter != null)
        {
            mModel.miSchool = tempDataCmpt.m_NinjaSchool;
            mModel.mbMale = tempDataCmpt.m_NinjaGender;

            // Reloads with no creation callback, so changing characters does not re-run BringInUI.
            // A click has effect only once the first character exists.
            mCharacter = LoadCharacter(mModel.miSchool, mModel.mbMale, null);
            mCharacter.transform.position = mPosition.position;
        }
    }

    private void OnPressStartGame()
    {
        meState = E_STATE.E_QUIT;
    }

    void OnDestroy()
    {
    }
}
