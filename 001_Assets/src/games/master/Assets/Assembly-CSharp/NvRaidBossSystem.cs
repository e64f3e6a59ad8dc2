/*
 * Switches a raid area dialog to the mode for raidBossType; multi and union modes also open the
 * boss list, and a null dialog is ignored.
 */
using UnityEngine;

public class NvRaidBossSystem : MonoBehaviour {
	public RaidBossType raidBossType;
	
	public void UpdateRaidModel(NvUIRaidAreaDlg dlg){
		if( dlg != null ){
		if (raidBossType == RaidBossType.NORMAL) {
			dlg.OnClickNormal();
		} else if (raidBossType == RaidBossType.MULTI) {
			dlg.OnClickMulti();
			dlg.OnBossList();
		} else if (raidBossType == RaidBossType.UNION) {
			dlg.OnClickUnion();
			dlg.OnBossList();
		}
		}
	}
	
}
