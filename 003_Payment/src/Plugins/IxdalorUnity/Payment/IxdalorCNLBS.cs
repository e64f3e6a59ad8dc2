/*
 * Location lookups, location updates and nearby friend or user searches, each passed unchanged to
 * the matching IxdalorManager method. Results arrive only through the success or error delegate
 * given, never as a return value.
 */
using UnityEngine;

public class IxdalorCNLBS{


	public static void getLocation(GetLocationCallBackLib.OnSuccess onSuccess,
	                               GetLocationCallBackLib.OnError onError) {
		IxdalorManager.getLocation (onSuccess, onError);
	}

	public static void updateLocation(UpdateLBSCallBackLib.OnSuccess onSuccess,
	                                  UpdateLBSCallBackLib.OnError onError) {
		IxdalorManager.updateLocation(onSuccess, onError);
	}

	/// <summary>
	/// The distance is a string and is not parsed or checked here, so any format rules are left to
	/// IxdalorManager.
	/// </summary>
	public static void getNearbyFriends(string distance, IxdalorOption option,
	                                    GetNearbyFriendsCallBackLib.OnSuccess onSuccess,
	                                    GetNearbyFriendsCallBackLib.OnError onError)
	{
		IxdalorManager.getNearbyFriends(distance, option, onSuccess, onError);
	}
	
	
	public static void getNearbyUsers(string distance, IxdalorOption option,
	                                  GetNearbyUsersCallBackLib.OnSuccess onSuccess,
	                                  GetNearbyUsersCallBackLib.OnError onError)
	{
		IxdalorManager.getNearbyUsers(distance, option, onSuccess, onError);
	}

}
