// Proxy slot id of GetProxy as NvCharaSlot/NvPetFormingSlot name it (an NvProxy.EProxyType)
public static class NvProxyId
{
	public const int FORMING_PROXY = (int)NvProxy.EProxyType.ePT_Forming;
}
