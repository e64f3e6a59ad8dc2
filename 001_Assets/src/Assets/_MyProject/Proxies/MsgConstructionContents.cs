using System.Collections.Generic;

// Reply of a building's detail (getBldgDetail): the building, what its upgrade needs, what a harvest gives,
// and the player's materials.
public class MsgConstructionContents : MsgBase
{
	// the upgrade's needs; no_data 1 when there is no next level
	public class Condition
	{
		public int price;
		public int maturity;
		public int req_lv;
		public int no_data;
		public List<ReqMaterialBase> req_mList;
		public List<ReqBuildingBase> req_bList;
	}

	public BuildingData building;
	public Condition cond;
	public RewardBase reward;
	public List<MaterialAtom> mlist = new List<MaterialAtom>();
}
