/*
 * One ranking row: portrait, school cover, name coloured by rank, level, maturity and position
 * number, with gold, silver or copper side sprites for the top three. Clicking it opens the rival
 * scene for that player. A coroutine waits for the rival dialog, then hides the TreasureHuntTab
 * and hooks the dialog's events. The begin-close event shows the tab again, and the end event
 * clears mIsShowingDetail, which blocks repeat clicks while the dialog is open.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NvRankCharaItemView : MonoBehaviour
{
    public UISprite FriendHeadImage;
    public UISprite FriendHeadCover;
    public NvUILabel LvLable;
    public NvUILabel NameLable;
    public NvUILabel RankLable;
    public NvNumber RankingNum;
    public UISprite Side1;
    public UISprite Side2;

    ReputeInfo mInfo;
    bool mIsShowingDetail = false;
    /// <summary>
    /// Looked up once in Awake; the rival-dialog handlers hide and restore it.
    /// </summary>
    private TreasureHuntTab m_TreasureHuntab;

    private void Awake()
    {
        m_TreasureHuntab = FindObjectOfType(typeof(TreasureHuntTab)) as TreasureHuntTab;
    }

	public void UpdateItem(ReputeInfo info,int index)
    {
        // If any widget is unassigned, the row's visuals are left as they are, but mInfo is
        // cleared so a click does nothing.
        if (FriendHeadImage == null || FriendHeadCover == null || LvLable == null
            || NameLable == null || RankLable == null || RankingNum == null
            || Side1 == null || Side2 == null)
        {
            mInfo = null;
            return;
        } 

        // A negative index hides the whole row and clears mInfo, so a click on it does nothing.
        if(index < 0)
        {
            gameObject.SetActiveRecursively(false);
            mInfo = null;
            return;
        }

        mInfo = info;
        if (gameObject.active == false)
            gameObject.SetActiveRecursively(true);
        FriendHeadImage.spriteName = mInfo.portraitName;
        FriendHeadCover.spriteName = Utility.School2SpriteName(mInfo.school);

        NameLable.text = Utility.RankBattleColorCode(info.chara_rank) + mInfo.nickname;
        LvLable.text = "LV: " + mInfo.lv.ToString();

        RankLable.text = ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue("MaturityNoComma") + ":" + mInfo.maturity.ToString();
        // index is zero-based, so the first row shows 1.
        RankingNum.setNumber(index + 1);

        // Rows 0 to 2 get gold, silver and copper sides, re-enabled in case an earlier update
        // disabled them. Every other row hides both sides.
        switch(index)
        {
            case 0:
                if (Side1.enabled == false)
                    Side1.enabled = true;
                Side1.spriteName = "gold";
                if (Side2.enabled == false)
                    Side2.enabled = true;
                Side2.spriteName = "gold";
                break;
            case 1:
                if (Side1.enabled == false)
                    Side1.enabled = true;
                Side1.spriteName = "silver";
                if (Side2.enabled == false)
                    Side2.enabled = true;
                Side2.spriteName = "silver";
                break;
            case 2:
                if (Side1.enabled == false)
                    Side1.enabled = true;
                Side1.spriteName = "copper";
                if (Side2.enabled == false)
                    Side2.enabled = true;
                Side2.spriteName = "copper";
                break;
            default:
                Side1.enabled = false;
                Side2.enabled = false;
                break;
        }
    }

    /// <summary>
    /// mIsShowingDetail stays true until the rival dialog's end event, so further clicks are
    /// ignored in the meantime.
    /// </summary>
    void OnBtnClick()
    {
        if (mInfo == null)
            return;
        if (mIsShowingDetail)
            return;
        
        mIsShowingDetail = true;

        SceneManager sceneMgr = Singlton.getInstance("SceneManager") as SceneManager;
        BattleHistoryRecord tempRec = new BattleHistoryRecord();
        tempRec.player_id = mInfo.player_id;
        tempRec.nickname = mInfo.nickname;
        tempRec.lv = mInfo.lv;

        // The rival is passed through static fields that are set before the scene is added.
        NvRivalSceneView.mRival = tempRec;
        NvRivalScenePetView.mRival = tempRec;
        sceneMgr.AddScene("Scene_Rival", OnSceneLoaded, true); 
    }

    void HandleRivaleventOnDlgEnd()
    {
        mIsShowingDetail = false;
    }

    void HandleRivaleventOnDlgBeginClose()
    {
        m_TreasureHuntab.SetCameraEnable(true);
        m_TreasureHuntab.SetActive(true);
    }

    void OnSceneLoaded(string name)
    {
        StartCoroutine(WaitToAddEvtEnd());
    }

    /// <summary>
    /// Polls once per frame until the rival dialog exists, has initialised and has finished its
    /// animation, and only then hides the tab.
    /// </summary>
    IEnumerator WaitToAddEvtEnd()
    {
        while (FindObjectOfType(typeof(NvRivalSceneDialog)) == null)
            yield return 1;
        NvRivalSceneDialog rivaldlg = FindObjectOfType(typeof(NvRivalSceneDialog)) as NvRivalSceneDialog;
        while (!rivaldlg.IsInit())
            yield return 1;
        while (rivaldlg.m_IsPlayAnim)
            yield return 1;

        m_TreasureHuntab.SetCameraEnable(false);
        m_TreasureHuntab.SetActive(false);

        NvRivalSceneDialog rivalDlg = FindObjectOfType(typeof(NvRivalSceneDialog)) as NvRivalSceneDialog;
        // Each handler is removed before it is added, so it stays attached only once even if this
        // runs again for the same dialog.
        rivalDlg.eventOnDlgEnd -= new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
        rivalDlg.eventOnDlgEnd += new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgEnd);
        rivalDlg.eventOnDlgBeginClose -= new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgBeginClose);
        rivalDlg.eventOnDlgBeginClose += new NvRivalSceneDialog.OnDlgEnd(HandleRivaleventOnDlgBeginClose);
    }
}
