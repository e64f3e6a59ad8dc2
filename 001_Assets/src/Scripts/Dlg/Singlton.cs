using UnityEngine;
using System;
using System.Collections.Generic;

// The game's manager registry: Singlton.getInstance("NvSoundController") as NvSoundController finds or creates
// the one component of that type. Each manager gets its own GameObject (named after the type) under the
// "Singlton" container, which is kept across scene loads. A destroyed manager is created again on the next
// request; a name that is no component type of the game gives null.
public class Singlton : MonoBehaviour
{
	private static GameObject m_Container = null;
	private static string m_Name = "Singlton";
	private static Dictionary<string, Component> m_SingltonMap = new Dictionary<string, Component>();
	private static Dictionary<string, GameObject> m_Creating = new Dictionary<string, GameObject>();
	private static bool m_IsDestroying = false;

	// true once the application is quitting: OnDestroy handlers must not ask for managers any more
	public static bool IsDestroying
	{
		get
		{
			return m_IsDestroying;
		}
	}

	public static bool IsCreatedInstance(string Name)
	{
		if (Name == null)
		{
			return false;
		}
		Component inst;
		return m_SingltonMap.TryGetValue(Name, out inst) && inst != null;
	}

	public static object getInstance(string Name)
	{
		if (string.IsNullOrEmpty(Name))
		{
			return null;
		}

		Component inst;
		if (m_SingltonMap.TryGetValue(Name, out inst))
		{
			if (inst != null)
			{
				return inst;
			}
			m_SingltonMap.Remove(Name);
		}

		Type type = typeof(Singlton).Assembly.GetType(Name);
		if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
		{
			Debug.LogWarning("Singlton Type ERROR! (" + Name + ")");
			return null;
		}

		// being added right now: its Awake asks for itself
		GameObject go;
		if (m_Creating.TryGetValue(Name, out go))
		{
			return ComponentOn(go, type);
		}

		// a manager placed in the scene on an object of its name
		go = GameObject.Find(Name);
		inst = (go != null) ? ComponentOn(go, type) : null;
		if (inst == null)
		{
			if (m_IsDestroying && m_Container != null)
			{
				return null;
			}
			go = new GameObject(Name);
			go.transform.parent = GetContainer().transform;
			m_Creating[Name] = go;
			try
			{
				inst = go.AddComponent(type);
			}
			finally
			{
				m_Creating.Remove(Name);
			}
			if (inst == null)
			{
				return null;
			}
		}
		m_SingltonMap[Name] = inst;
		return inst;
	}

	// the component of that type the object already has (none is added)
	private static Component ComponentOn(GameObject go, Type type)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			if (type.IsInstanceOfType(c))
			{
				return c;
			}
		}
		return null;
	}

	private static GameObject GetContainer()
	{
		if (m_Container == null)
		{
			m_Container = new GameObject(m_Name);
			m_IsDestroying = false;
			m_Container.AddComponent(typeof(Singlton));
		}
		return m_Container;
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnApplicationQuit()
	{
		m_IsDestroying = true;
	}

	void OnDestroy()
	{
		// the managers under the container go with it
		if (m_Container == gameObject)
		{
			m_SingltonMap.Clear();
		}
	}
}

// Typed access to the same registry: Singlton<NvCommonUIManager>.getInstance()
public static class Singlton<T> where T : Component
{
	public static T getInstance()
	{
		return Singlton.getInstance(typeof(T).Name) as T;
	}
}
