using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The same five data classes stand fuller in TechnologyListData.cs (initial values, MaterialListItemData.Clone), which is built; this copy is left out.
#if TECHNOLOGY_DATA_COPY
public class TechnologyItemData
{
	public string item_disc;                /// 项目描述
	public string item_name;                /// 项目名称
	public int buff;
	public int next_buff;
	public int science_lv;
	public int require_sm_lv;
	public int next_lv_need;
	public int min_exp;             		/// 当前等级开始时的经验值
	public int max_exp;             		/// 下一等级开始时的经验值
	public int science_exp;            		/// 科技当前的经验值
	public int science_id;                  /// 科技id
	public int science_type;                /// 科技种类 
	public bool is_max_lv;                  /// 是否最高级 
}

#endif
public class TechnologyLvUpData
{
	public bool can_upgrade;
	public int village_point;
	public int next_lv_cost;
	public int sm_lv;
	public List<TechnologyItemData> this_lv = new List<TechnologyItemData>();
	public List<TechnologyItemData> next_lv = new List<TechnologyItemData>();
}

#if TECHNOLOGY_DATA_COPY
public class TechnologyListData
{
	public int sm_lv;
	public List<TechnologyItemData> science_list = new List<TechnologyItemData>();
}

public class MaterialListItemData
{
	public int material_id;                 /// 资源id
	public string material_name;            /// 资源名称
	public int amount;              		/// 资源数量
	public string material_disc  ;          /// 资源描述
	public string material_icon  ;          /// 资源图片路径  
}

public class TechnologydDonateData
{
	public TechnologyItemData science_info = new TechnologyItemData(); 	/// 科技信息 
	public List<MaterialListItemData> material_list = new List<MaterialListItemData>(); /// 捐赠材料表 	
	public int sm_lv;
	public int next_lv_need;
	public bool is_max_lv;                  /// 是否最高级 
}

public class TechnologyDonateBackData
{
	public TechnologyItemData science_info = new TechnologyItemData(); 	/// 科技信息 
	public int sm_lv;
	public int next_lv_need;
	public bool is_max_lv;                  /// 是否最高级 
}

#endif
[System.Serializable]
public class TabBtnItem
{
	public GameObject m_Btn = null;
	public Vector3 m_ForwardPosition = Vector3.zero;
	public Vector3 m_BackwardPosition = Vector3.zero;
	public Vector3 m_OriginalPosition = Vector3.zero;
	
	public Vector3 m_ForwardScale = Vector3.zero;
	public Vector3 m_BackwardScale = Vector3.zero;
	public Vector3 m_OriginalScale = Vector3.zero;
	
	public void PlayTween(int direction)
	{
		if(m_Btn == null)
		{
			return;
		}
		
		Hashtable table = new Hashtable();
		
		if (direction > 0)
		{       
			table.Add("position",m_ForwardPosition);
		}
		else 
		{
			table.Add("position",m_BackwardPosition);
		}
		
		table.Add("islocal",true);
		table.Add("time", 0.5f);
		
		iTween.MoveTo(m_Btn,table);	
		
		Hashtable stable = new Hashtable();
		
		if (direction > 0)
		{       
			stable.Add("scale",m_ForwardScale);
		}
		else 
		{
			stable.Add("scale",m_BackwardScale);
		}
		
		stable.Add("time",0.5f);
		
		iTween.ScaleTo(m_Btn,stable);	
	}
	
	public void ResetBackground(bool isMiddle = false)
	{
		if(m_Btn == null)
		{
			return;
		}
		
		UISprite nomal = m_Btn.GetComponentInChildren<UISprite>();
		UISlicedSprite select = m_Btn.GetComponentInChildren<UISlicedSprite>();
		UILabel label = m_Btn.GetComponentInChildren<UILabel>();
		
		if(isMiddle)
		{
			if(select != null)
			{
				select.enabled = true;
			}
		}
		else
		{
			if(select != null)
			{
				select.enabled = false;
			}
		}
	}
	
	void ResetPosition()
	{
		if(m_Btn == null)
		{
			return;
		}
		m_Btn.transform.localPosition = m_OriginalPosition;
	}
	
	void ResetScale()
	{
		if(m_Btn == null)
		{
			return;
		}
		m_Btn.transform.localScale = m_OriginalScale;
	}
	
	public void ResetTransform()
	{
		ResetPosition();
		ResetScale();
	}
	
	public void SetLevel(int level)
	{
		UILabel LevelLabel = m_Btn.GetComponentInChildren<UILabel>();
		if(LevelLabel != null)
		{
			LevelLabel.text = level.ToString();
		}
	}
}


[System.Serializable]
public class TechnologyItem
{
	public UISprite m_ItemIcon;
	public UISprite m_ItemTitle;
	public UILabel m_ItemLevel;
	public GameObject m_ItemNewIcon;

	public void SetVisable(bool flag)
	{
		m_ItemIcon.enabled = flag;
		m_ItemTitle.enabled = flag;
		m_ItemLevel.enabled = flag;
		if(m_ItemNewIcon != null)
		{
			m_ItemNewIcon.SetActive(flag);
		}
	}

	public void SetTechnologyItem(TechnologyType type,int requireSmLevel,int smLevel,int sciencelevel,bool isMaxLevel,bool isShowNew = false)
	{
		string icon = string.Empty;
		string title = string.Empty;
		switch(type)
		{
		case TechnologyType.MONEY_PROMOTION:
			icon = "money";
			title = "money_promotion";
			break;
		case TechnologyType.MATURITY_PROMOTION:
			icon = "maturity";
			title = "maturity_promotion";
			break;
		case TechnologyType.PVP_RECOVERY:
			icon = "pvpEnergy";
			title = "pvp_recovery";
			break;
		case TechnologyType.PVE_RECOVERY:
			icon = "pveEnergy";
			title = "pve_recovery";
			break;
		}

		m_ItemIcon.spriteName = icon;
		m_ItemTitle.spriteName = title;

		UISpriteAnimation animate = m_ItemIcon.gameObject.GetComponent<UISpriteAnimation>();
		if(animate != null)
		{
			animate.namePrefix = icon + "_anim_";
			m_ItemIcon.spriteName = icon + "_anim_00";
		}

		m_ItemLevel.text =  "LV." + sciencelevel.ToString();
		if(smLevel < requireSmLevel)
		{
			string tips = (Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager).GetValue("VillageTechnologyRequestLevel");
			m_ItemLevel.text += "  " + tips.Replace("%s", requireSmLevel.ToString());
		}
		else if(sciencelevel == 0)
		{
			m_ItemLevel.text += "  " + (Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager).GetValue("VillageTechnologyIsNotStudy");
		}

		if(isMaxLevel == true)
		{
			m_ItemLevel.text += "  " + (Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager).GetValue("VillageTechnologyIsMaxLevel");
		}

		if(m_ItemNewIcon != null)
		{
			m_ItemNewIcon.SetActive(isShowNew);
		}
	}
}

public class TechnologyListItem
{
	public string m_CurrentLevelDisc = string.Empty;
	public string m_NextLevelDisc = string.Empty;
	
	public int m_ScienceId;
	public int m_Level;
	public bool m_IsMaxLevel;
	
	public int m_SmLevel;
	public int m_RequireLevel;
	
	public int m_CurrentExp;
	public int m_MinExp;
	public int m_MaxExp;
	
	public int m_Buff;
	public int m_NextBuff;
}
