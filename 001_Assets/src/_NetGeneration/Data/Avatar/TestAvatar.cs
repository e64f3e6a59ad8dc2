/*
 * Builds test avatars from the character and appearance ids set in the inspector once the core
 * controllers are ready. Awake sets the avatar-editor run type and starts a coroutine that polls
 * the effect, sound, character, appearance and motion controllers every 0.1 s until each reports
 * IsInit. PrepareForAvatar then creates one avatar on this object and one on a new "nocombine"
 * object. Setcombine rebuilds the second avatar, and OnDestroy asks the character controller to
 * destroy all players.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAvatar : MonoBehaviour
{
    public NvCharacterView view;
    public NvCharacterView view2;

    public int charid;
    public int appearanceid;

    /// <summary>
    /// Kept as a field, unlike the other controllers, because OnDestroy uses it.
    /// </summary>
    NvCharacterController characontroller = null;
    // Use this for initialization
    public TestAvatar()
    {
    }
    void Awake()
    {
        NvConst.SetRunType(RunType.AvatarEditor);
        StartCoroutine(BeginToStartWorld());
    }
    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator BeginToStartWorld()
    {
        NvEfxController efxcontroller = Singlton.getInstance("NvEfxController") as NvEfxController;
        while (efxcontroller == null || !efxcontroller.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }
        NvSoundController music = Singlton.getInstance("NvSoundController") as NvSoundController;
        while (music == null || !music.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }
        //services
        characontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
        while (characontroller == null || !characontroller.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }

        NvAppearanceController app = Singlton.getInstance("NvAppearanceController") as NvAppearanceController;
        while (app == null || !app.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }

        NvMotionController motion = Singlton.getInstance("NvMotionController") as NvMotionController;
        while (motion == null || !motion.IsInit())
        {
            yield return new WaitForSeconds(0.1f);
        }

        PrepareForAvatar();
    }
    /// <summary>
    /// Both avatars share the one fetched appearance and pass no creation callback. They differ
    /// only in name, in the value 2 versus 3, and in the flag before the callback, false versus
    /// true.
    /// </summary>
    void PrepareForAvatar()
    {
        Appearance appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(charid, appearanceid);
        view = gameObject.AddComponent<NvCharacterView>();
        view.InitChar("myavatar", charid, appearanceid, 2, ref appearance, Vector3.one, true, false, null);
        view.ResetAvatar();

        GameObject obj = new GameObject("nocombine");
        Vector3 v = new Vector3(5.25576f, -374.2279f, -1089.524f);
        obj.transform.position = v;
        view2 = obj.AddComponent<NvCharacterView>();
        view2.InitChar("myavatr_nocombine", charid, appearanceid, 3, ref appearance, Vector3.one, true, true, null);
        view2.ResetAvatar();
    }

    /// <summary>
    /// Leaves the first avatar as it is, and does nothing until PrepareForAvatar has created view2.
    /// </summary>
    public void Setcombine(int newcharid, int newappid)
    {
        Appearance appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(newcharid, newappid);
        if( view2 != null)
        {
            view2.InitChar("myavatr_nocombine", newcharid, newappid, 3, ref appearance, Vector3.one, true, true, null);
            view2.ResetAvatar();
        }
    }

    void OnDestroy()
    {
        characontroller.DestroyAllPlayer();
    }
}
