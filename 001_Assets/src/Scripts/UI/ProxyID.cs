// Proxy slot id of GetProxy as NvUIFormingPetTabPage2 names it (an NvProxy.EProxyType)
public static class ProxyID
{
	public const int PROXY_FORMING = (int)NvProxy.EProxyType.ePT_Forming;
}
