/*
 * Fills one shop listing cell from a ShopItemInfo record. SetData scales the cell to the screen
 * ratio and keeps a clone of the record. It then writes the icon, name, type, level requirement,
 * and original and current price with their currency icons into the assigned NGUI widgets. Icon
 * file names and item names are looked up in the passed dictionaries, keyed by the item's good_id
 * turned into a string. The type and level texts come from the localization manager cached in
 * Awake, while the price captions use the manager passed to SetData, so Awake must run before
 * SetData. GetExpireTime turns two Unix timestamps into a span, and GetTimeText turns a span into
 * a localized remaining-time caption.
 */
using System;
using UnityEngine;

/// <summary>
/// 商店卖场元素
/// </summary>
public class NvShopItemFrame : MonoBehaviour 
{
    /// <summary>
    /// Root whose local scale SetData overwrites with the screen ratio on every call.
    /// </summary>
    public Transform            m_rootTransForm;
	public NvUIImage			m_ImgItemIcon;
	public UILabel				m_LabelName;
	public UILabel				m_LabelType;
	public UILabel				m_LabelNeedLv;
	public UILabel				m_LabelOrgPrice;
	public UILabel				m_labelOrgPriceNum;
	public NvUIImage			m_ImgOrgMoney;
	public UILabel				m_LabelCurPrice;
	public UILabel				m_LabelCurPriceNum;
	public NvUIImage			m_ImgCurMoney;
	public UISprite				m_ImgBar;
	public UISprite				m_ImgSign;
	public NvUIButton			m_BtnBuy;
	/// <summary>
	/// Clone of the last record given to SetData, taken after current_time has been stamped into
	/// it.
	/// </summary>
	public ShopItemInfo			mData;
	
	private NvLocalizationManager m_localMgr;
	private TimeSpan m_RealExpireTime;
	private double m_CurrentTime = -1;
    NvLocalizationManager localmgr;
	
	private void Awake()
	{
		// GetItemTypeName and the level label in SetData read this cached field, not the manager
		// passed to SetData, so it must be set before SetData is called.
		localmgr = (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager);
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// 获取资源
	/// </summary>
	/// <returns>
	/// The money icon.
	/// </returns>
	/// <param name='pay_type'>
	/// Pay_type.
	/// </param>
	private string SetMoneyIcon(int pay_type)
	{
		// Pay type 1 and any unknown value both map to the mcoin sprite.
		switch(pay_type)
		{
		case 1:
			return "mcoin";
		case 2:
			return "money";
		case 3:
			return "maturity";
		default:
			return "mcoin";
		}
	}
	
	/// <summary>
	/// 剩余时间
	/// </summary>
	/// <returns>
	/// The expire time.
	/// </returns>
	/// <param name='_current_time'>
	/// _current_time.
	/// </param>
	/// <param name='_end_time'>
	/// _end_time.
	/// </param>
	public TimeSpan GetExpireTime(int _current_time, int _end_time)
	{
		DateTime _current_time_converted = Utility.ConvertFromUnixTimestamp(_current_time);
		DateTime _end_time_converted = Utility.ConvertFromUnixTimestamp(_end_time);
		// Negative when the end timestamp is earlier than the current one; GetTimeText then
		// reports the time as over.
		TimeSpan time_diff = _end_time_converted - _current_time_converted;
		return time_diff;
	}

	/// <summary>
	/// Gets the time text.
	/// </summary>
	/// <returns>
	/// The time text.
	/// </returns>
	/// <param name='_expiredate'>
	/// _expiredate.
	/// </param>
	/// <param name='mgr'>
	/// Mgr.
	/// </param>
	public string GetTimeText(TimeSpan _expiredate, NvLocalizationManager mgr)
	{
		string _text = string.Empty;
		TimeSpan change = _expiredate;
		_text = mgr.GetValue("RaidBossRemainTime");
		_text += ":";
		// A span of one day or more shows only the more-than-one-day text, with no numbers.
		if(change.Days > 0)
		{
			_text += mgr.GetValue("RaidBossTimeMoreThanOneDay");
		}
		else if(change.Days <= 0 && change.Hours <= 0 && change.Minutes <= 0 && change.Seconds > 0)
		{
			// Reached only for a span under one minute but above zero, e.g. 0h0m40s.
			_text += mgr.GetValue("RaidBossTimeLessThanOneMin");
		}
		else if(change.Days <= 0 && change.Hours <= 0 && change.Minutes <= 0 && change.Seconds <= 0)
		{
			// Zero and every negative span land here, since all parts of a negative TimeSpan are
			// zero or below; e.g. -30s has Seconds of -30.
			_text += mgr.GetValue("RaidBossBossTimeOver");
		}
		else
		{
			// Seconds are dropped in this branch: 2h05m30s appends hours 2 and minutes 5, while
			// 1h00m20s shows only the hour part.
			if(change.Hours > 0)
				_text += change.Hours.ToString() + mgr.GetValue("RaidBossTimeHour");
			if(change.Minutes > 0)
				_text += change.Minutes.ToString() + mgr.GetValue("RaidBossTimeMin");
		}
		return _text;
	}
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='mgr'>
	/// Mgr.
	/// </param>
	/// <param name='dict'>
	/// Dict.
	/// </param>
	/// <param name='res'>
	/// Res.
	/// </param>
	/// <param name='current_time'>
	/// Current_time.
	/// </param>
    public void SetData(ShopItemInfo data, NvLocalizationManager mgr, System.Collections.Generic.Dictionary<string, DictItem> dict, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, CommonRes>> res, int current_time)
	{
        Vector3 ratio = Utility.GetScreenRatio();
        m_rootTransForm.localScale = ratio;

		m_localMgr = mgr;
		m_CurrentTime = current_time;
		data.current_time = current_time;
		mData = data.Clone();
		// The good_id is turned into a string key; the icon comes from the inner entry keyed "0",
		// and the libao sprite is used when the id is absent.
		if(res.ContainsKey("" + data.good_id))
		{
			string _res_filename = res["" + data.good_id]["0"].res_filename;
			m_ImgItemIcon.spriteName = _res_filename;
		}
		else
		{
			m_ImgItemIcon.spriteName = "libao";
		}
		m_LabelType.text = GetItemTypeName(data.item_type);
		// Uses localmgr from Awake rather than mgr, and appends lv_required directly after the
		// caption.
		m_LabelNeedLv.text = localmgr.GetValue("ShopSellItemNeedLv") + data.lv_required;
		if(dict.ContainsKey("" + data.good_id))
		{
			m_LabelName.text = dict["" + data.good_id].name;	
		}
		else
		{
			m_LabelName.text = string.Empty;	
		}
		
		m_LabelOrgPrice.text = mgr.GetValue("OrgPriceStr") + mgr.GetValue("Colon");
		m_labelOrgPriceNum.text = data.original_price.ToString();
		// Both currency icons come from the same pay_type, so the original and current price
		// always show the same currency.
		m_ImgOrgMoney.spriteName = SetMoneyIcon(data.pay_type);
		m_ImgOrgMoney.setVisible(true);
		m_ImgBar.enabled = true;
		
		m_LabelCurPrice.text = mgr.GetValue("CurPriceStr") + mgr.GetValue("Colon");
		// NGUI color tag that draws the current price green.
		m_LabelCurPriceNum.text = "[00ff00]" + data.present_price.ToString();
		m_ImgCurMoney.spriteName = SetMoneyIcon(data.pay_type);
		m_ImgCurMoney.setVisible(true);
		
		m_ImgSign.spriteName = GetItemSign();
	}
	
	/// <summary>
	/// 获取道具类型名
	/// </summary>
	/// <returns>
	/// The item type name.
	/// </returns>
	/// <param name='type'>
	/// Type.
	/// </param>
	private string GetItemTypeName(int type)
	{
		string _item_type_name = string.Empty;
		switch(type)
		{
		case 1:
			_item_type_name = localmgr.GetValue("ShopSellItemType_Material");
			break;
		case 2:
			_item_type_name = localmgr.GetValue("ShopSellItemType_Gift");
			break;
		case 3:
			_item_type_name = localmgr.GetValue("ShopSellItemType_Trap");
			break;
		case 4:
			_item_type_name = localmgr.GetValue("ShopSellItemType_Scroll");
			break;
		// An unknown type leaves the type label empty.
		default:
			break;
		}
		return _item_type_name;
	}
	
	/// <summary>
	/// Gets the item sign.
	/// </summary>
	private string GetItemSign()
	{
		return "kuang_li";
	}
}
