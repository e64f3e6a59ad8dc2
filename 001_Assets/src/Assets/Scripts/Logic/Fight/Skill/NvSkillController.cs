/*
 * Defines skill, buff and hurt records and a MonoBehaviour that loads the skill and buff tables
 * from JSON config assets. The tables are keyed by id strings. Integer speed and offset fields are
 * stored in thousandths and turned into floats by dividing by 1000. Awake loads both tables and
 * then sets m_IsInit, and ReloadConfigData can be called again to replace them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NvLitJson;

[Serializable]
public class SkillDesc
{
    public int m_SkillId;
    public string m_SkillName;
    public int m_SkillType;
    public int m_SkillLevel;

    public int m_PreMotion;
    public int m_PreEfx;

    public string m_PreAudio = string.Empty;
    /// <summary>
    /// Speed fields are in thousandths, so the default of 1000 means 1.0.
    /// </summary>
    public int m_PreMotionSpeed = 1000;
    public int m_PreEfxSpeed = 1000;

    public int m_GoMotion;
    public int m_GoEfx;

    public string m_GoAudio = string.Empty;
    public int m_GoMotionSpeed = 1000;
    public int m_GoEfxSpeed = 1000;

    public int m_HitMotion;
    public int m_HitEfx;
    public int m_HitPosOffset;

    public string m_HitAudio = string.Empty;
    public int m_HitMotionSpeed = 1000;
    public int m_HitEfxSpeed = 1000;


    public NvCameraEfx m_CameraEfx;

    public NvCameraShock m_CameraShock;

    public int m_FightMoveSpeed;

    public SkillDesc()
    {
    }

    public float GetHitPosOffset()
    {
        // For example, 1500 gives 1.5.
        return ((float)m_HitPosOffset / 1000.0f);
    }

    //get preanimation speed
    public float[] GetRreSpeed()
    {
        // Returns {motion, effect}; for example, 500 and 2000 give {0.5, 2.0}.
        return new float[2] { ((float)m_PreMotionSpeed / 1000.0f), ((float)m_PreEfxSpeed / 1000.0f) };
    }

    //get go animation speed
    public float[] GetGoSpeed()
    {
        return new float[2] { ((float)m_GoMotionSpeed / 1000.0f), ((float)m_GoEfxSpeed / 1000.0f) };
    }

    //get hit Animation speed
    public float[] GetHitSpeed()
    {
        return new float[2] { ((float)m_HitMotionSpeed / 1000.0f), ((float)m_HitEfxSpeed / 1000.0f) };
    }

    //get attacker skill move speed
    public float GetMoveSpeed()
    {
        // Logs when the result is below 10 (a raw value under 10000) but still returns it.
        if ((float)m_FightMoveSpeed / 1000.0f < 10)
        {
            Utility.DebugLogError("Check it! This Skill speed is too small m_SkillId: " + m_SkillId);
        }
        return ((float)m_FightMoveSpeed / 1000.0f);
    }

    public bool IsNeedAttackMove()
    {
        // A result above 999 (a raw value over 999000) means no move; for example, 1000000 gives
        // 1000 and returns false.
        if ((float)m_FightMoveSpeed / 1000.0f > 999)
        {
            return false;
        }

        return true;
    }
}

public class BuffDesc
{
    public int m_BuffId;
    public string m_BuffName;
    public int m_BuffType;
    public int m_BeginMotion;
    public int m_AttackEfx;

    public int m_ActionEfx;
    public int m_BuffWeight = 1;

    public int m_BeginSpeed = 1000;
    public int m_ActionSpeed = 1000;

    public int m_ActionHurtMotion = 1002;

    public int m_HurtMotionSpeed = 1000;
    public int m_HurtEfxSpeed = 1000;

    public BuffDesc()
    {
    }

    public float GetBeginSpeed()
    {
        return ((float)m_BeginSpeed / 1000.0f);
    }

    public float GetActionSpeed()
    {
        return ((float)m_ActionSpeed / 1000.0f);
    }

    public float[] GetHitSpeed()
    {
        // Returns {hurt motion, hurt effect} in the same thousandths scale.
        return new float[2] { ((float)m_HurtMotionSpeed / 1000.0f), ((float)m_HurtEfxSpeed / 1000.0f) };
    }
}

public class HurtDesc
{
    public int m_Stateafterhurt;
    public string m_HurtResult;
    public int m_DeltaHp;
    public int m_DeltaMp;

    public HurtDesc(int deltahp, int deltamp, int mStateafterhurt, string mHurtResult)
    {
        this.m_Stateafterhurt     =     mStateafterhurt;
        this.m_HurtResult         =     mHurtResult;
        this.m_DeltaHp            =     deltahp;
        this.m_DeltaMp             =     deltamp;
    }
}

[System.Serializable]
public class NvSkillController : MonoBehaviour, IConfigStore
{
    /// <summary>
    /// Set only after Awake has loaded both tables.
    /// </summary>
    private bool m_IsInit = false;

    public Dictionary<string, SkillDesc> m_SkillList = new Dictionary<string, SkillDesc>();
    public Dictionary<string, BuffDesc> m_BuffList = new Dictionary<string, BuffDesc>();

    public bool IsInit()
    {
        return m_IsInit;
    }

    void Awake()
    {
        ReloadConfigData();
        m_IsInit = true;
    }

    public void ReloadConfigData()
    {
        Utility.DebugLog("===>>>>ReloadConfigData Skill");
        // The JSON object keys become the dictionary keys, so ids are stored as strings.
        var text = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/Skill");
        string configstr = text.text;

        m_SkillList = NvLitJson.JsonMapper.ToObject<Dictionary<string, SkillDesc>>(configstr);
        // A parse error is only logged as a warning; the dictionary is still replaced with
        // whatever ToObject returned.
        if (NvLitJson.JsonMapper.HasInterpretError())
        {
            Utility.DebugLogWarning(NvLitJson.JsonMapper.GetInterpretError());
        }

        text = ActiveConfigLoad.Inst.LoadConfig<TextAsset>(this, "Combat Prefabs/Buff");
        configstr = text.text;

        m_BuffList = NvLitJson.JsonMapper.ToObject<Dictionary<string, BuffDesc>>(configstr);
        if (NvLitJson.JsonMapper.HasInterpretError())
        {
            Utility.DebugLogWarning(NvLitJson.JsonMapper.GetInterpretError());
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// The id is turned into its decimal string to match the JSON keys, for example 1001 becomes
    /// "1001"; an unknown id gives null.
    /// </summary>
    public SkillDesc GetSkillById(int id)
    {
        if (m_SkillList.ContainsKey(id.ToString()))
        {
            return m_SkillList[id.ToString()];
        }
        return null;
    }

    public BuffDesc GetBuffById(int id)
    {
        if (m_BuffList.ContainsKey(id.ToString()))
        {
            return m_BuffList[id.ToString()];
        }
        return null;
    }
}
