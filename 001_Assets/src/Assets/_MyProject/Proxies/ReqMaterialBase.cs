// A material an upgrade needs (MsgConstructionContents.cond.req_mList).
public class ReqMaterialBase
{
	public int material_id;
	public int amount;
}
