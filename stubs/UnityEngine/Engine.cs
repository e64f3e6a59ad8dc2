// Stand-in for the Unity engine's player loop: not a Unity API but the part of the engine that runs scripts.
// Step() runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, animations, LateUpdate, end-of-frame coroutines,
// destruction and level loading, in Unity's order. The Player and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		const int MaxPlaceholderDepth = 4;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Ticked = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static string s_PendingLevel;
		static bool s_PendingAdditive;
		static bool s_Quitting;
		static readonly List<Tuple<string, Type, string>> s_ScenePlacements = new List<Tuple<string, Type, string>>();
		static readonly List<Tuple<string, Type, string, string>> s_Parts = new List<Tuple<string, Type, string, string>>();

		/// <summary>Exceptions thrown by game code that the engine caught and logged, as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static int FrameCount { get; private set; }
		/// <summary>True once the app has quit (Application.Quit): the Player ends its run.</summary>
		public static bool HasQuit { get; private set; }

		class Invocation { public MonoBehaviour owner; public string method; public float time; public float repeat; }

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step()
		{
			FrameCount++;
			Time.Advance(FrameTime);
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.m_Started && Runs(mb))
				{
					mb.m_Started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "FixedUpdate");	// one fixed step a frame
			foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "Update");
			ResumeCoroutines(false);
			RunInvokes();
			foreach (Component c in s_Ticked.ToArray())
				if (c is Animation a && !a.m_Destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Tick(Time.deltaTime);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "LateUpdate");
			ResumeCoroutines(true);
			RunDestroys();
			RunQuit();
			RunLevelLoad();
		}

		/// <summary>Destroys every object and clears time, coroutines and preferences: a fresh start for tests.</summary>
		public static void Reset()
		{
			// what an OnDestroy creates while the world goes (a manager asked for again) goes too
			for (int pass = 0; pass < 4 && s_Objects.Count > 0; pass++)
				foreach (GameObject go in s_Objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Ticked.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_PendingLevel = null;
			s_Quitting = HasQuit = false;
			s_ScenePlacements.Clear();
			s_Parts.Clear();
			Exceptions.Clear();
			FrameCount = 0;
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Resources.ClearCache();
			Application.m_LoadedLevelName = "";
		}

		static IEnumerable<MonoBehaviour> Behaviours() { return s_Ticked.OfType<MonoBehaviour>().ToArray(); }

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		/// <summary>Root objects of the scene, in creation order.</summary>
		public static GameObject[] Roots()
		{
			return s_Objects.Where(go => !go.m_Destroyed && go.transform.m_Parent == null).ToArray();
		}

		/// <summary>Places an object holding that script as a scene would (the scene's content is a placeholder);
		/// a path ("Camera/Dialog") places it under parents of those names, as the scene nests it; a placed object of
		/// that name gets the script beside the ones it holds, as a scene object holds several.</summary>
		public static Component PlaceInScene(Type script, string name)
		{
			return PlaceInScene(name ?? script.Name, script)[0];
		}

		/// <summary>Several scripts on one object, as a scene loads them: all are there before their references are
		/// filled and before the first Awake.</summary>
		public static Component[] PlaceInScene(string name, params Type[] scripts)
		{
			string[] path = name.Split(new[] { '/' }, 2);
			GameObject go = Roots().FirstOrDefault(r => r.name == path[0] && r.m_Placeholder) ?? new GameObject(path[0], false) { m_Placeholder = true };
			if (path.Length > 1) go = go.transform.Find(path[1]).gameObject;
			if (scripts.Contains(typeof(Camera)) && Camera.main == null) go.tag = "MainCamera";   // a scene's first camera is its main one
			go.m_ScenePart = true;
			Component[] placed = AddTogether(go, scripts);
			// a scene's animation plays its clip as the scene starts (playAutomatically)
			foreach (Component c in placed) if (c is Animation anim && anim.playAutomatically) anim.Play();
			return placed;
		}

		static Component[] AddTogether(GameObject go, Type[] scripts)
		{
			bool placeholder = go.m_Placeholder;
			go.m_Placeholder = false;
			Component[] placed = scripts.Select(t => AddComponent(go, t, false)).ToArray();
			go.m_Placeholder = placeholder;
			if (placeholder) foreach (Component c in placed) FillPlaceholderFields(c);
			foreach (Component c in placed) if (!c.m_Destroyed && !c.m_Awoken && !go.m_Asset && go.activeInHierarchy) Awaken(c);
			return placed;
		}

		/// <summary>Prefab content the run's input gives: the object at that path under a placed object ("Root/Part")
		/// holds the script, placed now if its parent is there and whenever its parent is made.</summary>
		public static void PlaceInPrefab(string path, Type script)
		{
			s_Parts.Add(Tuple.Create(path, script, (string)null, (string)null));
			int cut = path.LastIndexOf('/');
			GameObject parent = cut > 0 ? FindByPath(path.Substring(0, cut)) : null;
			if (parent != null) ApplyParts(parent);
		}

		/// <summary>A serialized value the scene gives the script at that path (an array's is its length): set before
		/// its Awake when it is placed, and now if it is there.</summary>
		public static void SetSerialized(string path, Type script, string field, string value)
		{
			s_Parts.Add(Tuple.Create(path, script, field, value));
			GameObject go = FindByPath(path);
			Component c = go != null ? go.FindComponent(script) : null;
			if (c != null) ApplyValues(c);
		}

		static string PathOf(GameObject go)
		{
			return go.transform.m_Parent == null ? go.name : PathOf(go.transform.m_Parent.m_GameObject) + "/" + go.name;
		}

		// The parts given under the object: the scripts it holds, the children that hold some (placeholders made with
		// it, found by the fields that name them) and the plain objects a given part's path passes through.
		static void ApplyParts(GameObject go)
		{
			string path = PathOf(go);
			Tuple<string, Type, string, string>[] parts = s_Parts.Where(p => p.Item3 == null).ToArray();
			// its children first: the scripts it holds find the parts their fields name
			foreach (Tuple<string, Type, string, string> p in parts)
			{
				if (!p.Item1.StartsWith(path + "/")) continue;
				string seg = p.Item1.Substring(path.Length + 1).Split('/')[0];
				Transform child = go.transform.m_Children.FirstOrDefault(t => t.m_GameObject.name == seg);   // Find would make a blank one
				if (child != null) { ApplyParts(child.m_GameObject); continue; }
				GameObject made;
				if (s_Parts.Exists(q => q.Item3 == null && q.Item1 == path + "/" + seg)) made = CreatePlaceholderChild(go, seg, false);
				else
				{
					made = new GameObject(seg, go.m_Asset);
					made.transform.parent = go.transform;
				}
				made.m_Given = true;
				ApplyParts(made);
			}
			Type[] scripts = parts.Where(p => p.Item1 == path && go.FindComponent(p.Item2) == null).Select(p => p.Item2).ToArray();
			AddTogether(go, scripts);
		}


		static void ApplyValues(Component c)
		{
			string path = PathOf(c.gameObject);
			foreach (Tuple<string, Type, string, string> p in s_Parts)
			{
				if (p.Item3 == null || p.Item1 != path || !p.Item2.IsInstanceOfType(c)) continue;
				FieldInfo f = null;
				for (Type t = c.GetType(); t != null && f == null; t = t.BaseType)
					f = t.GetField(p.Item3, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// an array's or list's value is its length: its elements are the prefab's
				if (f != null && f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), int.Parse(p.Item4)));
				else if (f != null && typeof(IList).IsAssignableFrom(f.FieldType))
				{
					IList list = (IList)Activator.CreateInstance(f.FieldType);
					for (int i = int.Parse(p.Item4); i > 0; i--) list.Add(null);
					f.SetValue(c, list);
				}
				else f?.SetValue(c, Value(p.Item4, f.FieldType));
			}
		}

		/// <summary>A value given as text: a number, a text or true/false, or for a reference an object's path, or a shipped
		/// view's (a prefab under Resources), and of that object the component of the field's type.</summary>
		public static object Value(string text, Type type)
		{
			GameObject go = !typeof(Object).IsAssignableFrom(type) ? null : FindObject(text)
				?? (Resources.Ships(text) ? (GameObject)Resources.Load(text) : null);
			return type == typeof(GameObject) ? go : typeof(Component).IsAssignableFrom(type) ? go?.GetComponent(type)
				: type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>From now on each load of that scene places the script under that name, as the scene would hold it
		/// (scripts placed under one name share the object).</summary>
		public static void PlaceOnLoad(string scene, Type script, string name)
		{
			s_ScenePlacements.Add(Tuple.Create(scene, script, name));
		}

		/// <summary>True for a blank placeholder: prefab or scene content the project does not have.</summary>
		public static bool IsPlaceholder(GameObject go) { return go != null && go.m_Placeholder; }

		/// <summary>The object a run's input names: a path from a root, or a name anywhere; a part "Name#1" of a path is
		/// the second object of that name there (dialogs made from one prefab share its name).</summary>
		public static GameObject FindObject(string path)
		{
			if (!path.Contains('#')) return FindByPath(path) ?? GameObject.Find(path);
			Transform found = null;
			foreach (string part in path.Split('/'))
			{
				string[] p = part.Split('#');
				IEnumerable<Transform> level = found == null ? Roots().Select(r => r.transform) : found.Cast<Transform>();
				found = level.Where(t => t.name == p[0]).Skip(p.Length > 1 ? int.Parse(p[1]) : 0).FirstOrDefault();
				if (found == null) return null;
			}
			return found.gameObject;
		}

		public static GameObject FindByPath(string path)
		{
			string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject root in Roots())
			{
				if (root.name != parts[0]) continue;
				if (parts.Length == 1) return root;
				Transform t = root.transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(go => !go.m_Destroyed).ToArray(); }

		internal static void Register(GameObject go)
		{
			if (!go.m_Asset) s_Objects.Add(go);
		}

		// ---- exceptions -------------------------------------------------------------------------------

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- components and activation -----------------------------------------------------------------

		/// <summary>A type of any loaded assembly by its (non-nested) name.</summary>
		public static Type FindType(string name)
		{
			if (s_Types.TryGetValue(name, out Type t)) return t;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.Name == name && x.DeclaringType == null);
				if (t != null) break;
			}
			s_Types[name] = t;
			return t;
		}

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& !type.ContainsGenericParameters && type != typeof(Transform);
		}

		internal static Component AddComponent(GameObject go, Type type, bool awake)
		{
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.FindComponent(req.m_Type0) == null && CanAdd(req.m_Type0)) AddComponent(go, req.m_Type0, awake);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour || c is Animation) s_Ticked.Add(c);
			if (s_Parts.Count > 0) ApplyValues(c);
			if (go.m_Placeholder) FillPlaceholderFields(c);
			if (awake && !go.m_Asset && go.activeInHierarchy) Awaken(c);
			return c;
		}

		static void Awaken(Component c)
		{
			c.m_Awoken = true;
			Call(c, "Awake");
			if (!c.m_Destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		/// <summary>The objects of a subtree that are active now; pass it to ApplyActivation after a change.</summary>
		internal static HashSet<GameObject> ActiveSet(GameObject root)
		{
			HashSet<GameObject> set = new HashSet<GameObject>();
			if (root.activeInHierarchy) CollectActive(root, set);
			return set;
		}

		static void CollectActive(GameObject go, HashSet<GameObject> set)
		{
			set.Add(go);
			foreach (Transform t in go.transform.m_Children)
				if (t.m_GameObject.m_ActiveSelf) CollectActive(t.m_GameObject, set);
		}

		internal static void ApplyActivation(GameObject go, HashSet<GameObject> before)
		{
			if (go.m_Asset || go.m_Destroyed) return;
			bool now = go.activeInHierarchy, was = before.Contains(go);
			if (now && !was)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_Destroyed) continue;
					if (!c.m_Awoken) Awaken(c);
					else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
				}
			}
			else if (!now && was)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_Awoken && c is Behaviour b && b.enabled && !c.m_Destroyed) Call(c, "OnDisable");
					if (c is MonoBehaviour mb) StopCoroutines(mb, null);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) ApplyActivation(child.m_GameObject, before);
		}

		// ---- placeholders ------------------------------------------------------------------------------

		internal static GameObject CreatePlaceholderChild(GameObject parent, string name) { return CreatePlaceholderChild(parent, name, true); }

		static GameObject CreatePlaceholderChild(GameObject parent, string name, bool parts)
		{
			GameObject child = new GameObject(name, parent.m_Asset);
			child.m_Placeholder = true;
			child.m_PlaceholderDepth = parent.m_PlaceholderDepth + 1;
			child.transform.parent = parent.transform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
			if (parts && s_Parts.Count > 0) ApplyParts(child);
			return child;
		}

		// Unity serializes public and [SerializeField] fields; the engine's own components keep all their state.
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Engine).Assembly) yield return f;
				}
		}

		// A component on a placeholder gets its null object references set to blank placeholder objects,
		// standing in for what the missing prefab would have held.
		static void FillPlaceholderFields(Component c)
		{
			if (c is Animation anim) anim.clip = new AnimationClip { name = "Take 001", length = 0.5f };	// the prefab's clip, blank
			if (c.GetType().Assembly != typeof(Engine).Assembly) FillFields(c, c.gameObject, c.gameObject.m_PlaceholderDepth);
		}

		// Object references become placeholders; a [Serializable] class field is never null after Unity loads it,
		// so it gets an instance whose references are filled in turn.
		static void FillFields(object target, GameObject go, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				object value = f.GetValue(target);
				// past the depth the prefab is left blank, but its serialized arrays are not null either
				if (depth >= MaxPlaceholderDepth) { if (value == null && f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0)); continue; }
				Type et = f.FieldType.IsArray ? f.FieldType.GetElementType()
					: f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
				if (value is IList arr && et != null)
				{
					// an array or list the script sized itself: its empty elements are the prefab's too
					for (int i = 0; i < arr.Count; i++)
					{
						if (!SerializableClass(et)) { if (arr[i] == null) arr[i] = Placeholder(go, f.Name + i, et); continue; }
						if (arr[i] == null) arr[i] = Activator.CreateInstance(et);   // a [Serializable] element, its parts under a child of its own
						FillFields(arr[i], CreatePlaceholderChild(go, f.Name + i), depth + 1);
					}
				}
				else if (SerializableClass(f.FieldType))
				{
					if (value == null) f.SetValue(target, value = Activator.CreateInstance(f.FieldType));
					FillFields(value, go, depth + 1);
				}
				else if (value == null && et != null)   // Unity loads an array or list empty, never null
					f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(f.FieldType));
				else if (value == null && !NullByDefault(f)) f.SetValue(target, Placeholder(go, f.Name, f.FieldType, target is Component));
			}
		}

		static bool SerializableClass(Type t)
		{
			return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static object Placeholder(GameObject parent, string name, Type type, bool shared = false)
		{
			GameObject given = PartUnder(parent.transform, name, true);
			// the scripts of one object that name a part alike (m_TrainDlg …) share it
			if (shared) given = given ?? parent.transform.m_Children.Select(t => t.m_GameObject).FirstOrDefault(g => g.name == name && g.m_Placeholder
				&& (type == typeof(GameObject) || type == typeof(Object) || type == typeof(Transform) || g.FindComponent(type) != null));
			if (given != null)
				return type == typeof(GameObject) || type == typeof(Object) ? given : type == typeof(Transform) ? given.transform
					: CanAdd(type) ? given.FindComponent(type) ?? AddComponent(given, type, true) : null;
			// a part of that name the scene placed under the object, nested as the prefab nests it
			GameObject part = PartUnder(parent.transform, name, false);
			if (part != null && (type == typeof(GameObject) || type == typeof(Object))) return part;
			if (part != null && type == typeof(Transform)) return part.transform;
			Component held = part != null ? part.FindComponent(type) : null;
			if (held != null) return held;
			// a field of type Object holds a prefab: a blank placeholder asset, as Resources.Load gives
			if (type == typeof(Object)) return new GameObject(name, true) { m_Placeholder = true };
			if (type == typeof(GameObject)) return CreatePlaceholderChild(parent, name);
			if (type == typeof(Transform)) return CreatePlaceholderChild(parent, name).transform;
			if (!CanAdd(type)) return null;
			// a reference back to the script that holds this part of the prefab (a model's m_Controller …)
			for (Transform t = parent.transform; t != null; t = t.m_Parent)
				foreach (Component c in t.m_GameObject.m_Components)
					if (c.GetType() == type && !c.m_Destroyed) return c;
			GameObject blank = CreatePlaceholderChild(parent, name);
			return blank.FindComponent(type) ?? AddComponent(blank, type, true);
		}

		// The part of that name under the object, at any depth, that the run's input gave as prefab content (given) or
		// placed a script on.
		static GameObject PartUnder(Transform t, string name, bool given)
		{
			foreach (Transform child in t.m_Children)
			{
				if ((given ? child.m_GameObject.m_Given : child.m_GameObject.m_ScenePart) && child.name == name && !child.m_Destroyed) return child.m_GameObject;
				GameObject found = PartUnder(child, name, given);
				if (found != null) return found;
			}
			return null;
		}

		// A field marked [DefaultValue(null)] means "none" when null (NGUI's optional targets): it is not filled.
		static bool NullByDefault(FieldInfo f)
		{
			// a public field hidden from the inspector holds nothing the prefab could have set (one kept with
			// [SerializeField], as NGUI's widgets keep theirs, is the prefab's)
			if (f.IsDefined(typeof(HideInInspector), false) && !f.IsDefined(typeof(SerializeField), false)) return true;
			return f.GetCustomAttribute<System.ComponentModel.DefaultValueAttribute>() is System.ComponentModel.DefaultValueAttribute d && d.Value == null;
		}

		// ---- instantiate ---------------------------------------------------------------------------------

		internal static Object Instantiate(Object original)
		{
			if (original is GameObject go) return CloneHierarchy(go, out _);
			if (original is Component comp)
			{
				CloneHierarchy(comp.gameObject, out Dictionary<Object, Object> map);
				return map[comp];
			}
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (FieldInfo f in original.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneHierarchy(GameObject src, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>();
			GameObject root = CloneObjects(src, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					foreach (FieldInfo f in SerializedFields(from.GetType()))
						f.SetValue(pair.Value, MapValue(f.GetValue(from), map));
			root.name = src.name + "(Clone)";
			root.transform.position = src.transform.position;
			root.transform.rotation = src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			ApplyActivation(root, new HashSet<GameObject>());
			return root;
		}

		static GameObject CloneObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Placeholder = src.m_Placeholder;
			go.m_PlaceholderDepth = src.m_PlaceholderDepth;
			go.m_Given = src.m_Given;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				if (copy is MonoBehaviour || copy is Animation) s_Ticked.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				GameObject cc = CloneObjects(child.m_GameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
				cc.transform.localPosition = child.localPosition;
				cc.transform.localRotation = child.localRotation;
				cc.transform.localScale = child.localScale;
			}
			return go;
		}

		static object MapValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(MapValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(MapValue(item, map));
				return copy;
			}
			// a [Serializable] class is serialized by value: the copy holds its own, pointing into the copy
			if (v != null && SerializableClass(v.GetType()))
			{
				object copy = Activator.CreateInstance(v.GetType());
				foreach (FieldInfo f in SerializedFields(v.GetType())) f.SetValue(copy, MapValue(f.GetValue(v), map));
				return copy;
			}
			return v;
		}

		// ---- destroy and levels ----------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (!Object.IsNull(obj)) s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> p in s_PendingDestroy.ToArray())
			{
				if (p.Value > Time.time) continue;
				s_PendingDestroy.Remove(p);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.m_GameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				go.transform.m_Destroyed = true;
				go.m_Destroyed = true;
				s_Objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is Transform) return;
			if (c.m_Awoken && active && c is Behaviour b && b.enabled) Call(c, "OnDisable");
			if (c.m_Awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb, null); }
			c.m_Destroyed = true;
			s_Ticked.Remove(c);
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		internal static void Quit() { s_Quitting = true; }

		// the app quits at the end of the frame: every object hears OnApplicationQuit, then the world is destroyed
		static void RunQuit()
		{
			if (!s_Quitting) return;
			s_Quitting = false;
			HasQuit = true;
			s_PendingLevel = null;
			foreach (GameObject go in SceneObjects()) Deliver(go, "OnApplicationQuit", null);
			foreach (GameObject root in Roots()) DestroyNow(root);
		}

		internal static void LoadLevel(string name, bool additive)
		{
			s_PendingLevel = name;
			s_PendingAdditive = additive;
		}

		static void RunLevelLoad()
		{
			if (s_PendingLevel == null) return;
			string name = s_PendingLevel;
			bool additive = s_PendingAdditive;
			s_PendingLevel = null;
			if (!additive)
			{
				foreach (GameObject root in Roots()) if (!root.m_KeepOnLoad) DestroyNow(root);
				Application.m_LoadedLevelName = name;
			}
			// scripts placed under the same object name in a scene are on one object, as the scene holds them
			foreach (IGrouping<string, Tuple<string, Type, string>> g in s_ScenePlacements.Where(p => p.Item1 == name).GroupBy(p => p.Item3).ToArray())
				PlaceInScene(g.Key, g.Select(p => p.Item2).ToArray());
			if (!additive) foreach (GameObject go in SceneObjects()) Deliver(go, "OnLevelWasLoaded", 0);
		}

		// ---- finding ---------------------------------------------------------------------------------

		internal static Object[] FindSceneObjects(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in SceneObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] result = (Object[])Array.CreateInstance(element, found.Count);
			for (int i = 0; i < found.Count; i++) result[i] = found[i];
			return result;
		}

		internal static GameObject FindGameObject(string path)
		{
			string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in SceneObjects())
			{
				if (go.name != parts[0] || !go.activeInHierarchy) continue;
				if (path.StartsWith("/") && go.transform.m_Parent != null) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		// ---- messages ------------------------------------------------------------------------------------

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			if (s_Methods.TryGetValue(key, out MethodInfo[] ms)) return ms;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
						&& !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			ms = list.ToArray();
			s_Methods[key] = ms;
			return ms;
		}

		// The most derived method wins (Methods lists them from the script's own class down to its bases):
		// one that takes the argument, else one without parameters, else one the argument converts to.
		static MethodInfo Pick(MethodInfo[] ms, object arg)
		{
			MethodInfo exact = null, none = null, converted = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none = none ?? m;
				else if (arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) exact = exact ?? m;
				else if (arg == null || IsNumericPair(ps[0].ParameterType, arg) || (arg is string && ps[0].ParameterType == typeof(GameObject))) converted = converted ?? m;
			}
			return exact ?? none ?? converted;
		}

		static bool IsNumericPair(Type t, object arg) { return t.IsPrimitive && (arg.GetType().IsPrimitive || arg is string); }

		/// <summary>Calls a method by name on a behaviour, starting it as a coroutine if it is one.</summary>
		internal static object InvokeMethod(Component target, string name, object arg, out bool found)
		{
			MethodInfo m = Pick(Methods(target.GetType(), name), arg);
			found = m != null;
			if (m == null) return null;
			object result = null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) };
				result = m.Invoke(target, args);
			}
			catch (Exception e) { Report(e); }
			return result;
		}

		static object Convert(object arg, Type t)
		{
			if (arg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(arg)) return arg;
			// the Player's send names the object a UIButtonMessage would pass (its own button)
			if (t == typeof(GameObject) && arg is string path) return FindGameObject(path);
			return System.Convert.ChangeType(arg, t);
		}

		internal static void Call(Component c, string name)
		{
			if (!(c is MonoBehaviour mb)) return;
			object r = InvokeMethod(mb, name, null, out _);
			if (r is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, name);
		}

		/// <summary>SendMessage: every behaviour on an active object that has the method receives it.</summary>
		internal static bool Deliver(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
				object r = InvokeMethod(mb, name, arg, out bool found);
				any |= found;
				if (r is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, name);
			}
			return any;
		}

		// ---- coroutines and invoke -------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more)
			{
				co.m_Done = true;
				s_Coroutines.Remove(co);
				return;
			}
			object y = co.m_Routine.Current;
			co.m_Wait = y;
			if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
			co.m_ResumeFrame = FrameCount + 1;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.m_Wait;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is WaitForSeconds) return Time.time >= co.m_ResumeTime;
			if (y is WWW www) return www.isDone && FrameCount >= co.m_ResumeFrame;	// as in Unity, not before the next frame
			if (y is Coroutine nested) return nested.m_Done;
			return FrameCount >= co.m_ResumeFrame;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner != (object)owner || (methodName != null && co.m_MethodName != methodName)) continue;
				co.m_Done = true;
				s_Coroutines.Remove(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(i => i.owner == (object)owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				if (inv.time > Time.time) continue;
				if (inv.repeat > 0f) inv.time += inv.repeat;
				else s_Invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
		}
	}
}
