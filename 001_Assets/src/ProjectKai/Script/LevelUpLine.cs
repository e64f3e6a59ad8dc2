/*
 * Scrolls the renderer's main texture offset from mStartPos to mEndPos and plays "se_win" at
 * start. Once done, it raises mCallBack and destroys mLevelupObj.
 */
using UnityEngine;

public class LevelUpLine : MonoBehaviour {
    public GameObject mLevelupObj;
    public Vector2 mStartPos = new Vector2(0, 0);
    public Vector2 mEndPos = new Vector2(0, 0);
    private float mTime;

    public delegate void OnCallBack();
    public event OnCallBack mCallBack;

	void Awake () {
        DontDestroyOnLoad(mLevelupObj);
	}
	void Start () {
        NvSoundController sound = Singlton.getInstance("NvSoundController") as NvSoundController;
        sound.PlaySeAndFadeBgm("se_win");
	}

	void Update () {
        if (mTime < 1)
        {
            // The rate is 0.4 per second. At 60 fps each frame adds about 0.0067, so mTime reaches
            // 1 after roughly 150 frames, about 2.5 seconds.
            mTime += Time.deltaTime * 0.4f;
            float posX = Mathf.Lerp(mStartPos.x, mEndPos.x, mTime);
            float posY = Mathf.Lerp(mStartPos.y, mEndPos.y, mTime);
            renderer.material.SetTextureOffset("_MainTex", new Vector2(posX, posY));
        }
        else
        {
            if (mCallBack != null)
            {
                mCallBack();
            }
            Destroy(mLevelupObj);
        }
	}
}
