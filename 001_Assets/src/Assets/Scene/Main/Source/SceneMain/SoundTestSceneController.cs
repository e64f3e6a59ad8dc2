/*
 * Sound test screen that lists every clip name under Resources "Sound/Se" and "Sound/Bgm". Arrow
 * handlers cycle a label through those names, and play/stop handlers pass the selected name to the
 * shared NvSoundController. Update refreshes a BGM status line, with play time, active track and
 * volume, and a count of free SE channels each frame. Most handlers play "se_click" first as
 * button feedback.
 */
using UnityEngine;
using System.Collections.Generic;

// test controller of sound object

/// <summary>
/// ?サウンドUI???クス制?
/// </summary>
public class SoundTestSceneController : MonoBehaviour 
{
    //
    // public arguments
    //
    public NvSoundController		m_SndCtrl;
    public UICheckbox				m_CrossFadeCk;
    public UILabel					m_BgmStat;
    public UILabel					m_FreeSeCh;
    public UILabel					m_BgmLabel;
    public UILabel					m_SeLabel;
    public List<string>				m_SeList = new List<string>();
    public List<string>				m_BgmList = new List<string>();
    
    //
    // private arguments
    //
    private int						m_CurrentBgmIdx;
    /// <summary>
    /// Both indexes start at 0, matching the labels Start sets to the first entry of each list.
    /// </summary>
    private int						m_CurrentSeIdx; 
    
	// Use this for initialization
	void Start () 
    {
        // 初期化
        m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
        m_SndCtrl.m_CrossFade = m_CrossFadeCk.isChecked;
        // 読ク込マ壊
        loadAllSe();
        loadAllBgm();
        // default value
        m_BgmLabel.text = m_BgmList[0];
        m_SeLabel.text = m_SeList[0];
	}
	
	// Update is called once per frame
	void Update () 
    {
        // 更新
        float i = m_SndCtrl.GetBgmPlayTime();
        m_BgmStat.text = string.Format("BGM Status: {0:00}:{1:00}:{2:00} Active CH is " + m_SndCtrl.m_ActiveBgmTrack + " vol is " 
                                        + m_SndCtrl.GetRealBGMVol(), (int)i / 3600, (int)i / 60 % 60, (int)i % 60);
        m_FreeSeCh.text = "Free SE CH: " + m_SndCtrl.GetFreetSeTrack();
	}
    
    // load all SE list
    void loadAllSe()
    {
        Object[] objs = Resources.LoadAll("Sound/Se");
        // The foreach casts each loaded Object to AudioClip, so a non-audio asset in the folder
        // throws InvalidCastException.
        foreach (AudioClip obj in objs)
        {
            m_SeList.Add(obj.name);
        }
    }
    
    // load all BGM list
    void loadAllBgm()
    {
        Object[] objs = Resources.LoadAll("Sound/Bgm");
        foreach (AudioClip obj in objs)
        {
            m_BgmList.Add(obj.name);
        }
    }
    
    // activate/deactivate cross fade function
    void OnActivateCF()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        // Copies the checkbox state into the controller's cross-fade flag each time it is toggled.
        m_SndCtrl.m_CrossFade = m_CrossFadeCk.isChecked;
    }
    
    // call NvSoundController to play BGM
    void PlayBgm()
    {
        Utility.DebugLog("~~~Play " + m_BgmLabel.text);
        m_SndCtrl.PlayBgm(m_BgmLabel.text, 0.2f, 0.5f);
    }
    
    // call NvSoundController to play SE
    void PlaySe()
    {
        m_SndCtrl.PlaySe(m_SeLabel.text, false);
    }
    
    // stop BGM
    void StopBgm()
    {
        m_SndCtrl.StopBgm(0.5f);
    }
    
    // stop SE
    void StopSe()
    {
        m_SndCtrl.StopAllSe();
    }
    
    // stop everything
    void StopAll()
    {
        m_SndCtrl.StopAllSndImmediately();
    }
    
    // press the arrow
    void PrevBgm()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        // Adding Count - 1 before the modulo wraps backwards without going negative, e.g. index 0
        // with 5 clips becomes 4.
        m_CurrentBgmIdx = (m_CurrentBgmIdx + m_BgmList.Count - 1) % m_BgmList.Count;
        m_BgmLabel.text = m_BgmList[m_CurrentBgmIdx];
    }
    
    // press the arrow
    void NextBgm()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        // Wraps forward, e.g. index 4 with 5 clips becomes 0.
        m_CurrentBgmIdx = (m_CurrentBgmIdx + 1) % m_BgmList.Count;
        m_BgmLabel.text = m_BgmList[m_CurrentBgmIdx];
    }
    
    // press the arrow
    void PrevSe()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        m_CurrentSeIdx = (m_CurrentSeIdx + m_SeList.Count -1) % m_SeList.Count;
        m_SeLabel.text = m_SeList[m_CurrentSeIdx];
    }
    
    // press the arrow
    void NextSe()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        m_CurrentSeIdx = (m_CurrentSeIdx + 1) % m_SeList.Count;
        m_SeLabel.text = m_SeList[m_CurrentSeIdx];
    }
    
    /// <summary>
    /// Leaves the test screen for TitleScene.
    /// </summary>
    void Quit()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);
        (Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("TitleScene", null, true);
    }
}
