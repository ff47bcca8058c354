// The engine stand-in's host side (not a Unity name): what Unity's player loop does, driven by the host
// program one frame at a time. Messages are called by name through reflection, any visibility, on every
// component that declares them (scripts and engine components alike):
// Awake and OnEnable when an object becomes live (created active in the scene, activated, instantiated),
// Start once before its first Update, OnTriggerEnter2D (see Physics2D), Update, coroutines, LateUpdate, OnGUI, OnDisable, OnDestroy,
// OnApplicationPause(bool), OnApplicationQuit. An exception in a script is logged, the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Scripts = new List<Component>();      // components with Start/Update/LateUpdate/OnGUI
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static int s_PendingLevel = -1;
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();

		// ---- host API
		public static float FrameTime { get; set; } = 1f / 60f;
		public static Action<int> SceneLoader { get; set; }
		public static string PersistentDataPath { set { Application.s_PersistentDataPath = Path.GetFullPath(value); Directory.CreateDirectory(Application.s_PersistentDataPath); } }
		public static RuntimePlatform Platform { set { Application.s_Platform = value; } }
		public static void SetScreen(int w, int h) { Screen.s_Width = w; Screen.s_Height = h; }
		public static Vector3 MousePosition { get { return Input.s_MousePosition; } set { Input.s_MousePosition = value; } }
		public static void SetMouseButton(int b, bool down) { Input.SetMouseButton(b, down); }
		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 pos) { Input.SetTouch(fingerId, phase, pos); }
		public static IEnumerable<Object> LiveObjects { get { return s_Objects.Where(g => g.IsLive).Cast<Object>().ToArray(); } }

		// One frame: time, Starts, trigger messages, Update, coroutines, LateUpdate, OnGUI, destroys, end-of-frame coroutines, level load.
		public static void Step()
		{
			Time.Advance(FrameTime);
			Input.NextFrame();
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Scripts.RemoveAll(c => c.m_Destroyed);
			for (int pass = 0; pass < 10; pass++)   // what a Start creates also starts before the Updates
			{
				bool any = false;
				foreach (Component c in s_Scripts.ToArray())
				{
					if (c.m_Started || !c.m_OnEnabled || c.m_Destroyed) continue;
					c.m_Started = any = true;
					var routine = Send(c, "Start") as IEnumerator;
					if (routine != null && c is MonoBehaviour && c.m_OnEnabled) ((MonoBehaviour)c).StartCoroutine(routine);
				}
				if (!any) break;
			}
			Physics2D.SendTriggers(s_Objects);
			Each("Update");
			CoroutineRunner.RunFrame();
			Each("LateUpdate");
			RunGUIPasses(() => Each("OnGUI"));
			for (int i = 0; i < s_DestroyQueue.Count;)
			{
				var e = s_DestroyQueue[i];
				if (e.Value > Time.time) { i++; continue; }
				s_DestroyQueue.RemoveAt(i);
				DestroyNow(e.Key);
			}
			CoroutineRunner.RunEndOfFrame();
			if (s_PendingLevel >= 0)
			{
				int n = s_PendingLevel;
				s_PendingLevel = -1;
				LoadScene(n);
			}
		}

		static void Each(string message)
		{
			foreach (Component c in s_Scripts.ToArray())
				if (c.m_Started && c.m_OnEnabled && !c.m_Destroyed)
				{
					if (message == "OnGUI") { if (Find(c.GetType(), message) == null) continue; BeginOnGUI(); }
					Send(c, message);
				}
		}

		// Destroys the scene (all but prefabs) and builds scene n.
		public static void LoadScene(int n)
		{
			foreach (GameObject g in s_Objects.ToArray())
				if (g.IsLive && g.m_Transform.m_Parent is null) DestroyGameObject(g);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_DestroyQueue.RemoveAll(e => e.Key == null);
			Application.s_LoadedLevel = n;
			if (SceneLoader != null) SceneLoader(n);
			foreach (AsyncOperation op in s_PendingOps) op.isDone = true;
			s_PendingOps.Clear();
		}
		internal static AsyncOperation QueueLevel(int n)
		{
			s_PendingLevel = n;
			var op = new AsyncOperation();
			s_PendingOps.Add(op);
			return op;
		}

		// The hierarchy becomes an asset: not live, no messages, not found; Instantiate gives live clones.
		public static void MakePrefab(GameObject go)
		{
			if (!(go.m_Transform.m_Parent is null)) go.m_Transform.SetParent(null, false);
			foreach (GameObject g in Subtree(go)) g.m_Asset = true;
			RefreshTree(go);
		}

		// Paused, the prefs are written too, as Unity's mobile players do when sent to the background.
		public static void Pause(bool paused) { SendAll("OnApplicationPause", paused); if (paused) PlayerPrefs.Save(); }
		public static void Quit()
		{
			SendAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}
		static void SendAll(string message, params object[] args)
		{
			foreach (GameObject g in s_Objects.ToArray())
				if (g.IsLive && g.activeInHierarchy)   // disabled behaviours get these too, as in Unity
					foreach (Component c in g.m_Components.ToArray()) if (c.m_Awoken && !c.m_Destroyed) Send(c, message, args);
		}

		// ---- registry and messages
		internal static void Register(GameObject g) { s_Objects.Add(g); foreach (Component c in g.m_Components) RegisterComponent(c); }
		internal static void RegisterComponent(Component c)
		{
			Type t = c.GetType();
			if (Find(t, "Start") != null || Find(t, "Update") != null || Find(t, "LateUpdate") != null || Find(t, "OnGUI") != null) s_Scripts.Add(c);
		}

		// Per type and message: the most derived method of that name (no or one parameter), and whether it takes the argument.
		static readonly Dictionary<Type, Dictionary<string, KeyValuePair<MethodInfo, bool>>> s_Methods = new Dictionary<Type, Dictionary<string, KeyValuePair<MethodInfo, bool>>>();
		static KeyValuePair<MethodInfo, bool> Lookup(Type type, string message)
		{
			Dictionary<string, KeyValuePair<MethodInfo, bool>> d;
			if (!s_Methods.TryGetValue(type, out d)) s_Methods[type] = d = new Dictionary<string, KeyValuePair<MethodInfo, bool>>();
			KeyValuePair<MethodInfo, bool> r;
			if (d.TryGetValue(message, out r)) return r;
			MethodInfo m = null;
			for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == message && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1);
			return d[message] = new KeyValuePair<MethodInfo, bool>(m, m != null && m.GetParameters().Length == 1);
		}
		static MethodInfo Find(Type type, string message) { return Lookup(type, message).Key; }

		internal static object Send(Component c, string message, params object[] args)
		{
			KeyValuePair<MethodInfo, bool> m = Lookup(c.GetType(), message);
			if (m.Key == null) return null;
			try { return m.Key.Invoke(c, m.Value ? args : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
			catch (ArgumentException e) { Debug.LogException(e, c); }
			return null;
		}

		// Brings a component's message state in line with its object: Awake once live and active,
		// OnEnable/OnDisable as (live, active in hierarchy, enabled) changes; coroutines stop when inactive.
		internal static void Refresh(Component c)
		{
			GameObject go = c.m_GameObject;
			if (c.m_Destroyed || go == null) return;
			bool live = go.IsLive && go.activeInHierarchy;
			if (live && !c.m_Awoken)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				if (c.m_Destroyed) return;
				live = go.IsLive && go.activeInHierarchy;
			}
			bool on = live && c.EnabledFlag;
			if (on != c.m_OnEnabled)
			{
				c.m_OnEnabled = on;
				Send(c, on ? "OnEnable" : "OnDisable");
			}
			if (!live && c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
		}
		internal static void RefreshTree(GameObject go)
		{
			foreach (GameObject g in Subtree(go))
				foreach (Component c in g.m_Components.ToArray()) Refresh(c);
		}
		internal static List<GameObject> Subtree(GameObject go)
		{
			var r = new List<GameObject> { go };
			for (int i = 0; i < r.Count; i++) foreach (Transform t in r[i].m_Transform.m_Children) r.Add(t.m_GameObject);
			return r;
		}

		// An instance by its (possibly non-public) parameterless constructor; without one, uninitialized.
		internal static object New(Type type)
		{
			object o;
			try { o = Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { o = FormatterServices.GetUninitializedObject(type); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); o = FormatterServices.GetUninitializedObject(type); }
			if (o is Object && ((Object)o).m_InstanceID == 0) ((Object)o).m_InstanceID = Object.NewID();
			return o;
		}

		// ---- destroying
		internal static void QueueDestroy(Object o, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject) DestroyGameObject((GameObject)o);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (o is Component)
			{
				var c = (Component)o;
				if (c.m_OnEnabled) { c.m_OnEnabled = false; Send(c, "OnDisable"); }
				if (c.m_Awoken) Send(c, "OnDestroy");
				Kill(c);
				c.m_GameObject.m_Components.Remove(c);
			}
			else o.m_Destroyed = true;
		}
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			List<GameObject> all = Subtree(go);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c.m_OnEnabled && !c.m_Destroyed) { c.m_OnEnabled = false; Send(c, "OnDisable"); }
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy");
					Kill(c);
				}
			Transform t = go.m_Transform;
			if (!(t.m_Parent is null)) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
			foreach (GameObject g in all) g.m_Destroyed = true;
		}
		static void Kill(Component c)
		{
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
			c.m_Destroyed = true;
		}
	}
}
