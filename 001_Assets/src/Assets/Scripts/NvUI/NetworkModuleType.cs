// Proxy slot id of GetProxy as NvUIFormingNinjaEvolutionPage names it (an NvProxy.EProxyType)
public static class NetworkModuleType
{
	public static class ENUM_PROXY
	{
		public const int eNMP_FORMING = (int)NvProxy.EProxyType.ePT_Forming;
	}
}
