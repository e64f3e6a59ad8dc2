/*
 * Shows the rival's pets that have a position above zero in a formation view, with a portrait card
 * for the selected pet. Apply(true) activates the object and resets its state. If the avatar
 * display is not yet created, its creation callback starts a coroutine that waits for the owning
 * NvRivalSceneDialog to report data, then copies the dialog's pet list and resources. ApplyMy
 * builds formation entries, selects the first on-field pet and wires slot selection to the card. A
 * blocking collider is enabled while data or an avatar loads, and released after the copy and
 * whenever the avatar-loaded event fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NvRivalScenePetView : MonoBehaviour
{
    /// <summary>
    /// Holds only pets with position above zero, taken from the dialog's list.
    /// </summary>
    List<NvPlayerData.NvPetAttrData> mPetAttrList = new List<NvPlayerData.NvPetAttrData>();

    int mOnTeamNumber = -1;

    Dictionary<string, DictItem> Dict = new Dictionary<string, DictItem>();
    /// <summary>
    /// The outer dictionary is keyed by pet id as a string and the inner one by resource key;
    /// SetRightPart reads key "0" to get the portrait file.
    /// </summary>
    Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();
    public GameObject mCharaheadPrefab = null;
    public NvAvatarShow mAvatarShow = null;
    public NvUIPetPostionGroupView mPetPostionView = null;
    public UILabel m_ShowNull = null;
    /// <summary>
    /// NvRivalSceneDialog clears this when it is destroyed.
    /// </summary>
    public static bool isCache = false;

    /// <summary>
    /// Static rival record. SetRightPart passes its lv to the formation view and SetPetAttr its
    /// nickname to the card, so it must be set before this view opens.
    /// </summary>
    public static BattleHistoryRecord mRival = null;
    public Collider m_LockDownCollider = null;
    /// <summary>
    /// Must be assigned, because the wait loop and the copy both read this dialog's data.
    /// </summary>
    public NvRivalSceneDialog m_RivalDlg = null;

    bool m_inited = false;

    NvSoundController mSoundController;
    NvLocalizationManager mLocalMgr;
    NvCursorManager mCursorManager;

    NvCharaHeadItem mSelectCharaHeadItem;

    NvPlayer mCurrentPlayer;
    NvCardPetProtrait mCardProtrait;
    NvCardBG mCardBG;
    int mCharaIndex;

    GameObject mCharaheadObj;
    bool isPetDataGet = false;
    NvAtlasRecorder m_AtlasRecorder = null;
    AtlasHoldTable m_AtlasTable = null;
    bool m_IsOpen = false;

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
        m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
        m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
        mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        mSoundController = (NvSoundController)Singlton.getInstance("NvSoundController");
        mCursorManager = NvCursorManager.getInstance();
        // Input is locked from the start, and the lock is released only after the pet data has
        // been copied or an avatar has loaded.
        Lock();
    }

    /// <summary>
    /// Closing clears the avatar and resets isPetDataGet; opening goes through WaitForInit.
    /// </summary>
    public void Apply(bool isopen)
    {

        m_IsOpen = isopen;
        if (isopen)
        {
            gameObject.SetActive(true);
            WaitForInit();
        }
        else
        {
            if (mAvatarShow != null)
            {
                mAvatarShow.Clear(true);
            }
            gameObject.SetActive(false);
            isPetDataGet = false;
        }
    }

    public void OnDlgClose()
    {
        if (mAvatarShow != null)
        {
            mAvatarShow.Clear(true);
        }
        gameObject.SetActive(false);
        isPetDataGet = false;
    }

    /// <summary>
    /// The event subscription and the localization lookup happen once per instance, guarded by
    /// m_inited, so reopening does not add a second OnAvatarLoaded handler.
    /// </summary>
    void WaitForInit()
    {
        isPetDataGet = false;
        if (!m_inited)
        {
            m_inited = true;
            mAvatarShow.eventOnAvatarLoaded += OnAvatarLoaded;
            mLocalMgr = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
            if (mCurrentPlayer == null)
            {
                mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
            }
        }
        mPetAttrList.Clear();
        resource.Clear();
        SetShowPetNULL(false);
        mPetPostionView.gameObject.SetActiveRecursively(false);
        Lock();
        mAvatarShow.setVisible(false);
        // The load coroutine is started from the creation callback, so it starts only when the
        // avatar display has not been created yet.
        if (!mAvatarShow.IsCreatOk())
        {
            mAvatarShow.CreateAvatarShow(delegate(Object obj)
            {
                StartCoroutine(WaitForGetPetList());
            });
        }
    }

    NvRivalSceneDialog GetRivalSceneDialog()
    {
        return m_RivalDlg;
    }

    protected IEnumerator WaitForGetPetList()
    {
        // Polls every 0.03 seconds, first until the dialog has copied the chara-list reply, then
        // until the avatar display exists.
        while (!GetRivalSceneDialog().m_IsGetData)
        {
            yield return new WaitForSeconds(0.03f);
        }
        while (!mAvatarShow.IsCreatOk())
        {
            yield return new WaitForSeconds(0.03f);
        }
        SetPetListDataFromDlgCache();
    }

    /// <summary>
    /// Pets with position zero or below are dropped, so mPetAttrList can be shorter than the
    /// dialog's list.
    /// </summary>
    void SetPetListDataFromDlgCache()
    {
        mPetAttrList.Clear();
        int postion = 1;
        foreach (NvPlayerData.NvPetAttrData attr in GetRivalSceneDialog().mPetAttrList)
        {
            if (attr.position > 0)
            {
                mPetAttrList.Add(attr);
            }
            postion++;
        }
        resource = new Dictionary<string, Dictionary<string, CommonRes>>(GetRivalSceneDialog().mCharaRes);   // a copy: WaitForInit clears it
        // Unlock comes before ApplyMy, which can lock again through SetAvatar until the new avatar
        // loads.
        Unlock();
        ApplyMy();
    }


    /// <summary>
    /// Either the empty-list label or the avatar display is visible, never both.
    /// </summary>
    void SetShowPetNULL(bool isshownull)
    {
        if (isshownull)
        {
            m_ShowNull.gameObject.SetActiveRecursively(true);
            m_ShowNull.text = mLocalMgr.GetValue("ShowOtherPetButThisNULL");
        }
        else
        {
            m_ShowNull.gameObject.SetActiveRecursively(false);
        }
        mAvatarShow.setVisible(!isshownull);
    }

    /// <summary>
    /// Replaces resource on success and empties it on failure, in which case SetRightPart falls
    /// back to "role_head" portraits.
    /// </summary>
    void ApplyRes(MsgBase msg)
    {
        if (msg.isSuccess)
        {
            resource = msg.resource;
        }
        else
        {
            resource.Clear();
        }
    }

    void ApplyMy()
    {
        SetRightPart();
        // The formation view receives this value minus one as a slot index, while SelectedSlot
        // here matches it against pet positions. Example: a first on-field pet at position 2
        // selects view slot 1 and the pet whose position is 2. A value of zero or below selects
        // nothing.
        int postion = mPetPostionView.FindFirstOnFieldPetPostion();
        if (postion > 0)
        {
            mPetPostionView.SelectedSlot(postion - 1);
        }
        foreach (NvPetFormingSlot slot in mPetPostionView.mCharasOnField)
        {
            if (slot.mChara != null)
            {
                // Removing the handler before adding it keeps exactly one handler per slot when
                // ApplyMy runs again after a reopen.
                slot.eventOnSelected -= OnSelectedSlot;
                slot.eventOnSelected += OnSelectedSlot;

                slot.mCanSelect = true;
            }
            else
            {
                slot.mCanSelect = false;
            }
            // A slot is selectable only when it holds a pet, and no slot can be dragged.
            slot.mCanDrag = false;
        }
        if (postion > 0)
        {
            SelectedSlot(postion);
        }
        if (mPetAttrList.Count > 0)
        {
            SetShowPetNULL(false);
        }
        else
        {
            SetShowPetNULL(true);
        }
    }

    /// <summary>
    /// Input stays locked until OnAvatarLoaded fires for the new avatar.
    /// </summary>
    void SetAvatar(int Charaid)
    {
        Lock();
        mAvatarShow.CreateAvatar(Charaid, 1, -1);
    }

    void OnSelectedSlot(object sender, object context)
    {
        NvCharaSlotBase slot = sender as NvCharaSlotBase;
        // The result is -1 for an empty or unknown slot, and SelectedSlot ignores that value.
        int postion = GetPostionOfPetList(slot);
        SelectedSlot(postion);
    }

    /// <summary>
    /// Takes the first pet whose position equals the argument; if none matches, the card and avatar
    /// stay unchanged.
    /// </summary>
    void SelectedSlot(int postion)
    {
        if (postion > 0)
        {
            NvPlayerData.NvPetAttrData selectedChara = null;

            for (int j = 0; j < mPetAttrList.Count; ++j)
            {
                if (mPetAttrList[j].position == postion)
                {
                    selectedChara = mPetAttrList[j];
                    break;
                }
            }

            if (selectedChara != null)
            {
                SetPetAttr(selectedChara, false);
                SetAvatar(selectedChara.GetId());
            }
        }
    }

    //判断列表中主宠是否在场上
    int GetPostionOfPetList(NvCharaSlotBase charslot)
    {
        // A pet matches a slot only when both pet_id and reg_date equal the slot character's
        // characterId and reg_date. The first such pet's position is returned, otherwise -1.
        if (charslot != null)
        {
            if (charslot.mChara != null)
            {
                for (int i = 0; i < mPetAttrList.Count; ++i)
                {
                    if (mPetAttrList[i].pet_id == charslot.mChara.characterId &&
                        mPetAttrList[i].reg_date == charslot.mChara.reg_date)
                    {
                        return mPetAttrList[i].position;
                    }
                }
            }
        }
        return -1;

    }

    public void SetRightPart()
    {
        // Builds one FormingCharacter per positioned pet, with charaType 1, the star fields
        // zeroed, and max_pts taken from total_max_pts.
        List<NvFormingProxy.FormingCharacter> fakeCharList = new List<NvFormingProxy.FormingCharacter>();
        foreach (NvPlayerData.NvPetAttrData data in mPetAttrList)
        {
            if (data.position > 0)
            {
                NvFormingProxy.FormingCharacter formchar = new NvFormingProxy.FormingCharacter();
                formchar.charaType = 1;
                formchar.name = data.charaName;
                formchar.description = string.Empty;
                formchar.characterId = data.pet_id;
                formchar.characterLv = data.pet_lv;
                formchar.starNum = 0;
                formchar.star_exp = 0;
                formchar.star_exp_max = 0;
                formchar.playerId = data.player_id;
                formchar.school = data.school;
                formchar.reg_date = data.reg_date;
                formchar.position = data.position;
                formchar.exp = data.exp;
                formchar.pts = data.pts;
                formchar.rank = data.rank;
                formchar.max_exp = data.max_exp;
                formchar.max_pts = data.total_max_pts;
                formchar.single_max_pts = data.single_max_pts;
                formchar.str = data.str;
                formchar.wiz = data.wiz;
                formchar.def = data.def;
                formchar.dex = data.dex;
                formchar.res = data.res;
                formchar.fire = data.fire;
                formchar.water = data.water;
                formchar.air = data.air;
                formchar.earth = data.earth;
                formchar.thunder = data.thunder;
                formchar.hp = data.hp;
                CommonRes res = null;
                Dictionary<string, CommonRes> dyres = null;
                // The portrait comes from resource[pet id as string]["0"].res_filename. If either
                // key is missing, res stays null and "role_head" is used. Example: a pet_id of
                // 1203 with no entry gets "role_head".
                if (resource.TryGetValue(data.pet_id.ToString(), out dyres)
                    && dyres.TryGetValue("0", out res))
                {
                }
                if (res != null)
                {
                    formchar.protraitName = res.res_filename;
                }
                else
                {
                    formchar.protraitName = "role_head";
                }
                fakeCharList.Add(formchar);
            }
        }
        // The view is activated before Init, which receives the rival's level as its second
        // argument.
        mPetPostionView.gameObject.SetActiveRecursively(true);
        mPetPostionView.Init(fakeCharList.ToArray(), mRival.lv);
        mPetPostionView.Apply();
    }




    void OnAvatarLoaded(object sender, object context)
    {
        Unlock();
    }

    /// <summary>
    /// With isMainRole true the card gets the rival's nickname; with false it gets null. This view
    /// only calls it with false.
    /// </summary>
    void SetPetAttr(NvPlayerData.NvPetAttrData data, bool isMainRole)
    {
        if (mAvatarShow.visible == false)
        {
            mAvatarShow.setVisible(true);
        }
        // The card and background components are fetched once from the avatar display and cached
        // for later calls.
        if (mCardProtrait == null)
        {
            mCardProtrait = mAvatarShow.AvatarConverScript.GetComponent<NvCardPetProtrait>();
        }
        if (mCardBG == null)
        {
            mCardBG = mAvatarShow.AvatarBGScript as NvCardBG;
        }
        if (mCardProtrait != null)
        {
            if (isMainRole == true)
            {
                mCardProtrait.SetAttr(mCurrentPlayer, data, mRival.nickname);
            }
            else if (isMainRole == false)
            {
                mCardProtrait.SetAttr(mCurrentPlayer, data, null);
            }
        }
        if (mCardBG != null)
        {
            mCardBG.SetRank(data.rank);
        }
    }
}
