/// <summary>
/// Pairs a callback with the event kind, Hit or Over, that triggers it and whether it is dropped
/// after running; the kind defaults to Over.
/// </summary>
public class NvCamerEfxHandle
{
	public delegate void CameraEfxHandle();

	public enum CameraEfxHandleType
	{
		Hit,
		Over
	}

	public bool m_IsRemoveOnDoHandle;

	public NvCamerEfxHandle.CameraEfxHandle m_Handle;

	public NvCamerEfxHandle.CameraEfxHandleType m_CameraEfxHandleType = NvCamerEfxHandle.CameraEfxHandleType.Over;

	public NvCamerEfxHandle(bool mIsRemoveOnDoHandle, NvCamerEfxHandle.CameraEfxHandle handle, NvCamerEfxHandle.CameraEfxHandleType type)
	{
		this.m_IsRemoveOnDoHandle = mIsRemoveOnDoHandle;
		this.m_CameraEfxHandleType = type;
		this.m_Handle = handle;
	}
}
