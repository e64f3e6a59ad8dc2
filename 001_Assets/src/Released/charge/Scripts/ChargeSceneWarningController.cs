/*
 * Shows a localized message for a server error code in a panel run by the base state machine, and
 * closes that panel on demand.
 */
using UnityEngine;
using com.ixdalor.io;
using Logger = com.ixdalor.debug.Logger;

public class ChargeSceneWarningController : ChargeSceneBaseController
{
    public UILabel m_WarningLbl;

    /// <summary>
    /// Codes other than these three leave the label's previous text in place.
    /// </summary>
    public void SetWarningType(MSG_ERR_CODE err)
    {
        switch (err)
        {
            case MSG_ERR_CODE.E_ERR_MAX_EXCEED:
                {
                    m_WarningLbl.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Max_Exceed");
                    break;
                }

            case MSG_ERR_CODE.E_ERR_NO_NEED_CD:
                {
                    m_WarningLbl.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("No_Need_CD");
                    break;
                }

            case MSG_ERR_CODE.E_ERR_HARVEST_FULL:
                {
                    m_WarningLbl.text = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("Harvest_Full");
                    break;
                }
        }
    }

    /// <summary>
    /// Closes the collider opened by ShowWarning and starts the exit animation; the base class
    /// hides the panel at STAT_END.
    /// </summary>
    public void OnCloseWarning()
    {
        (Singlton.getInstance("NvSoundController") as NvSoundController).PlaySe("se_click", false);

        m_SceneController.CloseCollider();

        SetStatus(E_BASIC_STAT.STAT_OUT);
    }
}
