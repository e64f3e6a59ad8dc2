// The logging helpers under the NvUtil namespace, as the network helper and the user data parser call them;
// they hand on to the game's Utility.
namespace NvUtil
{
	public static class Utility
	{
		public static void DebugLog(object message)
		{
			global::Utility.DebugLog(message);
		}

		public static void DebugLogError(object message)
		{
			global::Utility.DebugLogError(message);
		}
	}
}
