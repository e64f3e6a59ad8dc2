/*
 * Registers camera-effect callbacks per event type and runs them on demand. DoHandler runs each
 * non-null handle for the type in order, then removes the one-shot ones after the loop, since
 * removing while enumerating a List throws.
 */
using System.Collections.Generic;


public class NvCamerEfxHandleGroup
{
	private Dictionary<NvCamerEfxHandle.CameraEfxHandleType, List<NvCamerEfxHandle>> EventOnAction = new Dictionary<NvCamerEfxHandle.CameraEfxHandleType, List<NvCamerEfxHandle>>();

	public void DoHandler(NvCamerEfxHandle.CameraEfxHandleType type)
	{
		List<NvCamerEfxHandle> list = new List<NvCamerEfxHandle>();
		List<NvCamerEfxHandle> list2 = null;
		this.EventOnAction.TryGetValue(type, out list2);
		if (list2 != null)
		{
			foreach (NvCamerEfxHandle current in list2)
			{
				if (current != null)
				{
					current.m_Handle();
					if (current.m_IsRemoveOnDoHandle)
					{
						list.Add(current);
					}
				}
			}
			foreach (NvCamerEfxHandle current2 in list)
			{
				this.EventOnAction[type].Remove(current2);
			}
		}
	}

	/// <summary>
	/// Lists are created on first use; the same handle can be added twice and then runs twice.
	/// </summary>
	public void AddHandle(NvCamerEfxHandle.CameraEfxHandleType type, NvCamerEfxHandle handle)
	{
		if (!this.EventOnAction.ContainsKey(type))
		{
			this.EventOnAction[type] = new List<NvCamerEfxHandle>();
		}
		this.EventOnAction[type].Add(handle);
	}

	public void ClearHandle()
	{
		this.EventOnAction.Clear();
	}
}
