// The host's command line and command loop (see README / JOBS.md "The Player"):
//   Player.exe [--data DIR] [--scene N] [FILE]
// loads scene N (default 0), runs its first frame, then reads commands from FILE or standard input,
// one a line. Unknown commands and errors print one line and the loop goes on; end of input = quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// These flags let member and method lookups reach private and static members as well as public
	/// instance ones.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static int Main(string[] args)
	{
		// The invariant culture keeps number parsing and printing independent of the machine's
		// locale: "1.5" reads and prints with a dot.
		Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		string data = "PlayerData", file = null;
		int scene = 0;
		// --data or --scene with nothing after it falls through to become FILE. Any other argument
		// is FILE, and the last one wins. A bad scene number throws here, outside the command
		// loop's try.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--scene" && i + 1 < args.Length) scene = int.Parse(args[++i]);
			else file = args[i];
		}
		Start(data, scene);
		using (TextReader input = file == null ? Console.In : new StreamReader(file))
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				// Exceptions thrown inside a reflected call arrive wrapped, so the inner exception
				// is logged. Anything else prints one error line and the loop continues.
				try { Run(line); }
				catch (Exception e)
				{
					if (e is TargetInvocationException && e.InnerException != null) Debug.LogException(e.InnerException);
					else Console.WriteLine("error: " + e.Message);
				}
			}
		}
		EngineHost.Quit();
		return 0;
	}

	// Loads scene N with DIR as persistentDataPath and runs one frame, so every Start has run.
	public static void Start(string data, int scene)
	{
		// The data path and scene loader must be set before LoadScene. The single Step then runs
		// the first frame.
		EngineHost.PersistentDataPath = data;
		EngineHost.SceneLoader = Scenes.Build;
		EngineHost.LoadScene(scene);
		EngineHost.Step();
	}

	// Runs one command line.
	public static void Run(string line)
	{
		// The first word is the command. rest keeps everything after it, trimmed, for commands
		// that need the raw text, and a holds its space-separated words.
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (cmd)
		{
			case "frames": Frames(int.Parse(a[0])); break;
			// The seconds are turned into whole frames, rounded up. The -1e-4 stops float error
			// from adding a frame: .5 s at 1/60 gives 30.00001 - .0001, which rounds to 30, not
			// 31.
			case "wait": Frames((int)Math.Ceiling(F(a[0]) / EngineHost.FrameTime - 1e-4)); break;
			case "fps": EngineHost.FrameTime = 1f / F(a[0]); break;
			case "mouse": EngineHost.MousePosition = new Vector3(F(a[0]), F(a[1]), 0); break;
			case "mousew": EngineHost.MousePosition = World(a); break;
			case "press": EngineHost.SetMouseButton(int.Parse(a[0]), true); break;
			case "release": EngineHost.SetMouseButton(int.Parse(a[0]), false); break;
			// The mouse button defaults to 0 when no third number is given.
			case "click": Click(new Vector3(F(a[0]), F(a[1]), 0), a.Length > 2 ? int.Parse(a[2]) : 0); break;
			case "clickw": Click(World(a), a.Length > 2 ? int.Parse(a[2]) : 0); break;
			case "touch":
				// The touch phase name is matched case-insensitively, e.g. "began".
				EngineHost.SetTouch(int.Parse(a[0]), (TouchPhase)Enum.Parse(typeof(TouchPhase), a[1], true), new Vector2(F(a[2]), F(a[3])));
				break;
			case "gui": EngineHost.QueueGuiClick(rest); break;
			case "type": EngineHost.QueueGuiText(F(a[0]), F(a[1]), string.Join(" ", a.Skip(2))); break;
			// The path is the first word. Everything after it is passed on as text, so quoted
			// strings and spacing survive for Tokens or Convert.
			case "call": Call(a[0], rest.Substring(a[0].Length).Trim()); break;
			case "set": Set(a[0], rest.Substring(a[0].Length).Trim()); break;
			case "get": Console.WriteLine(Format(Get(a[0]))); break;
			case "ls": List(a.Length > 0 ? a[0] : null); break;
			// Like Start, a scene change runs one frame so the new scene's Start methods have run.
			case "scene": EngineHost.LoadScene(int.Parse(a[0])); EngineHost.Step(); break;
			case "screen": EngineHost.SetScreen(int.Parse(a[0]), int.Parse(a[1])); break;
			case "platform": EngineHost.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), a[0], true); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			default: Console.WriteLine("error: unknown command " + cmd); break;
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Step(); }
	static Vector3 World(string[] a)
	{
		// The world point is projected through Camera.main, and the depth is dropped to leave a
		// screen position.
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(F(a[0]), F(a[1]), 0));
		return new Vector3(p.x, p.y, 0);
	}
	/// <summary>
	/// A click takes two frames: one with the button down and one with it released.
	/// </summary>
	static void Click(Vector3 p, int button)
	{
		EngineHost.MousePosition = p;
		EngineHost.SetMouseButton(button, true);
		EngineHost.Step();
		EngineHost.SetMouseButton(button, false);
		EngineHost.Step();
	}

	// ---- ls: live objects (all, or those with a component of the type): name, active, position
	static void List(string typeName)
	{
		// With no type, every live GameObject is listed, and GameObject itself also lists all of
		// them. With a component type, only objects carrying that component are listed. Any other
		// type lists nothing.
		Type t = typeName == null ? null : FindType(typeName);
		if (typeName != null && t == null) throw new Exception("unknown type " + typeName);
		foreach (GameObject g in EngineHost.LiveObjects.OfType<GameObject>())
			if (t == null || t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && g.GetComponent(t) != null))
				Console.WriteLine(g.name + "\t" + (g.activeInHierarchy ? "active" : "inactive") + "\t" + g.transform.position);
	}

	// ---- types and member paths: Type.member[.member...], a member may be indexed: name[i]; Type[i]
	//      at the start is the i-th live component of the type (by default the first)
	static Dictionary<string, Type> s_Types;
	/// <summary>
	/// The index is built on first use from the game's assembly, then UnityEngine's. Each type goes
	/// under two keys: its full name with '+' as '.', and its plain or Outer.Inner name. The first
	/// type to claim a key keeps it, so game types win on clashes.
	/// </summary>
	static Type FindType(string name)
	{
		if (s_Types == null)
		{
			s_Types = new Dictionary<string, Type>();
			foreach (Assembly asm in new[] { typeof(SceneManager).Assembly, typeof(GameObject).Assembly })
				foreach (Type t in asm.GetTypes())
					foreach (string key in new[] { t.FullName.Replace('+', '.'), t.DeclaringType == null ? t.Name : t.DeclaringType.Name + "." + t.Name })
						if (!s_Types.ContainsKey(key)) s_Types[key] = t;
		}
		Type r;
		return s_Types.TryGetValue(name, out r) ? r : null;
	}

	/// <summary>
	/// Root sets s_Index and Target reads it, so Target must follow its own Root call.
	/// </summary>
	static int s_Index;
	// Splits "A.b[2].c" into the leading type and the member segments (and Type[i]'s i).
	static Type Root(string path, out string[] members)
	{
		// Prefixes are tried longest first, and at least one member always remains. For
		// "SceneManager[1].a.b", k = 2 tries "SceneManager[1].a" and fails; k = 1 finds
		// SceneManager with index 1 and members a, b.
		string[] seg = path.Split('.');
		for (int k = seg.Length - 1; k >= 1; k--)
		{
			string head = string.Join(".", seg, 0, k);
			int b = head.EndsWith("]") ? head.LastIndexOf('[') : -1;
			Type t = FindType(b < 0 ? head : head.Substring(0, b));
			if (t != null) { members = seg.Skip(k).ToArray(); s_Index = b < 0 ? 0 : int.Parse(head.Substring(b + 1, head.Length - b - 2)); return t; }
		}
		throw new Exception("no type in " + path);
	}

	static MemberInfo Member(Type t, string name)
	{
		// Base types are walked with DeclaredOnly, so private fields of base classes are found
		// too. Methods and indexers are skipped, and the most derived match is taken.
		for (Type d = t; d != null; d = d.BaseType)
			foreach (MemberInfo m in d.GetMember(name, All | BindingFlags.DeclaredOnly))
				if (m is FieldInfo || (m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length == 0)) return m;
		throw new Exception("no member " + name + " in " + t.Name);
	}
	static bool IsStatic(MemberInfo m)
	{
		var f = m as FieldInfo;
		if (f != null) return f.IsStatic;
		// A property counts as static by its getter, or by its setter if it has no getter.
		MethodInfo acc = ((PropertyInfo)m).GetGetMethod(true) ?? ((PropertyInfo)m).GetSetMethod(true);
		return acc.IsStatic;
	}
	static Type TypeOf(MemberInfo m) { var f = m as FieldInfo; return f != null ? f.FieldType : ((PropertyInfo)m).PropertyType; }
	static object Read(object o, MemberInfo m)
	{
		var f = m as FieldInfo;
		return f != null ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o, null);
	}
	static void Write(object o, MemberInfo m, object v)
	{
		var f = m as FieldInfo;
		if (f != null) f.SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v, null);
	}

	// The object a path starts from: null for a static member, else the first live component of the type.
	static object Target(Type t, string[] members, bool methodFirst)
	{
		// For a call on the type itself, the target is null only when every method with that name
		// is static. Otherwise it is the s_Index-th live object of the type, and a type that is
		// not a Unity Object has none.
		string name = members[0].Split('[')[0];
		if (methodFirst ? t.GetMethods(All).Where(x => x.Name == name).All(x => x.IsStatic) : IsStatic(Member(t, name))) return null;
		Object o = typeof(Object).IsAssignableFrom(t) ? Object.FindObjectsOfType(t).Skip(s_Index).FirstOrDefault() : null;
		if (o == null) throw new Exception("no live " + t.Name);
		return o;
	}

	static object Step(object o, Type t, string seg)
	{
		int b = seg.IndexOf('[');
		string name = b < 0 ? seg : seg.Substring(0, b);
		object v = Read(o, Member(o == null ? t : o.GetType(), name));
		if (b >= 0)
		{
			// A dictionary key is converted to the dictionary's key type first. Any other indexed
			// value is treated as an IList with an int index.
			string key = seg.Substring(b + 1).TrimEnd(']');
			var dict = v as IDictionary;
			if (dict != null) v = dict[Convert(key, v.GetType().GetGenericArguments()[0])];
			else v = ((IList)v)[int.Parse(key)];
		}
		return v;
	}

	static object Get(string path)
	{
		string[] m;
		Type t = Root(path, out m);
		object o = Target(t, m, false);
		// Each step reads from the last value's runtime type, so members of derived types are
		// reachable.
		foreach (string seg in m) { o = Step(o, t, seg); t = o == null ? null : o.GetType(); }
		return o;
	}

	static void Set(string path, string value)
	{
		string[] m;
		Type t = Root(path, out m);
		SetIn(Target(t, m, false), t, m, 0, value);
	}
	// Sets the last member; value types on the way (e.g. position.x) are written back up the path.
	static void SetIn(object o, Type t, string[] m, int i, string value)
	{
		// "Main.transform.position.x 3" changes x on a boxed copy of position. Because Vector3 is
		// a value type, the box is then written back through position on the way out. Indexed
		// elements are never written back.
		if (m[i].Contains("[") && i == m.Length - 1) throw new Exception("can't set an indexed element");
		MemberInfo mem = Member(o == null ? t : o.GetType(), m[i].Split('[')[0]);
		if (i == m.Length - 1) { Write(o, mem, Convert(value, TypeOf(mem))); return; }
		object child = Step(o, t, m[i]);
		if (child == null) throw new Exception(m[i] + " is null");
		SetIn(child, child.GetType(), m, i + 1, value);
		if (child.GetType().IsValueType && !m[i].Contains("[")) Write(o, mem, child);
	}

	static void Call(string path, string argText)
	{
		string[] m;
		Type t = Root(path, out m);
		// A path with a single segment names a method on the type itself, so the static test looks
		// at methods. Longer paths start with a member.
		object o = Target(t, m, m.Length == 1);
		for (int i = 0; i < m.Length - 1; i++) { o = Step(o, t, m[i]); t = o.GetType(); }
		string name = m[m.Length - 1];
		List<string> args = Tokens(argText);
		// Without an instance, only static methods qualify. Overloads with fewer string parameters
		// come first, so "3" reaches an int overload before a string one.
		foreach (MethodInfo mi in (o == null ? t : o.GetType()).GetMethods(All).Where(x => x.Name == name && (o != null || x.IsStatic))
			.OrderBy(x => x.GetParameters().Count(p => p.ParameterType == typeof(string))))   // typed overloads first
		{
			ParameterInfo[] ps = mi.GetParameters();
			// A single string parameter given several tokens receives the whole argument text
			// instead: "call T.Say hello world" passes "hello world".
			List<string> use = ps.Length == 1 && ps[0].ParameterType == typeof(string) && args.Count > 1 ? new List<string> { argText } : args;
			object[] values;
			// An overload whose arguments don't convert is skipped, and the next one is tried.
			if (!TryArgs(ps, use, out values)) continue;
			object r = mi.Invoke(mi.IsStatic ? null : o, values);
			if (mi.ReturnType != typeof(void)) Console.WriteLine(Format(r));
			return;
		}
		throw new Exception("no method " + name + " taking " + args.Count + " argument(s) in " + t.Name);
	}

	static bool TryArgs(ParameterInfo[] ps, List<string> args, out object[] values)
	{
		values = new object[ps.Length];
		// Extra arguments rule an overload out. A missing one takes its default if it is optional,
		// null if it is a reference type, and otherwise rules the overload out. A conversion error
		// also rules it out.
		if (args.Count > ps.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			Type pt = ps[i].ParameterType;
			if (i >= args.Count)
			{
				if (ps[i].IsOptional) values[i] = ps[i].DefaultValue;
				else if (!pt.IsValueType) values[i] = null;   // e.g. an event's BaseEventData
				else return false;
				continue;
			}
			try { values[i] = Convert(args[i], pt); }
			catch { return false; }
		}
		return true;
	}

	static List<string> Tokens(string s)
	{
		var r = new List<string>();
		for (int i = 0; i < s.Length;)
		{
			if (s[i] == ' ') { i++; continue; }
			int end;
			// A double-quoted run becomes one token without its quotes. An unclosed quote runs to
			// the end, and there are no escapes: a "b c" d gives a, b c, d.
			if (s[i] == '"') { end = s.IndexOf('"', i + 1); if (end < 0) end = s.Length; r.Add(s.Substring(i + 1, end - i - 1)); i = end + 1; }
			else { end = s.IndexOf(' ', i); if (end < 0) end = s.Length; r.Add(s.Substring(i, end - i)); i = end; }
		}
		return r;
	}

	// Text to a value: numbers, bool, enums (name or number), "x,y[,z]" vectors, "r,g,b[,a]" colours,
	// scene objects by name, null.
	static object Convert(string s, Type t)
	{
		// String and object parameters get the raw text, so "null" stays a word there.
		if (t == typeof(string) || t == typeof(object)) return s;
		if (s == "null" && !t.IsValueType) return null;
		t = Nullable.GetUnderlyingType(t) ?? t;
		// An enum accepts its number or its name, matched case-insensitively.
		if (t.IsEnum) { int n; return int.TryParse(s, out n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true); }
		// "1" and "0" are accepted along with bool.Parse's true and false.
		if (t == typeof(bool)) return s == "1" || (s != "0" && bool.Parse(s));
		// Vectors and colours are written "(1,2,3)" with no spaces, because spaces split tokens. A
		// missing z is 0 and a missing alpha is 1.
		float[] f = t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) ? s.Trim('(', ')').Split(',').Select(F).ToArray() : null;
		if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
		if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
		if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
		if (typeof(Object).IsAssignableFrom(t))
		{
			// The first live GameObject with that exact name is used. For a component type,
			// GetComponent on it may still yield null.
			GameObject g = EngineHost.LiveObjects.OfType<GameObject>().FirstOrDefault(x => x.name == s);
			if (g == null) throw new Exception("no live object " + s);
			return t == typeof(GameObject) ? (object)g : g.GetComponent(t);
		}
		// Anything else goes through Convert.ChangeType with the invariant culture.
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static string Format(object v)
	{
		// A destroyed Unity Object compares equal to null, so it prints as "null".
		if (v == null || (v is Object && (Object)v == null)) return "null";
		if (v is string) return (string)v;
		// Collections print recursively in brackets. Transform is excluded because enumerating it
		// walks its children.
		if (v is IEnumerable && !(v is Transform)) return "[" + string.Join(", ", ((IEnumerable)v).Cast<object>().Select(Format)) + "]";
		// Floats print in round-trip form, so a value read back with set is unchanged.
		if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
		return System.Convert.ToString(v, CultureInfo.InvariantCulture);
	}
}
