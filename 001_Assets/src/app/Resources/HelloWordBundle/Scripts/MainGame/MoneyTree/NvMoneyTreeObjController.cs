/*
 * Runs a tree model's watering sequence as a two-state machine that is polled every frame.
 * ChangeState and Reset only set a pending-update flag; Update then calls UpdateState each frame
 * until the current state finishes. Watering plays the "hit" clip, turns on the effect object at
 * full particle emission, then after the clip ends scales emission by the elapsed share of
 * EffectDelayTime and finally zeroes it and switches to idle. Idle plays the idle clip and waits
 * until both emitters have no live particles, then hides the effect, calls OnWateringEnd and
 * clears the flag.
 */
using UnityEngine;
public class NvMoneyTreeObjController : MonoBehaviour 
{
    public delegate void CallBack();
    public Animation TreeAnim;
    public GameObject TreeEffect;
    public ParticleEmitter MoneyEffect;
    public ParticleEmitter SparkEffect;
    public float EffectDelayTime = 1.0f;
    public CallBack OnWateringEnd = null;
    
    /// <summary>
    /// Full emission rates, read from the emitters in Awake; they stay 0 unless both emitters are
    /// assigned.
    /// </summary>
    private float mMoneyEffectCount = 0;
    private float mSparkEffectCount = 0;
    /// <summary>
    /// Seconds left in the post-clip emission phase, counted down by frame time.
    /// </summary>
    private float mEffectDelayTime = 0.0f;
    
    private AnimationState mAnimState;
    private MoneyTreeState mState = MoneyTreeState.MTS_IDE;
    /// <summary>
    /// Set by Reset and ChangeState, cleared only when the idle branch finds both emitters empty.
    /// </summary>
    private bool mNeedUpdateState = false;
    private GameObject EffectInstance = null;

    /// <summary>
    /// Hides the effect but restores emission to the full captured counts, then raises the flag, so
    /// the next Update plays idle and calls OnWateringEnd once the particles are gone.
    /// </summary>
    public void Reset()
    {
        mState = MoneyTreeState.MTS_IDE;
        mNeedUpdateState = true;
        if(TreeEffect != null)
        {
            TreeEffect.SetActiveRecursively(false);
        }
        if(MoneyEffect != null)
        {
            MoneyEffect.maxEmission = mMoneyEffectCount;
            MoneyEffect.minEmission = mMoneyEffectCount;
        }
        if(SparkEffect != null)
        {
            SparkEffect.minEmission = mSparkEffectCount;
            SparkEffect.maxEmission = mSparkEffectCount;
        }
        ClearEffectInstance();
    }
    /// <summary>
    /// A request for the state already held is ignored, so a running sequence is not restarted.
    /// </summary>
    public void ChangeState(MoneyTreeState state)
    {
        if(mState == state)
            return ;
        mState = state;
        mNeedUpdateState = true;
    }

    private void ClearEffectInstance()
    {
        if(EffectInstance == null)
            return;
        // Destroys the children of the shared effect root and keeps the root object itself.
        for(int i=0;i<EffectInstance.transform.GetChildCount();i++)
        {
            DestroyObject(EffectInstance.transform.GetChild(i).gameObject);
        }
    }

    private void UpdateState()
    {
        if(!mNeedUpdateState)
            return;

        switch(mState)
        {
        case MoneyTreeState.MTS_IDE: //空闲
            if(TreeAnim != null)//播放空闲动画
            {
                TreeAnim.Play("idle");
            }
            // Completion needs both emitters assigned and empty; until then, every frame replays
            // idle and checks again.
            if(MoneyEffect != null && MoneyEffect.particleCount == 0 && SparkEffect != null && SparkEffect.particleCount == 0)
            {
                if(TreeEffect != null && TreeEffect.active)
                {
                    TreeEffect.SetActiveRecursively(false);
                }

                if(OnWateringEnd != null)
                    OnWateringEnd();

                mNeedUpdateState = false;
            }
            break;
        case MoneyTreeState.MTS_WATERING: //浇水动画中
            if(TreeAnim != null)
            {
                // This starts the sequence only on a pass where the effect object is still
                // inactive. While the clip plays, both branches are skipped. Once the clip has
                // ended with the effect active, the countdown branch runs.
                if(!TreeAnim.IsPlaying("hit") && !TreeEffect.active)
                {
                    TreeAnim.Play("hit");
					if(mAnimState == null)
						mAnimState = TreeAnim["hit"];
                    if(TreeEffect != null)
                    {
                        TreeEffect.SetActiveRecursively(true);
                    }
                    if(MoneyEffect != null)
                    {
                        MoneyEffect.maxEmission = mMoneyEffectCount;
                        MoneyEffect.minEmission = mMoneyEffectCount;
                    }
                    if(SparkEffect != null)
                    {
                        SparkEffect.minEmission = mSparkEffectCount;
                        SparkEffect.maxEmission = mSparkEffectCount;
                    }
                    // Arms the countdown that begins after the clip ends.
                    mEffectDelayTime = EffectDelayTime;
                }
                else if(!TreeAnim.IsPlaying("hit"))
                {
                    mEffectDelayTime -= Time.deltaTime;
                    if(mEffectDelayTime <= 0.0f)
                    {
                        // Idle raises the flag again, so OnWateringEnd waits for the remaining
                        // particles to die out.
                        ChangeState(MoneyTreeState.MTS_IDE);
                        if(MoneyEffect != null)
                        {
                            MoneyEffect.minEmission = 0;
                            MoneyEffect.maxEmission = 0;
                        }
                        if(SparkEffect != null)
                        {
                            SparkEffect.maxEmission = 0;
                            SparkEffect.minEmission = 0;
                        }
                    }
                    else
                    {
                        // Example: EffectDelayTime 1.0 with 0.25 left gives radio 0.75, so each
                        // emitter runs at 75% of its full count.
                        float radio = 1.0f - mEffectDelayTime / EffectDelayTime;
                        if(MoneyEffect != null)
                        {
                            MoneyEffect.minEmission = mMoneyEffectCount * radio;
                            MoneyEffect.maxEmission = mMoneyEffectCount * radio;
                        }
                        if(SparkEffect != null)
                        {
                            SparkEffect.minEmission = mSparkEffectCount * radio;
                            SparkEffect.maxEmission = mSparkEffectCount * radio;
                        }
                    }
                }
            }
            break;
        }
    }
    void Awake()
    {
        // Full counts are read only when both emitters are set; EffectInstance is fetched only
        // then too.
        if(MoneyEffect != null && SparkEffect != null)
        {
            mMoneyEffectCount = MoneyEffect.maxEmission;
            mSparkEffectCount = SparkEffect.maxEmission;
            EffectInstance = NcEffectBehaviour.GetRootInstanceEffect();
        }
    }
    // Use this for initialization
	void Start () 
    {
        // Reset here makes the first Update play the idle clip.
        Reset();
	}
	
	// Update is called once per frame
	void Update () 
    {
        UpdateState();
	}
}
