// Stand-in for the Ixdalor platform SDK (a Mobage-like sign-in/billing/social SDK; a stand-in, the service is not
// rebuilt): the callback delegates of its *CallBackLib namespaces. The OnComplete adapters of those namespaces are
// the game's own (002_part/src/VersionManageLib.cs); each delegate has the signature its OnComplete calls it with.
using System.Collections.Generic;

namespace BankInventryCallBackLib
{
	public delegate void OnSuccess(IxdalorItemData item);
	public delegate void OnError(IxdalorError error);
}

namespace BalanceButtonCallBackLib
{
	public delegate void OnSuccess(string balance);
	public delegate void OnError(IxdalorError error);
}

namespace BankTranDlgCmpCallBackLib
{
	public delegate void OnSuccess(IxdalorTransaction transaction);
	public delegate void OnError(IxdalorError error);
	public delegate void OnCancel();
}

namespace DialogCompleteCallBackLib
{
	public delegate void onDismiss();
}

namespace LogoutCallBackLib
{
	public delegate void OnSuccess();
	public delegate void OnCancel();
}

namespace TextdataGetEntriesCallBackLib
{
	public delegate void OnSuccess(List<IxdalorText> entries);
	public delegate void OnError(IxdalorError error);
}

namespace TextdataCreateEntriesCallBackLib
{
	public delegate void OnSuccess(IxdalorText entry);
	public delegate void OnError(IxdalorError error);
}

namespace TextdataUpdateEntriesCallBackLib
{
	public delegate void OnSuccess();
	public delegate void OnError(IxdalorError error);
}

namespace MarketCodeCallBackLib
{
	public delegate void OnGetMarketCode(int marketCode);
}

namespace RemoteNotificationSendCallBackLib
{
	public delegate void OnSuccess(IxdalorRemoteNotificationResponse response);
	public delegate void OnError(IxdalorError error);
}

namespace RemoteNotificationGetEnableCallBackLib
{
	public delegate void OnSuccess(bool enabled);
	public delegate void OnError(IxdalorError error);
}

namespace RemoteNotificationSetEnableCallBackLib
{
	public delegate void OnSuccess();
	public delegate void OnError(IxdalorError error);
}

namespace RemoteNotificationHandlerCallBackLib
{
	public delegate void OnSuccess(IxdalorRemoteNotificationPayload payload);
}

namespace OnGetLeaderboardCallBackLib
{
	public delegate void OnSuccess(IxdalorLeaderboardResponse leaderboard);
	public delegate void OnError(IxdalorError error);
}

namespace OnGetLeaderboardsCallBackLib
{
	public delegate void OnSuccess(List<IxdalorLeaderboardResponse> leaderboards);
	public delegate void OnError(IxdalorError error);
}

namespace OnGetAllLeaderboardsCallBackLib
{
	public delegate void OnSuccess(List<IxdalorLeaderboardResponse> leaderboards);
	public delegate void OnError(IxdalorError error);
}

namespace LeaderboardGetTopScoresListCallBackLib
{
	public delegate void OnSuccess(List<IxdalorLeaderboardTopScore> scores);
	public delegate void OnError(IxdalorError error);
}

namespace LeaderboardGetFriendsScoresListCallBackLib
{
	public delegate void OnSuccess(List<IxdalorLeaderboardTopScore> scores);
	public delegate void OnError(IxdalorError error);
}

namespace LeaderboardGetScoreCallBackLib
{
	public delegate void OnSuccess(IxdalorLeaderboardTopScore score);
	public delegate void OnError(IxdalorError error);
}

namespace LeaderboardUpdateCurrentUserScoreCallBackLib
{
	public delegate void OnSuccess(IxdalorLeaderboardTopScore score);
	public delegate void OnError(IxdalorError error);
}

namespace LeaderboardDeleteCurrentUserScoreCallBackLib
{
	public delegate void OnSuccess();
	public delegate void OnError(IxdalorError error);
}

namespace GetLocationCallBackLib
{
	public delegate void OnSuccess(List<string> location);
	public delegate void OnError(IxdalorError error);
}

namespace UpdateLBSCallBackLib
{
	public delegate void OnSuccess(List<string> location);
	public delegate void OnError(IxdalorError error);
}

namespace GetNearbyUsersCallBackLib
{
	public delegate void OnSuccess(List<IxdalorCNLBSUser> users, IxdalorResult result);
	public delegate void OnError(IxdalorError error);
}

namespace GetNearbyFriendsCallBackLib
{
	public delegate void OnSuccess(List<IxdalorCNLBSUser> users, IxdalorResult result);
	public delegate void OnError(IxdalorError error);
}

namespace OpenActivityFeedsWithoutUICallBackLib
{
	public delegate void OnSuccess();
	public delegate void OnError(IxdalorError error);
}

namespace AddDashBoardCallBackLib
{
	public delegate void OnDis();
	public delegate void OnError(IxdalorError error);
}

namespace OnGetIxdalorVendorIdokCallBackLib
{
	public delegate void OnSuccess(string vendorId);
	public delegate void OnError(IxdalorError error);
}
