// Engine stand-in: UnityEngine.Physics2D (no simulation: it keeps the gravity setting and sends trigger messages).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);

		// Pairs of colliders (by instance ID, lower first) whose bounds overlapped at the last check.
		static HashSet<KeyValuePair<int, int>> s_Touching = new HashSet<KeyValuePair<int, int>>();

		// Checked once a frame: when a trigger collider's bounds begin to overlap another collider's (not
		// one of its own object tree), OnTriggerEnter2D goes to the scripts of both objects, once per entry.
		internal static void SendTriggers(IEnumerable<GameObject> objects)
		{
			List<Collider2D> all = objects.Where(g => g.IsLive).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.InWorld).ToList();
			var touching = new HashSet<KeyValuePair<int, int>>();
			foreach (Collider2D t in all.Where(c => c.isTrigger))
				foreach (Collider2D o in all)
				{
					if (o.transform.root == t.transform.root || !Overlap(t.bounds, o.bounds)) continue;
					var key = new KeyValuePair<int, int>(Mathf.Min(t.m_InstanceID, o.m_InstanceID), Mathf.Max(t.m_InstanceID, o.m_InstanceID));
					if (touching.Add(key) && !s_Touching.Contains(key))
					{
						SendTo(t.gameObject, o);
						SendTo(o.gameObject, t);
					}
				}
			s_Touching = touching;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}

		static void SendTo(GameObject g, Collider2D other)
		{
			foreach (Component c in g.m_Components.ToArray())
				if (c.m_Awoken && !c.m_Destroyed) EngineHost.Send(c, "OnTriggerEnter2D", other);
		}
	}
}
