using UnityEngine;

#if false // BattleMode is built from new/mmo/base-components/UnityComponents/Config/BuffGUIDefine.cs
public enum BattleMode
{
    DungeonBattle = 1,              // 刷怪模式
    TrainBattle,                    // 历练战斗
    ArenaBattleEasy,                // 竞技场战斗难度简单
    ArenaBattleNormal,              // 竞技场战斗难度一般
    ArenaBattleHard,                // 竞技场战斗难度困难
    GuildChallengeBattle,           // 表示公会挑战（点击挑战按钮)
    GuildChallengeBossBattle,       // 表示公会挑战Boss战（赢了普通怪后，进入）
    PkBattle,                       // 表示PK战
    RaidChallengeBattle,            // 表示讨伐进入的战斗
    Raid_BattleWithEvent,           // 表示进入战斗的时候发送一个事件
    TreasureHunt,                   // 表示猎宝的战斗
    WorldBossBattle,                // 世界Boss战
};
#endif

public class NvBattleManager : MonoBehaviour
{
    private int m_huntTargetId = 0;
    private int m_IsReFight = 0;

    private bool m_IsOffLine = false;

    private MsgBase m_BattleMsg;

    private string[] m_BattleDungeonSceneName = new string[] { "BattleScene - Arena", "BattleScene - Fire1" };
    private string[] m_BattlePKSceneName = new string[] { };

    private int m_PkTargetPlayerId = 144753705;
    private int m_DungeonId = 610809;
    private int m_CurStep = 1;
    private int m_TrainBattleDungeonId;

    private float FightBeginMoveSpeed = 200;
    private float FightOverMoveSpeed = 120;

    private BattleMode m_BattleType = BattleMode.DungeonBattle;

    private string m_LastFightResult = string.Empty;

    // 当前客户端战斗结束，等待战斗服务器发送结果的时间。
    private float m_WaitFightOverTime = 0.5f;

    // 当前客户端等待 支援技能上阵播放结束的时间，表现问题。
    private float m_WaitHelpAttackUIOverTime = 1.0f;

    private int[] m_PkRank = new int[2];

    private float m_BattleWaitForUITime = 0.8f;
    private float m_BattleWaitForDoNextActionTime = 0.4f;
    private float m_BattleTimeScale = 1.0f;

    /// <summary>
    /// 从battle 内链接到 MapController的标识， 1 表示为猎宝进入战斗，  2 为竞技场进入战斗
    /// </summary>
    private int m_Rb_type = 0;

    public int Rb_type
    {
        get { return m_Rb_type; }
        set { m_Rb_type = value; }
    }

    /// <summary>
    /// 战斗回顾择用指定战斗回顾，指定checknum
    /// </summary>
    private string m_checksum = string.Empty;

    /// <summary>
    /// 战斗CheckSum
    /// </summary>
    public string CheckSum
    {
        get { return m_checksum; }
        set { m_checksum = value; }
    }

    public string GetRandomBattleDungeonSceneName()
    {
        if (m_BattleDungeonSceneName.Length > 0)
        {
            int randomvalue = Random.Range(0, m_BattleDungeonSceneName.Length);
            return m_BattleDungeonSceneName[randomvalue];
        }
        return "BattleScene - Arena";
    }

    public void OnFightOver()
    {
        m_checksum = string.Empty;
        m_Rb_type = 0;
    }

    public string GetRandomBattlePKSceneName()
    {
        return string.Empty;
    }

    public float GetBattleTimeScale()
    {
        return m_BattleTimeScale;
    }

    public float GetBattleWaitTime()
    {
        return m_BattleWaitForUITime;
    }

    public float GetBattleWaitForDoNextActionTime()
    {
        return m_BattleWaitForDoNextActionTime;
    }

    public bool IsPVP()
    {
        if ((m_BattleType == BattleMode.PkBattle) ||
            (m_BattleType == BattleMode.TreasureHunt))
        {
            return true;
        }
        return false;
    }

    public float GetWaitHelpAttackUIOverTime()
    {
        return m_WaitHelpAttackUIOverTime;
    }

    public float GetWaitFightOverTime()
    {
        return m_WaitFightOverTime;
    }

    public float GetFightBeginMoveSpeed()
    {
        return FightBeginMoveSpeed;
    }

    public float GetFightOverMoveSpeed()
    {
        return FightOverMoveSpeed;
    }

    public string GetLastFightResult()
    {
        return m_LastFightResult;
    }

    public void SetLastFightResult(string newresult)
    {
        m_LastFightResult = newresult;
    }

    public void SetTrainDungeonId(int dungeonid)
    {
        m_TrainBattleDungeonId = dungeonid;
    }

    public int GetTrainDungeonId()
    {
        return m_TrainBattleDungeonId;
    }

    public BattleMode GetBattleType()
    {
        return m_BattleType;
    }

    public void SetPkBattleRank(int myRank, int rivalRank)
    {
        m_PkRank[0] = myRank;
        m_PkRank[1] = rivalRank;
    }

    public int[] GetPkBattleRank()
    {
        return m_PkRank;
    }

    public void SetBattleType(BattleMode newmode, MsgBase battlemsg = null)
    {
        m_BattleType = newmode;
        m_BattleMsg = battlemsg;
    }

    public int GetDefaultDungeonId()
    {
        return m_DungeonId;
    }

    public void SetFighting(bool isfight)
    {
        m_IsInFighting = isfight;
        if (!isfight)//关闭战斗
        {
            OnFightOver();
        }
    }

    public bool IsFighting()
    {
        return m_IsInFighting;
    }

    public void SetIsReFight(int isrefight)
    {
        m_IsReFight = isrefight;
    }

    public int GetIsReFight()
    {
        return m_IsReFight;
    }

    public bool IsOffLine()
    {
        return m_IsOffLine;
    }

    public int GetCurStep()
    {
        return m_CurStep;
    }

    public void SetCurStep(int step)
    {
        m_CurStep = step;
    }

    public void SetPkTargetPlayerId(int m_id)
    {
        m_PkTargetPlayerId = m_id;
    }

    public int GetPkTargetPlayerId()
    {
        return m_PkTargetPlayerId;
    }

    public void SetHuntId(int m_id)
    {
        m_huntTargetId = m_id;
    }

    public int GetHuntId()
    {
        return m_huntTargetId;
    }

    private bool m_IsInFighting = false;

    public int GetHelpAttackSkillIdByJob(int job)
    {
        int retnedSkillId = 0;
        switch (job)
        {
            case 1:
                retnedSkillId = 300001;
                break;
            case 2:
                retnedSkillId = 300002;
                break;
            case 3:
                retnedSkillId = 300003;
                break;
        }
        return retnedSkillId;
    }

    public MsgBase GetMsgForBattle()
    {
        return m_BattleMsg;
    }

    void Start()
    {

    }

    void Update()
    {

    }

}
