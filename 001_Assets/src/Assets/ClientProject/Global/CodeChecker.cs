using System.Collections.Generic;
using System.Diagnostics;

// Times stretches of code for NvGlobalFunc.BeginCheckCode / EndCheckCode: BeginCheck notes where (the caller's
// file and line) and when a stretch starts, EndCheck closes the latest open one and logs how long it took, from
// where to where. Stretches nest.
public static class CodeChecker
{
	private class CheckPoint
	{
		public string tag;
		public Stopwatch watch;
	}

	private static Stack<CheckPoint> s_Open = new Stack<CheckPoint>();

	public static void BeginCheck(string tag)
	{
		CheckPoint point = new CheckPoint();
		point.tag = tag;
		point.watch = Stopwatch.StartNew();
		s_Open.Push(point);
	}

	public static void EndCheck(string tag)
	{
		if (s_Open.Count == 0)
		{
			Utility.DebugLogWarning("CodeChecker: EndCheck without BeginCheck at " + tag);
			return;
		}
		CheckPoint point = s_Open.Pop();
		point.watch.Stop();
		Utility.DebugLog("CodeChecker: " + point.tag + " -> " + tag + " : " + point.watch.Elapsed.TotalMilliseconds.ToString("0.000") + " ms");
	}
}
