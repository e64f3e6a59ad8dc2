// Proxy slot id of GetProxy as NvDailyChallengeUISceneView names it (an NvProxy.EProxyType)
public static class NvProxyFactory
{
	public static class E_PROXY_TYPE
	{
		public const int EPT_CHALLENGE_INIT = (int)NvProxy.EProxyType.ePT_ChallengeInit;
	}
}
