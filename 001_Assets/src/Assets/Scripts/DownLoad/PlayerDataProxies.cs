namespace NetworkUtils
{
	// Proxy slot id of GetProxy as NvShopDlg names it (an NvProxy.EProxyType)
	public static class PlayerDataProxies
	{
		public const int eShop = (int)NvProxy.EProxyType.ePT_Shop;
	}
}
