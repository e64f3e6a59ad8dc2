using UnityEngine;
using System.Collections.Generic;

// Loads resources (prefabs, text tables ...) from Resources for the models and the resource listeners and keeps
// one handle per resource, counted by its users. loadResource answers on a later frame through the listener's
// OnResourceLoaded (the caller sets up the handle first); loadResourceDirect loads at once.
// A handle's success stays true while the request has not failed; a load that finds nothing sets it false.
public class ResourceManager : MonoBehaviour
{
	public enum EResourceType
	{
		eRT_Misc = 0,
		eRT_Building,
	}

	// one pending request of loadResource
	public class ResourceRequestContext
	{
		public EResourceType resourceType;
		public string resourceName;
		public ResourceListener listener;
		public ResourceHandle handle;
		public bool forceReload;
	}

	private Dictionary<string, ResourceHandle> m_Handles = new Dictionary<string, ResourceHandle>();
	private List<ResourceRequestContext> m_Requests = new List<ResourceRequestContext>();
	private int m_NextId = 0;

	public static ResourceManager getInstance()
	{
		return Singlton.getInstance("ResourceManager") as ResourceManager;
	}

	public ResourceHandle loadResource(EResourceType resType, string resName, ResourceListener listener, object userObj, bool forceReload)
	{
		if (string.IsNullOrEmpty(resName))
		{
			return null;
		}
		ResourceHandle handle = GetHandle(resType, resName);
		handle.acquire();
		if (userObj != null)
		{
			handle.userObj = userObj;
		}
		handle.isRequesting = true;
		if (!handle.isLoaded)
		{
			handle.success = true;
		}

		ResourceRequestContext ctx = new ResourceRequestContext();
		ctx.resourceType = resType;
		ctx.resourceName = resName;
		ctx.listener = listener;
		ctx.handle = handle;
		ctx.forceReload = forceReload;
		m_Requests.Add(ctx);
		return handle;
	}

	public ResourceHandle loadResourceDirect(EResourceType resType, string resName)
	{
		if (string.IsNullOrEmpty(resName))
		{
			return null;
		}
		ResourceHandle handle = GetHandle(resType, resName);
		handle.acquire();
		if (!handle.isLoaded)
		{
			Load(handle);
		}
		return handle;
	}

	void Update()
	{
		if (m_Requests.Count <= 0)
		{
			return;
		}
		List<ResourceRequestContext> requests = new List<ResourceRequestContext>(m_Requests);
		m_Requests.Clear();
		foreach (ResourceRequestContext ctx in requests)
		{
			ResourceHandle handle = ctx.handle;
			if (!handle.isLoaded || ctx.forceReload)
			{
				Load(handle);
			}
			handle.isRequesting = false;
			Object listenerObj = ctx.listener as Object;
			if (ctx.listener != null && (ReferenceEquals(listenerObj, null) || listenerObj != null))
			{
				ctx.listener.OnResourceLoaded(handle, handle.resourceObj);
			}
		}
	}

	private ResourceHandle GetHandle(EResourceType resType, string resName)
	{
		ResourceHandle handle;
		if (!m_Handles.TryGetValue(resName, out handle))
		{
			handle = new ResourceHandle();
			handle.id = ++m_NextId;
			handle.resType = resType;
			handle.resourceName = resName;
			m_Handles[resName] = handle;
		}
		return handle;
	}

	private void Load(ResourceHandle handle)
	{
		handle.resourceObj = Resources.Load(GetResourcePath(handle.resType, handle.resourceName));
		handle.success = handle.resourceObj != null;
		if (!handle.success)
		{
			Utility.DebugLogWarning("ResourceManager: can't load " + handle.resourceName);
		}
	}

	// buildings are the prefabs under "Construction Prefabs/buildings/"; other resources are named by their path
	private static string GetResourcePath(EResourceType resType, string resName)
	{
		if (resType == EResourceType.eRT_Building)
		{
			return "Construction Prefabs/buildings/" + resName;
		}
		return resName;
	}
}
