using System.Collections.Generic;

// Reply of the scroll list (getScrollList).
public class MsgCharaScrollList : MsgBase
{
	public List<NvPlayerData.NvScrollAttrData> slist = new List<NvPlayerData.NvScrollAttrData>();
}
