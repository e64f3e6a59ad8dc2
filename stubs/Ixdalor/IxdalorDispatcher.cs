// Stand-in for the Ixdalor platform SDK (a Mobage-like SDK; a stand-in, the service is not rebuilt): the dispatcher
// that brings the SDK's answers back to the game. The real SDK answers from its native side on a later frame
// (UnitySendMessage); here an answer is queued and run by this component's Update on the next frame, so a caller
// that changes its own state right after the call (NvUnionCreateDlg: checkProfanity, then ++mState) sees the answer
// after that change, as on a device.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class IxdalorDispatcher : MonoBehaviour
{
	static IxdalorDispatcher s_Instance;
	static readonly Queue<Action> s_Answers = new Queue<Action>();

	internal static void Answer(Action answer)
	{
		s_Answers.Enqueue(answer);
		if (s_Instance == null) {
			GameObject go = new GameObject("IxdalorDispatcher");
			s_Instance = go.AddComponent<IxdalorDispatcher>();
			DontDestroyOnLoad(go);
		}
	}

	void Update()
	{
		// answers queued while these run wait for the next frame
		for (int n = s_Answers.Count; n > 0; n--)
			s_Answers.Dequeue()();
	}

	// The native side hands strings over as UTF-8 bytes, one char per byte; this makes them C# text again.
	// A string that is not such a byte string (a char above 0xFF, or bytes that are not UTF-8) is returned as it is.
	public static string UTF8ToUnicode(string utf8)
	{
		if (utf8 == null)
			return string.Empty;
		byte[] bytes = new byte[utf8.Length];
		for (int i = 0; i < utf8.Length; i++) {
			if (utf8[i] > 0xFF)
				return utf8;
			bytes[i] = (byte)utf8[i];
		}
		try {
			return new UTF8Encoding(false, true).GetString(bytes);
		} catch (ArgumentException) {
			return utf8;
		}
	}

	// What the native side does to a string it sends: its UTF-8 bytes, one char per byte.
	internal static string UnicodeToUTF8(string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		char[] chars = new char[bytes.Length];
		for (int i = 0; i < bytes.Length; i++)
			chars[i] = (char)bytes[i];
		return new string(chars);
	}
}
