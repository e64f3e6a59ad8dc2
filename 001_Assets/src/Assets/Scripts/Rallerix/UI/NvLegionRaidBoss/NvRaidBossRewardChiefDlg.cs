using UnityEngine;
public class NvRaidBossRewardChiefDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	//DECLARE ELEMENT COLLECTOR END

	// the reply holds nothing for the chief: as the common reward with nothing to show
	protected override void OnDlgInit()
	{
		base.OnDlgInit();
		this.setVisible(false);
		OnOver();
	}
}
