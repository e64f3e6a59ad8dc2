/*
 * Shows a rival player's characters and pets in a dialog that requests the rival's list data on
 * Awake. A collider locks input until the server answers. The answer is copied into public lists
 * and dictionaries that the two child views read. When the chara-list reply arrives, the open
 * animation plays and the character view is shown; two tab handlers switch between the character
 * and pet views at most once per two seconds. Closing plays the close animation, waits on a timer
 * until the animation-stop callback clears m_IsPlayAnim, then closes both views, unregisters from
 * the proxy, fires the end event and destroys the root object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvRivalSceneDialog : NvTimerListener, IPlayerDataListener
{
    public delegate void OnDlgEnd();
    /// <summary>
    /// Both close events use this callback type. Each event fires at most once per dialog, because
    /// ClearView and WaitForDestroy set it to null right after invoking it.
    /// </summary>
    public event OnDlgEnd eventOnDlgEnd;
    public event OnDlgEnd eventOnDlgBeginClose;

    public enum ChooseType
    {
        chararival = 0,
        petrival,

        max
    }

    /// <summary>
    /// Filled by OnPlayerDataOk from the proxy. NvRivalScenePetView reads mPetAttrList and
    /// mCharaRes only once m_IsGetData is true.
    /// </summary>
    public List<NvPlayerData.NvCharaAttrData> mCharaAttrList = new List<NvPlayerData.NvCharaAttrData>();
    public List<NvPlayerData.NvPetAttrData> mPetAttrList = new List<NvPlayerData.NvPetAttrData>();
    /// <summary>
    /// Merged across replies: a key already present keeps its first value, and later values for it
    /// are ignored.
    /// </summary>
    public Dictionary<string, DictItem> mCharaDict = new Dictionary<string, DictItem>();
    public Dictionary<string, Dictionary<string, CommonRes>> mCharaRes = new Dictionary<string, Dictionary<string, CommonRes>>();
    /// <summary>
    /// Index 0 is the character tab and index 1 the pet tab; each tab handler checks one and
    /// unchecks the other.
    /// </summary>
    public UISprite[] m_TabBtn = new UISprite[2];
    public CharaGuildInfo mGuildInfo = null;
    /// <summary>
    /// Set true only after a chara-list reply has been copied, and reset to false on destroy. The
    /// pet view polls it before it reads the lists.
    /// </summary>
    public bool m_IsGetData = false;
    /// <summary>
    /// Lock blocks input by enabling this collider. It stays enabled from the data request until a
    /// reply or failure arrives, and again from ClearView onward.
    /// </summary>
    public Collider m_LockDownCollider = null;

    /// <summary>
    /// Element 0 is the opening clip and element 1 the closing clip, as chosen by PlayAnim.
    /// </summary>
    public string[] m_AnimClipName = new string[2];
    public NvAnimListenStop m_AnimlistenStop = null;
    public Animation m_Animation = null;
    public NvRivalSceneView m_RivalView = null;
    public NvRivalScenePetView m_RivalPetView = null;
    public bool m_IsPlayAnim = false;

    NvPlayer mCurrentPlayer;
    NvCharaListDataProxy mCharaListDataProxy;

    SceneManager mSceneMgr = null;
    NvTimerController m_TimerCtr = null;

    bool mInited = false;
    ChooseType m_ChooseType = ChooseType.chararival;
    /// <summary>
    /// Minimum seconds between tab switches. Update counts m_Passtime up from zero and stops once
    /// it reaches this value, so a click is accepted only two seconds after the last accepted
    /// switch or after the dialog appeared.
    /// </summary>
    float m_LockTime = 2f;
    float m_Passtime = 0f;
    /// <summary>
    /// Stays true until the first accepted tab switch, because InitReal calls Apply(false), which
    /// leaves it unchanged.
    /// </summary>
    bool m_IsFirstOpen = true;

    public bool IsInit()
    {
        return mInited;
    }

    public void Lock()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = true;
        }
    }
    public void Unlock()
    {
        if (m_LockDownCollider != null)
        {
            m_LockDownCollider.enabled = false;
        }
    }

    protected void Awake()
    {
        m_IsGetData = false;
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_enter", false);
        mSceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        m_TimerCtr = (NvTimerController)Singlton.getInstance("NvTimerController");
        m_AnimlistenStop = m_Animation.GetComponent<NvAnimListenStop>();   // it listens to the dialog's animation
        m_AnimlistenStop.evtAnimStop += AnimStop;
        m_ChooseType = ChooseType.chararival;
        mCharaAttrList.Clear();
        mPetAttrList.Clear();
        // The data request is sent from here, so the current player and the rival record in
        // NvRivalSceneView.mRival must already be set when the dialog wakes.
        InternalInit();
    }

    /// <summary>
    /// Runs on the chara-list reply, before the lists are copied. The pet view does not read them
    /// until m_IsGetData is set later in that same call.
    /// </summary>
    void InitReal()
    {
        PlayAnim(true);
        Apply(false);
        mInited = true;
    }

    public void PlayAnim(bool isbegin)
    {
        int index = 0;
        if (isbegin)
        {
            index = 0;
        }
        else
        {
            index = 1;
        }
        // Stopping and rewinding to time zero makes a repeat call restart the clip from the
        // beginning. m_IsPlayAnim stays true until the NvAnimListenStop on the animation object
        // raises AnimStop.
        m_Animation.Stop();
        m_Animation[m_AnimClipName[index]].time = 0;
        m_Animation.Play(m_AnimClipName[index]);
        m_IsPlayAnim = true;
    }

    void AnimStop(string animname, GameObject obj)
    {
        m_IsPlayAnim = false;
    }

    public bool IsPlayingAnim()
    {
        return m_IsPlayAnim;
    }

    /// <summary>
    /// With isfirst true, the other view is closed at once; otherwise its closing is deferred to
    /// WaitForClose until the end of the frame, after the chosen view has opened. Example: on the
    /// first switch to pets, m_IsFirstOpen is true, so the pet view opens, the character view
    /// closes immediately and m_IsFirstOpen becomes false; later switches go through the coroutine.
    /// </summary>
    public void Apply(bool isfirst)
    {
        if (m_ChooseType == ChooseType.chararival)
        {
            m_RivalView.Apply(true);
            if (isfirst)
            {
                m_RivalPetView.Apply(false);
            }
        }
        else
        {
            m_RivalPetView.Apply(true);
            if (isfirst)
            {
                m_RivalView.Apply(false);
            }
        }
        if (!isfirst)
        {
            StartCoroutine(WaitForClose());
        }
        if (isfirst)
        {
            m_IsFirstOpen = false;
        }
        Unlock();
    }

    IEnumerator WaitForClose()
    {
        yield return new WaitForEndOfFrame();
        if (m_ChooseType == ChooseType.chararival)
        {
            m_RivalPetView.Apply(false);
        }
        else
        {
            m_RivalView.Apply(false);
        }
    }

    void Update()
    {
        if (m_Passtime < m_LockTime)
        {
            m_Passtime += Time.deltaTime;
        }
    }

    void OnPet()
    {
        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_click", false);
        // The click sound plays even when the switch is refused, and a refused click does not
        // reset the timer. Example: a click 1.5 seconds after the last switch shows the message,
        // and m_Passtime keeps counting up to 2.
        if (m_Passtime < m_LockTime)
        {
            string content = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("OperatorTooFast");
            ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(content, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
            return;
        }
        // Clicking the tab that is already shown does nothing and leaves the timer running.
        if (m_ChooseType != ChooseType.petrival)
        {
            m_Passtime = 0f;
            m_ChooseType = ChooseType.petrival;
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1], true);
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0], false);
            Apply(m_IsFirstOpen);
        }
    }

    void OnCharaSelect()
    {
        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_click", false);
        if (m_Passtime < m_LockTime)
        {
            string content = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("OperatorTooFast");
            ((NvCommonUIManager)Singlton.getInstance("NvCommonUIManager")).showMessageBox(content, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, true, true, null, null, false);
            return;
        }
        if (m_ChooseType != ChooseType.chararival)
        {
            m_Passtime = 0f;
            m_ChooseType = ChooseType.chararival;
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[1], false);
            NvGlobalFunc.SetCheckSpriteList(m_TabBtn[0], true);
            Apply(m_IsFirstOpen);
        }
    }

    public void OnDlgClose()
    {
        ClearView(true);
    }

    /// <summary>
    /// Lock keeps input blocked during teardown. With isanim true, the closing clip plays and the
    /// timer controller calls WaitForDestroy once IsCanDestroy sees m_IsPlayAnim cleared; with
    /// false, as from DestroyDlg, teardown happens within this call.
    /// </summary>
    void ClearView(bool isanim)
    {
        ((NvSoundController)Singlton.getInstance("NvSoundController")).PlaySe("se_quit", false);
        Lock();
        if (eventOnDlgBeginClose != null)
        {
            eventOnDlgBeginClose();
            eventOnDlgBeginClose = null;
        }
        if (isanim)
        {
            PlayAnim(false);
            m_TimerCtr.SetTimer(this, WaitForDestroy, null, IsCanDestroy, null);
        }
        else
        {
            WaitForDestroy(null);
        }
    }

    void DestroyDlg()
    {
        ClearView(false);
    }

    bool IsCanDestroy(object arg)
    {
        return !m_IsPlayAnim;
    }

    /// <summary>
    /// The views are closed and the listener removed before eventOnDlgEnd fires. The root of the
    /// whole hierarchy, not only this object, is destroyed last. The static isCache flags of both
    /// view types are cleared so a later dialog starts without them.
    /// </summary>
    void WaitForDestroy(object arg)
    {
        if (m_RivalView != null)
        {
            m_RivalView.OnDlgClose();
            m_RivalView = null;
        }
        if (m_RivalPetView != null)
        {
            m_RivalPetView.OnDlgClose();
            m_RivalPetView = null;
        }
        mCharaAttrList.Clear();
        mPetAttrList.Clear();
        m_IsGetData = false;
        unregisterProxy();
        if (eventOnDlgEnd != null)
        {
            eventOnDlgEnd();
            eventOnDlgEnd = null;
        }
        NvRivalSceneView.isCache = false;
        NvRivalScenePetView.isCache = false;
        GameObject.Destroy(gameObject.transform.root.gameObject);
    }

    void InternalInit()
    {
        // The proxy is looked up only once. registerProxy then requests data for the rival stored
        // in NvRivalSceneView.mRival.
        if (mCurrentPlayer != null && mCharaListDataProxy == null)
        {
            mCharaListDataProxy = mCurrentPlayer.GetProxy(4) as NvCharaListDataProxy;
        }
        registerProxy();
    }

    void registerProxy()
    {
        if (mCharaListDataProxy != null)
        {
            // unregisterProxy passes the same message id when it removes this listener.
            mCharaListDataProxy.RegisterPlayerDataListener(60001u, this);
            mCharaListDataProxy.RequestCharaListdata(NvRivalSceneView.mRival.player_id.ToString());
            Lock();
        }
    }

    void unregisterProxy()
    {
        if (mCharaListDataProxy != null)
        {
            mCharaListDataProxy.UnregisterPlayerDataListener(60001u, this);
        }
    }
    /// <summary>
    /// A message id other than the chara list only unlocks. The chara-list reply activates the
    /// animation object, opens the dialog, and then replaces both lists with the proxy's data.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        NetworkUtils.ENetworkCmd cmdid = (NetworkUtils.ENetworkCmd)msgId;
        switch (cmdid)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
                {
                    m_Animation.gameObject.SetActive(true);
                    InitReal();
                    mCharaAttrList.Clear();
                    foreach (NvPlayerData.NvCharaAttrData data in mCharaListDataProxy.CharaList)
                    {
                        mCharaAttrList.Add(data);
                    }
                    mPetAttrList.Clear();
                    foreach (NvPlayerData.NvPetAttrData data in mCharaListDataProxy.PetList)
                    {
                        mPetAttrList.Add(data);
                    }
                    mGuildInfo = mCharaListDataProxy.GuildInfo;
                    m_IsGetData = true;
                    if (mCharaListDataProxy.CharaDict != null)
                    {
                        foreach (KeyValuePair<string, DictItem> pair in mCharaListDataProxy.CharaDict)
                        {
                            if (!mCharaDict.ContainsKey(pair.Key))
                            {
                                mCharaDict.Add(pair.Key, pair.Value);
                            }
                        }
                    }
                    if (mCharaListDataProxy.CharaRes != null)
                    {
                        foreach (KeyValuePair<string, Dictionary<string, CommonRes>> pair in mCharaListDataProxy.CharaRes)
                        {
                            if (!mCharaRes.ContainsKey(pair.Key))
                            {
                                mCharaRes.Add(pair.Key, pair.Value);
                            }
                        }
                    }
                    break;
                }
            default:
                break;
        }

        Unlock();
    }

    /// <summary>
    /// Only the lock is released. m_IsGetData stays false, so the pet view's wait loop keeps
    /// polling.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        Unlock();
    }
}
