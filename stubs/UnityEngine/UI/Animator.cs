// Engine stand-in: UnityEngine.Animator (no state machine: it records the triggers set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[NonSerialized] List<string> m_TriggerLog;

		public bool logWarnings { get; set; }

		// The stand-in's record for the host and tests: every trigger set, in order (never consumed,
		// as there is no state machine).
		public IList<string> triggerLog { get { return m_TriggerLog ?? (m_TriggerLog = new List<string>()); } }

		public void SetTrigger(string name) { triggerLog.Add(name); }
		public void ResetTrigger(string name) { }
		// Back to the default state: nothing to reset without a state machine.
		public void Rebind() { }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
