/*
 * Loads fixed battlefield slot positions and rotations from the FightPos JSON asset in Awake and
 * turns them into vectors on request. Slots are keyed by box id as a string, and each stored
 * integer is divided by 1000, so 1500 becomes 1.5. The helpers pick slot 2 or -2, or 5 or -5, by
 * the sign of an index and average 2 and -2 for the middle.
 */
using UnityEngine;
using System.Collections.Generic;
using NvLitJson;

/// <summary>
/// One slot entry as read from JSON; all six fields are integer thousandths.
/// </summary>
public class Postion
{
	public int pos_x;
	public int pos_y;
	public int pos_z;
	public int rot_x;
	public int rot_y;
	public int rot_z;
	public Postion()
	{
	}
}

public class NvFightPostionController : MonoBehaviour 
{
	public Vector3 m_MiddlePos;
	public float m_Offset;
	public Dictionary<string, Postion> m_AllPos = null;
	public float m_IntervalSpace;
	/// <summary>
	/// Set to true at the end of Awake, after parsing, so callers can check IsInit before looking
	/// up slots.
	/// </summary>
	private bool m_IsInit = false;
	
	public bool IsInit()
	{
		return m_IsInit;
	}
	
	void Awake()
	{
		m_IntervalSpace = 27.0f;
		m_AllPos = new Dictionary<string, Postion>();
		TextAsset m_Txt = (TextAsset)Resources.Load("Combat Prefabs/FightPos", typeof(TextAsset));
		string str = m_Txt.text;
		m_AllPos = JsonMapper.ToObject<Dictionary<string, Postion>>(str);
		if (JsonMapper.HasInterpretError())
		{
			Utility.DebugLogWarning(JsonMapper.GetInterpretError());
		}
		
		foreach (KeyValuePair<string, Postion> action in m_AllPos)
		{
			Vector3 m_pos = new Vector3();
			m_pos.x = action.Value.pos_x / 1000.0f;
			m_pos.y = action.Value.pos_y / 1000.0f;
			m_pos.z = action.Value.pos_z / 1000.0f;	
		}
		m_IsInit = true;
	}

	void Update() 
	{
		
	}
					
	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException when the id is not a key in the asset.
	/// </summary>
	public Vector3 GetPostion(int boxid)
	{
		Postion mPos = m_AllPos[boxid.ToString()];
		
		Vector3 m_pos = new Vector3();
		m_pos.x = mPos.pos_x / 1000.0f;
		m_pos.y = mPos.pos_y / 1000.0f;
		m_pos.z = mPos.pos_z / 1000.0f;	
		return m_pos;
	}
	
	public Vector3 GetRotation(int boxid)
	{	
		Postion mPos = m_AllPos[boxid.ToString()];
		
		Vector3 rotat = new Vector3();
		rotat.x = mPos.rot_x / 1000.0f;
		rotat.y = mPos.rot_y / 1000.0f;
		rotat.z = mPos.rot_z / 1000.0f;	
		return rotat;
	}
	
	/// <summary>
	/// Positive index gives slot 2, negative gives slot -2, and zero gives the midpoint between
	/// them.
	/// </summary>
	public Vector3 GetHelpAttackTargetPos(int index)
	{
		if (index > 0)
		{
			return GetPostion(2);
		}
		else if (index < 0)
		{
			return GetPostion(-2);
		}
		else
		{
			return GetMidPosOfTwoTeam();
		}
	}
	
	public Vector3 GetMidOfTeam(int index)
	{
		if (index > 0)
		{
			return GetPostion(5);
		}
		else if (index <0)
		{
			return GetPostion(-5);
		}
		else
		{
			return GetMidPosOfTwoTeam();
		}
	}

	/// <summary>
	/// Both slot 2 and slot -2 must exist in the asset for this to succeed.
	/// </summary>
	public Vector3 GetMidPosOfTwoTeam()
	{
		Vector3[] v = new Vector3[2];		
		v[0] = GetPostion(2);
		v[1] = GetPostion(-2);		
		return NvGlobalFunc.Average(v);	
	}
	
	public Vector3 GePosOfRow(int rowindex)
	{
		return GetPostion(rowindex);
	}
	
}
