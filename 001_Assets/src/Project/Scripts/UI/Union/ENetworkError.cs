// Error codes of the game server's guild requests that the union dialogs handle themselves
// (the same codes NvUnionMainDlg/NvUnionBuildDlg compare as literals: 720173, 720174, 720177).
public enum ENetworkError
{
	eGME_ERROR_GUILD_DB_ERROR = 720173,					// guild not found
	eGME_ERROR_GUILD_MEMBER_KICKED = 720174,			// the player is no longer a member
	eGME_ERROR_GUILD_NO_LEVELUP_PERMISSION = 720177,	// no authority for the operation
}
