/*
 * Runs a donation panel where materials are dragged between a paged inventory grid of eight slots
 * and a donation list of up to nine slots, then sent to the server as one donation.
 * RequestDonateData locks input and asks the controller for data, and the controller's success
 * callback rebuilds m_OriginalMaterialDict and the working inventory list and redraws both grids.
 * A drop between the grids records the material id and slot pair and opens the quantity dialog,
 * whose buttons and scroll bar set m_MaterialNum. Confirming writes that count into the donation
 * list, recomputes the inventory remainder and previews experience. Completing sends ids and
 * amounts as strings and locks input until a callback clears m_IsLock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NvTechnologyDonateDlg : MonoBehaviour
{
    # region UI EDITOR SETTING
    public NvVillageTechnologyDlg m_TechnologyDlg;

    /// <summary>
    /// Quantity dialog, opened by OpenMaterialNumDlg after a drop between the grids and closed
    /// through CloseDlg by OnDonateOk or OnDonateCancel.
    /// </summary>
    public GameObject m_MaterialNumDlg;

    /// <summary>
    /// Nine donation slots filled in order from m_DonateMaterialList. JudgeCrossDragAndApply
    /// refuses a new material id once nine entries exist.
    /// </summary>
    public NvDonateMaterialSlot[] m_MaterialsInDonateList = new NvDonateMaterialSlot[9];
    /// <summary>
    /// Eight inventory slots showing one page. The page size of 8 is written into
    /// ApplyInventoryMaterialUI, so changing this array length alone does not change paging.
    /// </summary>
    public NvMaterialSlot[] m_MaterialsInventory = new NvMaterialSlot[8];

    public TechnologyItem m_TehchnologyItem;

    /// <summary>
    /// Shows previewed experience: stored progress plus every amount queued in the donation list,
    /// divided by the level's experience span.
    /// </summary>
    public UISlider m_ExperienceProgressBar;
    public UILabel m_ExperienceProgressBarLabel;

    /// <summary>
    /// Labels in the quantity dialog. They are written only through SetMaterialNum and
    /// SetHaveMaterialNum, which keeps the text and the counts in step.
    /// </summary>
    public UILabel m_MaterialNumLabel;
    public UILabel m_HaveMaterialNumLabel;

    public UILabel m_MaterialName;
    public UILabel m_MaterialDisc;

    /// <summary>
    /// Page label as current/max. The arrows turn gray at the first and last page.
    /// </summary>
    public UILabel m_MaterialPageLabel;
    public UISprite m_LeftArrow;
    public UISprite m_RightArrow;
    #endregion


    #region PRIVATE VARIABLE

    private NvUnionVillageTechnologyController m_VillageCtr;
    private NvLocalizationManager m_LocalMgr;
    private NvPlayerManager m_PlayerMgr;
    private NvPlayer m_Player;
    private NvSoundController m_SoundCtr;

    /// <summary>
    /// Keyed by material id and holding the amounts from the last server reply. It gives the owned
    /// maximum in the dialog and is the source of clones when a material enters either list.
    /// </summary>
    private Dictionary<int, MaterialListItemData> m_OriginalMaterialDict = new Dictionary<int, MaterialListItemData>();

    /// <summary>
    /// Working lists of item objects. The inventory list holds what remains after queued donations,
    /// and the donate list holds what will be sent.
    /// </summary>
    private List<MaterialListItemData> m_InventoryMaterialList = new List<MaterialListItemData>();
    private List<MaterialListItemData> m_DonateMaterialList = new List<MaterialListItemData>();

    /// <summary>
    /// Slot whose highlight box is currently on. It is cleared before another slot is highlighted.
    /// </summary>
    private NvMaterialSlotBase m_LastSelectedMaterialSlot;

    /// <summary>
    /// m_MaterialNum is the quantity chosen in the dialog, kept within 0..m_HaveMaterialNum by
    /// SetMaterialNum. m_SelectedMaterialId is the material the dialog is editing, set in
    /// JudgeCrossDragAndApply.
    /// </summary>
    private int m_MaterialNum = 0;
    private int m_HaveMaterialNum = 0;
    private int m_SelectedMaterialId = 0;

    /// <summary>
    /// Slot pair of the current drag, stored as donation side and inventory side whichever way the
    /// drag went.
    /// </summary>
    private NvDonateMaterialSlot m_TargetSlot;
    private NvMaterialSlot m_SourceSlot;

    /// <summary>
    /// One-based page of the inventory grid. m_MaxMaterialPage is recomputed each time
    /// ApplyInventoryMaterialUI runs.
    /// </summary>
    private int m_CurrentMaterialPage = 0;
    private int m_MaxMaterialPage = 0;

    /// <summary>
    /// Science id from the last donate-data reply. It is reused for the donation request and for
    /// the item shown after a donation reply.
    /// </summary>
    private int m_ScienceId;

    /// <summary>
    /// Scroll bar in the quantity dialog. OnHorizontalBar scales its 0..1 value to a count.
    /// </summary>
    public UIScrollBar bar;

    /// <summary>
    /// True while a request is pending, and every public button handler returns early while it is
    /// set. RequestDonateData and a confirmed donation set it, and either network callback clears
    /// it.
    /// </summary>
    private bool m_IsLock = false;

    #endregion


    #region PRIVATE METHOD

    /// <summary>
    /// Caches singletons and wires every slot of both grids to the same four handlers. Each handler
    /// must therefore tell from sender and context which grid a slot belongs to.
    /// </summary>
    void Awake ()
    {
        m_LocalMgr = Singlton.getInstance ( "NvLocalizationManager" ) as NvLocalizationManager;
        m_PlayerMgr = NvPlayerManager.getInstance ();
        m_Player = m_PlayerMgr.CurrentPlayer;
        m_SoundCtr = Singlton.getInstance ( "NvSoundController" ) as NvSoundController;

        foreach (NvDonateMaterialSlot slot in m_MaterialsInDonateList)
        {
            slot.eventOnBeginDrag += OnMaterialBeginDrag;
            slot.eventOnDrop += OnMaterialOnDrop;
            slot.eventOnSelected += OnMaterialSelected;
            slot.eventOnDropExchange += OnMaterialOnDropExchange;
        }

        foreach (NvMaterialSlot slot in m_MaterialsInventory)
        {
            slot.eventOnBeginDrag += OnMaterialBeginDrag;
            slot.eventOnDrop += OnMaterialOnDrop;
            slot.eventOnSelected += OnMaterialSelected;
            slot.eventOnDropExchange += OnMaterialOnDropExchange;
        }
        
        // Network callbacks are subscribed here and removed in OnDestroy, because the controller
        // is a singleton that outlives this panel.
        m_VillageCtr = Singlton.getInstance("NvUnionVillageTechnologyController") as NvUnionVillageTechnologyController;
        m_VillageCtr.m_DonateDataNetworkCallBackOK += OnNetworkOk;
        m_VillageCtr.m_DonateDataNetworkCallBackFail += OnNetworkError;

        bar.scrollValue = 0;
        bar.onChange += OnHorizontalBar;
        
    }

    void Start ()
    { 
        DefaultUI();    
    }

	/// <summary>
	/// Scales the 0..1 scroll position to a count, truncated toward zero: with 7 owned and the bar
	/// at 0.5, 3.5 becomes 3. SetMaterialNum still clamps the result.
	/// </summary>
	void OnHorizontalBar(UIScrollBar sb)
	{
		SetMaterialNum((int)(sb.scrollValue * m_HaveMaterialNum));
	}



    #region NETWORK CALLBACK

    /// <summary>
    /// Locks input and blanks the panel before asking for data. The reply arrives through
    /// OnNetworkOk, which fills the panel.
    /// </summary>
    public void RequestDonateData(int science_id)
    {
        m_IsLock = true;
        DefaultUI();
        m_VillageCtr.RequestTechnologyDonateData(m_Player.guild_id, science_id);
    }

    /// <summary>
    /// Shared success callback for both the donate-data and the donate requests. msgId selects
    /// which reply to apply, and any other id only unlocks.
    /// </summary>
    private void OnNetworkOk(uint msgId)
    {
        m_IsLock = false;
        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATEDATA:
                OnReceiveTechnologyDonateData();
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_VILLAGE_TECHNOLOGY_DONATE:
                OnReceiveDonateBack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On failure only the lock is released, and the panel keeps whatever it showed.
    /// </summary>
    private void OnNetworkError(uint msgId)
    {
        m_IsLock = false;
    }

    /// <summary>
    /// Rebuilds all state from m_DonateData and discards queued donations. The dictionary keeps the
    /// reply items while the inventory list gets clones, so later edits to list amounts leave the
    /// dictionary amounts unchanged. A repeated material_id overwrites the dictionary entry but
    /// adds a second list item.
    /// </summary>
    private void OnReceiveTechnologyDonateData()
    {      
        TechnologydDonateData data= m_VillageCtr.m_DonateData;
        
        m_TehchnologyItem.SetTechnologyItem(NvGlobalFunc.ConvertScienceIdToTechnologyType(data.science_info.science_id),
                data.next_lv_need, data.sm_lv, data.science_info.science_lv, data.is_max_lv);


        m_ScienceId = data.science_info.science_id;

        m_OriginalMaterialDict.Clear();
        m_InventoryMaterialList.Clear();
        m_DonateMaterialList.Clear();

        // Hides every slot before the Apply methods show the filled ones again.
        foreach (NvMaterialSlot slot in m_MaterialsInventory)
        {
            slot.Hide();
        }

        foreach (NvDonateMaterialSlot slot in m_MaterialsInDonateList)
        {
            slot.Hide();
        }


        foreach (MaterialListItemData data0 in data.material_list)
        {
            m_OriginalMaterialDict [data0.material_id] = data0;
            m_InventoryMaterialList.Add(data0.Clone());
        }

        // Returns to the first page, since the new list may have fewer pages than the old one.
        m_CurrentMaterialPage = 1;
        ApplyInventoryMaterialUI();
        ApplyDonateMaterialUI();

        ApplyToExperienceProcessBar();
    }

    /// <summary>
    /// After a donation, the inventory list already holds the remaining amounts. It becomes the new
    /// baseline: the dictionary is rebuilt from clones of it and the donation list is emptied.
    /// m_DonateBackData is used only for the technology item.
    /// </summary>
    private void OnReceiveDonateBack()
    {
        TechnologyDonateBackData data = m_VillageCtr.m_DonateBackData;

        m_TehchnologyItem.SetTechnologyItem(NvGlobalFunc.ConvertScienceIdToTechnologyType(m_ScienceId), 
            data.next_lv_need, data.sm_lv, data.science_info.science_lv, data.is_max_lv);



        m_OriginalMaterialDict.Clear();
        m_DonateMaterialList.Clear();

        foreach (NvMaterialSlot slot in m_MaterialsInventory)
        {
            slot.Hide();
        }

        foreach (NvDonateMaterialSlot slot in m_MaterialsInDonateList)
        {
            slot.Hide();
        }


        foreach (MaterialListItemData data0 in m_InventoryMaterialList)
        {
            m_OriginalMaterialDict[data0.material_id] = data0.Clone();
        }

        m_CurrentMaterialPage = 1;
        ApplyInventoryMaterialUI();
        ApplyDonateMaterialUI();

        // The bar reads m_DonateData. With the donation list now empty, it shows that data's
        // stored progress.
        ApplyToExperienceProcessBar();
    }

    #endregion

    #region DEFAULT UI
    /// <summary>
    /// Resets labels and the bar to zero and shows every slot empty. It is called on Start, on
    /// enable and before each data request, and it leaves the lists and the dictionary as they are.
    /// </summary>
    private void DefaultUI()
    {
        m_ExperienceProgressBar.sliderValue = 0;
        m_ExperienceProgressBarLabel.text = "0/0";    
        m_MaterialNumLabel.text = "0";
        m_HaveMaterialNumLabel.text = "0";

        m_MaterialName.text = string.Empty;
        m_MaterialDisc.text = string.Empty;

        m_MaterialPageLabel.text = "0/0";

        for (int i = 0; i < m_MaterialsInDonateList.Length; i ++)
        {
            m_MaterialsInDonateList[i].Show(null);
        }

        for (int i = 0; i < m_MaterialsInventory.Length; i++)
        {
            m_MaterialsInventory[i].Show(null);
        }
    }

    private void ApplyInventoryMaterialUI()
    {
        // Page count is the item count divided by 8, rounded up, with a minimum of 1: 16 items
        // give 2 pages, 17 give 3, and 0 give 1.
        if (m_InventoryMaterialList.Count % 8 == 0 && m_InventoryMaterialList.Count != 0)
        {
            m_MaxMaterialPage = m_InventoryMaterialList.Count/8;
        }
        else
        {
            m_MaxMaterialPage = m_InventoryMaterialList.Count/8 + 1;
        }

        m_MaterialPageLabel.text = m_CurrentMaterialPage.ToString() + "/" + m_MaxMaterialPage.ToString();
        // Both arrows turn gray when there is only one page.
        if (m_CurrentMaterialPage == 1)
        {
            m_LeftArrow.color = Color.gray;
        }
        else
        {
            m_LeftArrow.color = Color.white;
        }

        if (m_CurrentMaterialPage == m_MaxMaterialPage)
        {
            m_RightArrow.color = Color.gray;
        }
        else
        {
            m_RightArrow.color = Color.white;
        }

        for (int i = 0; i < m_MaterialsInventory.Length; i++)
        {
            // Slot i on page p shows list index i + (p - 1) * 8, so slot 2 on page 3 shows index
            // 18. Slots past the end of the list are shown empty.
            if (i + (m_CurrentMaterialPage - 1) * 8 < m_InventoryMaterialList.Count)
            {
                m_MaterialsInventory[i].Show(m_InventoryMaterialList[i + (m_CurrentMaterialPage - 1) * 8]);
            }
            else
            {
                m_MaterialsInventory[i].Show(null);
            }   
        }

    }

    /// <summary>
    /// Donation slots mirror the list by index, with no paging.
    /// </summary>
    private void ApplyDonateMaterialUI()
    {
        for (int i = 0; i < m_MaterialsInDonateList.Length; i ++)
        {
            if (i < m_DonateMaterialList.Count)
            {
                m_MaterialsInDonateList[i].Show(m_DonateMaterialList[i]);
            }
            else
            {
                m_MaterialsInDonateList[i].Show(null);
            }
        }
    }


    /// <summary>
    /// Step used by the plus and minus buttons. The clamp in SetMaterialNum keeps 0 - 1 at 0.
    /// </summary>
    private void AddMaterialNum(int num)
    {
        SetMaterialNum(m_MaterialNum + num);
    }

    /// <summary>
    /// Clamps to 0..m_HaveMaterialNum, using whatever owned count is current when it is called.
    /// </summary>
    private void SetMaterialNum(int num)
    {
        m_MaterialNum = num;
        if (m_MaterialNum < 0)
        {
            m_MaterialNum = 0;
        }
        else if (m_MaterialNum > m_HaveMaterialNum)
        {
            m_MaterialNum = m_HaveMaterialNum;
        }
        m_MaterialNumLabel.text = m_MaterialNum.ToString();
    }

    /// <summary>
    /// Sets the upper bound for SetMaterialNum without re-clamping the current count.
    /// </summary>
    private void SetHaveMaterialNum(int num)
    {
        m_HaveMaterialNum = num;
        m_HaveMaterialNumLabel.text = m_HaveMaterialNum.ToString();
    }

    /// <summary>
    /// Starting a drag removes any highlight and shows the dragged slot's material, or blank text
    /// when the slot is empty.
    /// </summary>
    private void OnMaterialBeginDrag(object sender, object context)//source is DonateMaterial or source is InventoryMaterial
    {
        NvMaterialSlotBase source = sender as NvMaterialSlotBase;

        if (m_LastSelectedMaterialSlot!= null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
            m_LastSelectedMaterialSlot = null;
        }

        ApplyDescription(source.mMaterial);
    }

    /// <summary>
    /// Drops and drop-exchanges both go through JudgeCrossDragAndApply.
    /// </summary>
    private void OnMaterialOnDrop(object sender, object context)//source is DonateMaterial or source is InventoryMaterial
    {
        JudgeCrossDragAndApply(sender, context);
    }

    /// <summary>
    /// A click on an empty slot clears the description. A click on a filled slot moves the
    /// highlight to it, shows its material and plays the choose sound.
    /// </summary>
    private void OnMaterialSelected(object sender, object context)
    {      
        NvMaterialSlotBase source = sender as NvMaterialSlotBase;

        if (m_LastSelectedMaterialSlot != null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
            m_LastSelectedMaterialSlot = null;
        }

        if (source.HasMaterial)
        {
            m_LastSelectedMaterialSlot = source;
            m_LastSelectedMaterialSlot.ShowHighlightenBox(true);

            ApplyDescription(source.mMaterial);

            m_SoundCtr.PlaySe("se_choose", false);
        }
        else
        {
            ApplyDescription(null);
        }
    }

    private void OnMaterialOnDropExchange(object sender, object context)
    {
        JudgeCrossDragAndApply(sender, context);
    }


    /// <summary>
    /// sender is the dragged slot and context the slot dropped on, and either may be null. The id
    /// comes from the source only when there is no target, otherwise from the target if it holds a
    /// material. If the chosen slot is empty, m_SelectedMaterialId keeps its previous value.
    /// </summary>
    private void JudgeCrossDragAndApply(object sender, object context)
    {
        NvMaterialSlotBase source = sender as NvMaterialSlotBase;
        NvMaterialSlotBase target = context as NvMaterialSlotBase;

        if (source != null && target == null)
        {
            if (source.HasMaterial)
                m_SelectedMaterialId = source.mMaterial.material_id;
        }
        else if (target != null && source == null)
        {
            if (target.HasMaterial)
                m_SelectedMaterialId = target.mMaterial.material_id;
        }
        else if (target != null && source != null)
        {
            if (target.HasMaterial)
                m_SelectedMaterialId = target.mMaterial.material_id;
        }

        
        // With all nine donation entries used, only a material already in the list may be edited.
        // A new id shows the full message and nothing else happens.
        if (m_DonateMaterialList.Count == 9 && (FindMaterialInDonateList(m_SelectedMaterialId) == null))
        {
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_LocalMgr.GetValue("VillageTechnologyDonateMaterialsFull"),//"捐献材料已满！
                                  m_LocalMgr.GetValue("VillageTechnologyDonate"), NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
            return;
        }
        
        

        // Only drags between the two grids open the quantity dialog, and drops within one grid
        // fall through. m_TargetSlot always gets the donation slot and m_SourceSlot the inventory
        // slot.
        if (target is NvMaterialSlot == true)
        {
            if (source is NvDonateMaterialSlot == true)
            {
                m_TargetSlot = source as NvDonateMaterialSlot;
                m_SourceSlot = target as NvMaterialSlot;
                OpenMaterialNumDlg();                
            }
        }
        else if (target is NvDonateMaterialSlot == true)
        {
            if (source is NvMaterialSlot == true)
            {
                m_TargetSlot = target as NvDonateMaterialSlot;
                m_SourceSlot = source as NvMaterialSlot;
                OpenMaterialNumDlg();      
            }
        }

        // The drop target becomes the remembered slot, with its highlight turned off.
        m_LastSelectedMaterialSlot = target;
        if (m_LastSelectedMaterialSlot != null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
        }
    }

    /// <summary>
    /// Resets the scroll bar and shows the dialog, playing its opening clip when one exists.
    /// </summary>
    private void OpenMaterialNumDlg()
    {
        bar.scrollValue = 0;
		
        m_MaterialNumDlg.SetActive(true);

        if (m_MaterialNumDlg.animation != null)
        {
            m_MaterialNumDlg.animation.clip = m_MaterialNumDlg.animation.GetClip("common_in");

            if (m_MaterialNumDlg.animation.clip != null)
            {
                m_MaterialNumDlg.animation.Play();
            }
        }

        // The count starts at the amount already queued for this material, or 0. The owned maximum
        // comes from the dictionary, or 0 when the id is unknown.
        MaterialListItemData donateMaterial = FindMaterialInDonateList(m_SelectedMaterialId);
        if (donateMaterial != null)
        {
            SetMaterialNum(donateMaterial.amount);
        }
        else
        {
            SetMaterialNum(0);
        }

        if (m_OriginalMaterialDict.ContainsKey(m_SelectedMaterialId))
        {
            MaterialListItemData material = m_OriginalMaterialDict[m_SelectedMaterialId];
            SetHaveMaterialNum(material.amount);
        }
        else
        {
            SetHaveMaterialNum(0);
        }
		
    }

    /// <summary>
    /// Linear search by id. It returns the list item itself, so changing its amount changes the
    /// queued donation.
    /// </summary>
    private MaterialListItemData FindMaterialInDonateList(int id)
    {
        foreach (MaterialListItemData material in m_DonateMaterialList)
        {
            if (material.material_id == id)
            {
                return material;
            }
        }
        return null;
    }
    /// <summary>
    /// 查找某材料
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public MaterialListItemData FindMaterialInInventoryList(int id)
    {
        // Returns the list item itself, which lets ApplyToInventoryMaterialList edit its amount in
        // place.
        foreach (MaterialListItemData material in m_InventoryMaterialList)
        {
            if (material.material_id == id)
            {
                return material;
            }
        }
        return null;
    }

    private void CloseMaterialNumDlg()
    {
        CloseDlg(m_MaterialNumDlg);
    }

    /// <summary>
    /// The name line is name, two spaces, X, two spaces, amount. Passing null clears both labels.
    /// </summary>
    private void ApplyDescription(MaterialListItemData mat)
    {
        if (mat != null)
        {
            m_MaterialName.text = mat.material_name + "  X  " + mat.amount.ToString();
            m_MaterialDisc.text = mat.material_disc;
        }
        else
        {
            m_MaterialName.text = string.Empty ;
            m_MaterialDisc.text = string.Empty ;
        }
    }

    #endregion


    private void Lock()
    {
        m_IsLock = true;
    }

    private void UnLock()
    {
        m_IsLock = false;
    }

    #region BUTTON HANDLE

    public void OnPageNext()
    {
        if(m_IsLock == true)
            return;

        // Ignored at the last page or while the cursor manager reports a drag. The highlight is
        // cleared because its slot will show a different material.
        if (m_CurrentMaterialPage < m_MaxMaterialPage && (NvCursorManager.getInstance().IsDragging == false))
        {
            if (m_LastSelectedMaterialSlot != null)
            {
                m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
            }

            m_CurrentMaterialPage++;

            ApplyInventoryMaterialUI();
        }
    }

    public void OnPagePrevious()
    {
        if (m_IsLock == true)
            return;
		
        // Ignored on the first page or during a drag, and otherwise mirrors OnPageNext.
        if (m_CurrentMaterialPage > 1  && (NvCursorManager.getInstance().IsDragging == false))
        {
			
            if (m_LastSelectedMaterialSlot != null)
            {
                m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
            }
            m_CurrentMaterialPage--;
            ApplyInventoryMaterialUI();
        }
    }

    public void OnDecreaseMaterialNum()
    {
        if (m_IsLock == true)
            return;

        AddMaterialNum(-1);
    }

    public void OnIncreaseMaterialNum()
    {
        if (m_IsLock == true)
            return;

        AddMaterialNum(1);
    }

    public void OnDecreaseMaterialNumToZero()
    {
        if (m_IsLock == true)
            return;

        SetMaterialNum(0);
    }

    public void OnIncreaseMaterialNumToMax()
    {
        if (m_IsLock == true)
            return;

        // Sets the count to everything owned of the selected material.
        SetMaterialNum(m_HaveMaterialNum);
    }

    /// <summary>
    /// Order matters: the donation list is updated first, then the inventory remainder, then the
    /// bar, which sums the updated donation list.
    /// </summary>
    public void OnDonateOk()
    {
        if (m_IsLock == true)
            return;

        ApplyToDonateMaterialList();
        ApplyToInventoryMaterialList();
        ApplyToExperienceProcessBar();  

        if (m_LastSelectedMaterialSlot != null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
        }

        ApplyDescription(null);
        
        CloseMaterialNumDlg();
    }

    /// <summary>
    /// Progress is measured from the level's min_exp. With science_exp 150, min_exp 100, max_exp
    /// 199 and 30 queued, the label reads 80/100 and the bar 0.8. Values over 1 are capped on the
    /// bar, but the label keeps the uncapped number.
    /// </summary>
    private void ApplyToExperienceProcessBar()
    {
        TechnologyItemData data = m_VillageCtr.m_DonateData.science_info;
        if (m_VillageCtr.m_DonateData.is_max_lv == true)
        {
            m_ExperienceProgressBar.gameObject.SetActive(false);
        }
        else
        {
            m_ExperienceProgressBar.gameObject.SetActive(true);
            int current_exp_value = data.science_exp - data.min_exp;
            foreach (MaterialListItemData mat in m_DonateMaterialList)
            {
                current_exp_value += mat.amount;
            }
            float value = (float)current_exp_value/(float)(data.max_exp - data.min_exp + 1);
            if (value > 1)
            { 
                value = 1; 
            }

            m_ExperienceProgressBar.sliderValue = value;
            m_ExperienceProgressBarLabel.text = current_exp_value.ToString() + "/" + (data.max_exp - data.min_exp + 1).ToString();
        }
    }

    /// <summary>
    /// Sets the queued amount for the selected id to m_MaterialNum rather than adding to it. A
    /// count of 0 removes an existing entry, and a new id with a non-zero count is added as a clone
    /// of the dictionary item. Ids missing from the dictionary are ignored.
    /// </summary>
    private void ApplyToDonateMaterialList()
    {
        if ( m_OriginalMaterialDict.ContainsKey(m_SelectedMaterialId))
        {
            MaterialListItemData originalMaterial = m_OriginalMaterialDict[ m_SelectedMaterialId ];

            MaterialListItemData donateMaterial = FindMaterialInDonateList(m_SelectedMaterialId);

            int restMaterialnum = m_MaterialNum;
            if (donateMaterial != null)
            {
                if (restMaterialnum <= 0)
                {
                    m_DonateMaterialList.Remove(donateMaterial);
                }
                else
                {
                    donateMaterial.amount = restMaterialnum;
                }
            }
            else
            {
                if (restMaterialnum != 0)
                {
                    MaterialListItemData newMaterial = originalMaterial.Clone();
                    newMaterial.amount = restMaterialnum;
                    m_DonateMaterialList.Add(newMaterial);
                }
            }         
        }

        ApplyDonateMaterialUI();
    }

    /// <summary>
    /// Remaining inventory is the dictionary amount minus the queued count, so 10 owned with 4
    /// queued leaves 6. At 0 or below the item is removed. An id no longer in the list is added
    /// back when some remains, for example after a queued count is lowered.
    /// </summary>
    private void ApplyToInventoryMaterialList()
    {
        if (m_OriginalMaterialDict.ContainsKey(m_SelectedMaterialId))
        {
			
            MaterialListItemData originalMaterial = m_OriginalMaterialDict[m_SelectedMaterialId];

            MaterialListItemData inventoryMaterial = FindMaterialInInventoryList(m_SelectedMaterialId);

            int restMaterialnum = originalMaterial.amount - m_MaterialNum;
            if (inventoryMaterial != null)
            {
                if (restMaterialnum <= 0)
                {
                    m_InventoryMaterialList.Remove(inventoryMaterial);
                }
                else
                {
                    inventoryMaterial.amount = restMaterialnum;
                }
            }
            else
            {
                if (restMaterialnum != 0)
                {
                    MaterialListItemData newMaterial = originalMaterial.Clone();
                    newMaterial.amount = restMaterialnum;
                    m_InventoryMaterialList.Add(newMaterial);
                }
            } 
        }

        // Paging returns to page 1, since the list may have shrunk or grown.
        m_CurrentMaterialPage = 1;
        ApplyInventoryMaterialUI();
    }

    /// <summary>
    /// Cancel leaves both lists unchanged and only redraws. It clears the highlight on the
    /// remembered slot and on the drag's inventory slot, then closes the dialog.
    /// </summary>
    public void OnDonateCancel()
    {
        if (m_IsLock == true)
            return;

        ApplyDonateMaterialUI();
        ApplyInventoryMaterialUI();


        if (m_LastSelectedMaterialSlot != null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
        }
        m_LastSelectedMaterialSlot = m_SourceSlot;
        if (m_LastSelectedMaterialSlot != null)
        {
            m_LastSelectedMaterialSlot.ShowHighlightenBox(false);
        }

        ApplyDescription(null);
        
        CloseMaterialNumDlg();
    }

    /// <summary>
    /// An empty donation list only shows a notice. Otherwise a yes/no box passes the answer to
    /// OnDonateComfirmHandle.
    /// </summary>
    public void OnDonateComplete()
    {
        if (m_IsLock == true)
            return;

        if (m_DonateMaterialList.Count == 0)
        {
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_LocalMgr.GetValue("VillageTechnologyDonateMaterialsEmpty"),//"捐献材料为空！
                              m_LocalMgr.GetValue("VillageTechnologyDonate"), NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
        }
        else
        {
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(m_LocalMgr.GetValue("VillageTechnologyDonateConfirm"),//"是否将材料捐献完材料？
                          m_LocalMgr.GetValue("VillageTechnologyDonate"), NvMessageBox.EMessageBoxStyle.eStyle_YesNo,
                           OnDonateComfirmHandle);
        }
    }

    /// <summary>
    /// On yes, locks input and joins ids and amounts with the separator "a" in list order, so the
    /// nth id pairs with the nth amount. Ids 3 and 7 with amounts 5 and 2 give "3a7" and "5a2". The
    /// lists stay as they are until OnReceiveDonateBack.
    /// </summary>
    private void OnDonateComfirmHandle(int result, object userContext)
    {
        if(result == (int)NvMessageBox.EMessageBoxButton.eButton_Yes)
        {
            m_IsLock = true;
            
            string material_ids = string.Empty;
            string material_nums = string.Empty;
            foreach (MaterialListItemData mat in m_DonateMaterialList)
            {
                material_ids = material_ids + mat.material_id.ToString() + "a";
                material_nums = material_nums + mat.amount.ToString() + "a";
            }

            if (material_ids.Length > 1)
                material_ids = material_ids.Remove(material_ids.Length - 1);
            if (material_nums.Length > 1)
                material_nums = material_nums.Remove(material_nums.Length - 1);

            m_VillageCtr.RequestDonate(m_Player.guild_id, m_ScienceId, material_ids, material_nums);
        }
    }

    /// <summary>
    /// Closes this panel and requests the main technology data.
    /// </summary>
    public void OnBackToTechnology()
    {
        if (m_IsLock == true)
            return;

        CloseDlg(this.gameObject);
        m_VillageCtr.RequestTechnologyMainData(m_Player.guild_id);
    }

    /// <summary>
    /// With an Animation component, plays the closing clip if one is found and deactivates after it
    /// through the coroutine. Without one, it deactivates at once.
    /// </summary>
    private void CloseDlg(GameObject dlg)
    {
        if (dlg.animation != null)
        {
            dlg.animation.clip = dlg.animation.GetClip("common_out");

            if (dlg.animation.clip != null)
            {
                dlg.animation.Play();
            }

            StartCoroutine(AfterPlayCloseDlgAnim(dlg));
        }
        else
        {
            dlg.SetActive(false);
        }

    }

    /// <summary>
    /// Waits for the clip length only when a clip is set. Without one it deactivates without
    /// waiting.
    /// </summary>
    IEnumerator AfterPlayCloseDlgAnim(GameObject dlg)
    {
        if (dlg.animation.clip != null)
            yield return new WaitForSeconds(dlg.animation.clip.length);
        dlg.SetActive(false);
    }

    #endregion


    #endregion

    /// <summary>
    /// Each time the panel is enabled, it plays its opening clip when one exists and blanks the UI.
    /// Data arrives later through RequestDonateData.
    /// </summary>
    private void OnEnable()
    {
        if (animation != null)
        {
            animation.clip = animation.GetClip("common_in");

            if (animation.clip != null)
            {
                animation.Play();
            }
        }
        DefaultUI();
    }

    private void OnDestroy()
    {
        m_VillageCtr.m_DonateDataNetworkCallBackOK -= OnNetworkOk;
        m_VillageCtr.m_DonateDataNetworkCallBackFail -= OnNetworkError;
    }
}
