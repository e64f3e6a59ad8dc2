using UnityEngine;

public class NvCharacterModule : MonoBehaviour {
		
	public int m_CharId; 			// charid
	public int m_Chargid; 			// 唯一id
	
	public string m_ObjName; 		// obj name
	
	//人物的Prefab id
	public int m_AppearceId; 		// appearce id
	
	public int m_MaxHp;				// 角色最大hp
	public int m_CurHp;				// 角色当前hp
	
	public int m_MaxMp;				// 角色最大mp
	public int m_CurMp;				// 角色当前mp
	
	public bool m_IsInit;			// 标记是否初始化room
	
	public int m_BoxIndex;			// 初始boxindex原点坐标
	public FightActorBase m_ActorBase;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	// 是否初始化
	public bool GetIsInit()
	{
		return m_IsInit;
	}
	// roomic 初始化
	public void InitChar(int charid ,int chargid , FightActorBase actorbase = null)
	{
		m_ObjName = "Character_id("+charid+") gid("+chargid+")";
		m_CharId = charid;
		m_Chargid = chargid;
		m_AppearceId = 1;
		m_IsInit = true;
		m_ActorBase = actorbase;
	}
	public void SetHurtHpMp(int delthp,int deltmp)
	{
		m_CurHp+=delthp;
		m_CurMp+=deltmp;
	}
	public void SetHurtHpMp(HurtInstance hurtinstance)
	{
		m_CurHp+=hurtinstance.m_DeltaHp;
		m_CurMp+=hurtinstance.m_DeltaMp;
	}
}
