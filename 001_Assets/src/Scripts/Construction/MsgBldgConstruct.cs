// Reply of building, upgrading and selling a building (bldgConstruct, bldgUpgrade, bldgSell).
public class MsgBldgConstruct : MsgBase
{
	public BuildingData building;
}
