using UnityEngine;

// The helpers the title and training screens were written against (namespace Ballance); they hand on to the
// game's Utility.
namespace Ballance
{
	public static class Utility
	{
		public static void DebugLog(object message, Object context = null, bool isBreak = false)
		{
			global::Utility.DebugLog(message, context, isBreak);
		}

		public static void DebugLogWarning(object message, Object context = null, bool isBreak = false)
		{
			global::Utility.DebugLogWarning(message, context, isBreak);
		}

		public static void DebugLogError(object message, Object context = null, bool isBreak = false)
		{
			global::Utility.DebugLogError(message, context, isBreak);
		}

		public static void SetMenuBarVisible(bool visible)
		{
			global::Utility.SetMenuBarVisible(visible);
		}

		public static bool InputPlayerIDChk(string str)
		{
			return global::Utility.InputPlayerIDChk(str);
		}

		public static void enumWidgets(Transform root, global::Utility.widgetCallback callback, object args = null)
		{
			global::Utility.enumWidgets(root, callback, args);
		}
	}
}
