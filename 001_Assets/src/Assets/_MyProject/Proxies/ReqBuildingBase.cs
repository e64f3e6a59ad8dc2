// A building (and its level) an upgrade needs (MsgConstructionContents.cond.req_bList).
public class ReqBuildingBase
{
	public int bldg_id;
	public int bldg_lv;
}
