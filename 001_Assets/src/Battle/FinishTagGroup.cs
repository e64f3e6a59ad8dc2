/*
 * Tracks whether one skill or buff action of an owner character has fully finished. Completion
 * needs the move-return flag, the effect-start flag, every tracked hurt target and listened
 * particle marked done, and, if one is armed, a timed wait. Each setter re-checks through
 * TryToOverAction, which asks the owner's NvPlayerBattle for its next action once IsAllFinish
 * passes. The timed wait is requested from IsAllFinish only after all other conditions hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FinishTagGroup
{
	public enum FinishTagType
	{
		SKILL,
		BUFF
	}

	public FinishTagGroup.FinishTagType m_TagType;

	public bool m_IsMoveReturnOver;

	public bool m_IsEfxBinGo;

	/// <summary>
	/// True means no wait is needed; SetWaitToFinishTime sets it false to require one.
	/// </summary>
	public bool m_IsWaitOver = true;

	public BuffInstance m_buff;

	public SkillInstance m_skill;

	public Dictionary<NvParticle, bool> m_ListenEfxGroup = new Dictionary<NvParticle, bool>();

	public Dictionary<GameObject, bool> m_IsHurtOverGroup = new Dictionary<GameObject, bool>();

	private bool m_IsBeginToWait;

	private GameObject m_Owner;

	private float m_WaitToFinishTime;

	public FinishTagGroup(BuffInstance buff, SkillInstance skill, FinishTagGroup.FinishTagType type, GameObject mOwner, HurtInstance myhurt, List<HurtInstance> objs)
	{
		this.m_buff = buff;
		this.m_skill = skill;
		this.m_TagType = type;
		this.m_Owner = mOwner;
		if (type == FinishTagGroup.FinishTagType.BUFF && myhurt != null)
		{
			this.m_IsHurtOverGroup[myhurt.m_Targetobj] = false;
		}
		this.Reset(objs);
		// A buff already marked for removal starts out finished, with its hurt table dropped to
		// null.
		if (type == FinishTagGroup.FinishTagType.BUFF && buff.m_Buffstate == eStateofBuff.ToRemove)
		{
			this.SetOver();
		}
	}

	public bool IsAllFinish()
	{
		if (!this.m_IsMoveReturnOver)
		{
			return false;
		}
		if (!this.m_IsEfxBinGo)
		{
			return false;
		}
		// A null or empty table counts as finished, which is how SetOver and SetAllHurtOver
		// release the hurt condition.
		if (this.m_IsHurtOverGroup != null)
		{
			foreach (bool current in this.m_IsHurtOverGroup.Values)
			{
				if (!current)
				{
					return false;
				}
			}
		}
		if (this.m_ListenEfxGroup != null)
		{
			foreach (bool current2 in this.m_ListenEfxGroup.Values)
			{
				if (!current2)
				{
					return false;
				}
			}
		}
		// Reached only when everything else is done; the wait is requested from the owner and ends
		// through OnWaitTimeOver.
		if (!this.m_IsWaitOver)
		{
			if (!this.m_IsBeginToWait)
			{
				this.WaitForOver();
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Debug dump of the flags, hurt targets and particles that are still pending.
	/// </summary>
	public void PrintNotFinishPart()
	{
		NvPlayerBattle component = this.m_Owner.GetComponent<NvPlayerBattle>();
		Utility.DebugLogWarning(string.Concat(new object[]
		{
			"@@@@@@=============>>>PrintNotFinishPart begin  Type: ",
			this.m_TagType,
			"  <<<<=================@@@@@@ m_Owner: ",
			this.m_Owner.name,
			" m_IsAlreadyDoNextAction: ",
			component.m_IsAlreadyDoNextAction
		}), null, false);
		Utility.DebugLog(string.Concat(new object[]
		{
			"@@@@@@====> m_IsEfxBinGo:  Type: ",
			this.m_TagType,
			"    m_IsEfxBinGo: ",
			this.m_IsEfxBinGo,
			"  m_IsMoveReturnOver: ",
			this.m_IsMoveReturnOver
		}), null, false);
		foreach (GameObject current in this.m_IsHurtOverGroup.Keys)
		{
			if (!this.m_IsHurtOverGroup[current])
			{
				Utility.DebugLog("@@@@@@====>m_IsHurtOverGroup  Type: " + this.m_TagType + "   obj.name: " + current.name, null, false);
			}
		}
		foreach (NvParticle current2 in this.m_ListenEfxGroup.Keys)
		{
			if (!this.m_ListenEfxGroup[current2])
			{
				Utility.DebugLog("@@@@@@====>m_ListenEfxGroup  Type: " + this.m_TagType + "   efx.name: " + current2.m_Obj.name, null, false);
			}
		}
		Utility.DebugLog("@@@@@@==============>>>PrintNotFinishPart end Type: " + this.m_TagType + " <<<<==================@@@@@@ ", null, false);
	}

	public void TryToOverAction()
	{
		if (this.IsAllFinish())
		{
			NvPlayerBattle component = this.m_Owner.GetComponent<NvPlayerBattle>();
			component.TryToDoNextAction();
		}
	}

	public void WaitForOver()
	{
		NvPlayerBattle component = this.m_Owner.GetComponent<NvPlayerBattle>();
		component.WaitForNextAction(this.m_WaitToFinishTime, new NvPlayerBattle.waitforfun(this.OnWaitTimeOver));
	}

	public void OnWaitTimeOver()
	{
		this.m_IsWaitOver = true;
		this.m_IsBeginToWait = false;
		this.TryToOverAction();
	}

	/// <summary>
	/// Arms a wait of tmptime; IsAllFinish stays false until OnWaitTimeOver fires.
	/// </summary>
	public void SetWaitToFinishTime(float tmptime)
	{
		this.m_WaitToFinishTime = tmptime;
		this.m_IsBeginToWait = false;
		this.m_IsWaitOver = false;
	}

	public void SetMoveOver()
	{
		this.m_IsMoveReturnOver = true;
		this.TryToOverAction();
	}

	public void SetEfxBingGo()
	{
		Utility.DebugLogWarning("SetEfxBingGo", null, false);
		this.m_IsEfxBinGo = true;
		this.TryToOverAction();
	}

	/// <summary>
	/// Adding an effect that is already tracked sets it back to pending.
	/// </summary>
	public void AddListenEfx(NvParticle efx)
	{
		this.m_ListenEfxGroup[efx] = false;
	}

	/// <summary>
	/// Particles not registered through AddListenEfx are ignored.
	/// </summary>
	public void SetListenEfx(NvParticle efx)
	{
		if (efx != null && this.m_ListenEfxGroup.ContainsKey(efx))
		{
			this.m_ListenEfxGroup[efx] = true;
			this.TryToOverAction();
		}
	}

	/// <summary>
	/// The finish check runs even when the object is null or not tracked.
	/// </summary>
	public void SetHurtOver(GameObject hurtobj)
	{
		if (hurtobj == null)
		{
			Utility.DebugLogError("===>>> SetHurtOver hurtobj==null", null, false);
		}
		if (hurtobj != null && this.m_IsHurtOverGroup.ContainsKey(hurtobj))
		{
			this.m_IsHurtOverGroup[hurtobj] = true;
		}
		this.TryToOverAction();
	}

	public void SetAllHurtOver()
	{
		this.m_IsHurtOverGroup.Clear();
		this.TryToOverAction();
	}

	private void SetOver()
	{
		this.m_IsMoveReturnOver = true;
		this.m_IsEfxBinGo = true;
		this.m_IsWaitOver = true;
		this.m_WaitToFinishTime = 0f;
		if (this.m_IsHurtOverGroup != null)
		{
			this.m_IsHurtOverGroup.Clear();
		}
		this.m_IsHurtOverGroup = null;
	}

	/// <summary>
	/// Clears the move and effect flags and the wait, and marks each target in objs pending;
	/// entries already in either table are kept.
	/// </summary>
	public void Reset(List<HurtInstance> objs)
	{
		this.m_IsMoveReturnOver = false;
		this.m_IsEfxBinGo = false;
		this.m_IsWaitOver = true;
		this.m_WaitToFinishTime = 0f;
		if (objs != null)
		{
			foreach (HurtInstance current in objs)
			{
				this.m_IsHurtOverGroup[current.m_Targetobj] = false;
			}
		}
	}
}
