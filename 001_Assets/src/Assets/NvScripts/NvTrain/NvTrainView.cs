/*
 * Connects the train controller and model on the same GameObject to the rank-up dialogs.
 * initialize must run first, since it finds the controller and, only when one exists, the model.
 * OpenTrainUI takes the controller's dialog and fills it with the model's rank-up list. Later
 * rank-up messages refresh that dialog only after it has been opened.
 */
using UnityEngine;
using System.Collections.Generic;
using Master;


public class NvTrainView : MonoBehaviour {

    /// <summary> 所属するmodel </summary>
    private NvTrainModel m_TrainModel;
    /// <summary> 所属するnvcontroller </summary>
    private NvTrainController m_TrainController;

    //所有窗口
    public NvUIDialogManager m_DialogMgr;

    // 觉醒窗口
    public NvUITrainDlg m_TrainDlg = null;

    public NvUITrainAutoShowDlg m_TrainAutoDlg = null;

    /// <summary>
    /// UI界面读取完成标识
    /// </summary>
    private bool m_IsLoadUISceneOver;

   
    // UI窗口中涉及自动加载到场景的AddLevel名
    private List<string> m_levelAdded = new List<string>();

	// Use this for initialization
    public void initialize()
    {
        m_TrainController = gameObject.GetComponent<NvTrainController>();
        if (m_TrainController != null)
        {
            // The argument is ignored here. Without this call m_TrainModel stays null, and
            // OpenTrainUI would throw.
            internal_initialize(m_TrainController);
        }
    }


	public void internal_initialize(object userObj)
    {
        m_TrainModel = gameObject.GetComponent<NvTrainModel>();
    }

    
    // 觉醒 窗口初始化
    public void InitUIForTrain()
    {

        OpenTrainUI();
    }

    //打开觉醒界面
    public void OpenTrainUI()
    {
        m_TrainDlg = m_TrainController.m_TrainDlg;

         m_TrainDlg.SetCurRankUpMsg((m_TrainModel.GetMsgRankUpDungenonList()));
    }


    //打开自动觉醒展示界面
    public void OpenTrainAutoRankUUI(NvUITrainAutoShowDlg.m_delegateOnCloseAnimOver callback)
    {
        m_TrainAutoDlg = m_TrainController.m_TrainAutoDlg;
		
        m_TrainAutoDlg.OpenAutoShowDlg();
		
        // The callback is attached after the dialog opens.
        m_TrainAutoDlg.SetCloseAnimOver(callback);
    }

    /// <summary> 觉醒数据的处理 </summary>
    public void OnReceiveRankUp(MsgRankUpDungenonList msg)
    {
        // m_TrainDlg is null until OpenTrainUI runs, so messages that arrive earlier are dropped.
        if (m_TrainDlg != null)
        {           
            m_TrainDlg.SetCurRankUpMsg(msg);
            m_TrainDlg.ApplyShow();
        }
    }

    /// <summary> 觉醒成功后请求，在场景添加当前，刷新觉醒按钮 </summary>
    public void OnReceiveRankUpAction(MsgRankUpDungenonList msg)
    {
        SceneManager scene = Singlton.getInstance("SceneManager") as SceneManager;
        // The scene is added even when no dialog is open.
        scene.AddScene("TrainingComp", null, false);
        if (m_TrainDlg != null)
        {
            m_TrainDlg.SetCurRankUpMsg(msg);
            m_TrainDlg.ApplyShow();
        }
    }

}
