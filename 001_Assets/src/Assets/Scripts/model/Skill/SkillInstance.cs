/*
 * Holds one skill cast: the attacker, the skill description, its state, the caster's own hurt
 * entry, the critical flag and the target hurt list, which is kept by reference. The constructor
 * stores these, copies the caster's MP change onto any target entry for the same object, and then
 * builds the FinishTagGroup from the same data.
 */
using System.Collections.Generic;
using UnityEngine;

//技能的实则类，即按照技能的规则来实施技能的。
public class SkillInstance
{
	//施放者
	public GameObject m_Attacker;
	
	//技能的规则描述 即druid
	public SkillDesc m_Desc;
	
	//技能表现状态，（备用）
	public SkillState m_SkillState;
	
	//技能作用的对象集合
	public List<HurtInstance> m_SkillTargets = new List<HurtInstance>();
	
	public HurtInstance m_myHurt ;
	
	public FinishTagGroup	m_FinishTagGroup;

  	//每个技能决定是否暴击技能
  	public bool m_isCritical ;
  	
	public SkillInstance (GameObject Attacker, SkillDesc mDesc, SkillState mSkillState, HurtInstance myhurt,bool isCritical , List<HurtInstance> objs)
	{
		// A null attacker is only logged; construction goes on.
		if(Attacker==null)
		{
			Utility.DebugLogError("Check it! new SkillInstance: Attacker== nulll");
		}
		m_Attacker = Attacker;
		m_Desc = mDesc;
		m_SkillState = mSkillState;
		m_myHurt = myhurt;
		m_isCritical = isCritical;
		m_SkillTargets = objs;
		// Must run after m_myHurt and m_SkillTargets are assigned, since it reads both.
		AttackerModificationMp();
		m_FinishTagGroup = new FinishTagGroup(null,this, FinishTagGroup.FinishTagType.SKILL,	m_Attacker,	myhurt, objs);//飘字数据类
	}
	void AttackerModificationMp()
	{
		// Does nothing without a caster hurt; otherwise every target entry whose m_Targetobj
		// matches gets the caster's m_DeltaMp.
		if(m_myHurt!=null)
		{
			foreach ( HurtInstance m_HurtInstance in this.m_SkillTargets)
  			{
				if(m_myHurt.m_Targetobj==m_HurtInstance.m_Targetobj)
				{
					m_HurtInstance.m_DeltaMp = m_myHurt.m_DeltaMp;
				}
			}
		}
	}
	
	//for 苏西的自伤谈毒
	void AddMyHurtInHurtList(HurtInstance myhurt, ref List<HurtInstance> objs)
    {
        // Adds myhurt only if no entry has the same character gid; for example, if gid 5 is
        // already present, the list is left unchanged.
        bool bAddFlag = true;

        int gid = myhurt.m_HurtObjCharaGid;
        foreach (HurtInstance targetInst in objs)
        {
            if (targetInst.m_HurtObjCharaGid == gid)
            {
                bAddFlag = false;
                break;
            }
        }
        if (bAddFlag)
            objs.Add(myhurt);
    }
}
