/*
 * Purchase quantity dialog for one shop item. SetDisplay clones the record, starts the count at 1,
 * and takes the present price as the unit price. It reads the player's balance in the currency
 * named by pay_type, then fills the icon, name, description and currency icon. The add and
 * decrease handlers each play a click sound, change mGoodNum and call OnDisplayNum, which redraws
 * the count and the total against the balance.
 */
using UnityEngine;

/// <summary>
/// 商店购买子对话框
/// </summary>
public class NvShopSubDlg : MonoBehaviour 
{
    public UILabel m_LabelItemName;
    public UISprite m_ImgItem;
    public UILabel m_LabelItemDesc;
    public UILabel m_LabelItemNum;
    public UILabel m_LabelTotalMoney;
    public UISprite m_ImgMoney;
    public NvUIButton m_BtnConfirm;
    public NvUIButton m_BtnCancel;
	public ShopItemInfo mData;
	/// <summary>
	/// These -1 defaults hold until SetDisplay runs; OnDisplayNum multiplies and compares whatever
	/// values mPrice and mHoldMoney hold at the time.
	/// </summary>
	public int mGoodNum = -1;
	public int mPrice = -1;
	public int mHoldMoney = -1;
	
	/// <summary>
	/// 增加一个
	/// </summary>
	private void OnAddNum()
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		mGoodNum ++;
        OnDisplayNum();
	}

	/// <summary>
	/// 增加十个
	/// </summary>
	private void OnAddTenNum()
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		mGoodNum += 10;
        OnDisplayNum();
	}

	/// <summary>
	/// 减少一个
	/// </summary>
	private void OnDecreaseNum()
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		mGoodNum --;
		if(mGoodNum < 0)
			mGoodNum = 0;
        OnDisplayNum();
	}

	/// <summary>
	/// 减少十个
	/// </summary>
	private void OnDecreaseTenNum() 
	{
		(Singlton.getInstance("NvSoundController")as NvSoundController).PlaySe ("se_click", false);
		// Clamped at zero, so a count of 3 minus ten gives 0 rather than -7.
		mGoodNum -= 10;
		if(mGoodNum < 0)
			mGoodNum = 0;
        OnDisplayNum();
	}

	private void OnDisplayNum()
	{
		m_LabelItemNum.text = mGoodNum.ToString();
		int _total_money = mGoodNum * mPrice;
		string sMoney = string.Empty;
		// The total turns red only when it exceeds the balance. For example, price 30, count 4 and
		// balance 100 give 120/[ff0000]100, and only the part after the slash is colored.
		if(mHoldMoney < _total_money)
		{
			sMoney = "[ff0000]";
		}		
		m_LabelTotalMoney.text = (mGoodNum * mPrice).ToString() + "/" + sMoney + mHoldMoney.ToString();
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
		switch(pay_type)
		{
		// In this dialog, pay type 1 and any unknown value map to ncoin.
		case 1:
			return "ncoin";
		case 2:
			return "money";
		case 3:
			return "maturity";
		default:
			return "ncoin";
		}
	}

	/// <summary>
	/// 设置显示数据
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
	/// <param name='player'>
	/// Player.
	/// </param>
    public void SetDisplay(ShopItemInfo data, NvLocalizationManager mgr, System.Collections.Generic.Dictionary<string, DictItem> dict, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, CommonRes>> res, NvPlayer player)
	{
		mData = data.Clone();
		mGoodNum = 1;
		mPrice = data.present_price;
		// A pay_type outside 1 to 3 leaves mHoldMoney at its previous value, which is -1 on the
		// first call.
		switch(data.pay_type)
		{
		case 1:
			mHoldMoney = player.mCoin;
			break;
		case 2:
			mHoldMoney = player.money;
			break;
		case 3:
			mHoldMoney = player.maturity;
			break;
		}
        // Runs after mPrice and mHoldMoney are set, so the first total is one unit price against
        // the correct balance.
        OnDisplayNum();
		if(res.ContainsKey("" + data.good_id))
		{
			string _res_filename = res["" + data.good_id]["0"].res_filename;
			m_ImgItem.spriteName = _res_filename;
		}
		else
		{
			m_ImgItem.spriteName = "libao";
		}
		if(dict.ContainsKey("" + data.good_id))
		{
			m_LabelItemName.text = dict["" + data.good_id].name;
			m_LabelItemDesc.text = dict["" + data.good_id].description;
		}
		else
		{
			m_LabelItemName.text = string.Empty;
			m_LabelItemDesc.text = string.Empty;
		}
		m_ImgMoney.spriteName = SetMoneyIcon(data.pay_type);
	}
}
