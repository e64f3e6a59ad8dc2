/*
 * Drives a statue-visit button from a server message. SetMsg shows either a visit count with cost,
 * or, when available is 3, a disabled countdown. Update then ticks that countdown each frame and,
 * when it runs out, restores the first layout and enables the button.
 */
using UnityEngine;
using System;

public class NvVisitButton : MonoBehaviour {
    public UILabel label1;
    public UILabel label2;
    public UISprite spirit1;

    public UISprite sprite2;
    public UILabel useLabel;
    public UISprite useType;
    public UILabel useNum;
    /// <summary>
    /// Local time when the countdown ends; stays default until a state-3 message arrives.
    /// </summary>
    DateTime outTime;
	int availableType;
	/// <summary>
	/// Reset by each SetMsg so the restore in Update runs once per message.
	/// </summary>
	bool bFrush;

    public void SetMsg(MsgUnionStatueVisit msg)
    {
		bFrush = true;
        NvLocalizationManager nm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		availableType = msg.available;//0:可用 1：花费不足 2：次数已用完 3：失败时间不足
		
		if(availableType != 3)
		{
	        label1.gameObject.SetActive(true);
	        label1.text = string.Format(nm.GetValue("VillageStatueBtnLabel"), msg.visit_num + "/" + msg.limit_num);
	        label2.gameObject.SetActive(false);

	        spirit1.gameObject.SetActive(true);
	        sprite2.gameObject.SetActive(false);

	        useLabel.gameObject.SetActive(true);
	        useType.gameObject.SetActive(true);
	        useNum.gameObject.SetActive(true);

	        useType.spriteName = msg.cost_type == 0 ? "money" : "ncoin";
	        useNum.text = msg.cost_num.ToString();

	        // Only state 0 makes the button clickable; states 1 and 2 show the cost but disable
	        // it.
	        GetComponent<UIButton>().isEnabled = msg.available == 0;
		}
		else
		{
			// leave_time counts seconds from now; 3725 shows 1:2 here until Update reformats it as
			// 1:02:05.
			outTime = System.DateTime.Now.AddSeconds(msg.leave_time);
			TimeSpan tt = outTime - DateTime.Now;
	        label2.gameObject.SetActive(true);
			label2.GetComponent<UILabel>().text = string.Format(nm.GetValue("VillageStatueBtnLabelNtf"), tt.Hours.ToString() + ":" + tt.Minutes.ToString());
	        label1.gameObject.SetActive(false);
			// Filled while hidden so it is ready when Update reveals it after expiry.
			label1.text = string.Format(nm.GetValue("VillageStatueBtnLabel"), msg.visit_num + "/" + msg.limit_num);

	        sprite2.gameObject.SetActive(true);
	        spirit1.gameObject.SetActive(false);

			useLabel.gameObject.SetActive(false);
			useType.gameObject.SetActive(false);
			useNum.gameObject.SetActive(false);

			GetComponent<UIButton>().isEnabled = false;
		}
    }



	void Update()
	{
		if(availableType == 3)
		{
			if(outTime != default(DateTime))
			{
		        TimeSpan time = outTime - System.DateTime.Now;
		        NvLocalizationManager nm = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		        if (time > TimeSpan.Zero)
		        {
		            // Hours appear only while a whole hour remains, so 125 seconds shows 02:05.
		            label2.text = string.Format(nm.GetValue("VillageStatueBtnLabelNtf"), ((int)time.TotalHours > 0 ? ((int)time.TotalHours).ToString() + ":" : "") + time.Minutes.ToString().PadLeft(2,'0') + ":" + time.Seconds.ToString().PadLeft(2,'0'));
		        }
				else if(bFrush)
				{
					// Cleared first so later frames past expiry do nothing.
					bFrush = false;
			        label1.gameObject.SetActive(true);
			        spirit1.gameObject.SetActive(true);
			        label2.gameObject.SetActive(false);
			        sprite2.gameObject.SetActive(false);
					GetComponent<UIButton>().isEnabled = true;
				}
			}
		}
	}
}
