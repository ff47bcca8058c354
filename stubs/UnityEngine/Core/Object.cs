// Stand-in for UnityEngine.Object: identity, "a destroyed object equals null", Instantiate (whole
// hierarchy, references remapped), Destroy / DestroyImmediate, FindObjectOfType(s).
//
// How Instantiate copies a component (scripts and engine components alike):
// - a new instance of the same type is made by its constructor (so field initializers run), then
//   fields are copied. Script types (outside this assembly) follow Unity's rules: public or
//   [SerializeField], not static/readonly/[NonSerialized], of a serializable type (primitive, enum,
//   string, UnityEngine.Object, engine struct/class, [Serializable] class/struct, T[] or List<T>).
//   Engine types (declared in this assembly) copy EVERY instance field of any visibility except
//   [NonSerialized] ones, delegates/events, and BCL types other than primitives, string, T[] and
//   List<T> (Dictionary, HashSet, Stack, object...: left as the constructor made them).
// - references to GameObjects/Components inside the original hierarchy point at their
//   counterparts in the clone; other UnityEngine.Object references (prefabs, meshes, sprites,
//   materials, textures) stay shared; arrays and List<T> are new copies; engine classes and
//   [Serializable] classes/structs are deep-copied.
// => Engine components: mark [NonSerialized] every field a clone must not carry over: caches derived
//    from other state (world bounds, world-space shapes, cached GetComponent results, dirty flags),
//    runtime listeners, and registrations in global lists.
// Engine components receive the messages too (Awake, OnEnable, Start, Update, OnDisable, OnDestroy...
// by reflection, any visibility); on a clone Awake runs after the fields were copied. AddComponent
// (not Instantiate) first calls `internal virtual void OnAddComponent()`, the place for defaults
// such as "fit the collider to the sprite".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextID;
		internal static int NewID() { return ++s_NextID; }
		[NonSerialized] internal int m_InstanceID = NewID();
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal string m_Name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return Compare(this, (Object)other);
		}
		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool Compare(Object a, Object b)
		{
			bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }

		// ---- Instantiate
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();   // assets: what the copy rules skip stays shared
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.m_InstanceID = NewID();
				copy.m_Name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(RefEq.Instance);
			var gos = new List<GameObject>();
			GameObject clone = CloneTree(go, null, map, gos);
			foreach (var kv in map)
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
			Transform t = clone.transform, ot = go.transform;
			t.position = position ?? ot.position;
			t.rotation = rotation ?? ot.rotation;
			clone.name = go.name + "(Clone)";
			foreach (var g in gos) EngineHost.Register(g);
			EngineHost.RefreshTree(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> gos)
		{
			var g = new GameObject(src.m_Name, src);
			map[src] = g;
			foreach (Component c in src.m_Components)
			{
				var n = (Component)EngineHost.New(c.GetType());
				n.m_GameObject = g;
				g.m_Components.Add(n);
				if (n is Transform) g.m_Transform = (Transform)n;
				map[c] = n;
			}
			g.m_Transform.m_Parent = parent;
			if (parent != null) parent.m_Children.Add(g.m_Transform);
			gos.Add(g);
			foreach (Transform child in src.m_Transform.m_Children) CloneTree(child.m_GameObject, g.m_Transform, map, gos);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		static FieldInfo[] CopiedFields(Type t)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(t, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type d = t; d != null && d != typeof(object); d = d.BaseType)
				foreach (FieldInfo f in d.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && IsCopied(f)) list.Add(f);
			return s_Fields[t] = list.ToArray();
		}

		static bool IsCopied(FieldInfo f)
		{
			Type ft = f.FieldType;
			if (f.DeclaringType.Assembly == s_Engine)
				return !typeof(Delegate).IsAssignableFrom(ft) && (!IsBcl(ft) || ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsArray || IsList(ft));
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(ft);
		}

		static bool IsBcl(Type t) { return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")); }
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// Unity's serializable field types, for script fields.
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null) : IsList(t) ? t.GetGenericArguments()[0] : null;
			if (e != null) return !e.IsArray && !IsList(e) && Serializable(e);
			if (t.IsArray || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			if (t.Assembly == s_Engine) return true;
			return !IsBcl(t) && (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if ((object)o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			var a = v as Array;
			if (a != null)
			{
				Type et = t.GetElementType();
				if (et.IsPrimitive || et.IsEnum || (et.IsValueType && et.Assembly == s_Engine)) return a.Clone();
				Array r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return r;
			}
			if (IsList(t))
			{
				var src = (IList)v;
				var r = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object e in src) r.Add(CopyValue(e, map, depth));
				return r;
			}
			if (IsBcl(t) || depth > 8 || (t.IsValueType && t.Assembly == s_Engine)) return v;
			object copy = t.IsValueType ? Activator.CreateInstance(t) : EngineHost.New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		sealed class RefEq : IEqualityComparer<Object>
		{
			public static readonly RefEq Instance = new RefEq();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		// ---- Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) EngineHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		// ---- Find (live, active objects only)
		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			foreach (GameObject g in EngineHost.s_Objects)
			{
				if (!g.IsLive || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) result.Add(g);
				foreach (Component c in g.m_Components) if (type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	// Stand-in for UnityEngine.ScriptableObject: a plain asset object.
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)EngineHost.New(type); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
