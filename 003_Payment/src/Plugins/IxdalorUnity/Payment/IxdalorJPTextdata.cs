/*
 * Text-data operations on a named group: reading entries by ID, and creating, updating or deleting
 * one entry. Each call passes its arguments unchanged to IxdalorManager and reports back only
 * through the success and error delegates given.
 */
using UnityEngine;
using System.Collections.Generic;

public class IxdalorJPTextdata{
	
	public static void getEntries(string groupName, List<string> entryIds,
	                              TextdataGetEntriesCallBackLib.OnSuccess onSuccess,
	                              TextdataGetEntriesCallBackLib.OnError onError) {
		IxdalorManager.textDataGetEntries (groupName, entryIds, onSuccess, onError);
	}
	
	public static void createEntry(string groupName, IxdalorText entry,
	                               TextdataCreateEntriesCallBackLib.OnSuccess onSuccess,
	                               TextdataCreateEntriesCallBackLib.OnError onError) {
		IxdalorManager.textDataCreateEntries (groupName, entry, onSuccess, onError);
	}
	
	public static void updateEntry(string groupName, string entryId, IxdalorText entry,
	                               TextdataUpdateEntriesCallBackLib.OnSuccess onSuccess,
	                               TextdataUpdateEntriesCallBackLib.OnError onError) {
		IxdalorManager.textDataUpdateEntries (groupName, entryId, entry, onSuccess, onError);
	}
	
	/// <summary>
	/// Takes the update delegate types, not delete-specific ones, so one success and error handler
	/// pair can serve both updateEntry and deleteEntry.
	/// </summary>
	public static void deleteEntry(string groupName, string entryId,
	                               TextdataUpdateEntriesCallBackLib.OnSuccess onSuccess,
	                               TextdataUpdateEntriesCallBackLib.OnError onError) {
		IxdalorManager.textDataDeleteEntries(groupName, entryId, onSuccess, onError);
	}
}
