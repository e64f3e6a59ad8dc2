// Proxy slot ids of GetProxy as NvPlayerBuildingProxy names them (NvProxy.EProxyType)
public static class NV_PROXY
{
	public const int BUILDING_PROXY = (int)NvProxy.EProxyType.ePT_Building;
	public const int INVENTORY_PROXY = (int)NvProxy.EProxyType.ePT_Inventory;
}
