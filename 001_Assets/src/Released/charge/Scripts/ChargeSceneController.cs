/*
 * Owns each charge-scene panel, a shared BoxCollider and the model, and opens panels when asked.
 * Each Show method plays a sound, enables the collider with the loading indicator, configures the
 * panel and sets its status; panels close the collider again when they leave. On Android and
 * iPhone, CanInput stays false until the balance scene loads and its controller reports
 * mbGetBalance, and panels entering STAT_INIT wait on it. On other platforms, CanInput is true
 * from Start.
 */
using UnityEngine;
using com.ixdalor.io;

public class ChargeSceneController : MonoBehaviour
{
    public AndroidBuyNCoinController m_AndroidBuyCtrl;
    public AndroidNCoinNotEnoughController m_NCoinNotEnoughCtrl;
    public BuyEnergyController m_BuyEnergyCtrl;
    public BuyHarvestController m_BuyHarvestCtrl;
    public ExtendSlotController m_ExtendCtrl;
    public ChargeSceneWarningController m_WarningCtrl;
    public BuyTrapController m_BuyTrapCtrl;

    public NvSoundController m_SndCtrl;

    public BoxCollider m_Collider;
    public IxdalorBalanceController m_IxdalorBalanceCtrl;

    public ChargeSceneModel m_Model;

    bool m_CanInput = false;

    // Use this for initialization
    void Start()
    {
        // Starts with the collider and loading indicator off until a panel opens.
        CloseCollider();

        m_SndCtrl = Singlton.getInstance("NvSoundController") as NvSoundController;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            (Singlton.getInstance("SceneManager") as SceneManager).AddScene("IxdalorBalanceScene", OnSceneLoaded, true);
        }
        else
        {
            m_CanInput = true;
        }
    }

    public bool CanInput
    {
        get
        {
            return m_CanInput;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_CanInput && m_IxdalorBalanceCtrl != null)
        {
            // m_IxdalorBalanceCtrl is set only by OnSceneLoaded, so nothing changes here before
            // the balance scene has loaded.
            if (IxdalorBalanceController.mbGetBalance)
            {
                m_CanInput = true;
            }
        }
    }

    public void BuyNCoin()
    {
        m_SndCtrl.PlaySe("se_enter", false);
        OpenCollider();
        m_AndroidBuyCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    public void InsuffientNCoin()
    {
        m_SndCtrl.PlaySe("se_click", false);
        OpenCollider();
        // Goes straight to STAT_IN, skipping the STAT_INIT wait and any request.
        m_NCoinNotEnoughCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_IN);
    }

    public void ShowBuy(BuyEnergyController.E_BUYTYPE type, ChargeSceneModel.ReqFinishCb customCb = null)
    {
        m_SndCtrl.PlaySe("se_enter", false);
        OpenCollider();
        m_BuyEnergyCtrl.m_CustomCb = customCb;
        m_BuyEnergyCtrl.SetType(type);
        Utility.DebugLog(" XXXX===> STAT INIT", null, false);
        m_BuyEnergyCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    public void ShowHarvestCoolDown(BuildingData bldg, int time, string consName)
    {
        OpenCollider();
        m_BuyHarvestCtrl.SetBldgData(bldg, time, consName);
        m_BuyHarvestCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    public void ShowExtend(ExtendSlotController.E_EXTEND_TYPE type)
    {
        m_ExtendCtrl.SetExtendType(type);
        OpenCollider();
        m_ExtendCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    public void ShowWarning(MSG_ERR_CODE code)
    {
        m_SndCtrl.PlaySe("se_click", false);
        OpenCollider();
        m_WarningCtrl.SetWarningType(code);
        m_WarningCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_IN);
    }

    public void ShowBuyTrap(ChargeSceneModel.ReqTrapFinishCb customCb = null)
    {
        m_SndCtrl.PlaySe("se_click", false);
        OpenCollider();
        // Callback and type must be set before STAT_INIT, because the panel's Update reads
        // m_BuyType when it sends its preview request in that state.
        m_BuyTrapCtrl.m_CustomCB = customCb;
        m_BuyTrapCtrl.m_BuyType = BuyTrapController.E_BUY_TYPE.TRAP;
        // Fixed item id for the preview request; ShowBuyMed passes its own.
        m_BuyTrapCtrl.ItemId = 201001;
        m_BuyTrapCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    public void ShowBuyMed(ChargeSceneModel.ReqTrapFinishCb customCb = null)
    {
        m_SndCtrl.PlaySe("se_click", false);
        OpenCollider();
        m_BuyTrapCtrl.m_CustomCB = customCb;
        m_BuyTrapCtrl.m_BuyType = BuyTrapController.E_BUY_TYPE.MED;
        m_BuyTrapCtrl.ItemId = 200302;
        m_BuyTrapCtrl.SetStatus(ChargeSceneBaseController.E_BASIC_STAT.STAT_INIT);
    }

    void OnSceneLoaded(string name)
    {
        if (name == "IxdalorBalanceScene")
        {
            m_IxdalorBalanceCtrl = FindObjectOfType(typeof(IxdalorBalanceController)) as IxdalorBalanceController;
            // The balance dialog is closed right after loading; Update then waits for
            // mbGetBalance.
            m_IxdalorBalanceCtrl.CloseBalanceDialog();
        }

    }

    /// <summary>
    /// Paired with CloseCollider, which panels call on close, cancel or failure.
    /// </summary>
    public void OpenCollider()
    {
        m_Collider.enabled = true;

        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
    }

    public void CloseCollider()
    {
        m_Collider.enabled = false;

        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(false, false);
    }

    void OnDestroy()
    {
        // Closes the balance dialog when this controller is destroyed, if the balance scene was
        // found.
        if (m_IxdalorBalanceCtrl != null)
        {
            Utility.DebugLog("XXXXXXXXXXXXXXX Ixdalor Destroyed", null, false);
            m_IxdalorBalanceCtrl.CloseBalanceDialog();
        }
    }
}
