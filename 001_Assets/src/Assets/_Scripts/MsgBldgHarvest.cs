// Reply of a harvest (bldgHarvest): the building after it and what it gave.
public class MsgBldgHarvest : MsgBase
{
	public BuildingData building;
	public RewardBase reward;
}
