// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (messages: see EngineHost.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		// Message state: Awake called, OnEnable called (and no OnDisable since), Start called.
		[NonSerialized] internal bool m_Awoken, m_OnEnabled, m_Started;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
		/// <summary>
		/// Any string is compared here; Unity logs an error for a tag that is not defined in the
		/// project.
		/// </summary>
		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }
		internal override string GetName() { return m_GameObject != null ? m_GameObject.m_Name : base.GetName(); }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.m_Name = value; else base.SetName(value); }

		internal virtual bool EnabledFlag { get { return true; } }
		// Called by AddComponent only (not for clones), before Awake.
		internal virtual void OnAddComponent() { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

		// Unity 4's shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		internal override bool EnabledFlag { get { return m_Enabled; } }
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; EngineHost.Refresh(this); }
		}
		public bool isActiveAndEnabled { get { return m_OnEnabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> m_Coroutines;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = null;
			for (Type t = GetType(); m == null && t != null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == methodName && typeof(IEnumerator).IsAssignableFrom(mi.ReturnType) && mi.GetParameters().Length == (value == null ? 0 : 1)) { m = mi; break; }
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (!CanRun()) return null;
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); return null; }
			return StartRoutine(routine, methodName);
		}
		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return CanRun() ? CoroutineRunner.Start(this, routine, methodName) : null;
		}
		bool CanRun()
		{
			if (m_GameObject != null && m_GameObject.IsLive && m_GameObject.activeInHierarchy && !m_Destroyed) return true;
			Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}

		public void StopCoroutine(string methodName) { StopWhere(c => c.m_Method == methodName); }
		public void StopAllCoroutines() { StopWhere(c => true); }
		void StopWhere(Predicate<Coroutine> match)
		{
			if (m_Coroutines == null) return;
			foreach (Coroutine c in m_Coroutines.ToArray()) if (match(c)) CoroutineRunner.Stop(c);
		}
	}
}
