/*
 * Guild list data: limits plus an entry array and an applied-flag array, both LIST_DISP_MAX long.
 */
using UnityEngine;

public class UnionListInfo 
{
	public int union_max;
	public int union_create_level_min;
	public UnionItemInfo[] union_list = new UnionItemInfo[NvUnionListDlg.LIST_DISP_MAX];
	public bool[] union_applied = new bool[NvUnionListDlg.LIST_DISP_MAX];
}
