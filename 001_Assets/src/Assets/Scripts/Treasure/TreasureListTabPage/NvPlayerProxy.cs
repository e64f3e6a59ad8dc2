// Proxy slot ids of GetProxy as TreasureListTabPage names them (NvProxy.EProxyType)
public static class NvPlayerProxy
{
	public static class NvProxyType
	{
		public const int COLLECTION = (int)NvProxy.EProxyType.ePT_Collection;
		public const int MATERIAL = (int)NvProxy.EProxyType.ePT_Inventory;
	}
}
