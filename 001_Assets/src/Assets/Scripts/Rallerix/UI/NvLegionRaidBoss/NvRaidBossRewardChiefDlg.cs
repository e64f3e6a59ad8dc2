using UnityEngine;
public class NvRaidBossRewardChiefDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	//DECLARE ELEMENT COLLECTOR END
}
