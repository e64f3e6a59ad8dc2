/*
 * Runs a dialog tab that shows one treasure collection series in five slots. From it the player
 * can draw a completion reward, set a trap on the selected collection, rob other holders, and buy
 * PvP energy or traps. Button handlers send requests through the collection and inventory proxies
 * and call Lock. OnPlayerDataOk or OnPlayerDataFailed then receives each reply, updates the slots
 * and calls Unlock. m_RequestedSeries records which series have been loaded: the first load of a
 * series shows previous counts and may play a scene-based rob animation, while later loads refresh
 * directly. A two-second cooldown, counted down from real time in lazyUpdateImpl, throttles the
 * rob button.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Implements IPlayerDataListener so the proxies can deliver the replies to the requests this page
/// sends through OnPlayerDataOk and OnPlayerDataFailed.
/// </summary>
public class TreasureListTabPage : NvUIDialogTabPage,IPlayerDataListener
{
    public NvUIButton m_BtnAddPvPEnergy;
    public NvUIButton m_BtnDraw;
    public NvUIButton m_BtnSetTrap;
    public NvUIButton m_BtnRob;
    public NvUILabel m_LblPvpEnergy;
    public NvUILabel m_LblTreasureName;
    public NvUILabel m_LblTreasureDesc;
    public NvUIImage m_ImgTreasureIcon;
    public NvUILabel m_LblHintCombatPvpEnergy;
    public TrapSetView m_TrapSetView;
    public GiftResult m_GiftResult;
    public UITable m_Grid;
    /// <summary>
    /// Parent transform for the holders frame that the rob button creates; OnDlgCreate sets it to
    /// the camera that renders the DailyChallenge layer.
    /// </summary>
    Transform m_SpawnRoot;
    /// <summary>
    /// Shows the value from GetCurTrapNum and is rewritten by ApplyCurTrapNum after every inventory
    /// change this page sees.
    /// </summary>
    public UILabel m_ShowCurTrapNumLab;

    /// <summary>
    /// Player and proxies are cached once in OnDlgCreate; OnDestroy sets the proxies back to null.
    /// </summary>
    private NvPlayer m_CurrentPlayer;
    /// <summary>
    /// Fetched lazily from NvPlayerManager; while it is unavailable, ASyncBuy polls for it each
    /// frame.
    /// </summary>
    private ChargeSceneController m_ChargeSceneCtrl;
    private CollectionProxy m_CollectionProxy;
    private NvInventoryProxy m_InventoryProxy;
    /// <summary>
    /// Created on the first rob click that has enough energy, then reused for later robs.
    /// </summary>
    private TreasureHoldersFrameController m_HoldersController;
    private NvSoundController m_SoundCtr;
    /// <summary>
    /// Collection of the slot last highlighted by OnTreasureSlotRefresh; the set-trap and rob
    /// buttons act on it.
    /// </summary>
    private Collection m_LastSelCollection;
    /// <summary>
    /// True until the first material inventory reply arrives. While true, every collection-list
    /// reply also requests the inventory, and the set-trap button requests inventory instead of
    /// reloading the series.
    /// </summary>
    private bool m_GrabTrapInventory = true;

    public UnityEngine.Object m_TreasureSetPrefab;
    public UnityEngine.Object m_HoldersPrefab;

    /// <summary>
    /// Inspector-filled bindings for one slot; Refresh assigns m_Collection from the series'
    /// collections in iteration order.
    /// </summary>
    [Serializable]
    public class TreasureSlot
    {
        public Collection m_Collection;
        public NvUILabel m_LblTrapCount;
        public NvAdvanceNumber m_LblTreasureCount;
        public NvUIImage m_ImgTreasureIcon;
        public NvUIImage m_ImgHighlightenBar;
        public BoxCollider m_HitBox;
    }

    /// <summary>
    /// Refresh indexes this array with a running counter, so each series is expected to hold at
    /// most as many collections as there are slots.
    /// </summary>
    public TreasureSlot[] m_slots = new TreasureSlot[5];

    /// <summary>
    /// Ids of series whose collection list has been received. An activated series not in this list
    /// is requested from the server, and its first load plays the drop from previous to current
    /// counts.
    /// </summary>
    private List<int> m_RequestedSeries = new List<int>();
    /// <summary>
    /// Set by the set-trap button once inventory is known. The next collection-list reply then
    /// opens the trap view or shows an error, and refreshes the slots without reselecting the first
    /// one.
    /// </summary>
    private bool m_RefreshTreasureBeforeSetTrap;

    /// <summary>
    /// Handles the trap view's set-trap event: it refreshes the trap label, hides the view and
    /// locks the page until the SET_TRAP reply unlocks it.
    /// </summary>
    private void OnSetTrap(object sender, EventArgs e)
    {
        ApplyCurTrapNum();
        m_TrapSetView.setVisible(false);
        Lock();
    }

    /// <summary>
    /// Opens the PvP energy purchase with UpdateEnergy as its finish callback; if no charge
    /// controller exists yet, ASyncBuy with flag 0 waits for one and opens the same purchase.
    /// </summary>
    private void OnBtnAddPvpEnergyClicked(object sender, object context)
    {
        if (m_ChargeSceneCtrl == null)
        {
            m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
            if(m_ChargeSceneCtrl == null)
            {
                StartCoroutine("ASyncBuy", 0);
                return;
            }
        }
        m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(UpdateEnergy));
    }

    /// <summary>
    /// Asks for the completion reward of the active series. OnPlayerDataOk handles the reply under
    /// GET_COMP_REWARD and reads the series id back from userObj.
    /// </summary>
    private void OnBtnDrawClicked(object sender, object context)
    {
        CollectionSeries active = TreasureSet.GetActiveSeries();
        if (active != null)
        {
            m_CollectionProxy.RequestCompReward(active.m_SeriesId);
        }
    }

    /// <summary>
    /// Plays the unable sound when the draw button is clicked while disabled.
    /// </summary>
    private void m_BtnDrawWhileDisable(object sender, object context)
    {
        m_SoundCtr.PlaySe("se_unable", false);
    }

    /// <summary>
    /// Trap purchase callback: stores the bought trap stack in the inventory proxy, then redraws
    /// the trap count.
    /// </summary>
    private void OnBuyTrapSuccess(bool isSuccess, NvInventoryProxy.NvOverlappableItem trap)
    {
        m_InventoryProxy.AddOrUpdateTrap(trap);
        ApplyCurTrapNum();
    }

    /// <summary>
    /// Callback of the not-enough-trap box. Result 1 opens the trap purchase, going through
    /// ASyncBuy with flag 1 while the charge controller is missing.
    /// </summary>
    private void OnBuyTrapEndModal(int result, object userContext)
    {
        if (result == 1)
        {
            if (m_ChargeSceneCtrl == null)
            {
                m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
                if (m_ChargeSceneCtrl == null)
                {
                    StartCoroutine("ASyncBuy", 1);
                    return;
                }
            }

            m_ChargeSceneCtrl.ShowBuyTrap(OnBuyTrapSuccess);
        }
    }

    /// <summary>
    /// Returns the overlapped count of the inventory stack with item id 201001, so a stack of 3
    /// gives 3. It returns 0 when the proxy is unset or no such stack is found.
    /// </summary>
    private int GetCurTrapNum()
    {
        NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
        int curTrapNum = 0;

        if (m_InventoryProxy != null)
        {
            NvInventoryProxy.NvOverlappableItem trap = m_InventoryProxy.FindTrap(201001);
            curTrapNum = trap == null ? 0 : trap.overlappedCount;
        }

        return curTrapNum;
    }

    private void ApplyCurTrapNum()
    {
        int curTrapNum = GetCurTrapNum();
        m_ShowCurTrapNumLab.text = new String(curTrapNum.ToString().ToCharArray());
    }

    /// <summary>
    /// Takes the same trap purchase path as a confirmed not-enough-trap box, without showing the
    /// box.
    /// </summary>
    private void OnBtnBuyTrapClicked()
    {
        if (m_ChargeSceneCtrl == null)
        {
            m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
            if (m_ChargeSceneCtrl == null)
            {
                StartCoroutine("ASyncBuy", 1);
                return;
            }
        }

        m_ChargeSceneCtrl.ShowBuyTrap(OnBuyTrapSuccess);
    }

    /// <summary>
    /// Acts only when a slot is selected and its collection holds at least one item. Before
    /// inventory is known, it requests the inventory and locks the page. After that, it reloads the
    /// active series, and the GET_COLLECTION_LIST reply decides whether the trap view opens.
    /// </summary>
    private void OnBtnSetTrapClicked(object sender, object context)
    {
        if (m_LastSelCollection != null && m_LastSelCollection.Amount > 0) {
            m_TrapSetView.m_Collection = m_LastSelCollection;
            if (m_GrabTrapInventory)
            {
                m_InventoryProxy.RequestOverlappableItemInventory();
                Lock();
            }
            else
            {
                m_RefreshTreasureBeforeSetTrap = true;
                CollectionSeries active = TreasureSet.GetActiveSeries();
                m_CollectionProxy.RequestCollectionList(active.m_SeriesId);            
            }
        }
    }

    private void OnBtnSetTrapClickedWhileDisable(object sender, object context)
    {
        m_SoundCtr.PlaySe("se_unable", false);
    }

    /// <summary>
    /// Rob throttle state: remaining cooldown seconds, the last sampled realtimeSinceStartup, and
    /// the seconds between the last two lazyUpdateImpl calls.
    /// </summary>
    float mfCooldownTicks = 0;
    float mfRealtime = 0;
    float mfDeltatime = 0;

    /// <summary>
    /// Shows the OperatorTooFast message while the cooldown is running. Otherwise, with a selection
    /// and enough PvP energy, it asks the holders frame for the selected collection's holders and
    /// opens it. Without enough energy, the shortage box leads to the energy purchase.
    /// </summary>
    private void OnBtnRobClicked(object sender, object context)
    {
        if (mfCooldownTicks > float.Epsilon)
        {
            NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
            string manyClick = langMgr.GetValue("OperatorTooFast");
            NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
            commonUI.showMessageBox(manyClick, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);
            return;
        }

        // The cooldown starts before the selection check, so a click with nothing selected still
        // blocks clicks for two seconds.
        mfCooldownTicks = 2.0f;

        if (m_LastSelCollection != null)
        {
            // Example: with 5 PvP energy and a battle cost of 5 the holders dialog opens; with 4
            // the shortage box appears.
            if(m_CurrentPlayer.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP) >= m_CurrentPlayer.CostSettings.battle_cost_energy_pvp)
            {
                if (m_HoldersController == null)
                {
                    // Built once from the prefab under m_SpawnRoot at local z -11 with identity
                    // rotation and unit scale; OnCreated runs before the first request.
                    GameObject go = Utility.Instantiate(m_HoldersPrefab) as GameObject;
                    go.name = m_HoldersPrefab.name;
                    go.transform.parent = m_SpawnRoot;
                    go.transform.localPosition = new Vector3(0, 0, -11.0f);
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    m_HoldersController = go.GetComponent<TreasureHoldersFrameController>();
                    m_HoldersController.OnCreated();
                }

                m_HoldersController.RequestCollection(m_LastSelCollection.m_CollectionId);
                m_HoldersController.openDialog(0);
            }
            else
            {
                NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                string content = langMgr.GetValue("NotEnoughPVPEnergyForChallenge");
                NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                commonUI.showMessageBox(content, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnNotEnoughPvPEnergy);
            }
        }
    }
    
    private void m_BtnRobWhileDisable(object sender, object context)
    {
        m_SoundCtr.PlaySe("se_unable", false);
    }

    /// <summary>
    /// Runs when the shortage box closes, whatever the result, and goes straight to the energy
    /// purchase.
    /// </summary>
    private void OnNotEnoughPvPEnergy(int result, object context)
    {
        OnBtnAddPvpEnergyClicked(null, null);
    }

    /// <summary>
    /// Runs once at creation. It wires the button and trap-view events, caches the player and both
    /// proxies, and hands the proxies and owner object to the trap view. The trap label reads
    /// whatever inventory the proxy holds at this point.
    /// </summary>
    protected override void OnDlgCreate()
    {
        base.OnDlgCreate();
        m_SpawnRoot = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("DailyChallenge")).transform;

        m_BtnAddPvPEnergy.eventOnClick += OnBtnAddPvpEnergyClicked;
        m_BtnDraw.eventOnClick += OnBtnDrawClicked;
        m_BtnDraw.eventOnClickWhileDisabled += m_BtnDrawWhileDisable;
        m_BtnSetTrap.eventOnClick += OnBtnSetTrapClicked;
        m_BtnSetTrap.eventOnClickWhileDisabled += OnBtnSetTrapClickedWhileDisable;
        m_BtnRob.eventOnClick += OnBtnRobClicked;
        m_BtnRob.eventOnClickWhileDisabled += m_BtnRobWhileDisable;
        m_TrapSetView.eventOnSetTrap += OnSetTrap;

        m_CurrentPlayer = NvPlayerManager.getInstance().CurrentPlayer;
        m_CollectionProxy = m_CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Collection) as CollectionProxy;
        m_InventoryProxy = m_CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
        m_TrapSetView.m_InventoryProxy = m_InventoryProxy;
        m_TrapSetView.m_CollectionProxy = m_CollectionProxy;
        m_TrapSetView.Owner = gameObject;

        ApplyCurTrapNum();
    }

    /// <summary>
    /// Runs each time the page initialises. It resets the slot visuals and hides the trap view and
    /// gift result, then registers listeners. It either requests list 0, which builds the series
    /// sets, or reactivates the first set when series were already loaded.
    /// </summary>
    protected override void OnDlgInit()
    {
        base.OnDlgInit();

        foreach (TreasureSlot slot in m_slots)
        {
            slot.m_ImgHighlightenBar.setVisible(false);
            slot.m_ImgTreasureIcon.setVisible(false);
            slot.m_LblTrapCount.setVisible(true);
            slot.m_LblTreasureCount.setVisible(false);
        }

        m_TrapSetView.setVisible(false);
        m_GiftResult.setVisible(false);

        // Both the trap view and this page listen for SET_TRAP and material inventory replies;
        // OnDlgClose and OnDestroy undo every registration made here.
        m_CollectionProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST, this);
        m_CollectionProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, m_TrapSetView);
        m_CollectionProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, this);
        m_CollectionProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COMP_REWARD, this);
        m_InventoryProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, m_TrapSetView);
        m_InventoryProxy.RegisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);

        // Setting -1 makes the next UpdateEnergy redraw the label, because no energy value equals
        // it.
        m_CurrentPVPEnergy = -1;
        
        // m_RequestedSeries survives closing, so only the first initialisation requests list 0.
        if (m_RequestedSeries.Count == 0)
        {
            m_CollectionProxy.RequestCollectionList(0);
            Lock();
        }
        else
        {
            // let first one to active
            TreasureSet.Active(0, true);
        }

        NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
        // The button handlers use m_SoundCtr, so they rely on this initialisation having run.
        m_SoundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
        if (langMgr)
        {
            string combatPVPEnergyCost = langMgr.GetValue("HintPVPEnergyForCollectionCombat");
            // The localised hint is a format string that receives the PvP energy cost of one
            // battle.
            m_LblHintCombatPvpEnergy.text = string.Format(combatPVPEnergyCost, m_CurrentPlayer.CostSettings.battle_cost_energy_pvp);
        }
    }

    /// <summary>
    /// Removes the registrations from OnDlgInit but keeps the proxies, so a later OnDlgInit can
    /// register again.
    /// </summary>
    protected override void OnDlgClose()
    {
        base.OnDlgClose();

        if (m_CollectionProxy != null)
        {
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST, this);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, m_TrapSetView);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, this);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COMP_REWARD, this);
        }


        if (m_InventoryProxy != null)
        {
            m_InventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
            m_InventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, m_TrapSetView);
        }
    }

    /// <summary>
    /// Removes the same listeners as OnDlgClose, then clears the proxy references so no further
    /// unregistration is attempted.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_CollectionProxy != null)
        {
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST, this);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, m_TrapSetView);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP, this);
            m_CollectionProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_COMP_REWARD, this);
            m_CollectionProxy = null;
        }

        if (m_InventoryProxy != null)
        {
            m_InventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, this);
            m_InventoryProxy.UnregisterPlayerDataListener((uint)NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY, m_TrapSetView);
            m_InventoryProxy = null;
        }
    }

    /// <summary>
    /// A slot click plays the choose sound and then selects the clicked slot.
    /// </summary>
    void OnTreasureSlotClick(GameObject sender)
    {
        m_SoundCtr.PlaySe("se_choose", false);
        OnTreasureSlotRefresh(sender);
    }

    /// <summary>
    /// Highlights the slot whose hit box is the sender's collider and clears every other highlight.
    /// The matched slot's collection becomes m_LastSelCollection. The set-trap button is enabled
    /// only if that collection has items; a slot with no collection is still selected but leaves
    /// the button as it was.
    /// </summary>
    void OnTreasureSlotRefresh(GameObject sender)
    {
        foreach (TreasureSlot ts in m_slots)
        {
            if (sender.collider != ts.m_HitBox)
            {
                ts.m_ImgHighlightenBar.setVisible(false);
                continue;
            }

            ts.m_ImgHighlightenBar.setVisible(true);
            m_LastSelCollection = ts.m_Collection;
            if (ts.m_Collection != null)
            {
                if (ts.m_Collection.Amount > 0)
                {
                    m_BtnSetTrap.setEnable(true);
                }
                else
                {
                    m_BtnSetTrap.setEnable(false);
                }
            }
        }
    }

    /// <summary>
    /// Started by name with one argument. It polls at the end of each frame until NvPlayerManager
    /// exposes a charge controller, then opens the PvP energy purchase for flag 0 or the trap
    /// purchase for flag 1.
    /// </summary>
    private IEnumerator ASyncBuy(int flag)
    {
        while (m_ChargeSceneCtrl == null)
        {
            yield return new WaitForEndOfFrame();
            m_ChargeSceneCtrl = NvPlayerManager.getInstance().ChargeController;
        }
        if (flag == 0)
        {
            m_ChargeSceneCtrl.ShowBuy(BuyEnergyController.E_BUYTYPE.TYPE_PVP, new ChargeSceneModel.ReqFinishCb(UpdateEnergy));
        }

        if (flag == 1)
        {
            m_ChargeSceneCtrl.ShowBuyTrap(OnBuyTrapSuccess);
        }
    }

    /// <summary>
    /// Last PvP energy value drawn; comparing against it lets UpdateEnergy skip unchanged frames.
    /// </summary>
    private int m_CurrentPVPEnergy = -1;

    /// <summary>
    /// Called every LateUpdate and after an energy purchase. It rewrites the label only when the
    /// value changed, so 7 energy with a maximum of 10 gives "7/10".
    /// </summary>
    private void UpdateEnergy()
    {
        int currentPVPEnergy = m_CurrentPlayer.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP);
        if (m_CurrentPVPEnergy != currentPVPEnergy)
        {
            m_CurrentPVPEnergy = currentPVPEnergy;
            m_LblPvpEnergy.text = m_CurrentPlayer.GetCurrentEnergy(E_ENERGY_TYPE.E_PVP).ToString() + "/" + m_CurrentPlayer.CostSettings.max_energy_pvp;
        }
    }

    /// <summary>
    /// Fills the slots from a series and sets the gift name, description and icon. With
    /// usePreviousNum it shows PrevAmount, so a first load can later animate down to current
    /// counts. Otherwise a drop is shown as a count-down and its slot index goes into changed for
    /// the rob effect. suppress skips reselecting the first slot and playing the effect.
    /// </summary>
    void Refresh(CollectionSeries series, bool usePreviousNum = false, TreasureRobEffect eft = null, bool suppress = false)
    {
        int k = 0;
        // Starts true and turns false on any empty slot; true enables the draw button because
        // every filled slot has items.
        bool prizeEmpty = true;
        List<int> changed = new List<int>();

        Utility.DebugLogWarning("===> Refresh <===");
        
        foreach (var kv in series.m_Collections)
        {
            // k counts slots in iteration order, so k - 1 below is the current slot's index.
            TreasureSlot slot = m_slots[k++];
            slot.m_Collection = kv.Value;
            slot.m_ImgTreasureIcon.setVisible(true);			    			
            slot.m_LblTrapCount.text = kv.Value.m_TrapAmount.ToString();

            Utility.DebugLogWarning("col_id : " + kv.Value.m_CollectionId + " | num : " + kv.Value.Amount);

            // Example without usePreviousNum: PrevAmount 3 and Amount 1 give delta -2. The count
            // starts at 3, counts down by 2, and the slot index joins changed. Going from 3 to 4
            // simply shows 4.
            if (kv.Value.Amount > 0 || (usePreviousNum && kv.Value.PrevAmount > 0))
            {
                slot.m_LblTreasureCount.setVisible(true);
                slot.m_ImgTreasureIcon.spriteName = kv.Value.m_IconName;

                if (usePreviousNum)
                {
                    slot.m_LblTreasureCount.SetNum(kv.Value.PrevAmount);
                }
                else
                {
                    if (kv.Value.PrevAmount > 0)
                    {
                        slot.m_LblTreasureCount.SetNum(kv.Value.PrevAmount);
                        int delta = kv.Value.Amount - kv.Value.PrevAmount;

                        if (delta < 0)
                        {
                            // 现在没有了
                            if (kv.Value.Amount == 0)
                            {
                                slot.m_LblTreasureCount.setVisible(false);
                                slot.m_ImgTreasureIcon.spriteName = "wenhao1";
                                prizeEmpty = false;
                                slot.m_ImgTreasureIcon.transform.localScale = new Vector3(42, 66, 1);
                                // PrevAmount is synced before continue so the same drop isn't
                                // shown again; the continue also keeps the 42x66 scale instead of
                                // the 64x64 one.
                                kv.Value.PrevAmount = kv.Value.Amount;
                                continue;
                            }

                            slot.m_LblTreasureCount.AddNum(delta);
                            changed.Add(k - 1);
                        }
                        else
                        {
                            slot.m_LblTreasureCount.SetNum(kv.Value.Amount);
                        }
                        kv.Value.PrevAmount = kv.Value.Amount;
                    }
                    else
                    {
                        slot.m_LblTreasureCount.SetNum(kv.Value.Amount);
                        kv.Value.PrevAmount = kv.Value.Amount;
                    }
                }
                // Slots with items use a 64x64 icon; the "wenhao1" sprite uses 42x66.
                slot.m_ImgTreasureIcon.transform.localScale = new Vector3(64, 64, 1);
            }
            else
            {
                // No items now, and none to show from before: shows the "wenhao1" sprite, hides
                // the count and resets PrevAmount to 0.
                slot.m_ImgTreasureIcon.spriteName = "wenhao1";
                slot.m_LblTrapCount.setVisible(true);
                slot.m_LblTreasureCount.setVisible(false);
                prizeEmpty = false;
                slot.m_Collection.PrevAmount = 0;
                slot.m_ImgTreasureIcon.transform.localScale = new Vector3(42, 66, 1);
            }
        }
        
        // set info for first card
        if (!suppress)
        {
            // Reselecting the first slot brings the set-trap button in line with that slot's
            // collection.
            OnTreasureSlotRefresh(m_slots[0].m_HitBox.gameObject);
        }

        m_LblTreasureName.text = series.m_GiftName;
        m_LblTreasureDesc.text = series.m_SeriesDesc;
        m_ImgTreasureIcon.spriteName = series.m_GiftIconName;
        m_BtnDraw.setEnable(prizeEmpty);

        if (eft != null && !suppress)
            eft.Play(changed.ToArray());
    }

    /// <summary>
    /// A TreasureSet became active. An already loaded series refreshes from cached data; otherwise
    /// its list is requested and the page locks until the reply arrives.
    /// </summary>
    void OnSeriesActive(object sender, EventArgs e)
    {
        TreasureSet set = sender as TreasureSet;
        CollectionSeries series = (set as TreasureSet).m_Series;

        if (m_RequestedSeries.Contains(series.m_SeriesId))
        {
            Refresh(series);
        }
        else
        {
            m_CollectionProxy.RequestCollectionList(series.m_SeriesId);
            Lock();
        }
    }

    /// <summary>
    /// An animation is needed when any collection now has fewer items than its nonzero previous
    /// count. In that case ArrowScene is added, the series is kept in m_bakup and the baffle blocks
    /// input. OnSceneLoaded then runs the chain and calls Refresh at its end.
    /// </summary>
    private void CheckAndStartAnim(CollectionSeries series) {
        bool needAnim = false;

        // check if need animation
        foreach (var kv in series.m_Collections)
        {
            if (kv.Value.PrevAmount > kv.Value.Amount && kv.Value.PrevAmount != 0) {
                needAnim = true;
                break;
            }
        }

        if (needAnim)
        {
            SceneManager scnMgr = Singlton.getInstance("SceneManager") as SceneManager;
            scnMgr.AddScene("ArrowScene", OnSceneLoaded, false);
            m_bakup = series;
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(true);
        }
        else {
            Refresh(series);
        }
    }
    
    /// <summary>
    /// Series held from CheckAndStartAnim until Scene_TreasureRob finishes loading.
    /// </summary>
    CollectionSeries m_bakup;

    /// <summary>
    /// ArrowScene loads first: it plays a sound, and when its AutoDestroyAfterAnim finishes it adds
    /// Scene_TreasureRob. When that scene loads, its TreasureRobEffect is passed to Refresh, which
    /// plays it on the slots whose counts fell, and the baffle is lifted.
    /// </summary>
    void OnSceneLoaded(string sceneName)
    {
        if (sceneName == "Scene_TreasureRob")
        {
            TreasureRobEffect eft = GameObject.FindObjectOfType(typeof(TreasureRobEffect)) as TreasureRobEffect;            
            Refresh(m_bakup, false, eft);
            (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(false);
        }
        else if (sceneName == "ArrowScene")
        {
            (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySeAndFadeBgm("se_magic02");
            AutoDestroyAfterAnim effect = GameObject.FindObjectOfType(typeof(AutoDestroyAfterAnim)) as AutoDestroyAfterAnim;
            effect.mOnFinsih += () =>
            {
                SceneManager scnMgr = (Singlton.getInstance("SceneManager") as SceneManager);
                scnMgr.AddScene("Scene_TreasureRob", OnSceneLoaded, false);
            };
        }
    }

    /// <summary>
    /// Applies a received collection list. Id 0 is the full series list: one TreasureSet per series
    /// goes under the grid, and the first series is marked loaded, shown with previous counts and
    /// checked for animation. A positive id refreshes that series; on its first load the series is
    /// recorded and checked for animation.
    /// </summary>
    private void UpdateCollectionList(int series_id, bool suppress = false)
    {
        if (series_id == 0)
        {
            if (m_TreasureSetPrefab == null)
            {
                return;
            }

            CollectionSeries[] srs_arr = m_CollectionProxy.AllSeries;
            // Only the first series counts as loaded after the id-0 reply; the others are
            // requested when their set activates.
            m_RequestedSeries.Add(srs_arr[0].m_SeriesId);

            bool activeFirst = true;

            if (srs_arr != null)
            {
                foreach (CollectionSeries series in srs_arr)
                {
                    GameObject go = Utility.Instantiate(m_TreasureSetPrefab) as GameObject;
                    if (go != null)
                    {
                        UIPanel p = go.GetComponent<UIPanel>();
                        // Any UIPanel on the new instance is destroyed before it is parented under
                        // the grid.
                        if (p != null) UnityEngine.Object.Destroy(p);

                        go.name = m_TreasureSetPrefab.name;
                        go.transform.parent = m_Grid.transform;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localRotation = Quaternion.identity;

                        // Each set is scaled by Utility's screen ratio instead of unit scale.
                        go.transform.localScale = Utility.GetScreenRatio();

                        TreasureSet ts = go.GetComponent<TreasureSet>();

                        if (ts != null)
                        {
                            if (activeFirst)
                            {
                                activeFirst = false;
                                // Called once, before the first set hooks its active event and
                                // receives its series.
                                TreasureSet.Active(0, true);
                            }
                                                        
                            ts.eventOnActive += OnSeriesActive;
                            ts.Set(series);
                        }
                        else {
                            // An instance without a TreasureSet component is discarded.
                            GameObject.Destroy(go);
                        }

                    }
                }
                m_Grid.Reposition();
                // Shows previous counts first; CheckAndStartAnim then either refreshes with
                // current amounts or plays the animation before doing so.
                Refresh(srs_arr[0], true, null, suppress);
                CheckAndStartAnim(srs_arr[0]);
            }
        }
        else if (series_id > 0)
        {
            CollectionSeries series = m_CollectionProxy.GetSeries(series_id);
            TreasureSet.UpdateSeries(series);
            if (series != null)
            {
                // The first load of a series shows previous counts, which CheckAndStartAnim below
                // brings to current values.
                Refresh(series, !m_RequestedSeries.Contains(series_id), null, suppress);
            }
            else {
                Utility.DebugLogWarning("########################### Can't be here!");
            }
            if (!m_RequestedSeries.Contains(series_id))
            {
                m_RequestedSeries.Add(series_id);
                CheckAndStartAnim(series);
            }
        }
    }

    /// <summary>
    /// Handles replies by message id, then unlocks to balance the Lock made when each request was
    /// sent. Replies whose isSuccess is false skip the switch but still unlock.
    /// </summary>
    public void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj)
    {
        MsgBase msgResult = msgObj as MsgBase;
        bool unlock = true;

        if (msgResult.isSuccess)
        {
            switch ((NetworkUtils.ENetworkCmd)msgId)
            {
            case NetworkUtils.ENetworkCmd.eNC_MSG_GET_COLLECTION_LIST:
                {
                    // userObj carries the requested series id, with 0 meaning the full list.
                    int id = (int)userObj;
                    // A reply caused by the set-trap button. SetIcon's code decides the outcome: 0
                    // opens the trap view, -3 offers to buy traps, and -2 reports no treasure
                    // left. The slots are then refreshed without reselecting the first one.
                    if (m_RefreshTreasureBeforeSetTrap)
                    {
                        m_RefreshTreasureBeforeSetTrap = false;
                        int error = m_TrapSetView.SetIcon();
                        if (error == 0)
                        {
                            // OK
                            m_TrapSetView.setVisible(true);                            
                        }
                        else if (error == -3)
                        {
                            // No Trap
                            NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                            string title = langMgr.GetValue("NotEnoughTrap");
                            NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                            commonUI.showMessageBox(title, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayCancel, OnBuyTrapEndModal);
                        }
                        else if (error == -2)
                        {
                            // No full colleciton
                            NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                            string title = langMgr.GetValue("NoTreasureRemain");
                            NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                            commonUI.showMessageBox(title, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly);

                        }
                        UpdateCollectionList(id, true);
                    }
                    else {
                        UpdateCollectionList(id);
                    }

                    // Until the first inventory reply arrives, each list reply also asks for the
                    // inventory.
                    if (m_GrabTrapInventory)
                        m_InventoryProxy.RequestOverlappableItemInventory();
                }
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_GET_COMP_REWARD:
                {
                    // Drawing the reward uses one item from every slot, and any slot left at zero
                    // turns the draw button off. Example: amounts 2,1,3,1,1 become 1,0,2,0,0, so
                    // two slots show "wenhao1" and the button is disabled.
                    bool prizeEmpty = true;
                    foreach (TreasureSlot slot in m_slots)
                    {
                        slot.m_Collection.Amount--;

                        // PrevAmount follows Amount so the next Refresh finds no drop and plays no
                        // rob animation.
                        slot.m_Collection.PrevAmount = slot.m_Collection.Amount; 

                        if (slot.m_Collection.Amount <= 0)
                        {
                            slot.m_ImgTreasureIcon.spriteName = "wenhao1";
                            slot.m_ImgTreasureIcon.transform.localScale = new Vector3(42, 66, 1);
                            slot.m_LblTreasureCount.setVisible(false);
                            prizeEmpty = false;
                        }
                        else
                        {
                            slot.m_LblTreasureCount.AddNum(-1);
                        }
                    }
                    if (prizeEmpty == false)
                    {
                        m_BtnDraw.setEnable(false);
                    }

                    CollectionSeries series = m_CollectionProxy.GetSeries((int)userObj);
                    if (series != null)
                    {
                        NvLocalizationManager langMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
                        string title = langMgr.GetValue("CongratulationCompSeries");
                        title = title.Replace("%1", series.m_SeriesName);
                        title = title.Replace("%2", series.m_GiftName);
                        NvCommonUIManager commonUI = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
                        // The series is passed as context so OnRewardEndModal can play the gift
                        // result for it.
                        commonUI.showMessageBox(title, string.Empty, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, OnRewardEndModal, true, true, series);
                    }
                }
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_USER_MATERIAL_INVENTORY:
                // Marks inventory as known, which switches the set-trap button to its
                // series-reload path.
                m_GrabTrapInventory = false;
                ApplyCurTrapNum();
                break;
            case NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP:
                // Only the selected slot's trap count is redrawn, from its collection's
                // m_TrapAmount.
                if (m_LastSelCollection != null)
                {
                    foreach (TreasureSlot slot in m_slots)
                    {
                        if (slot.m_Collection == m_LastSelCollection)
                        {
                            slot.m_LblTrapCount.text = m_LastSelCollection.m_TrapAmount.ToString();
                            break;
                        }
                    }
                }

                break;
            }
        }

        if (unlock) Unlock();
    }

    /// <summary>
    /// When the congratulation box closes, plays the gift result for the series passed as context.
    /// </summary>
    void OnRewardEndModal(int result, object userContext)
    {
        CollectionSeries series = userContext as CollectionSeries;
        if (series != null)
        {
            m_GiftResult.Play(series);
        }
    }

    /// <summary>
    /// Any failed request unlocks the page; a failed trap placement also hides the set-trap button.
    /// </summary>
    public void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj)
    {
        if (msgId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_SET_TRAP)
        {
            m_BtnSetTrap.setVisible(false);
        }
        Unlock();
    }

    void LateUpdate()
    {
        // Checked every frame; the label changes only when the value differs from the last one
        // drawn.
        UpdateEnergy();
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the cooldown runs regardless of time scale; the first call
    /// only records a start time. Example: calls at 10.0 s and 10.5 s reduce a 2.0 s cooldown to
    /// 1.5 s.
    /// </summary>
    protected override void lazyUpdateImpl()
    {
        if (mfRealtime < float.Epsilon)
        {
            mfRealtime = Time.realtimeSinceStartup;
        }
        else
        {
            float time = Time.realtimeSinceStartup;
            mfDeltatime = time - mfRealtime;
            mfRealtime = time;
        }
        if (mfCooldownTicks > float.Epsilon)
        {
            mfCooldownTicks -= mfDeltatime;
        }
        
    }
}
