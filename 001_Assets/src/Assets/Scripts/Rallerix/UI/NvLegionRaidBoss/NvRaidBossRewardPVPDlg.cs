using UnityEngine;

public class NvRaidBossRewardPVPDlg : NvRaidRewardBase
{
	//DECLARE ELEMENT COLLECTOR BEGIN
	//DECLARE ELEMENT COLLECTOR END
}
