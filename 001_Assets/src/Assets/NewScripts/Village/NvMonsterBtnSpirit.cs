/*
 * Drives one wandering monster button in the village hunt view, and loads the per-monster JSON
 * settings it reads. NvHuntMonsterConfig is a lazily built singleton that loads a dictionary keyed
 * by monster id string when it is first accessed. NvMonsterBtnSpirit gets a HuntMonsterInfo from
 * Init and stays inside the rectangle spanned by the static LeftTop and RightBottom transforms.
 * Each frame it switches at random between idling and walking to random points. It also sizes and
 * pushes back its parent button by height, picks weighted animations and speech text, and ticks an
 * optional countdown. Dead fades it out and destroys the parent button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only reachable through Inst; the private constructor loads the config at once, so the first Inst
/// access performs the asset load.
/// </summary>
public class NvHuntMonsterConfig : IConfigStore
{
    private static NvHuntMonsterConfig _inst;

    /// <summary>
    /// One weighted choice; weight is read as a percentage, so weights 30 and 70 together cover the
    /// whole 0..1 roll.
    /// </summary>
    public class ShowItem
    {
        public string resName;
        public int weight;
    }

    public class MonsterItem
    {
        public string spiriteName;
        /// <summary>
        /// Percent multiplier applied in UpdateZ on top of the height-based size; 100 keeps that
        /// size, 150 makes it one and a half times larger.
        /// </summary>
        public int scale = 100;
        public List<ShowItem> moveAnimationList = new List<ShowItem>();
        public List<ShowItem> idleAnimationList = new List<ShowItem>();
        public List<ShowItem> popTalkList = new List<ShowItem>();
    }

    /// <summary>
    /// Keyed by the monster id as a decimal string, so id 1005 is looked up as "1005"; stays empty
    /// until a load succeeds.
    /// </summary>
    public Dictionary<string, MonsterItem> monstersConfig = new Dictionary<string, MonsterItem>();

    private NvHuntMonsterConfig()
    {
        ReloadConfigData();
    }

    public static NvHuntMonsterConfig Inst
    {
        get
        {
            if (_inst == null)
                _inst = new NvHuntMonsterConfig();
            return _inst;
        }
    }

    public void ReloadConfigData()
    {
        // If the asset is missing, or parsing throws, the previous dictionary is kept, so a failed
        // reload leaves the last loaded data in place.
        TextAsset textAsset = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "NewConfig/HuntMonster");
        if (textAsset != null)
        {
            try
            {
                monstersConfig = NvLitJson.JsonMapper.ToObject<Dictionary<string, NvHuntMonsterConfig.MonsterItem>>(textAsset.text);
            }
            catch (System.Exception e)
            {
                // Pauses the editor player so the parse error is noticed at once, then logs the
                // exception.
                Debug.Break();
                Debug.LogError("HuntMonster config is error!!! check it!!! " + e);
            }
        }
    }

    public MonsterItem FindItemConfig(int monsterId)
    {
        MonsterItem item;
        if (monstersConfig.TryGetValue(monsterId.ToString(), out item))
            return item;
        return null;
    }

    public MonsterItem GetDefault()
    {
        // Returns the first value in dictionary enumeration order; Enumerable.First throws
        // InvalidOperationException when nothing was loaded.
        return System.Linq.Enumerable.First(monstersConfig.Values);
    }
}

public class NvMonsterBtnSpirit : MonoBehaviour {

    /// <summary>
    /// Size range used by UpdateZ: full size at the bottom edge of the bounds, half size at the top
    /// edge.
    /// </summary>
    public static readonly float MAX_TEX_SCALE = 1.0f;
    public static readonly float MIN_TEX_SCALE = 0.5f;
    /// <summary>
    /// Each idle pause lasts a random time between these two values, in seconds.
    /// </summary>
    public static readonly float MAX_IDLE_TIME = 2.0f;
    public static readonly float MIN_IDLE_TIME = 1.0f;
    /// <summary>
    /// Seconds needed to cross the bounds diagonal; Start derives the walking speed from it.
    /// </summary>
    public static readonly float MOVE_SPEED_TIME = 20.0f;
    public static readonly float FADEOUT_TIME = 3.0f;
    public enum MONSTER_STATE
    {
        MOVE,
        IDLE,
    }
    //0.5~1 scale
    
    public UITexture uiTexture;
    /// <summary>
    /// Shared by every monster and read in Start, so both must be assigned before any monster's
    /// Start runs.
    /// </summary>
    public static Transform LeftTop;
    public static Transform RightBottom;

    private Vector3 minPoint;
    private Vector3 maxPoint;
    public Transform parentBtn;
    //缩放的反向
    public Transform scaleInverse;

    //初始走的方向
    private bool bRightDirect = true;
    /// <summary>
    /// Start and end of the current walk in world XY; their difference fixes the heading used every
    /// frame of that walk.
    /// </summary>
    private Vector2 beginPoint;
    private Vector2 targetPoint;
    private MONSTER_STATE currState = MONSTER_STATE.MOVE;
    
    public UILabel popLabel;
    public UISprite popBg;
    public UILabel countDownLabel;

    /// <summary>
    /// World units per second, fixed once in Start.
    /// </summary>
    private float currMoveSpeed;
    /// <summary>
    /// Seconds left in the current idle or walk; when it drops below zero ChangeState picks the
    /// next state.
    /// </summary>
    private float waitTime;
    public NvVillageHuntDlg.HuntMonsterInfo monsterConfig;

    /// <summary>
    /// Must run before Update, since UpdateZ and UpdateCountTime read monsterConfig. A default
    /// DateTime cdTime means no cooldown, so the countdown label is hidden.
    /// </summary>
    internal void Init(NvVillageHuntDlg.HuntMonsterInfo monsterInfo)
    {
        monsterConfig = monsterInfo;
        if (uiTexture == null)
            uiTexture = GetComponent<UITexture>();
        if (uiTexture != null)
            uiTexture.mainTexture = monsterConfig.spriteTex;
        if (monsterInfo.cdTime != default(DateTime))
            countDownLabel.gameObject.SetActive(true);
        else
            countDownLabel.gameObject.SetActive(false);
	}

    internal void Dead()
    {
        StartCoroutine(ShowDead());
    }

    IEnumerator ShowDead()
    {
        // Tweens this object's alpha to zero, waits the same time, then destroys the parent
        // button, which removes this object with it.
        TweenAlpha.Begin(this.gameObject,FADEOUT_TIME,0);
        yield return new WaitForSeconds(FADEOUT_TIME);
        // Falls back to the nearest UIButton above if Start has not resolved it yet.
        if (parentBtn == null)
            parentBtn = NGUITools.FindInParents<UIButton>(gameObject).transform;
        GameObject.Destroy(parentBtn.gameObject);
    }

	// Use this for initialization
	void Start () {
	    // Per-axis min and max make the bounds correct whichever corner transform is higher or
	    // further left.
	    minPoint = new Vector3(Mathf.Min(LeftTop.position.x,RightBottom.position.x),
	        Mathf.Min(LeftTop.position.y,RightBottom.position.y),
	        Mathf.Min(LeftTop.position.z,RightBottom.position.z));
        maxPoint = new Vector3(Mathf.Max(LeftTop.position.x, RightBottom.position.x),
        Mathf.Max(LeftTop.position.y, RightBottom.position.y),
        Mathf.Max(LeftTop.position.z, RightBottom.position.z));

        var deta = maxPoint - minPoint;
        // Depth is dropped so speed depends only on the XY diagonal; a 10 by 5 rectangle gives
        // about 11.18 / 20 ≈ 0.56 units per second.
        deta.z = 0;

        currMoveSpeed = deta.magnitude / MOVE_SPEED_TIME;	//20秒从左上走到右下

        if (parentBtn == null)
            parentBtn = NGUITools.FindInParents<UIButton>(gameObject).transform;

	    // Pop-up text and background are enabled but fully transparent so later alpha tweens can
	    // fade them in and out.
	    popLabel.gameObject.SetActive(true);
	    popLabel.alpha = 0;
	    popBg.gameObject.SetActive(true);
        popBg.alpha = 0;
	    // Size and depth are set before the first idle or walk is chosen.
	    UpdateZ();
	    ChangeState();
	}

	// Update is called once per frame
	void Update () {
        UpdateMoveState();
        // Depth and size only change while walking, since idling does not move the button.
        if (currState == MONSTER_STATE.MOVE)
            UpdateZ();
        if (countDownLabel.gameObject.activeSelf)
            UpdateCountTime();
    }

    void UpdateCountTime()
    {
        // With 75 minutes 5 seconds left the label shows "75:05", and with 3 minutes 9 seconds it
        // shows "03:09". Once time runs out the label is hidden, and Update stops calling this.
        var left = monsterConfig.cdTime - DateTime.Now;
        if (left > TimeSpan.Zero)
        {
            countDownLabel.text = ((int)left.TotalMinutes).ToString().PadLeft(2, '0') + ":" + left.Seconds.ToString().PadLeft(2, '0');
        }
        else
        {
            countDownLabel.gameObject.SetActive(false);
        }
        
    }

    void UpdateZ()
    {
        //Z轴
       
        float Scale = Mathf.InverseLerp(minPoint.y, maxPoint.y, parentBtn.transform.position.y);
        // Scale is the button's height fraction within the bounds, clamped to 0..1. Lower buttons
        // get minPoint.z and full size, and higher ones move toward maxPoint.z and half size.
        // Halfway up gives 0.75, which a config scale of 120 turns into 0.9.
        parentBtn.position = new Vector3(parentBtn.position.x, parentBtn.position.y, Mathf.Lerp(minPoint.z, maxPoint.z, Scale));
        var buttonScale = Mathf.Lerp(MAX_TEX_SCALE, MIN_TEX_SCALE, Scale);
        // Keeps the sign of the current x scale, so a facing flip made in ChangeState survives the
        // resize.
        var localScale = new Vector3((parentBtn.localScale.x > 0 ? buttonScale : -buttonScale) * monsterConfig.config.scale * 0.01f,
            buttonScale * monsterConfig.config.scale * 0.01f, 1);
        parentBtn.localScale = localScale;
        // Reciprocal scale cancels the parent's size and mirroring for children under
        // scaleInverse, so they keep their own size and are not flipped.
        scaleInverse.localScale = new Vector3(1 / localScale.x, 1 / localScale.y, 1);
    }

    void UpdateIdle()
    {
        waitTime -= Time.deltaTime;
        if (waitTime < 0)
            ChangeState();
    }

    void UpdateMove()
    {
        // Steps along the fixed begin-to-target heading at currMoveSpeed. waitTime was set to the
        // travel time, so the walk ends at about the target. If target equals begin, the heading
        // is zero and the walk ends on the next frame.
        Vector3 currPos = parentBtn.position + (Vector3)((targetPoint - beginPoint).normalized * currMoveSpeed * Time.deltaTime);
        parentBtn.position = currPos;
        waitTime -= Time.deltaTime;
        if (waitTime < 0)
            ChangeState();
    }

    void UpdateMoveState()
    {
        switch (currState)
        {
            case MONSTER_STATE.IDLE:
                UpdateIdle();
                break;
            case MONSTER_STATE.MOVE:
                UpdateMove();
                break;
        }
    }

    void ChangeState()
    {
        // Even odds of idling or walking. Idle lasts 1 to 2 seconds and may show a talk. Walking
        // heads to a random point inside the bounds for distance divided by speed seconds, and
        // hides any talk.
        if (UnityEngine.Random.value < 0.5f)
        {
            //停下
            currState = MONSTER_STATE.IDLE;
            waitTime = Mathf.Lerp(MIN_IDLE_TIME, MAX_IDLE_TIME, UnityEngine.Random.value);
            TryPopTalk();
        }
        else
        {
            //走
            currState = MONSTER_STATE.MOVE;
            beginPoint = new Vector2(parentBtn.position.x, parentBtn.position.y);
            targetPoint = new Vector2(Mathf.Lerp(minPoint.x, maxPoint.x, UnityEngine.Random.value), Mathf.Lerp(minPoint.y, maxPoint.y, UnityEngine.Random.value));
            waitTime = (targetPoint - beginPoint).magnitude / currMoveSpeed;
            //确定朝向
            bool bShouldRightDirect = targetPoint.x > beginPoint.x;
            // Facing flips only when the horizontal direction changes, by negating the x scale;
            // UpdateZ then keeps that sign.
            if (bShouldRightDirect != bRightDirect)
            {
                //旋转，保持缩放大小不变
                bRightDirect = bShouldRightDirect;
                Vector3 inverseScale = parentBtn.localScale;
                inverseScale.x = -inverseScale.x;
                parentBtn.localScale = inverseScale;
            }
            StopTalk();
        }
        // Runs after both branches so the animation always matches the new state.
        TryPlayAnimation();
    }

    void TryPopTalk()
    {

        // Cumulative percentage roll: weights 30 and 50 give thresholds 0.3 and 0.8. A roll of
        // 0.65 shows the second entry, and a roll of 0.9 shows nothing because the weights total
        // under 100.
        float checkValue = UnityEngine.Random.value;
        float currValue = 0;
        foreach (var showItem in monsterConfig.config.popTalkList)
        {
            currValue += showItem.weight * 0.01f;
            if (checkValue < currValue)
            {
                ShowTalk(showItem.resName);
                break;
            }
        }
    }

    void ShowTalk(string resName)
    {
        popLabel.text = resName;
        TweenAlpha.Begin(popLabel.gameObject, 0.15f, 1);
        TweenAlpha.Begin(popBg.gameObject, 0.15f, 1);
    }

    void StopTalk()
    {
        TweenAlpha.Begin(popLabel.gameObject, 0.15f, 0);
        TweenAlpha.Begin(popBg.gameObject, 0.15f, 0);
    }

    void TryPlayAnimation()
    {
        AnimationClip clip;
        UnityEngine.WrapMode warpMode = UnityEngine.WrapMode.Loop;
        if (GetAnimationName(currState, out clip,out warpMode))
        {
            // Stops the current clip and resets the animated object's rotation and its local
            // position to the origin, keeping its own z, so the previous clip's offset does not
            // carry over.
            animation.Stop();
            //抹掉动画的z值影响
            var pos = new Vector3(0, 0, transform.localPosition.z);
            animation.transform.localPosition = pos;
            animation.transform.rotation = Quaternion.identity;
            // The clip is added under its own name before playing; the wrap mode from
            // GetAnimationName makes idle clips play once and walk clips loop.
            animation.AddClip(clip, clip.name);
            animation[clip.name].wrapMode = warpMode;
            animation.Play(clip.name);
        }
        else
        {
            //抹掉动画的z值影响
            var pos = new Vector3(0, 0, transform.localPosition.z);
            // With no clip chosen, the same reset is applied and the animation is stopped.
            animation.transform.localPosition = pos;
            animation.transform.rotation = Quaternion.identity;
            animation.Stop();
        }
    }

    /// <summary>
    /// Picks a clip with the same cumulative percentage roll as TryPopTalk, then resolves the
    /// chosen name through clipTab. Returns true only when a name was rolled and found. An empty
    /// list, a roll past the weight total or a missing clip returns false with clip null.
    /// </summary>
    bool GetAnimationName(MONSTER_STATE currState, out AnimationClip clip, out UnityEngine.WrapMode warpMode)
    {
        clip = null;
        warpMode = UnityEngine.WrapMode.Loop;
        bool bOk = false;
        switch (currState)
        {
            case MONSTER_STATE.IDLE:
                if (monsterConfig != null && monsterConfig.config.idleAnimationList != null && monsterConfig.config.idleAnimationList.Count > 0)
                {
                    float checkValue = UnityEngine.Random.value;
                    float currValue = 0;
                    foreach (var showItem in monsterConfig.config.idleAnimationList)
                    {
                        currValue += showItem.weight * 0.01f;
                        if (checkValue < currValue)
                        {
                            if(!monsterConfig.clipTab.TryGetValue(showItem.resName, out clip))
                                Debug.LogError("move animation is null:" + showItem.resName);
                            else
                                bOk = true;
                            break;
                        }
                    }
                }
                // Idle uses Once whatever the roll gives; the move case keeps the default Loop.
                warpMode = UnityEngine.WrapMode.Once;
                break;
            case MONSTER_STATE.MOVE:
                if (monsterConfig != null && monsterConfig.config.moveAnimationList != null && monsterConfig.config.moveAnimationList.Count > 0)
                {
                    float checkValue = UnityEngine.Random.value;
                    float currValue = 0;
                    foreach (var showItem in monsterConfig.config.moveAnimationList)
                    {
                        currValue += showItem.weight * 0.01f;
                        if (checkValue < currValue)
                        {
                             if(!monsterConfig.clipTab.TryGetValue(showItem.resName, out clip))
                                 Debug.LogError("move animation is null:" + showItem.resName);
                            else
                                 bOk = true;
                            break;
                        }
                    }
                }
                break;
        }
        return bOk;
    }
}
