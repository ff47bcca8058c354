// Engine stand-in: UnityEngine.Events (UnityEvent with inspector-style persistent calls and runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Unity's enum also has Object and Float modes; calls in those modes cannot be expressed in
	/// this stub.
	/// </summary>
	public enum PersistentListenerMode { EventDefined, Void, Int, String, Bool }

	// One inspector wiring: a target object, a method name and (for the fixed modes) its argument.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public PersistentListenerMode mode;
		public int intArgument;
		public string stringArgument;
		public bool boolArgument;

		internal void Invoke(object[] eventArgs)
		{
			if (target == null || string.IsNullOrEmpty(methodName)) return;
			object fixedArg = mode == PersistentListenerMode.Int ? intArgument : mode == PersistentListenerMode.String ? stringArgument
				: mode == PersistentListenerMode.Bool ? (object)boolArgument : null;
			int want = mode == PersistentListenerMode.EventDefined ? eventArgs.Length : mode == PersistentListenerMode.Void ? 0 : 1;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != methodName || ps.Length != want) continue;
					object[] args = mode == PersistentListenerMode.EventDefined ? eventArgs : want == 0 ? new object[0] : new[] { fixedArg };
					bool fits = true;
					for (int i = 0; i < ps.Length; i++)
						fits &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
					if (!fits) continue;
					try { m.Invoke(target, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
					return;
				}
			Debug.LogWarning("UnityEvent: no method " + methodName + " fitting the call on " + target.GetType().Name);
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> m_Calls;

		List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
		List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }
		protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
		protected void RemoveCall(Delegate d) { Calls.RemoveAll(x => x.Equals(d)); }
		internal void AddPersistentCall(PersistentCall call) { Persistent.Add(call); }

		// Persistent (inspector) calls first, then the listeners added in code, as Unity does.
		protected void InvokeAll(params object[] args)
		{
			foreach (PersistentCall p in Persistent.ToArray()) p.Invoke(args);
			foreach (Delegate d in Calls.ToArray())
				try { d.DynamicInvoke(args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// Unlike Unity, this non-generic event offers no RemoveListener, so a listener added here
		/// cannot be taken off again.
		/// </summary>
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke() { InvokeAll(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokeAll(arg0); }
	}
}
