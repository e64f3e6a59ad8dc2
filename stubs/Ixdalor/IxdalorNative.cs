// Stand-in for the game's Java side on Android (the Ixdalor native plugin: the class Utility.m_JavaClass holds, its
// static m_pInstance): the weibo share. The plugin reports back as the native side does, by sending "OnWeiboShare"
// with "<kind>,<report>" (WeiboShareKind, WeiboShareCBKind) to the object EventManager, on the next frame.
// - Authorizing (OauthSina/OauthTencent) signs in at once; a share (SendSinaWeiBo/SendTencentWeiBo) is kept in Posts
//   for the run and reported sent.
using System.Collections.Generic;
using UnityEngine;

public class IxdalorNative : AndroidJavaObject
{
	public static readonly List<string> Posts = new List<string>();

	public override T GetStatic<T>(string fieldName)
	{
		return fieldName == "m_pInstance" ? (T)(object)this : default(T);
	}

	public override void Call(string methodName, params object[] args)
	{
		int kind = methodName.Contains("Sina") ? (int)WeiboShareKind.Sina : (int)WeiboShareKind.Tencent;
		WeiboShareCBKind report = WeiboShareCBKind.AUTH_FINISH;
		if (methodName.StartsWith("Send"))
		{
			Posts.Add((string)args[0]);
			report = WeiboShareCBKind.SEND_FINISH;
		}
		IxdalorDispatcher.Answer(() => GameObject.Find("EventManager").SendMessage("OnWeiboShare", kind + "," + (int)report));
	}
}
