using System.Collections.Generic;
using UnityEngine;

// A buff acting on a fighter in one action (NvFightView makes one for each buff change of the battle script,
// NvPlayerBattle.ProcessBuff plays it): the fighter it sits on, its description, its state (added, taking effect,
// over), what it does to its owner (m_myHurt) and the fighters it hurts when it takes effect (the owner among them),
// its looping effect once shown, and the finish tags the action waits for.
public class BuffInstance
{
	public GameObject m_Owner;
	public BuffDesc m_Desc;
	public BuffState m_Buffstate;
	public HurtInstance m_myHurt;
	public List<HurtInstance> m_BuffTargets = new List<HurtInstance>();
	public NvParticle m_Efx;
	public FinishTagGroup m_FinishTagGroup;

	public BuffInstance(GameObject owner, BuffDesc desc, BuffState state, HurtInstance myhurt, List<HurtInstance> targets)
	{
		if (owner == null)
		{
			Utility.DebugLogError("Check it! new BuffInstance: owner == null");
		}
		m_Owner = owner;
		m_Desc = desc;
		m_Buffstate = state;
		m_myHurt = myhurt;
		if (targets != null)
		{
			m_BuffTargets = targets;
		}
		AddMyHurtInTargets();
		m_FinishTagGroup = new FinishTagGroup(this, null, FinishTagGroup.FinishTagType.BUFF, m_Owner, myhurt, m_BuffTargets);
	}

	// a buff taking effect hurts (or heals) its owner: the owner's hurt is one of the buff's targets
	private void AddMyHurtInTargets()
	{
		if (m_myHurt == null || m_myHurt.m_Targetobj == null)
		{
			return;
		}
		foreach (HurtInstance target in m_BuffTargets)
		{
			if (target != null && target.m_Targetobj == m_myHurt.m_Targetobj)
			{
				return;
			}
		}
		m_BuffTargets.Add(m_myHurt);
	}
}
