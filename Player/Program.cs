// The Player: what Unity does with the game's first scene. It creates the game's root object (NvGame) and the boot
// script (PlatformRegister, which takes the game to the title scene), runs frames,
// and takes commands on standard input, one a line:
//   add <Component>[,<Component>…] [name]   a GameObject holding those scripts, as a scene would place it; a path
//                                  under a placed object ("Root/Part") is prefab content, made with its parent
//   place <Component> <object name> <scene name>   from then on each load of that scene places the script, as add does
//                                  (a name with spaces in quotes, as an object path of the other commands)
//   set <object path> [<Component>] <field> <value>   a value the scene holds in a script's field: without the script's
//                                  name, set now in the first script that has the field (a list or array gets it added);
//                                  with it, the scene's saved value, given before its Awake when placed (an array's is its length)
//                                  (a reference's value is an object's path, as without the script's name)
//   click <object path>            OnClick to that object, as NGUI's UICamera does on a tap  (Name#1: the second of that name)
//   send <object path> <method> [argument]   SendMessage, as NGUI's UIButtonMessage does (an argument naming an object passes it;
//                                  one with spaces in quotes)
//   frames <n>                     run n frames
//   tree [object path]             the hierarchy with active state (hidden: a widget turned off), local position,
//                                  each label's text and sprite name
//   quit
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		Start();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null && Command(line)) { }	// the game's quit ends the run too
		return 0;
	}

	// The first scene: the game's root object and the boot script that takes the game to its title. Its first frame runs
	// with the first command that runs frames, so `place` lines at the top of the input hold from the start.
	public static void Start()
	{
		System.Reflection.Assembly.Load("Game");
		Engine.PlaceInScene(typeof(NvGame), "NvGame");
		Engine.PlaceInScene(typeof(PlatformRegister), "PlatformRegister");
	}

	// Runs one command line; false for quit.
	public static bool Command(string line)
	{
		string[] words = Words(line, 3);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		if (words[0] == "quit") return false;
		try { Run(words); }
		catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		return true;
	}

	static void Run(string[] w)
	{
		switch (w[0])
		{
			case "add":
				Type[] types = w[1].Split(',').Select(Engine.FindType).ToArray();
				if (types.Any(t => t == null || !typeof(Component).IsAssignableFrom(t))) { Console.WriteLine("no script " + w[1]); return; }
				if (w.Length > 2 && w[2].Contains('/')) foreach (Type t in types) Engine.PlaceInPrefab(w[2], t);
				else Engine.PlaceInScene(w.Length > 2 ? w[2] : w[1], types);
				Engine.Step();
				break;
			case "place":
				// an object name with spaces is quoted: place QuestFinishEffect "Quest Finish Node" QuestFinishScene
				string[] where = w.Length < 3 ? new string[0] : Words(w[2], 2);
				Type script = Engine.FindType(w[1]);
				if (where.Length < 2) { Console.WriteLine("usage: place <Component> <object name> <scene name>"); return; }
				if (script == null || !typeof(Component).IsAssignableFrom(script)) { Console.WriteLine("no script " + w[1]); return; }
				Engine.PlaceOnLoad(where[1], script, where[0]);
				break;
			case "click":
				Target(w.Length > 2 ? w[1] + " " + w[2] : w[1])?.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Engine.Step();
				break;
			case "send":
				string[] rest = w.Length > 2 ? Words(w[2], 2) : new string[0];
				if (rest.Length == 0) { Console.WriteLine("usage: send <object path> <method> [argument]"); return; }
				// an argument naming an object passes that object, as NGUI's UIButtonMessage passes its button
				object arg = rest.Length > 1 ? (object)Engine.FindObject(rest[1]) ?? rest[1] : null;
				Target(w[1])?.SendMessage(rest[0], arg, SendMessageOptions.DontRequireReceiver);
				Engine.Step();
				break;
			case "set":
				string[] fv = w.Length > 2 ? w[2].Split(' ', 3) : new string[0];
				Type part = fv.Length == 3 ? Engine.FindType(fv[0]) : null;
				if (part != null && typeof(Component).IsAssignableFrom(part)) { Engine.SetSerialized(w[1], part, fv[1], fv[2]); return; }
				fv = w.Length > 2 ? w[2].Split(' ', 2) : new string[0];
				GameObject holder = fv.Length > 1 ? Target(w[1]) : null;
				if (holder != null) Set(holder, fv[0], fv[1]);
				break;
			case "frames":
				Frames(int.Parse(w[1]));
				break;
			case "tree":
				if (w.Length > 1) { GameObject go = Target(w[1]); if (go != null) Print(go.transform, 0); }
				else
				{
					Console.WriteLine("scene: " + Application.loadedLevelName);
					foreach (GameObject go in Engine.Roots()) Print(go.transform, 0);
				}
				break;
			default:
				Console.WriteLine("unknown command " + w[0]);
				break;
		}
	}

	// Frames run at the engine's pace (30 a second), as on a device: replies from the server arrive meanwhile.
	static void Frames(int n)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 1; i <= n && !Engine.HasQuit; i++)
		{
			Engine.Step();
			int wait = (int)(i * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0) System.Threading.Thread.Sleep(wait);
		}
	}

	// A value the scene holds in a field of a script of that object: a number, a text or true/false, or the path of an
	// object (or a shipped view) for a reference, its component of the field's type: Engine.Value; a list or array field gets
	// the value added.
	static void Set(GameObject go, string field, string value)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null) continue;
			bool list = f.FieldType.IsGenericType && typeof(IList).IsAssignableFrom(f.FieldType) || f.FieldType.IsArray;
			Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : list ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
			object v = Engine.Value(value, type);
			if (v == null) Console.WriteLine("no object " + value);
			if (!list) { f.SetValue(c, v); return; }
			IList items = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(f.FieldType, 0);
			if (f.FieldType.IsArray) { Array grown = Array.CreateInstance(type, items.Count + 1); items.CopyTo(grown, 0); grown.SetValue(v, items.Count); items = grown; }
			else items.Add(v);
			f.SetValue(c, items);
			return;
		}
		Console.WriteLine("no field " + field + " on " + go.name);
	}

	// At most n words split at spaces, the last taking the rest; a "quoted path" with spaces is one word.
	static string[] Words(string line, int n)
	{
		System.Collections.Generic.List<string> words = new System.Collections.Generic.List<string>();
		string rest = line.Trim();
		while (rest.Length > 0 && words.Count < n - 1)
		{
			int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
			if (end < 0) break;
			words.Add(rest.StartsWith("\"") ? rest.Substring(1, end - 1) : rest.Substring(0, end));
			rest = rest.Substring(end + 1).Trim();
		}
		if (rest.Length > 0) words.Add(rest.Length > 1 && rest.StartsWith("\"") && rest.EndsWith("\"") && rest.IndexOf('"', 1) == rest.Length - 1 ? rest.Substring(1, rest.Length - 2) : rest);
		return words.ToArray();
	}

	static GameObject Target(string path)
	{
		GameObject go = Engine.FindObject(path);
		if (go == null) Console.WriteLine("no object " + path);
		return go;
	}

	static void Print(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
		if (!go.activeSelf) sb.Append(" (inactive)");
		if (t.localPosition != Vector3.zero) sb.Append(" @").Append(t.localPosition.ToString());
		if (go.GetComponents<UIWidget>().Any(w => !w.enabled)) sb.Append(" (hidden)");
		// GetComponents, not GetComponent: a placeholder would add a blank one.
		UILabel label = go.GetComponents<UILabel>().Length > 0 ? go.GetComponents<UILabel>()[0] : null;
		if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
		UISprite sprite = go.GetComponents<UISprite>().Length > 0 ? go.GetComponents<UISprite>()[0] : null;
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" [").Append(sprite.spriteName).Append(']');
		Console.WriteLine(sb.ToString());
		foreach (Transform child in t) Print(child, depth + 1);
	}
}
