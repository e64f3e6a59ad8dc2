/*
 * A patrol button that fills its labels and sprites from a FormingSearchButton and keeps that
 * button's id, step, price inputs and position for later reads. show picks the currency icon from
 * the new-style flag or the gacha type. It colours the cost red when the current player's balance
 * is below base price times discount rate, and writes a "cost/consec_num" line followed by a
 * localized suffix. The fields are set only when show gets a non-null button and mButton is
 * assigned, so the properties return defaults until then.
 */
using UnityEngine;
public class NvSearchButton : MonoBehaviour
{
    public NvUIButton mButton;
	public NvUILabel mButtonDesc;                    		
    public NvUILabel mButtonDetail;                    		
    public UISprite mButtonBG;                        //背景图片
    public UISprite mButtonItem;        //价钱类型图片



    int event_id;                   //巡查活动的id，用于发寻路信息
    int step;                          	//步骤
    int gacha_type; 					//消耗的货币类型
    int new_gacha_flag; 			    //新旧类型
    int consec_num;                  	//总过程
    int base_price;	 					//基础价格
    int location;		              	//按钮的位置编号	
    double discount_rate;				//打折率


    //新增属性
    public int Event_id
    {
        get
        {
            return event_id;
        }
    }
    public int Step
    {
        get
        {
            return step;
        }
    }
    public int Gacha_type
    {
        get
        {
            return gacha_type;
        }
    }
    public int New_gacha_flag
    {
        get
        {
            return new_gacha_flag;
        }
    }

    public int Consec_num
    {
        get
        {
            return consec_num;
        }
    }
    public int Price
    {
        get
        {
            // The product is truncated toward zero. For example, a base of 100 at rate 0.855 gives
            // 85.5, which becomes 85.
            int price = (int)(base_price * discount_rate);
            return price;
        }
    }
    public int Location
    {
        get
        {
            return location;
        }
    }
    //显示一个巡查按钮
    public void show(FormingSearchButton button, int maturity, int mcoin)
    {
        if (button != null &&  mButton != null )
        {
            //有两种巡查方式
            //一种是旧的使用成熟度来巡查
            //一种是新的使用机械币来巡查
            string str = "[000000]";
            // With no current player both balances stay 0, so any positive price shows in red.
            int playMaturity = 0;
            int playCoin = 0;
            int price = (int)(button.base_price * button.discount_rate);
            
            NvPlayerManager player = Singlton.getInstance("NvPlayerManager") as NvPlayerManager;
            if (player.CurrentPlayer != null)
            {
                playMaturity = player.CurrentPlayer.maturity;
                playCoin = player.CurrentPlayer.mCoin;
            }
                //新型巡查
            if(button.new_gacha_flag!=0)
            {
                mButtonItem.spriteName = "mcoin";
                if (playCoin < price)
                {
                    str = "[ff0000]";
                }
            }
            else if(button.gacha_type==(int)ITEM_TYPE.MATURITY)
            {//旧型巡查
                mButtonItem.spriteName = "maturity";
                if (playMaturity < price)
                {
                    str = "[ff0000]";
                }
            }
            else if(button.gacha_type==(int)ITEM_TYPE.MONEY)
            {//旧型巡查
                mButtonItem.spriteName = "mcoin";
                if (playCoin < price)
                {
                    str = "[ff0000]";
                }
            }
            //刷新按钮数据
            if (mButtonDesc != null)
            {
                mButtonDesc.text = "[000000]" + button.description;
            }

            if (mButtonDetail != null)
            {
			    // Old-style buttons show the computed discounted price. New-style buttons show
			    // button.price as given, although the red check above used the computed price.
			    if(button.new_gacha_flag==0)
				{
				    mButtonDetail.text = str + ((int)(button.base_price * button.discount_rate)).ToString() + "/" + button.consec_num.ToString() + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("PatrolTotalTimeSecond");
				}
                else
                {
                       mButtonDetail.text = str + button.price.ToString() + "/" + button.consec_num.ToString() + (Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager).GetValue("PatrolTotalTimeSecond");
                }
            }

            if (mButtonBG != null)
            {
                mButtonBG.spriteName = button.bgimage;
                mButtonBG.gameObject.transform.localScale = new Vector3(340, 145, 1);
            }

            // These stored copies are what the read-only properties and Price return.
            event_id = button.event_id;
            step = button.step;
            consec_num = button.consec_num;
            gacha_type = button.gacha_type;
            new_gacha_flag = button.new_gacha_flag;
            base_price = button.base_price;
            discount_rate = button.discount_rate;
            location = button.location;
        }
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
