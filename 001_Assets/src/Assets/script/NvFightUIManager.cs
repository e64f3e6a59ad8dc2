/*
 * UI manager for the fight screen: initNGUIFightDialog creates a UIDialog object carrying an
 * NvFightDialog and parents it to the inherited NGUI 2D dialog camera transform.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections.Generic;
using System;


public class NvFightUIManager : NvCommonUIManager
{
    private NvFightDialog mFightDialog;

    #region Init

    // 创建NGUIDialog
    private void initNGUIFightDialog()
    {
        GameObject nguiDialogObject = new GameObject("UIDialog");
        mFightDialog = nguiDialogObject.AddComponent<NvFightDialog>();
        mFightDialog.transform.parent = mNGUI2DDialogCameraTr;
        // Local transform is reset after parenting so the dialog sits at the camera transform's
        // origin with unit scale.
        nguiDialogObject.transform.localPosition = Vector3.zero;
        nguiDialogObject.transform.localRotation = Quaternion.identity;
        nguiDialogObject.transform.localScale = Vector3.one;
    }

    #endregion

    #region Public Func

    public void setFightDialog(string dialogName,List<GameObject> items)
    {
    }

    #endregion
}
