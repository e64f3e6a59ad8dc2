// Proxy slot id of GetProxy as NvConstructionModel names it (an NvProxy.EProxyType)
public static class PlayerDataXProxyType
{
	public const int PDXPT_DATAXCHANGE = (int)NvProxy.EProxyType.ePT_PlayerDataXChange;
}
