// Proxy slot id of GetProxy as NvUILineageTabPage2 names it (an NvProxy.EProxyType)
public static class E_PlayerProxyType
{
	public const int ePPT_FormingProxy = (int)NvProxy.EProxyType.ePT_Forming;
}
