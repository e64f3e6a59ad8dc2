/*
 * Plays the story intro as a state machine advanced once per frame in Update. Four story pages
 * alternate between two StoryBoardTexture slots, 0 and 1. Each page gets localized text, a
 * "storyN" texture and its own panel and animation; when the current slot reports STAT_FADEOUT,
 * the next page starts in the other slot. After the last page iTween fades out the story label,
 * starts a typewriter on the final label, holds it for m_LastLblTime seconds, fades it out and
 * changes to the construction site scene. iTween calls the callbacks by name, and those callbacks
 * move the state on; the *_ING states only wait.
 */
using UnityEngine;
using System.Collections.Generic;


public class StoryBoardSceneController : MonoBehaviour
{
    public enum E_STORY_MAIN_STAT{
        STAT_NULL = 0,
        STAT_START ,
        STAT_START_WAIT ,
        STAT_FADEIN,
        STAT_NORMAL,
        STAT_FADEOUT,
        STAT_FADEOUT_ING,
        STAT_LASTLBLIN,
        STAT_LASTLBLNORMAL,
        STAT_LASTLBLOUT,
        STAT_LASTLBLOUT_ING,
        STAT_END,
        STAT_OUT
    };

    public List<StoryBoardTexture> m_Textures = new List<StoryBoardTexture>();
    public UILabel m_StoryLable;
    public UILabel m_LastLabel;
    /// <summary>
    /// Page count; m_AnimPanels and m_StoryAnims need at least this many entries because SetContent
    /// indexes them by page.
    /// </summary>
    private int m_MaxStoryTexture = 4;
    public List<UIPanel> m_AnimPanels;
    public List<Animation> m_StoryAnims;

    /// <summary>
    /// STAT_NULL makes the first Update fetch the managers and start the story BGM.
    /// </summary>
    private E_STORY_MAIN_STAT m_Status = E_STORY_MAIN_STAT.STAT_NULL;
    private int m_CurrentTextureId = 0;
    private int m_CurrentStoryId = 0;

    /// <summary>
    /// Seconds the final label stays before fading.
    /// </summary>
    private float m_LastLblTime = 3f;

    private NvLocalizationManager m_Lm;
    public string m_CurrentText = string.Empty;
    private float m_LastLblStartTime = 0.0f;

    /// <summary>
    /// Seconds to wait before the first page fades in.
    /// </summary>
    private float m_StartWaitTime = 1.0f;
    private float m_StartWait = 0.0f;

    private NvSoundController m_SndCtrl;

    void Start()
    {
        m_Status = E_STORY_MAIN_STAT.STAT_NULL;
    }
    
    // Update is called once per frame
    void Update()
    {
        switch (m_Status)
        {
            case E_STORY_MAIN_STAT.STAT_NULL:
                {
                    m_Lm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                    m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
                    m_SndCtrl.PlayBgm("bgm_story", 0.2f, 0.5f);
                    m_Status = E_STORY_MAIN_STAT.STAT_START;
                }
                break;
            case E_STORY_MAIN_STAT.STAT_START:
                {
                    m_Status = E_STORY_MAIN_STAT.STAT_START_WAIT;
                    m_CurrentStoryId = 0;
                    // Page 0 is loaded into slot 0 while both labels are invisible at alpha 0.
                    SetContent(m_CurrentStoryId);

                    // The final label stays inactive until the last page ends.
                    m_LastLabel.gameObject.SetActiveRecursively(false);
                    m_LastLabel.text = m_Lm.GetValue("StoryText5");
                    m_LastLabel.alpha = 0;
                    m_StoryLable.alpha = 0;
                    m_StartWait = 0.0f;
                }
                break;
            case E_STORY_MAIN_STAT.STAT_START_WAIT:
                {
                    m_StartWait += Time.deltaTime;
                    // At about 0.033 s per frame this takes roughly 31 frames.
                    if (m_StartWait > m_StartWaitTime)
                    {
                        m_Status = E_STORY_MAIN_STAT.STAT_FADEIN;
                    }

                }
                break;
            case E_STORY_MAIN_STAT.STAT_FADEIN:
                {
                    m_Textures[m_CurrentTextureId].BeginIn();
                    m_Status = E_STORY_MAIN_STAT.STAT_NORMAL;
                }
                break;
            case E_STORY_MAIN_STAT.STAT_NORMAL:
                {
                    if (m_Textures[m_CurrentTextureId].m_Stat == StoryBoardTexture.E_STORY_TEXTURE_STAT.STAT_FADEOUT)
                    {
                        // The BGM follows the page being left: leaving page 0 switches to
                        // bgm_nervous, and leaving page 2 returns to bgm_story.
                        if (m_CurrentStoryId == 2)
                        {
                            m_SndCtrl.PlayBgm("bgm_story", 0.2f, 0.5f);
                        }
                        else if (m_CurrentStoryId == 0)
                        {
                            m_SndCtrl.PlayBgm("bgm_nervous", 0.2f, 0.5f);
                        }

                        // Toggles between the two slots: 0, 1, 0, 1.
                        m_CurrentTextureId = (m_CurrentTextureId + 1) % 2;
                        m_CurrentStoryId++;
                        // Example: after page 3 fades, the id becomes 4, which is not below 4, so
                        // the other slot is reset and the label fade-out begins.
                        if (m_CurrentStoryId >= m_MaxStoryTexture)
                        {
                            m_Textures[m_CurrentTextureId].m_Stat = StoryBoardTexture.E_STORY_TEXTURE_STAT.STAT_NULL;
                            m_Status = E_STORY_MAIN_STAT.STAT_FADEOUT;
                            m_LastLabel.gameObject.SetActiveRecursively(true);
                        }
                        else
                        {
                            SetContent(m_CurrentStoryId);
                            m_Textures[m_CurrentTextureId].BeginIn();
                        }
                    }
                }
                break;
            case E_STORY_MAIN_STAT.STAT_FADEOUT:
                {
                    // string area fade out
                    iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5, "easetype", iTween.EaseType.linear,
                                                           "onupdate", "SetLabel", "oncompletetarget", gameObject,
                                                           "oncomplete", "LabelFadeEnd"));
                    
                    // Stays here until LabelFadeEnd changes the state.
                    m_Status = E_STORY_MAIN_STAT.STAT_FADEOUT_ING;
                }
                break;
            case E_STORY_MAIN_STAT.STAT_LASTLBLIN:
                {
                    m_Status = E_STORY_MAIN_STAT.STAT_LASTLBLNORMAL;
                    m_LastLblStartTime = 0.0f;

                }
                break;
            case E_STORY_MAIN_STAT.STAT_LASTLBLNORMAL:
                {
                    m_LastLblStartTime += Time.deltaTime;
                    if(m_LastLblStartTime > m_LastLblTime){
                        m_Status = E_STORY_MAIN_STAT.STAT_LASTLBLOUT;
                    }

                }
                break;
            case E_STORY_MAIN_STAT.STAT_LASTLBLOUT:
                {
                    // Same tween for the final label; LastLabelFadeEnd then moves the state to
                    // STAT_END.
                    iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5, "easetype", iTween.EaseType.linear,
                                                           "onupdate", "SetLastLabel", "oncompletetarget", gameObject,
                                                           "oncomplete", "LastLabelFadeEnd"));

                    m_Status = E_STORY_MAIN_STAT.STAT_LASTLBLOUT_ING;
                }
                break;
            case E_STORY_MAIN_STAT.STAT_END:
                {
                    // NV_STORY_END is set to 1 only when the key already exists.
                    if(PlayerPrefs.HasKey("NV_STORY_END")){
                        PlayerPrefs.SetInt("NV_STORY_END",1);
                    }
                    (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("Scene - ConstructionSite", null, false);
                    // STAT_OUT has no case, so Update does nothing after the scene change is
                    // requested.
                    m_Status = E_STORY_MAIN_STAT.STAT_OUT;
                }
                break;
        }

    }

    /// <summary>
    /// The page index is 0-based while asset names are 1-based, e.g. i = 0 loads "StoryText1" and
    /// "story1" into the current slot.
    /// </summary>
    private void SetContent(int i)
    {
        m_Textures[m_CurrentTextureId].gameObject.SetActiveRecursively(true);
        m_CurrentText = m_Lm.GetValue("StoryText" + (i + 1));
        m_Textures[m_CurrentTextureId].SetTexture("story" + (i + 1));
        m_Textures[m_CurrentTextureId].m_AnimePanel = m_AnimPanels[i];
        m_Textures[m_CurrentTextureId].m_Anim = m_StoryAnims[i];
    }

    private void SetLabel(float v)
    {
        m_StoryLable.alpha = v;
    }

    private void SetLastLabel(float v)
    {
        m_LastLabel.alpha = v;
    }

    private void LabelFadeEnd()
    {
        // Starts the typewriter on the final label before the timed hold begins.
        TypewriterEffect tew = m_LastLabel.gameObject.GetComponent<TypewriterEffect>();
        tew.BeginEft();
        m_Status = E_STORY_MAIN_STAT.STAT_LASTLBLIN;
    }
    private void LastLabelFadeEnd()
    {
        m_Status = E_STORY_MAIN_STAT.STAT_END;
    }
}
