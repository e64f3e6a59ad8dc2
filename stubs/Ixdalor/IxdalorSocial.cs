// Stand-in for the Ixdalor platform SDK (a Mobage-like SDK; a stand-in, the service is not rebuilt): sign-in,
// remote-notification setting and profanity check. Answers come on the next frame (IxdalorDispatcher).
// - Sign-in: PlatformRegister waits for the login to complete before it goes on, so the player is signed in at once
//   as one fixed local user (LocalUserId).
// - Remote notifications: the on/off setting is kept in memory (on at first).
// - Profanity: the text is checked against a short local word list; true means the text is clean, as the callers read it.
using System;

public class IxdalorPlatform
{
	public delegate void OnLoginComplete(string userId);
	public delegate void OnLoginRequired();
	public delegate void OnLoginCancel();
	public delegate void OnLoginError(IxdalorError error);

	public const string LocalUserId = "local_user";

	public static void addLoginListener(OnLoginComplete onComplete, OnLoginRequired onRequired, OnLoginCancel onCancel, OnLoginError onError)
	{
		IxdalorDispatcher.Answer(() => onComplete(LocalUserId));
	}

	// The stand-in never shows the dashboard, so it is never dismissed.
	public static void addDashBoardListener(AddDashBoardCallBackLib.OnDis onDismiss)
	{
	}
}

public class IxdalorSocialRemoteNotification
{
	static bool s_Enabled = true;

	public static void getRemoteNotificationsEnabled(RemoteNotificationGetEnableCallBackLib.OnSuccess onSuccess,
		RemoteNotificationGetEnableCallBackLib.OnError onError)
	{
		RemoteNotificationGetEnableCallBackLib.OnComplete complete = new RemoteNotificationGetEnableCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		string enabled = s_Enabled ? "true" : "false";
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(enabled));
	}

	public static void setRemoteNotificationsEnabled(bool enabled, RemoteNotificationSetEnableCallBackLib.OnSuccess onSuccess,
		RemoteNotificationSetEnableCallBackLib.OnError onError)
	{
		RemoteNotificationSetEnableCallBackLib.OnComplete complete = new RemoteNotificationSetEnableCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		s_Enabled = enabled;
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(string.Empty));
	}
}

public class IxdalorProfanity
{
	static readonly string[] s_Words = { "fuck", "shit", "bitch", "cunt", "asshole", "傻逼", "操你", "死ね" };

	public static void checkProfanity(string text, Action<bool> onSuccess, Action<IxdalorError> onError)
	{
		if (text == null) {
			IxdalorError error = new IxdalorError();
			error.code = 400;
			error.description = "No text.";
			IxdalorDispatcher.Answer(() => onError(error));
			return;
		}
		string lower = text.ToLowerInvariant();
		bool clean = true;
		foreach (string word in s_Words) {
			if (lower.Contains(word))
				clean = false;
		}
		IxdalorDispatcher.Answer(() => onSuccess(clean));
	}
}
