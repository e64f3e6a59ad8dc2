/*
 * Shows two avatars, each with a box drawn around its reported show bounds. Awake marks the run
 * type as the avatar editor and starts a coroutine that waits, 0.1 s per check, until the effect,
 * sound, character, appearance and motion controllers exist and report IsInit. Only then does
 * PrepareForAvatar build the avatars. Each avatar's creation callback is OnAavarCreated, which
 * adds the bounding cube, and Setcombine rebuilds the second avatar with new ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvAvatarBoundTest : MonoBehaviour
{
    public NvCharacterView view;
    public NvCharacterView view2;
    // Use this for initialization
    public NvAvatarBoundTest()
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

        NvCharacterController characontroller = Singlton.getInstance("NvCharacterController") as NvCharacterController;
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
    /// Builds one avatar on this object with character 500006 and a second on a new "nocombine"
    /// object at a fixed world position with character 502201, both with appearance 1. The
    /// appearances come from the appearance controller, which the coroutine has already waited on.
    /// </summary>
    void PrepareForAvatar()
    {
        Appearance appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(500006, 1);
        view = gameObject.AddComponent<NvCharacterView>();
        view.InitChar("myavatar", 500006, 1, 2, ref appearance, Vector3.one, true,false,new NvAvatarCreatedEventItem(new NvCharacterView.AvatarResetOver(OnAavarCreated),true));
        view.ResetAvatar();

        GameObject obj = new GameObject("nocombine");
        Vector3 v = new Vector3(5.25576f, -374.2279f, -1089.524f);
        obj.transform.position = v;
        view2 = obj.AddComponent<NvCharacterView>();
        Appearance appearance2 = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(502201, 1);
        view2.InitChar("myavatr_nocombine", 502201, 1, 3, ref appearance2, Vector3.one, true, false,new NvAvatarCreatedEventItem(new NvCharacterView.AvatarResetOver(OnAavarCreated),true));
        view2.ResetAvatar();
    }

    /// <summary>
    /// Called with the avatar's GameObject once its reset completes. The cube is parented to the
    /// avatar, scaled to the bound size and lifted by half its height so its base sits at the
    /// avatar's origin: a bound height of 2 puts the cube's centre 1 unit above the origin.
    /// </summary>
    public void OnAavarCreated(GameObject obj)
    {
        NvCharacterView cview = obj.GetComponent<NvCharacterView>();
        Vector3 v = cview.GetShowBoundSizes();

        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.transform.parent = obj.transform;
        cube.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + v.y / 2.0f, obj.transform.position.z);
        cube.transform.localScale = v;
        MeshRenderer meshRenderer = cube.GetComponent<MeshRenderer>();
        meshRenderer.material = Resources.Load("player/New Material") as Material;
    }


    /// <summary>
    /// Reinitialises only the second avatar with the given character and appearance ids and resets
    /// it, again with OnAavarCreated as the callback. Before PrepareForAvatar has run, view2 is
    /// null and the call does nothing.
    /// </summary>
    public void Setcombine(int newcharid, int newappid)
    {
        Appearance appearance = (Singlton.getInstance("NvAppearanceController") as NvAppearanceController).GetAppearance(newcharid, newappid);
        if (view2 != null)
        {
            view2.InitChar("myavatr_nocombine", newcharid, newappid, 3, ref appearance, Vector3.one, true, true,new NvAvatarCreatedEventItem(new NvCharacterView.AvatarResetOver(OnAavarCreated),true));
            view2.ResetAvatar();
        }
    }

}
