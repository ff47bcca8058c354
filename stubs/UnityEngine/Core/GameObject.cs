// Stand-in for UnityEngine.GameObject: components, activation (messages at once), hierarchy queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true, m_Asset;

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform { m_GameObject = this };
			m_Components.Add(m_Transform);
			EngineHost.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}
		// A bare copy of `template` for Instantiate: no components, not registered yet.
		internal GameObject(string name, GameObject template)
		{
			m_Name = name; m_ActiveSelf = template.m_ActiveSelf; tag = template.tag; layer = template.layer;
		}

		internal bool IsLive { get { return !m_Asset && !m_Destroyed; } }

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is accepted here; Unity rejects a tag that is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// No range check here; Unity allows only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineHost.RefreshTree(this);
		}

		// ---- components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.ReplaceWithRectTransform();
				return m_Transform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: '" + componentType.Name + "' is not a concrete Component type");
				return null;
			}
			var c = (Component)EngineHost.New(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineHost.RegisterComponent(c);
			try { c.OnAddComponent(); } catch (Exception e) { Debug.LogException(e, c); }
			EngineHost.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var r = new List<T>();
			foreach (Component c in m_Components) if (c is T) r.Add((T)(object)c);
			return r.ToArray();
		}

		// Pre-order walk of this object and its children; inactive branches only when includeInactive.
		internal void Collect<T>(List<T> into, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			Walk(this, into, includeInactive, firstOnly);
		}
		static bool Walk<T>(GameObject g, List<T> into, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !g.m_ActiveSelf) return false;
			foreach (Component c in g.m_Components)
				if (c is T) { into.Add((T)(object)c); if (firstOnly) return true; }
			foreach (Transform t in g.m_Transform.m_Children.ToArray())
				if (Walk(t.m_GameObject, into, includeInactive, firstOnly)) return true;
			return false;
		}
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var r = new List<T>();
			Collect(r, includeInactive, true);
			return r.Count > 0 ? r[0] : default(T);
		}

		// Unity 4's shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
	}
}
