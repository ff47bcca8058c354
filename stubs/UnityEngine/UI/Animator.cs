// Engine stand-in: UnityEngine.Animator (no state machine: it keeps its parameters and records the triggers set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		[SerializeField] RuntimeAnimatorController m_Controller;
		[SerializeField] float m_Speed = 1f;
		[SerializeField] bool m_ApplyRootMotion;
		[NonSerialized] Dictionary<int, object> m_Params;
		[NonSerialized] List<string> m_TriggerLog;
		[NonSerialized] string m_State;

		Dictionary<int, object> Params { get { return m_Params ?? (m_Params = new Dictionary<int, object>()); } }
		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
		public bool logWarnings { get; set; }

		// The stand-in's record for the host and tests: every trigger set, in order (never consumed,
		// as there is no state machine), the last one, the ones still set, and the last state played.
		public IList<string> triggerLog { get { return m_TriggerLog ?? (m_TriggerLog = new List<string>()); } }
		public string lastTrigger { get { return triggerLog.Count > 0 ? triggerLog[triggerLog.Count - 1] : null; } }
		public IList<string> pendingTriggers { get { List<string> l = new List<string>(); foreach (var p in Params) if (p.Value is Trigger) l.Add(Name(p.Key)); return l; } }
		public string playedState { get { return m_State; } }

		sealed class Trigger { }
		static string Name(int id) { string n; return s_Names.TryGetValue(id, out n) ? n : id.ToString(); }
		public static int StringToHash(string name)
		{
			int h = unchecked((int)2166136261);
			foreach (char c in name ?? "") h = unchecked((h ^ c) * 16777619);
			s_Names[h] = name;
			return h;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Params[id] = new Trigger(); triggerLog.Add(Name(id)); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { if (Params.ContainsKey(id) && Params[id] is Trigger) Params.Remove(id); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Params[id] = value; }
		// As in Unity, a trigger parameter reads as true while it is set.
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return Params.TryGetValue(id, out v) && (v is Trigger || (v is bool && (bool)v)); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Params[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return Params.TryGetValue(id, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Params[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return Params.TryGetValue(id, out v) && v is float ? (float)v : 0f; }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_State = stateName; }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_State = Name(stateNameHash); }
		// Back to the default state: parameters (and set triggers) return to their defaults.
		public void Rebind() { Params.Clear(); m_State = null; }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
