// Which fighters stay visible during a camera effect (NvCameraEfx.m_PlayerVisableType), the values of
// PlayerVisableType: the owner, the owner's team, the team of its targets, the owner and its targets, or the
// fighters the code names (SetCameraEfx with its list).
public enum E_CAMERA_EFX_VISABLE_PLAYER_TYPE
{
	ONESELF = (int)PlayerVisableType.Owner,
	TEAM = (int)PlayerVisableType.OwnerTeam,
	TARGET = (int)PlayerVisableType.HunterTeam,
	SPECIALTARGETINORORIGHT = (int)PlayerVisableType.OwnerAndHuntTargets,
	SPECIALPLAYERS = (int)PlayerVisableType.None,
}
