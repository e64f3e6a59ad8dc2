/// <summary>
/// Plain data holders for battle buffs and skills: a pair of buff ids, a skill icon with a success
/// flag, and a buff entry with id, instance id, icon and weight.
/// </summary>
public class BuffChange
{
	public int m_ActionBuffId;
	public int   m_RemoveBuffId;
}

public class SkillQueueItem
{
	public string m_IconRes;
	public bool   m_IsUseSkillSucess = true;
	public SkillQueueItem(string iconres,bool isused)
	{
		m_IconRes = iconres;
		m_IsUseSkillSucess = isused;
	}
}

public class BuffQueueItem
{
	public int    m_BuffId;
	public int    m_InsId;
	public string m_IconRes;
	public int	  m_Weight;
	
	/// <summary>
	/// Copies each field from an existing entry; a null argument throws NullReferenceException.
	/// </summary>
	public BuffQueueItem(BuffQueueItem buff)
	{
		m_BuffId = buff.m_BuffId;
		m_InsId = buff.m_InsId;
		m_IconRes = buff.m_IconRes;
		m_Weight = buff.m_Weight;
	}
	
	public BuffQueueItem(int buffid,int insid,string iconres,int weight)
	{
		m_BuffId = buffid;
		m_InsId = insid;
		m_IconRes = iconres;
		m_Weight = weight;
	}
}
