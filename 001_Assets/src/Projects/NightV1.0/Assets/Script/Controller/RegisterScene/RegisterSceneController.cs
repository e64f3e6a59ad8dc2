/*
 * Runs the character registration screen: on Start it loads the random-name table from a JSON
 * resource, hides the four panels and rolls an initial name. Picking a character sets the school
 * description, moves the highlight and rebuilds the name pool for that gender. Starting the game
 * sends a register request through m_Model. On success, the frame plays its exit animation, and
 * the end of that animation switches to StoryBoardScene. Animation ends reach OnAnimationEvent
 * through events added at runtime, which also call the in-animation callback. Name input can be
 * run through a profanity check that clears the label on rejection or error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RegisterSceneController : MonoBehaviour
{
    #region EXPOSE

    public RegisterSceneModel m_Model;
    public Animation m_Ani;
    public UIPanel m_CharaterPanel;
    public UIPanel m_NamePanel;
    public UIPanel m_SchoolPanel;
    public UIPanel m_TitlePanel;

    public UILabel m_NameLbl;

    public UISprite m_SchoolNameBg;
    public UILabel m_SchoolDesc;


    public delegate void OnPressCharaterBtn(GameObject o);
    public OnPressCharaterBtn m_CharaCallBack;
    public delegate void OnPressStartGame();
    public OnPressStartGame m_StartCallBack;
    public delegate void BringInEnd();
    public BringInEnd m_InEndCallBack;
    #endregion

    private bool m_RegisterOpened;

    /// <summary>
    /// Character entries in the fixed order RefreshLastActive's indices assume.
    /// </summary>
    public List<RegisterDataComponent> m_RegData = new List<RegisterDataComponent>();
    private RegisterDataComponent m_CurrentData;

    private NvSoundController m_SndCtrl;

    private bool m_CurrentGenderIsMale = true;
    /// <summary>
    /// Index into m_RegData of the highlighted entry; OnClickCharacter clears its highlight before
    /// moving it.
    /// </summary>
    private int m_LastActiveData = 0;

    public List<string> m_FamString = new List<string>();
    public List<string> m_GivString = new List<string>();

    /// <summary>
    /// Name part ("Fam" or "Giv") → gender key ("0", "1" or "2") → candidate strings.
    /// </summary>
    private Dictionary<string, Dictionary<string, List<string>>> m_RandomName = new Dictionary<string, Dictionary<string, List<string>>>();

    /// <summary>
    /// Seconds the name keeps shuffling after GetRandomName.
    /// </summary>
    private float m_RandTime = 0.5f;

    // Use this for initialization
    void Start()
    {
        TextAsset txt = Resources.Load("TXT/RandomName") as TextAsset;
        m_RandomName = NvLitJson.JsonMapper.ToObject<Dictionary<string, Dictionary<string, List<string>>>>(txt.text);

        m_CharaterPanel.gameObject.SetActiveRecursively(false);
        m_SchoolPanel.gameObject.SetActiveRecursively(false);
        m_NamePanel.gameObject.SetActiveRecursively(false);
        m_TitlePanel.gameObject.SetActiveRecursively(false);

        m_RegisterOpened = false;
        m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;
        m_SndCtrl.PlayBgm("bgm_story", 0.2f, 0.5f);

        // Key "0" is taken when the male flag is set and "1" otherwise; key "2" entries are added
        // for both.
        if (m_CurrentGenderIsMale)
        {
            m_FamString.AddRange(m_RandomName["Fam"]["0"]);
            m_GivString.AddRange(m_RandomName["Giv"]["0"]);
        }
        else
        {
            m_FamString.AddRange(m_RandomName["Fam"]["1"]);
            m_GivString.AddRange(m_RandomName["Giv"]["1"]);
        }

        m_FamString.AddRange(m_RandomName["Fam"]["2"]);
        m_GivString.AddRange(m_RandomName["Giv"]["2"]);

       // Random.Range on ints excludes the max, so the indices stay in range as long as both lists
       // are non-empty.
       int famRandomVal = Random.Range(0, m_FamString.Count);
       int givRandomVal = Random.Range(0, m_GivString.Count);

       // Family and given parts are joined with no separator.
       m_NameLbl.text = m_FamString[famRandomVal] + m_GivString[givRandomVal];

       m_HasPressedStart = false;
    }

    public void SetOnPressCharacter(OnPressCharaterBtn func)
    {
        if (func != null)
        {
            m_CharaCallBack = func;
        }
    }

    public void SetOnPressStart(OnPressStartGame func)
    {
        if (func != null)
        {
            // Registering a non-null start callback also resets the NV_STORY_END preference to 0;
            // a null argument changes nothing.
            PlayerPrefs.SetInt("NV_STORY_END", 0);
            m_StartCallBack = func;
        }
    }

    void Update()
    {
        // While shuffling, a new name is rolled every frame (about 30 at 60 fps over 0.5 s); the
        // last roll is the one that stays.
        if (m_Stat == E_STAT.STAT_RAND_NAME)
        {
            m_StartTime += Time.deltaTime;
            int famRandomVal = Random.Range(0, m_FamString.Count);
            int givRandomVal = Random.Range(0, m_GivString.Count);
            m_NameLbl.text = m_FamString[famRandomVal] + m_GivString[givRandomVal];
            if (m_StartTime>m_RandTime)
            {
                m_SndCtrl.PlaySe("se_enter", false);
                m_Stat = E_STAT.STAT_NULL;
            }
        }
    }

   /// <summary>
   /// Guarded by m_RegisterOpened so a second call does not replay the entry animation;
   /// BringOutRegisterFrame clears the flag.
   /// </summary>
   public void BringInRegisterFrame()
    {
       if (!m_RegisterOpened)
       {
           m_SndCtrl.PlaySe("se_enter", false);
           m_RegisterOpened = true;
           m_CharaterPanel.gameObject.SetActiveRecursively(true);
           m_SchoolPanel.gameObject.SetActiveRecursively(true);
           m_NamePanel.gameObject.SetActiveRecursively(true);
           m_TitlePanel.gameObject.SetActiveRecursively(true);
		   PlayAni("register_in");
       }
    }

   public void BringOutRegisterFrame()
   {
       m_RegisterOpened = false;
       PlayAni("register_out");
   }

   private void PlayAni(string name)
   {

       AnimationState state = m_Ani[name];
       // Adds an event at the end of the clip that calls OnAnimationEvent on this object, which is
       // how the end of the in or out animation is detected.
       AnimationEvent evt = new AnimationEvent();
       evt.functionName = "OnAnimationEvent";

       evt.time = state.clip.length;
       evt.objectReferenceParameter = this;

       // DontRequireReceiver keeps the event from logging an error when no receiver handles it.
       evt.messageOptions = SendMessageOptions.DontRequireReceiver;
       state.clip.AddEvent(evt);
       m_Ani.Play(name);
    }

   /// <summary>
   /// The firing state is compared with the two known states to tell entry from exit.
   /// </summary>
   void OnAnimationEvent(AnimationEvent evt)
    {
        if (evt.animationState.Equals(m_Ani["register_in"]))
        {
            if (m_InEndCallBack!=null)
            {
                m_InEndCallBack();
            }
        }
        else if (evt.animationState.Equals(m_Ani["register_out"]))
        {
            // The exit path hides the panels and leaves for StoryBoardScene; this is the end of
            // the chain from RegFinish through BringOutRegisterFrame.
            m_CharaterPanel.gameObject.SetActiveRecursively(false);
            m_SchoolPanel.gameObject.SetActiveRecursively(false);
            m_NamePanel.gameObject.SetActiveRecursively(false);
            m_TitlePanel.gameObject.SetActiveRecursively(false);
           
            (Singlton.getInstance("SceneManager") as SceneManager).
				ChangeScene("StoryBoardScene", null, true);
        }
    }

    public void SetInEndFunc(BringInEnd func)
    {
        if (func != null)
        {
            m_InEndCallBack = func;
        }
    }

    public enum E_NAME_GENDER
    {
        MALE = 0,
        FEMALE = 1,
        BOTH = 2,
    }

    public enum E_STAT
    {
        STAT_NULL,
        STAT_RAND_NAME,
    }
    /// <summary>
    /// STAT_RAND_NAME is set only by GetRandomName and cleared by Update after m_RandTime.
    /// </summary>
    private E_STAT m_Stat = E_STAT.STAT_NULL;

    private float m_StartTime = 0;
    /// <summary>
    /// Resets the timer, so pressing again during a shuffle restarts the 0.5 s window.
    /// </summary>
    private void GetRandomName()
    {
		m_SndCtrl.PlaySe("se_click", false);
	
        m_StartTime = 0;
        m_Stat = E_STAT.STAT_RAND_NAME;
    }

    void MakeNameList(bool isMale)
    {
        // Returns early when the gender is unchanged, so the pool is not rebuilt and the current
        // name is kept.
        if (isMale == m_CurrentGenderIsMale){return;}
        m_FamString.Clear();
        m_GivString.Clear();
        if (isMale)
        {
            m_FamString.AddRange(m_RandomName["Fam"]["0"]);
            m_GivString.AddRange(m_RandomName["Giv"]["0"]);
        }
        else
        {
            m_FamString.AddRange(m_RandomName["Fam"]["1"]);
            m_GivString.AddRange(m_RandomName["Giv"]["1"]);
        }
        m_FamString.AddRange(m_RandomName["Fam"]["2"]);
        m_GivString.AddRange(m_RandomName["Giv"]["2"]);

        // A gender change always rerolls the name from the new pool.
        m_NameLbl.text = m_FamString[Random.Range(0, m_FamString.Count)] + m_GivString[Random.Range(0, m_GivString.Count)];

        m_CurrentGenderIsMale = isMale;
    }

    void OnClickCharacter(GameObject o)
    {
        // The old highlight is turned off through the stored index before the clicked entry is
        // lit.
        m_RegData[m_LastActiveData].m_OnBg.enabled = false;

        m_SndCtrl.PlaySe("se_click", false);
        // The clicked object must carry a RegisterDataComponent; it becomes m_CurrentData, which
        // OnPressStart reads.
        m_CurrentData = o.GetComponent<RegisterDataComponent>();

        m_CurrentData.m_OnBg.enabled = true;
        SetSchoolDesc(m_CurrentData.m_NinjaSchool);
        // Moves the stored index to the clicked entry and rebuilds the name pool if the gender
        // flag changed.
        RefreshLastActive(m_CurrentData.m_NinjaSchool, m_CurrentData.m_NinjaGender);

        if (m_CharaCallBack != null)
        {
            m_CharaCallBack(o);
        }
    }

   
    /// <summary>
    /// Schools 1, 2 and 3 set a sprite and a localized description; any other value leaves both
    /// unchanged.
    /// </summary>
    public void SetSchoolDesc(int i)
    {
        switch (i)
        {
            case 1:
                m_SchoolNameBg.spriteName = "crow";
                m_SchoolDesc.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("SchoolDescCrow");
                break;
            case 2:
                m_SchoolNameBg.spriteName = "shark";
                m_SchoolDesc.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("SchoolDescShark");
                break;
            case 3:
                m_SchoolNameBg.spriteName = "lizard";
                m_SchoolDesc.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("SchoolDescLizard");
                break;
        }
    }

    /// <summary>
    /// Picks an entry from school and gender, then runs the same path as a click on it, so
    /// m_CurrentData and the highlight are set as well.
    /// </summary>
    public void SetCharaDesc(int school , bool gender)
    {
        SetSchoolDesc(school);
        RefreshLastActive(school , gender);
        OnClickCharacter(m_RegData[m_LastActiveData].gameObject);

    }

    /// <summary>
    /// Mapping into m_RegData: school 1 → 2/3, school 2 → 0/1, school 3 → 4/5, with the true gender
    /// flag taking the even index. Other schools keep the old index but still pass through
    /// MakeNameList.
    /// </summary>
    private void RefreshLastActive(int school , bool gender)
    {
        switch (school)
        {
            case 1:
                if (gender)
                {
                    m_LastActiveData = 2;
                }
                else
                {
                    m_LastActiveData = 3;
                }
                break;
            case 2:
                if (gender)
                {
                    m_LastActiveData = 0;
                }
                else
                {
                    m_LastActiveData = 1;
                }
                break;
            case 3:
                if (gender)
                {
                    m_LastActiveData = 4;
                }
                else
                {
                    m_LastActiveData = 5;
                }
                break;
        }

        MakeNameList(gender);
    }

    /// <summary>
    /// Blocks repeated register requests; cleared only by RegFailed.
    /// </summary>
    private bool m_HasPressedStart = false;
    private void OnPressStart()
    {
        if (m_HasPressedStart)
        {
            return;
        }
        // An empty name shows a warning and returns without setting the flag, so the player can
        // press again.
        if (string.IsNullOrEmpty(m_NameLbl.text) || m_NameLbl.text == string.Empty)
        {
            NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string warningStr = locMgr.GetValue("RegisterNoNameWarning");
            NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            uiMgr.showMessageBox(warningStr, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, true);
            return;
        }

        m_HasPressedStart = true;
        
        m_SndCtrl.PlaySe("se_click", false);
        if (m_StartCallBack != null)
        {
            m_StartCallBack();
        }

        // A true m_NinjaGender, the same flag MakeNameList treats as male, is sent as 0 and false
        // as 1.
        int gender = m_CurrentData.m_NinjaGender ? 0 : 1;

        // RegFinish runs on success; the loading indicator shown next stays up until RegFinish or
        // RegFailed hides it.
        m_Model.RequestRegUser(m_NameLbl.text, gender, m_CurrentData.m_NinjaSchool, RegFinish);
		
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
            ShowLoadingIndicator(true, false);

    }

    /// <summary>
    /// Stores the registered owner data on the current player, then starts the exit animation that
    /// leads to the scene change.
    /// </summary>
    private void RegFinish()
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
            ShowLoadingIndicator(false, false);
        (Singlton.getInstance("NvPlayerManager") as NvPlayerManager).CurrentPlayer.SetBaseData(m_Model.m_RegUser.owner);
        BringOutRegisterFrame();
    }

    /// <summary>
    /// Clears the press guard and hides the loader, so the player can try again.
    /// </summary>
    public void RegFailed()
    {
        m_HasPressedStart = false;
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
            ShowLoadingIndicator(false, false);
    }

    void OnSubmit()
    {
        Utility.DebugLogError("===>>>>OnSubmit: " + m_NameLbl.text);
        string nickname = m_NameLbl.text;
		// The result arrives through one of the two callbacks below, not as a return value.
		IxdalorProfanity.checkProfanity(nickname, OnProfanitySuccess, OnProfanityError);
    }
	
	
	private void OnProfanitySuccess(bool bProfanity)
    {
        // A false result is handled as a rejected name: the label is cleared and a warning shown,
        // so OnPressStart then asks for a name.
        if (!bProfanity)
        {
            Utility.DebugLogError("The Name is Profanity");
            m_NameLbl.text = string.Empty;
			
			NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string warningStr = locMgr.GetValue("ProfanityName");
            NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            uiMgr.showMessageBox(warningStr, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
        }
    }

    /// <summary>
    /// A failed check is treated like a rejection: the name is cleared and the same warning shown.
    /// </summary>
    private void OnProfanityError(IxdalorError error)
    {
        Utility.DebugLogError("The Name is OnProfanityError");
        Utility.DebugLogWarning(error.description);
        m_NameLbl.text = string.Empty;
        NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        string warningStr = locMgr.GetValue("ProfanityName");
        NvCommonUIManager uiMgr = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
        uiMgr.showMessageBox(warningStr, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null, false);
    }

    /// <summary>
    /// Shows the loader and returns to TitleScene without registering.
    /// </summary>
    void ReturnScene()
    {
        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).
            ShowLoadingIndicator(true, false);
        (Singlton.getInstance("SceneManager") as SceneManager).
            ChangeScene("TitleScene", null, false);
    }
}
