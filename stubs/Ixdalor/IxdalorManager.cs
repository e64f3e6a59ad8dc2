// Stand-in for the Ixdalor platform SDK (a Mobage-like SDK; a stand-in, the service is not rebuilt): IxdalorManager,
// the entry the 003_Payment services call. Answers come on the next frame (IxdalorDispatcher) through the game's own
// *CallBackLib.OnComplete adapters (002_part), fed with the strings the native side would send.
// - Text data (IxdalorJPTextdata): entries are kept in memory, per group, for the run.
// - Location (IxdalorCNLBS): there is no location service: getLocation/updateLocation answer an error; the nearby
//   searches answer an empty list (no other user is known).
// - Documents (IxdalorJPService): no document is shown; the dialog is dismissed at once.
// - Billing: the balance is 0 (see IxdalorBilling.cs); only a test may set it, with SetBalanceForTest.
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

public class IxdalorManager
{
	internal static int s_Balance;
	static readonly Dictionary<string, List<IxdalorText>> s_TextGroups = new Dictionary<string, List<IxdalorText>>();
	static int s_LastEntryId;

	// For tests only; nothing in the game calls it.
	public static void SetBalanceForTest(int balance)
	{
		s_Balance = balance;
	}

	internal static string ErrorJson(int code, string description)
	{
		IxdalorError error = new IxdalorError();
		error.code = code;
		error.description = description;
		return NvLitJson.JsonMapper.ToJson(error);
	}

	//+--- LBS

	const string NoLocation = "Location service is not available.";
	const string NoOneNearby = "{Users::},{start::0},{count::0},{total::0}";

	public static void getLocation(GetLocationCallBackLib.OnSuccess onSuccess, GetLocationCallBackLib.OnError onError)
	{
		GetLocationCallBackLib.OnComplete complete = new GetLocationCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		string error = ErrorJson(503, NoLocation);
		IxdalorDispatcher.Answer(() => complete.GetonError(error));
	}

	public static void updateLocation(UpdateLBSCallBackLib.OnSuccess onSuccess, UpdateLBSCallBackLib.OnError onError)
	{
		UpdateLBSCallBackLib.OnComplete complete = new UpdateLBSCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		string error = ErrorJson(503, NoLocation);
		IxdalorDispatcher.Answer(() => complete.GetonError(error));
	}

	public static void getNearbyFriends(string distance, IxdalorOption option,
		GetNearbyFriendsCallBackLib.OnSuccess onSuccess, GetNearbyFriendsCallBackLib.OnError onError)
	{
		GetNearbyFriendsCallBackLib.OnComplete complete = new GetNearbyFriendsCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(NoOneNearby));
	}

	public static void getNearbyUsers(string distance, IxdalorOption option,
		GetNearbyUsersCallBackLib.OnSuccess onSuccess, GetNearbyUsersCallBackLib.OnError onError)
	{
		GetNearbyUsersCallBackLib.OnComplete complete = new GetNearbyUsersCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(NoOneNearby));
	}

	//+--- Documents

	public static void openDocument(string documentType, DialogCompleteCallBackLib.onDismiss onDismiss)
	{
		IxdalorDispatcher.Answer(() => onDismiss());
	}

	//+--- Text data

	static IxdalorText FindEntry(string groupName, string entryId)
	{
		List<IxdalorText> group;
		if (groupName == null || !s_TextGroups.TryGetValue(groupName, out group))
			return null;
		return group.Find(e => e.id == entryId);
	}

	static string EntryNotFound(string groupName, string entryId)
	{
		return ErrorJson(404, "Entry " + entryId + " not found in group " + groupName + ".");
	}

	public static void textDataGetEntries(string groupName, List<string> entryIds,
		TextdataGetEntriesCallBackLib.OnSuccess onSuccess, TextdataGetEntriesCallBackLib.OnError onError)
	{
		TextdataGetEntriesCallBackLib.OnComplete complete = new TextdataGetEntriesCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		StringBuilder answer = new StringBuilder();
		if (entryIds != null) {
			foreach (string id in entryIds) {
				IxdalorText entry = FindEntry(groupName, id);
				if (entry == null) {
					string error = EntryNotFound(groupName, id);
					IxdalorDispatcher.Answer(() => complete.GetonError(error));
					return;
				}
				answer.Append("entry::").Append(JsonConvert.SerializeObject(entry));
			}
		}
		string utf8 = IxdalorDispatcher.UnicodeToUTF8(answer.ToString());
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(utf8));
	}

	public static void textDataCreateEntries(string groupName, IxdalorText entry,
		TextdataCreateEntriesCallBackLib.OnSuccess onSuccess, TextdataCreateEntriesCallBackLib.OnError onError)
	{
		TextdataCreateEntriesCallBackLib.OnComplete complete = new TextdataCreateEntriesCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		if (string.IsNullOrEmpty(groupName) || entry == null) {
			string error = ErrorJson(400, "A group name and an entry are needed.");
			IxdalorDispatcher.Answer(() => complete.GetonError(error));
			return;
		}
		List<IxdalorText> group;
		if (!s_TextGroups.TryGetValue(groupName, out group)) {
			group = new List<IxdalorText>();
			s_TextGroups[groupName] = group;
		}
		IxdalorText created = new IxdalorText();
		created.id = (++s_LastEntryId).ToString();
		created.data = entry.data;
		group.Add(created);
		string utf8 = IxdalorDispatcher.UnicodeToUTF8(JsonConvert.SerializeObject(created));
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(utf8));
	}

	public static void textDataUpdateEntries(string groupName, string entryId, IxdalorText entry,
		TextdataUpdateEntriesCallBackLib.OnSuccess onSuccess, TextdataUpdateEntriesCallBackLib.OnError onError)
	{
		TextdataUpdateEntriesCallBackLib.OnComplete complete = new TextdataUpdateEntriesCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		IxdalorText stored = FindEntry(groupName, entryId);
		if (stored == null || entry == null) {
			string error = EntryNotFound(groupName, entryId);
			IxdalorDispatcher.Answer(() => complete.GetonError(error));
			return;
		}
		stored.data = entry.data;
		IxdalorDispatcher.Answer(() => complete.GetonSuccess());
	}

	public static void textDataDeleteEntries(string groupName, string entryId,
		TextdataUpdateEntriesCallBackLib.OnSuccess onSuccess, TextdataUpdateEntriesCallBackLib.OnError onError)
	{
		TextdataUpdateEntriesCallBackLib.OnComplete complete = new TextdataUpdateEntriesCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		IxdalorText stored = FindEntry(groupName, entryId);
		if (stored == null) {
			string error = EntryNotFound(groupName, entryId);
			IxdalorDispatcher.Answer(() => complete.GetonError(error));
			return;
		}
		s_TextGroups[groupName].Remove(stored);
		IxdalorDispatcher.Answer(() => complete.GetonSuccess());
	}
}
