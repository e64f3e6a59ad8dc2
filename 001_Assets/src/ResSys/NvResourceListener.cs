using UnityEngine;
using System.Collections.Generic;

// Holds the resources one user (a resource load task's owner) asked ResourceManager for: loadResource requests
// a resource once, GetResHandle gives its handle (null when it was never asked for). The handles are given back
// when the listener is destroyed.
public class NvResourceListener : MonoBehaviour, ResourceListener
{
	private Dictionary<string, ResourceHandle> m_Handles = new Dictionary<string, ResourceHandle>();

	public void loadResource(ResourceManager.EResourceType resType, string resName)
	{
		if (string.IsNullOrEmpty(resName) || m_Handles.ContainsKey(resName))
		{
			return;
		}
		ResourceHandle handle = ResourceManager.getInstance().loadResource(resType, resName, this, null, false);
		if (handle != null)
		{
			m_Handles[resName] = handle;
		}
	}

	public ResourceHandle GetResHandle(string resName)
	{
		ResourceHandle handle;
		if (resName != null && m_Handles.TryGetValue(resName, out handle))
		{
			return handle;
		}
		return null;
	}

	public void OnResourceLoaded(ResourceHandle handle, Object resObj)
	{
		m_Handles[handle.resourceName] = handle;
	}

	void OnDestroy()
	{
		foreach (ResourceHandle handle in m_Handles.Values)
		{
			handle.free();
		}
		m_Handles.Clear();
	}
}
