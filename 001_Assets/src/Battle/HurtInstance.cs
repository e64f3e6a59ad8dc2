/*
 * Data record for one hit: attacker, target, HP and MP changes, state after the hit, result text,
 * motion and speeds. The constructor reads each character gid from the object's NvCharacterView
 * when that object is non-null, and the gid stays 0 otherwise.
 */
using UnityEngine;


public class HurtInstance
{
	public GameObject m_Attacker;

	public GameObject m_Targetobj;

	public int m_AttackObjCharaGid;

	public int m_HurtObjCharaGid;

	public int m_Stateafterhurt;

	public string m_HurtResult;

	public int m_DeltaHp;

	public int m_DeltaMp;

	public int m_HurtMotion;

	public bool m_IsSkill;

	public float[] m_Speeds = new float[]
	{
		1f,
		1f
	};

	public HurtInstance(bool IsSKill, GameObject attacker, GameObject mhurtobj, int deltahp, int deltamp, int mStateafterhurt, string mHurtResult, int hurtmotion, float[] speeds)
	{
		this.m_IsSkill = IsSKill;
		this.m_Attacker = attacker;
		this.m_Targetobj = mhurtobj;
		this.m_Stateafterhurt = mStateafterhurt;
		this.m_HurtResult = mHurtResult;
		this.m_DeltaHp = deltahp;
		this.m_DeltaMp = deltamp;
		this.m_HurtMotion = hurtmotion;
		// Replaces the default {1, 1} array with whatever is passed in, null included.
		this.m_Speeds = speeds;
		if (mhurtobj != null)
		{
			NvCharacterView component = mhurtobj.GetComponent<NvCharacterView>();
			this.m_HurtObjCharaGid = component.m_Chargid;
		}
		if (attacker != null)
		{
			NvCharacterView component2 = attacker.GetComponent<NvCharacterView>();
			this.m_AttackObjCharaGid = component2.m_Chargid;
		}
	}
}
