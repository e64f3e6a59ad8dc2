/*
 * Shows a rival's characters in a story-mode panel: a scrolling list of character heads, an avatar
 * card, and read-only equip and craft slots with description panels. Apply(true) activates the
 * object and runs WaitForInit, which clears the descriptions, wires the slot events and starts a
 * coroutine that creates the avatar display once the dialog's animation ends. Update then polls
 * the dialog until it has character data and the avatar display exists. At that point it copies
 * characters, on-field pets, guild info and lookup dictionaries from the dialog, builds the head
 * list and selects the first head. Selecting a head locks the view, fills the card and slots and
 * loads an avatar, and the avatar-loaded event unlocks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvRivalSceneView : MonoBehaviour
{
    public static bool isCache;
    /// <summary>
    /// Static and shared by every instance; SetCharaAttr reads its nickname when the main role
    /// (list index 0) is shown, so it must be set before then.
    /// </summary>
    public static BattleHistoryRecord mRival = null;
    public NvUIListClipCreateHelper mCharaheadList;
    public GameObject mCharaheadPrefab;
    public NvAvatarShow mAvatarShow;
    /// <summary>
    /// Slot index j is filled from dictionary key (j + 1) as a string, so slot 0 takes "1"; see
    /// SetEquipOnField.
    /// </summary>
    public NvEquipDeployingSlot[] mEquipOnField;
    public NvCraftDeployingSlot[] mCraftOnField;
    public NvEquipDescription mEquipDesc;
    public NvNinjutsuDescription mNinjutsuDescription;
    /// <summary>
    /// Optional: Lock and Unlock skip it when null, while the head list is always locked or
    /// unlocked.
    /// </summary>
    public Collider m_LockDownCollider;
    /// <summary>
    /// Copy of the dialog's character list; a head item's mCharaID indexes it, and index 0 is
    /// treated as the main role.
    /// </summary>
    private List<NvPlayerData.NvCharaAttrData> mCharaAttrList;
    /// <summary>
    /// Only pets whose position is greater than zero, passed to the card for every character shown.
    /// </summary>
    private List<NvPlayerData.NvPetAttrData> mPetsOnField;
    /// <summary>
    /// At most one of this and mLastSelectedEquipDeployingSlot is set after a selection handler
    /// runs, since each handler clears the other kind.
    /// </summary>
    private NvCraftSlotBase mLastSelectedCraftDeployingSlot;
    private NvEquipSlotBase mLastSelectedEquipDeployingSlot;
    private NvLocalizationManager mLocalMgr;
    private bool m_inited;
    private int mOnTeamNumber;
    /// <summary>
    /// Merged from the dialog by UpdateEquipDict_Res, where the first value seen for a key is kept;
    /// passed to both description panels.
    /// </summary>
    private Dictionary<string, DictItem> Dict;
    private Dictionary<string, Dictionary<string, CommonRes>> resource;
    /// <summary>
    /// Source of the data and of the m_IsPlayAnim flag that every coroutine waits on;
    /// GetRivalSceneDialog returns it unchecked and Update reads it every frame, so it must be
    /// assigned.
    /// </summary>
    public NvRivalSceneDialog m_RivalDlg;

    /// <summary>
    /// Defaults for a fresh component; inspector-assigned public fields such as the slot arrays are
    /// replaced by Unity's serialized values after this runs.
    /// </summary>
    public NvRivalSceneView()
    {
        this.mEquipOnField = new NvEquipDeployingSlot[0x4];
        this.mCraftOnField = new NvCraftDeployingSlot[0x3];
        this.mCharaAttrList = new List<NvPlayerData.NvCharaAttrData>();
        this.mPetsOnField = new List<NvPlayerData.NvPetAttrData>();
        this.mOnTeamNumber = -1;
        this.Dict = new Dictionary<string, DictItem>();
        this.resource = new Dictionary<string, Dictionary<string, CommonRes>>();
    }

    /// <summary>
    /// Enables the blocking collider when present and locks the head list; called on open and
    /// before each avatar load so input waits for OnAvatarLoaded.
    /// </summary>
    public void Lock()
    {
        if (this.m_LockDownCollider != null)
        {
            this.m_LockDownCollider.enabled = true;
        }
        this.mCharaheadList.Lock(true);
    }

    /// <summary>
    /// Reverse of Lock; reached through OnAvatarLoaded once an avatar has finished loading.
    /// </summary>
    public void Unlock()
    {
        if (this.m_LockDownCollider != null)
        {
            this.m_LockDownCollider.enabled = false;
        }
        this.mCharaheadList.Lock(false);
    }
    private NvSoundController mSoundController;
    private NvAtlasRecorder m_AtlasRecorder;
    private AtlasHoldTable m_AtlasTable;
    private NvPlayer mCurrentPlayer;
    private NvCursorManager mCursorManager;
    private bool m_selectDefaultOne;
    private NvCardProtrait mCardProtrait;
    private bool isLoadAvatar;
    private NvCardBG mCardBG;
    private GameObject mCharaheadObj;
    private CharaGuildInfo mGuildInfo;
    /// <summary>
    /// Caches the singletons and locks the view at once, so nothing is clickable before the first
    /// avatar loads.
    /// </summary>
    protected void Awake()
    {
        this.m_AtlasRecorder = Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder;
        this.m_AtlasTable = Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
        this.mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        this.mSoundController = Singlton.getInstance("NvSoundController") as NvSoundController;
        this.mCursorManager = NvCursorManager.getInstance();
        // Repeats the same lookup when the first read returned null.
        if (this.mCurrentPlayer == null)
        {
            this.mCurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        }
        this.Lock();
    }
    private int mCharaIndex;
    private bool m_IsOpen;
    /// <summary>
    /// Opening activates the GameObject before WaitForInit because Unity cannot start coroutines on
    /// an inactive object. Closing performs the same teardown as OnDlgClose.
    /// </summary>
    public void Apply(bool isopen)
    {
        this.m_IsOpen = isopen;
        if (isopen)
        {
            base.gameObject.SetActive(true);
            this.WaitForInit();
        }
        else
        {
            if (this.mAvatarShow != null)
            {
                this.mAvatarShow.Clear(true);
            }
            // Resetting this flag makes Update fetch the dialog data again on the next open.
            this.isCharaDataGet = false;
            this.mAvatarShow.Clear(false);
            this.mCharaheadList.ClearAllItem(false);
            base.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Gate for Update: false means the dialog data still has to be copied into this view.
    /// </summary>
    private bool isCharaDataGet;
    /// <summary>
    /// Same teardown as Apply(false), except that m_IsOpen is left unchanged.
    /// </summary>
    public void OnDlgClose()
    {
        if (this.mAvatarShow != null)
        {
            this.mAvatarShow.Clear(true);
        }
        this.isCharaDataGet = false;
        this.mAvatarShow.Clear(false);
        this.mCharaheadList.ClearAllItem(false);
        base.gameObject.SetActive(false);
    }

    private NvCharaHeadItem m_LastCharaHeadItem;
    /// <summary>
    /// Prepares one opening: clears the description panels, subscribes handlers, hides the avatar,
    /// starts avatar creation and locks until an avatar loads.
    /// </summary>
    private void WaitForInit()
    {
        this.ClearDisplay();
        this.isCharaDataGet = false;
        // The avatar-loaded subscription and the localization lookup happen once per component, so
        // repeated opens do not add the handler again.
        if (!this.m_inited)
        {
            this.m_inited = true;
            this.mAvatarShow.eventOnAvatarLoaded += new OnElementTriggered(this.OnAvatarLoaded);
            this.mLocalMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        }
        foreach (NvEquipDeployingSlot slot in this.mEquipOnField)
        {
            // Removing before adding keeps exactly one subscription per slot however many times
            // the view is opened, since delegates with the same target and method compare equal.
            slot.eventOnSelected -= new OnElementTriggered(this.OnEquipSlotSelected);
            slot.eventOnSelected += new OnElementTriggered(this.OnEquipSlotSelected);
        }
        foreach (NvCraftDeployingSlot slot2 in this.mCraftOnField)
        {
            slot2.eventOnSelected -= new OnElementTriggered(this.OnCraftSlotSelected);
            slot2.eventOnSelected += new OnElementTriggered(this.OnCraftSlotSelected);
        }
        this.mAvatarShow.setVisible(false);
        base.StartCoroutine(this.WaitForCreateAvatar());
        this.Lock();
    }

    /// <summary>
    /// Yields one frame at a time while the dialog animates, then creates the avatar display only
    /// if it does not exist yet, so later opens reuse it.
    /// </summary>
    private IEnumerator WaitForCreateAvatar()
    {
        while (this.GetRivalSceneDialog().m_IsPlayAnim)
        {
            yield return 1;
        }
        if (!this.mAvatarShow.IsCreatOk())
        {
            this.mAvatarShow.CreateAvatarShow(new Utility.InstCallBack(delegate (UnityEngine.Object obj) {
                Utility.DebugLogWarning("===>>>avatarcreated!!", null, false);
            }));
        }
    }

    private NvRivalSceneDialog GetRivalSceneDialog()
    {
        return this.m_RivalDlg;
    }
    /// <summary>
    /// Both conditions must hold: the dialog has at least one character and the avatar display
    /// exists. The flag is set right away so the coroutine starts once per opening, even though it
    /// may still wait for the animation.
    /// </summary>
    protected void Update()
    {
        if (!this.isCharaDataGet && (this.GetRivalSceneDialog().mCharaAttrList.Count > 0))
        {
            if (this.mAvatarShow.IsCreatOk())
            {
                base.StartCoroutine(this.SetCharaListDataFromDlgCache());
                this.isCharaDataGet = true;
            }
        }
    }

    /// <summary>
    /// Callback run when the head list finishes creating its items. It unlocks the list and selects
    /// the item stored under key 0 in the list's item dictionary, if there is one, which shows the
    /// first character.
    /// </summary>
    private void AsyncShowMainRole(UnityEngine.Object obj)
    {
        this.mCharaheadList.Lock(false);
        NvGridUpdateActive pagingController = null;
        this.mCharaheadList.m_AllItemDict.TryGetValue(0, out pagingController);
        if (pagingController != null)
        {
            this.OnCharaItemSelected(pagingController.gameObject);
        }
    }

    /// <summary>
    /// After the dialog animation ends, copies the dialog's cached data into this view and shows
    /// the first character as the main role.
    /// </summary>
    private IEnumerator SetCharaListDataFromDlgCache()
    {
        while (this.GetRivalSceneDialog().m_IsPlayAnim)
        {
            yield return 1;
        }
        this.mCharaAttrList.Clear();
        this.mAvatarShow.setVisible(true);
        NvRivalSceneDialog dlg = this.GetRivalSceneDialog();
        foreach (NvPlayerData.NvCharaAttrData data in dlg.mCharaAttrList)
        {
            this.mCharaAttrList.Add(data);
        }
        this.mPetsOnField.Clear();
        // A pet counts as on field only with position > 0; a pet at 0 or below is left out of the
        // card.
        foreach (NvPlayerData.NvPetAttrData data in dlg.mPetAttrList)
        {
            if (data.position > 0)
            {
                this.mPetsOnField.Add(data);
            }
        }
        this.mGuildInfo = dlg.mGuildInfo;
        // Existing keys win in this merge, so entries already held from an earlier open are not
        // replaced.
        this.UpdateEquipDict_Res(dlg.mCharaDict, dlg.mCharaRes);
        this.BuildCharaHeadList();
        this.m_selectDefaultOne = true;
        // Update started this only after the dialog list had entries, so index 0 exists.
        // SetCharaAttr also fetches mCardProtrait, which has to happen before OnCardBackInit on
        // the first open.
        this.SetCharaAttr(this.mCharaAttrList[0], this.mGuildInfo, true);
        this.mCardProtrait.OnCardBackInit();
    }

    /// <summary>
    /// Builds the creation request for the head list: one data object per character in list order,
    /// a vertical layout, a filter, a per-instance setup step and a completion hook that runs the
    /// callback.
    /// </summary>
    private NvUIListCreaterItem GetHeadCreaterItem(Utility.InstCallBack callback)
    {
        NvUIListCreaterItem lisrCreateItem = new NvUIListCreaterItem();
        object[] objArray = null;
        int count = this.mCharaAttrList.Count;
        objArray = new object[count];
        int index = 0;
        while (index < this.mCharaAttrList.Count)
        {
            objArray[index] = this.mCharaAttrList[index];
            index++;
        }
        lisrCreateItem.m_CheckPointOffset = 20f;
        lisrCreateItem.m_ProcessInstance = new NvUIListCreaterItem.OnProcessInstanceObj(this.ProcessHeadItemInstance);
        lisrCreateItem.mdata = objArray;
        lisrCreateItem.prefab = this.mCharaheadPrefab;
        lisrCreateItem.direction = ArrangeDirection.vertical;
        lisrCreateItem.m_Padding = new Vector2(1f, 0f);
        lisrCreateItem.m_MaxLine = 0;
        lisrCreateItem.m_MaxGCItem = 2;
        lisrCreateItem.m_UIPanel = this.mCharaheadList.GetComponent<UIPanel>();
        lisrCreateItem.m_IsCanInstance = new NvUIListCreaterItem.OnIsCanInstance(this.IsCanInstance);
        // The completion hook passes null because AsyncShowMainRole ignores its argument.
        lisrCreateItem.m_OnCreateInitOk = delegate {
            if (callback != null)
            {
                callback(null);
            }
        };
        return lisrCreateItem;
    }

    /// <summary>
    /// Filter for the list creator: returns false for characters whose position is 0.
    /// </summary>
    private bool IsCanInstance(object arg)
    {
        NvPlayerData.NvCharaAttrData data = arg as NvPlayerData.NvCharaAttrData;
        return (data.position != 0);
    }

    /// <summary>
    /// Sets up one created head. Element 1 of the argument array is the character's index in
    /// mCharaAttrList, and it is stored as mCharaID for OnCharaItemSelected.
    /// </summary>
    private void ProcessHeadItemInstance(GameObject obj, object arg)
    {
        object[] objArray = arg as object[];
        int index = (int) objArray[1];
        NvCharaHeadItem component = obj.GetComponent<NvCharaHeadItem>();
        component.transform.parent = this.mCharaheadList.m_Grid.transform;
        component.transform.localScale = Utility.GetScreenRatio();
        component.transform.localPosition = new Vector3(component.transform.localPosition.x, component.transform.localPosition.y, -100f);
        // Destroys the prefab's own UIPanel so the head's widgets fall under the list's panel.
        UIPanel panel = component.GetComponent<UIPanel>();
        if (panel != null)
        {
            UnityEngine.Object.Destroy(panel);
        }
        UIButtonMessage message = component.GetComponent<UIButtonMessage>();
        // A click handler is added only when the prefab lacks one; an existing UIButtonMessage
        // keeps its own target and function.
        if (message == null)
        {
            message = component.gameObject.AddComponent<UIButtonMessage>();
            message.target = base.gameObject;
            message.functionName = "OnCharaItemSelected";
        }
        
        component.mCharaID = index;
        // Every head starts masked; OnCharaItemSelected unmasks the chosen one and re-masks the
        // previous one.
        component.mMaskIcon.setVisible(true);
        component.SetStar(this.mCharaAttrList[index].star, this.mCharaAttrList[index].star_exp, this.mCharaAttrList[index].star_exp_max);
        component.SetHeadSprite(this.mCharaAttrList[index].charaPortrait, Utility.School2SpriteName(this.mCharaAttrList[index].school));
        component.SetOnTeamVisible(!(this.mCharaAttrList[index].position == 0));
    }

    /// <summary>
    /// Polls every 0.1 s rather than every frame while the dialog animates, then asks the list to
    /// create its items.
    /// </summary>
    private IEnumerator WaitForInitHeadList(Utility.InstCallBack callback)
    {
        while (this.GetRivalSceneDialog().m_IsPlayAnim)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (this.mCharaheadPrefab != null)
        {
            NvUIListCreaterItem item = this.GetHeadCreaterItem(callback);
            this.mCharaheadList.CreateItems(item);
        }
    }

    /// <summary>
    /// AsyncShowMainRole is passed as the completion callback, so the first head is selected only
    /// after the list has finished building.
    /// </summary>
    private void BuildCharaHeadList()
    {
        if (this.mCharaheadPrefab != null)
        {
            base.StartCoroutine(this.WaitForInitHeadList(new Utility.InstCallBack(this.AsyncShowMainRole)));
        }
    }

    /// <summary>
    /// Removes the highlight and forgets the slot, so the next selection starts with no craft slot
    /// chosen.
    /// </summary>
    private void EmptyLastSelectedCraftDeployingSlot()
    {
        if (this.mLastSelectedCraftDeployingSlot != null)
        {
            this.mLastSelectedCraftDeployingSlot.ShowHighLightBox(false);
            this.mLastSelectedCraftDeployingSlot = null;
        }
    }

    private void EmptyLastSelectedEquipDeployingSlot()
    {
        if (this.mLastSelectedEquipDeployingSlot != null)
        {
            this.mLastSelectedEquipDeployingSlot.ShowHighLightBox(false);
            this.mLastSelectedEquipDeployingSlot = null;
        }
    }

    /// <summary>
    /// Empties and hides both description panels and drops both highlighted slots.
    /// </summary>
    private void ClearDisplay()
    {
        this.mEquipDesc.ClearEquipDisplay();
        this.mNinjutsuDescription.ClearCraftDisplay();
        this.mEquipDesc.EquipDataVisible(false);
        this.mNinjutsuDescription.CraftDataVisible(false);
        this.EmptyLastSelectedCraftDeployingSlot();
        this.EmptyLastSelectedEquipDeployingSlot();
    }

    /// <summary>
    /// An empty deploying slot clears everything. Otherwise the equip panel is shown when nothing,
    /// or a craft slot, was chosen before. For example, with a craft slot highlighted, clicking a
    /// filled equip slot hides the craft panel, shows the equip panel, moves the highlight and
    /// plays the sound. Clicking the same equip slot again keeps it and re-applies its description.
    /// </summary>
    private void OnEquipSlotSelected(object sender, object context)
    {
        NvEquipSlotBase item = sender as NvEquipSlotBase;
        if ((item.GetComponent<NvEquipDeployingSlot>() != null) && (item.mData == null))
        {
            this.ClearDisplay();
        }
        else
        {
            if ((this.mLastSelectedCraftDeployingSlot == null) && ((this.mLastSelectedEquipDeployingSlot == null) && (item.GetComponent<NvEquipDeployingSlot>() != null)))
            {
                this.mNinjutsuDescription.CraftDataVisible(false);
                this.mEquipDesc.EquipDataVisible(true);
            }
            if (this.mLastSelectedCraftDeployingSlot != null)
            {
                if (item.GetComponent<NvEquipDeployingSlot>() != null)
                {
                    this.mNinjutsuDescription.CraftDataVisible(false);
                    this.mEquipDesc.EquipDataVisible(true);
                }
                this.mLastSelectedCraftDeployingSlot.ShowHighLightBox(false);
                this.mLastSelectedCraftDeployingSlot = null;
            }
            if ((this.mLastSelectedEquipDeployingSlot != null) && (this.mLastSelectedEquipDeployingSlot != item))
            {
                this.mLastSelectedEquipDeployingSlot.ShowHighLightBox(false);
                this.mLastSelectedEquipDeployingSlot = null;
            }
            if (item.HasData && (item.mData != null))
            {
                this.ApplyEquipDescription(item.mData);
                this.mLastSelectedEquipDeployingSlot = item;
                this.mLastSelectedEquipDeployingSlot.ShowHighLightBox(true);
                this.mSoundController.PlaySe("se_choose", false);
            }
        }
    }

    /// <summary>
    /// Mirror of OnEquipSlotSelected for craft slots: it shows the craft panel and clears any equip
    /// selection.
    /// </summary>
    private void OnCraftSlotSelected(object sender, object context)
    {
        NvCraftSlotBase item = sender as NvCraftSlotBase;
        if ((item.GetComponent<NvCraftDeployingSlot>() != null) && (item.mData == null))
        {
            this.ClearDisplay();
        }
        else
        {
            if ((this.mLastSelectedCraftDeployingSlot == null) && ((this.mLastSelectedEquipDeployingSlot == null) && (item.GetComponent<NvCraftDeployingSlot>() != null)))
            {
                this.mEquipDesc.EquipDataVisible(false);
                this.mNinjutsuDescription.CraftDataVisible(true);
            }
            if (this.mLastSelectedEquipDeployingSlot != null)
            {
                if (item.GetComponent<NvCraftDeployingSlot>() != null)
                {
                    this.mEquipDesc.EquipDataVisible(false);
                    this.mNinjutsuDescription.CraftDataVisible(true);
                }
                this.mLastSelectedEquipDeployingSlot.ShowHighLightBox(false);
                this.mLastSelectedEquipDeployingSlot = null;
            }
            if ((this.mLastSelectedCraftDeployingSlot != null) && (this.mLastSelectedCraftDeployingSlot != item))
            {
                this.mLastSelectedCraftDeployingSlot.ShowHighLightBox(false);
                this.mLastSelectedCraftDeployingSlot = null;
            }
            if (item.HasData && (item.mData != null))
            {
                this.ApplyCraftDescription(item.mData);
                this.mLastSelectedCraftDeployingSlot = item;
                this.mLastSelectedCraftDeployingSlot.ShowHighLightBox(true);
                this.mSoundController.PlaySe("se_choose", false);
            }
        }
    }

    /// <summary>
    /// Reads level and school from slot 0 only; SetCharaAttr writes the same values into every
    /// slot, so any slot would give the same result.
    /// </summary>
    private void ApplyEquipDescription(NvPlayerData.NvEquipAttrData equipData)
    {
        if (equipData != null)
        {
            this.mEquipDesc.SetEquipDataDisplay(this.mLocalMgr, equipData, this.Dict, null);
            this.mEquipDesc.DisplayEquipData(this.mLocalMgr, this.mEquipOnField[0].mCharaLv, this.mEquipOnField[0].mCharaSchool);
        }
    }

    /// <summary>
    /// Same pattern as ApplyEquipDescription, taking level and school from craft slot 0.
    /// </summary>
    private void ApplyCraftDescription(NvPlayerData.NvCraftAttrData craftData)
    {
        if (craftData != null)
        {
            this.mNinjutsuDescription.SetCraftDataDisplay(craftData, this.Dict);
            this.mNinjutsuDescription.DisplayCraftData(this.mLocalMgr, this.mCraftOnField[0].mCharaLv, this.mCraftOnField[0].mCharaSchool);
        }
    }

    /// <summary>
    /// Counterpart of the Lock calls in WaitForInit and OnCharaItemSelected, run when the avatar
    /// display reports a load.
    /// </summary>
    private void OnAvatarLoaded(object sender, object context)
    {
        this.Unlock();
    }
    /// <summary>
    /// Fills the card for one character and copies its school, level and (for crafts) MP into every
    /// slot for later descriptions. The card components are fetched lazily from the avatar display
    /// on first use.
    /// </summary>
    private void SetCharaAttr(NvPlayerData.NvCharaAttrData data, CharaGuildInfo guildInfo, bool isMainRole)
    {
        if (!this.mAvatarShow.m_Avatarvis)
        {
            this.mAvatarShow.setVisible(true);
        }
        if (this.mCardProtrait == null)
        {
            this.mCardProtrait = this.mAvatarShow.AvatarConverScript.GetComponent<NvCardProtrait>();
        }
        if (this.mCardBG == null)
        {
            this.mCardBG = this.mAvatarShow.AvatarBGScript as NvCardBG;
        }
        if (this.mCardProtrait != null)
        {
            // The main role gets the rival's nickname, and the chat button shows only when the
            // character's player_id differs from the current player's. Other characters get no
            // nickname and no chat button.
            if (isMainRole)
            {
                this.mCardProtrait.SetAttr(this.mCurrentPlayer, data, this.mPetsOnField.ToArray(), guildInfo, NvRivalSceneView.mRival.nickname);
                if (mCurrentPlayer.playerId != data.player_id)
                {
                    mCardProtrait.playerChatBt.SetActive(true);
                }
                else
                {
                    mCardProtrait.playerChatBt.SetActive(false);
                }
            }
            else if (!isMainRole)
            {
                this.mCardProtrait.SetAttr(this.mCurrentPlayer, data, this.mPetsOnField.ToArray(), guildInfo, null);
                this.mCardProtrait.playerChatBt.SetActive(false);
            }
        }
        if (this.mCardBG != null)
        {
            this.mCardBG.SetRank(data.rank);
        }
        foreach (NvEquipDeployingSlot slot in this.mEquipOnField)
        {
            slot.mCharaSchool = data.school;
            slot.mCharaLv = data.chara_lv;
        }
        foreach (NvCraftDeployingSlot slot2 in this.mCraftOnField)
        {
            slot2.mCharaSchool = data.school;
            slot2.mCharaLv = data.chara_lv;
            slot2.mCharaMP = data.mp;
        }
    }

    /// <summary>
    /// Fills the four equip slots from a dictionary keyed by 1-based strings, so slot 3 takes "4".
    /// A missing key or a null dictionary hides that slot.
    /// </summary>
    private void SetEquipOnField(Dictionary<string, NvPlayerData.NvEquipAttrData> EquipDict)
    {
        // Clearing mData first means a hidden slot holds no data, so clicking it takes the
        // clear-display branch in OnEquipSlotSelected.
        for (int i = 0; i < this.mEquipOnField.Length; i++)
        {
            this.mEquipOnField[i].mData = null;
        }
        for (int j = 0; j < this.mEquipOnField.Length; j++)
        {
            if (EquipDict != null)
            {
                if (EquipDict.ContainsKey(string.Empty + (j + 1)))
                {
                    NvPlayerData.NvEquipAttrData equipData = EquipDict[string.Empty + (j + 1)];
                    this.ApplyDeployingEquipOnField(equipData, this.mEquipOnField[j]);
                }
                else
                {
                    this.ApplyDeployingEquipOnField(null, this.mEquipOnField[j]);
                }
            }
            else if (EquipDict == null)
            {
                this.ApplyDeployingEquipOnField(null, this.mEquipOnField[j]);
            }
        }
    }

    /// <summary>
    /// Shows or hides one slot, then removes its highlight and locks it in either case.
    /// </summary>
    private void ApplyDeployingEquipOnField(NvPlayerData.NvEquipAttrData data, NvEquipDeployingSlot slot)
    {
        if (data != null)
        {
            slot.Show(data);
        }
        else
        {
            slot.Hide();
        }
        slot.ShowHighLightBox(false);
        slot.Lock(true);
    }

    /// <summary>
    /// Same scheme as SetEquipOnField for the three craft slots, using keys "1" to "3".
    /// </summary>
    private void SetCraftOnField(Dictionary<string, NvPlayerData.NvCraftAttrData> CraftDict)
    {
        for (int i = 0; i < this.mCraftOnField.Length; i++)
        {
            this.mCraftOnField[i].mData = null;
        }
        for (int j = 0; j < this.mCraftOnField.Length; j++)
        {
            if (CraftDict != null)
            {
                if (CraftDict.ContainsKey(string.Empty + (j + 1)))
                {
                    NvPlayerData.NvCraftAttrData craftData = CraftDict[string.Empty + (j + 1)];
                    this.ApplyDeployingCraftOnField(craftData, this.mCraftOnField[j]);
                }
                else
                {
                    this.ApplyDeployingCraftOnField(null, this.mCraftOnField[j]);
                }
            }
            else if (CraftDict == null)
            {
                this.ApplyDeployingCraftOnField(null, this.mCraftOnField[j]);
            }
        }
    }

    /// <summary>
    /// Like ApplyDeployingEquipOnField, but the MP value is shown only for a filled slot.
    /// </summary>
    private void ApplyDeployingCraftOnField(NvPlayerData.NvCraftAttrData data, NvCraftDeployingSlot slot)
    {
        if (data != null)
        {
            slot.Show(data);
            slot.setMpValue(true);
        }
        else
        {
            slot.Hide();
            slot.setMpValue(false);
        }
        slot.ShowHighLightBox(false);
        slot.Lock(true);
    }
    /// <summary>
    /// Click target for head items, set up in ProcessHeadItemInstance. Clicks during a drag are
    /// ignored, and so is any click while isLoadAvatar is true.
    /// </summary>
    private void OnCharaItemSelected(GameObject sender)
    {
        if (!this.mCursorManager.IsDragging)
        {
            if (this.isLoadAvatar)
            {
                return;
            }
            else
            {
                NvCharaHeadItem tmpCharaHeadItem = sender.GetComponent<NvCharaHeadItem>();
                tmpCharaHeadItem.mMaskIcon.setVisible(false);
                if (m_LastCharaHeadItem != null && m_LastCharaHeadItem != tmpCharaHeadItem)
                {
                    m_LastCharaHeadItem.mMaskIcon.setVisible(true);
                }
                m_LastCharaHeadItem = tmpCharaHeadItem;
                // mCharaID 0 marks the main role, which gets the rival's nickname and the chat
                // button check in SetCharaAttr.
                SetCharaAttr(mCharaAttrList[tmpCharaHeadItem.mCharaID], mGuildInfo, tmpCharaHeadItem.mCharaID == 0);
                mCharaIndex = tmpCharaHeadItem.mCharaID;
                // Locking before CreateAvatar keeps other heads and slots unclickable until
                // OnAvatarLoaded unlocks the view.
                this.Lock();
                this.mAvatarShow.CreateAvatar(this.mCharaAttrList[this.mCharaIndex].chara_id, 1, this.mCharaAttrList[this.mCharaIndex].rank);
                this.mEquipDesc.EquipDataVisible(false);
                this.mNinjutsuDescription.CraftDataVisible(false);
                // Slots are refilled for the new character and both highlights are dropped, so no
                // stale selection points at the previous character's data.
                this.SetEquipOnField(this.mCharaAttrList[this.mCharaIndex].equip);
                this.SetCraftOnField(this.mCharaAttrList[this.mCharaIndex].craft);
                this.EmptyLastSelectedCraftDeployingSlot();
                this.EmptyLastSelectedEquipDeployingSlot();
            }
           
        }
    }

    /// <summary>
    /// Adds keys not already present from both dictionaries and skips null inputs. Duplicate keys
    /// keep the earlier value, and nothing is removed between opens.
    /// </summary>
    private void UpdateEquipDict_Res(Dictionary<string, DictItem> dict, Dictionary<string, Dictionary<string, CommonRes>> res)
    {
        if (dict != null)
        {
            foreach (KeyValuePair<string, DictItem> pair in dict)
            {
                if (!this.Dict.ContainsKey(pair.Key))
                {
                    this.Dict.Add(pair.Key, pair.Value);
                }
            }
        }
        if (res != null)
        {
            foreach (KeyValuePair<string, Dictionary<string, CommonRes>> pair2 in res)
            {
                if (!this.resource.ContainsKey(pair2.Key))
                {
                    this.resource.Add(pair2.Key, pair2.Value);
                }
            }
        }
    }
}
