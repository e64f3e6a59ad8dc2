/*
 * Groups the data used to manage a guild: a brief that adds outside and inside bulletins and a
 * maximum level to the base item info, the list of applying members, and a level-up status with
 * the previous level.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnionManageBrief : UnionItemInfo
{
	public string bulletin_out;
	public string bulletin_in;
 	public int level_max;
	
	public UnionManageBrief()
	{
		bulletin_out = string.Empty;
		bulletin_in = string.Empty;
	}
	
	public void Clear()
	{
		bulletin_out = string.Empty;
		bulletin_in = string.Empty;
		base.Clear();
	}
}

public class UnionManageLevelup
{
	public int status;
	public int old_level;

}

public class UnionManageInfo
{
	public UnionManageBrief		brief = new UnionManageBrief();
	public List<UnionApplyMemeberInfo> member = new List<UnionApplyMemeberInfo>();
	public UnionManageLevelup	levelup = new UnionManageLevelup();
}
