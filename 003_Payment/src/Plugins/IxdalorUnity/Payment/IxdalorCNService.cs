using UnityEngine;

public class IxdalorCNService{

#if (UNITY_IPHONE ||UNITY_ANDROID)

	public static void setMenubarVisibility(string text)
	{
        IxdalorManager.setMenubarVisibility(text);
	}

	public static void setMenubarPosition(string text)
	{
        IxdalorManager.setMenubarPosition(text);
	}

	public static void openHomePage(DialogCompleteCallBackLib.onDismiss onDismiss){
		IxdalorManager.openHomePage( onDismiss);
	}

	public static void getMarketCode(MarketCodeCallBackLib.OnGetMarketCode onMarketcode) {
        IxdalorManager.IxdalorGetMarketCode(onMarketcode);
	}
#endif
}
