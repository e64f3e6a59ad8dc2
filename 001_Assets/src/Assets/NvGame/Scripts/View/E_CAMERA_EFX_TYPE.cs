// What a camera effect does (NvCameraEfx.m_CamerEfxType): tint the scene (CamerEfxType.ChangeSceneObjectColor) or
// cover it with speed lines (CamerEfxType.KeepOutSceneObject).
public enum E_CAMERA_EFX_TYPE
{
	COLOR = (int)CamerEfxType.ChangeSceneObjectColor,
	SPEEDLINE = (int)CamerEfxType.KeepOutSceneObject,
}
