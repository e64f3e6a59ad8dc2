/*
 * Drives one reward row, a signed number label and an icon that play a count-up animation and hide
 * when it stops. SetRewardUp plays a sound, shows the row, sets the value and restarts the
 * animation, registering the caller's callback and OnAnimStop on an NvAnimListenStop component.
 * OnAnimStop hides the row and clears m_IsAnimPlaying, which the dialog polls through IsPlaying.
 */
using UnityEngine;

public class NvRaidRewardUpView : MonoBehaviour
{
    public NvUINumLabel m_NumLab;
    public UISprite m_ItemIconImg;
    public Color m_Color = Color.white;
    private int m_Num;
    private bool m_IsAnimPlaying;

    private Color m_lastColor = Color.white;
    private bool m_IsVisable = true;
    private void Awake()
    {
        if (m_NumLab != null)
        {
            // Digits 0 to 9 map to sprite names by index, 10 is minus and 11 is plus; SetRewardUp
            // turns on ShowSign.
            for (int i = 0; i <= 9; i++)
                m_NumLab.spriteTable[i] = "yellow_" + i;

            m_NumLab.spriteTable[10] = "yellow_minus";
            m_NumLab.spriteTable[11] = "yellow_plus";
        }
        SetVisable(false);
    }

    void Start()
    {
    }

    void Update()
    {
        // A colour change made while the row is hidden is held back and applied on the first
        // visible frame, because m_lastColor is only updated here.
        if (m_lastColor != m_Color && m_IsVisable)
        {
            m_NumLab.NumColor = m_Color;
            m_ItemIconImg.color = m_Color;
            m_lastColor = m_Color;
        }
    }

    public void SetRewardUp(int num, NvAnimListenStop.delegateAnimStop callback)
    {
        var soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        soundCtr.PlaySe("se_accept", false);

        SetVisable(true);

        m_Num = num;
        m_NumLab.Value = num;
        m_NumLab.ShowSign = true;
        if (gameObject.animation != null)
        {
            if (callback != null)
            {
                NvAnimListenStop listen = gameObject.GetComponent<NvAnimListenStop>();
                if (listen == null)
                    listen = gameObject.AddComponent<NvAnimListenStop>();
                // ClearEvt drops handlers left from an earlier play, and each -= before += keeps a
                // handler from being added twice; the caller's callback is added before
                // OnAnimStop.
                listen.ClearEvt();
                listen.evtAnimStop -= callback;
                listen.evtAnimStop += callback;
                listen.evtAnimStop -= OnAnimStop;
                listen.evtAnimStop += OnAnimStop;
            }
            gameObject.animation.Stop();
            // Rewinding to time 0 makes a repeat call replay from the start instead of resuming.
            gameObject.animation[gameObject.animation.clip.name].time = 0;
            gameObject.animation.Play();
            m_IsAnimPlaying = true;
        }
    }

    void OnAnimStop(string animname, GameObject obj)
    {
        SetVisable(false);
        NvAnimListenStop listen = gameObject.GetComponent<NvAnimListenStop>();
        listen.ClearEvt();
        m_IsAnimPlaying = false;
    }

    public void SetVisable(bool isvisable)
    {
        // The label and icon are toggled only when their state differs, while m_IsVisable is
        // always recorded for Update.
        if (m_NumLab.visible != isvisable)
        {
            m_NumLab.setVisible(isvisable);
        }
        if(m_ItemIconImg.gameObject.active != isvisable)
        {
            m_ItemIconImg.gameObject.SetActiveRecursively(isvisable);
        }
        m_IsVisable = isvisable;
    }

    public bool IsPlaying()
    {
        return m_IsAnimPlaying;
    }
}
