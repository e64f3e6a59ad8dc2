/*
 * Shows one raid boss as a row in a list and reports clicks on it by boss id. Awake hides the row
 * and finds the NvRaidBossController. SetBoss must run next: it stores the boss and message, binds
 * the click callback and fills the name, icon, state, HP bar and markers. Update then redraws the
 * remaining-time label every frame from an expire time that SetBoss computes once. The
 * controller's area view does both the time conversion and the text formatting.
 */
using UnityEngine;
public class NvRaidBossListItem : MonoBehaviour
{
	//DECLARE ELEMENT COLLECTOR BEGIN	
	public UISprite m_StateSprt;
	public UISprite m_IsSupperSprt;
	public UISprite m_IFoundItSprt;
	public UISprite m_ShowBossSprt;
	public UISprite m_HpSpit;
	public UISprite m_HeadIcon;
	public UILabel m_NameLvLab;
	public UILabel m_HpLab;
	public UILabel m_TimeRemainLab;
	public GameObject m_ShowNode;
	//DECLARE ELEMENT COLLECTOR END
	public delegate void CallbackClick(int arg);
	/// <summary>
	/// Raised only by OnPressShowBoss, with m_BossId as the argument.
	/// </summary>
	public event CallbackClick evtOnClick;
	
	private RaidBossBase m_Boss;
	private MsgRaidBossList m_Msg;
	private int m_BossId;
	private NvLocalizationManager m_LocalMgr;
	private NvRaidBossController m_RaidBossCtr;
	
	#region time
	/// <summary>
	/// An absolute expire time built in SetBoss from the boss's expire_date and the message's
	/// system_time. UpdateTime reads it every frame.
	/// </summary>
	private System.DateTime m_RealExpireTime;
	#endregion
	
	// Use this for initialization
	void Awake ()
	{
		//DO INIT BASE BEGIN
	
		//DO INIT BASE END
		
		//DO SELF INIT BEGIN
		SetShow(false);
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			GameObject.Destroy(panel);
		}
		
		// Looked up once. SetBoss and UpdateTime both go through m_RaidBossCtr.m_RaidAreaView, so
		// a controller must exist in the scene before SetBoss runs.
		m_RaidBossCtr = FindObjectOfType(typeof(NvRaidBossController)) as NvRaidBossController;
		//DO SELF INIT END
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Does nothing before SetBoss, because UpdateTime checks that m_Boss is set.
		UpdateTime();
	}
	
	/// <summary>
	/// The row stays hidden until this runs. After it runs, UpdateTime can format the time.
	/// </summary>
	public void SetBoss(MsgRaidBossList msg, RaidBossBase boss, int id, CallbackClick callback)
	{
		m_Boss = boss;
		m_Msg = msg;
		m_BossId = id;
		
		// Removing the callback before adding it means repeated SetBoss calls with the same
		// callback leave one subscription, not several.
		evtOnClick -= callback;
		evtOnClick += callback;
		if(evtOnClick == null)
		{
			Utility.DebugLogError("evtOnClick==null", null, false);
		}
		
		SetShow(true);
 		m_NameLvLab.text = GetNameAndLvText();
		// The marker stays only for boss_type 1. Nothing in this class turns it back on once it is
		// hidden.
		if(m_Boss.boss_type != 1)
		{
			m_IsSupperSprt.gameObject.SetActiveRecursively(false);
		}
		//尚未发现
		if(m_Boss.requestor_id != 0)
		{
			// The marker stays visible only while requestor_id is 0.
			m_IFoundItSprt.gameObject.SetActiveRecursively(false);
		}
		
		// Converted once here. UpdateTime then fills the label straight away, so the row never
		// waits a frame with an empty time.
		m_RealExpireTime = m_RaidBossCtr.m_RaidAreaView.GetRealExpireTime(m_Boss.expire_date, m_Msg.system_time);
		UpdateTime();
		
		
		string res = this.GetHeadIcon();
		m_HeadIcon.spriteName = res;
		// An empty result (status 1, or any status not listed) hides the state sprite instead of
		// setting a blank name.
		res = this.GetBossStateRes();
		if(res != string.Empty)
		{
			m_StateSprt.spriteName = this.GetBossStateRes();
		}
		else
		{
			m_StateSprt.gameObject.SetActiveRecursively(false);
		}
		
		
		
		// Both values are cast to float so the division is not integer division. The ratio is
		// scaled to a width of 200: 300/1200 gives 0.25*200 = 50. An origin_hp of 0 gives
		// Infinity, or NaN when remain_hp is also 0.
		float hpPer = (float)m_Boss.remain_hp / (float)m_Boss.origin_hp * 200;
		m_HpSpit.transform.localScale = new Vector3(hpPer, m_HpSpit.transform.localScale.y, m_HpSpit.transform.localScale.z);
		m_HpLab.text = NvGlobalFunc.TextColorWhite + m_Boss.remain_hp.ToString() + "/" + m_Boss.origin_hp.ToString();
		
		ApplyBtn();
	}
	
	public void OnPressShowBoss()
	{
		if(evtOnClick != null)
		{
			evtOnClick.Invoke(m_BossId);
		}
	}
	
	/// <summary>
	/// Maps boss_status to a sprite name: 0 gives "new", 2 gives "defeat" and 3 gives "flee".
	/// Status 1 and any other value give an empty string.
	/// </summary>
	private string GetBossStateRes()
	{
		string res = string.Empty;
		if(m_Boss != null)
       	{
			switch(m_Boss.boss_status)
			{
			case 0:
				res = "new";
				break;
			case 1:
				res = string.Empty;
				break;
			case 2:
				res = "defeat";
				break;
			case 3:
				res = "flee";
				break;
			}
        }
		return res;
	}
	
	private void ApplyBtn()
	{
		// Status 2 selects the "receive_on" sprite. Every other status, and a null boss, selects
		// "chakan".
		if(m_Boss != null && m_Boss.boss_status == 2)
		{
			m_ShowBossSprt.spriteName = "receive_on";
		}
		else
		{
			m_ShowBossSprt.spriteName = "chakan";
		}
	}
	
	private void SetShow(bool flag)
	{
		m_ShowNode.SetActiveRecursively(flag);
	}
	
	private string GetNameAndLvText()
	{
		return NvGlobalFunc.TextColorWhite + m_Msg.GetDictName(m_Boss.chara_id) + " LV: " + m_Boss.boss_lv;
	}
	
	private string GetHeadIcon()
	{
		// Looks the resource up by chara_id as a string, with "0" as the second key. If there is
		// no entry, it falls back to "wolf_lv1".
		CommonRes msg = m_Msg.GetCommRes(m_Boss.chara_id.ToString(), "0");
		if(msg != null)
		{
			return msg.res_filename;
		}
		
		return "wolf_lv1";
	}
	
	private void UpdateTime()
	{
		// Writes only while the label's own GameObject is active and a boss is set.
		if(m_TimeRemainLab.gameObject.active && m_Boss != null)
		{
			string res = NvGlobalFunc.TextColorWhite + m_RaidBossCtr.m_RaidAreaView.GetTimeText(m_RealExpireTime, true);
			m_TimeRemainLab.text = res;
		}
	}
}
