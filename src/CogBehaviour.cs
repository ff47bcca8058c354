/*
 * Base for the placeable cogs. It holds each cog's anchors and the beams hinged to it, and walks
 * that hinge graph. GetAllBeamsAnchoredOnMyPoint gathers the cogs pinned at one point,
 * BuildDependencyList gathers every cog reachable through hinges in either direction, and
 * BuildAnchorPointDependencyList narrows that set to cogs near a given point. The overlap queries
 * run the subclass Overlaps* tests against the scene's lists and stop at the first hit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public abstract class CogBehaviour : MonoBehaviour {
	public enum MovePhase {
		Prelude,
		Selecting,
		Selected,
		Anchoring,
		Anchored
	}
	public ToolType type;
	public List<Collider2D> anchors;
	[SerializeField]
	public List<HingeBehaviour> connectedBeams;
	public abstract bool OverlapsWheel(WheelBehaviour wheel);
	public abstract bool OverlapsObjective(ObjectiveCog oC);
	public abstract bool OverlapsBeam(HingeBehaviour beam);
	public abstract bool OverlapsProp(PropBehaviour prop);
	public void GetAllBeamsAnchoredOnMyPoint(Vector3 localAnchor, List<CogBehaviour> result) {
		bool _debug = false;
		if (result == null) {
			if (_debug)
				Debug.LogError("GetAllBeamsAnchoredOnMyPoint received a list parameter that was null");
			return;
		}
		// result doubles as the visited set: each cog is added before the walk recurses into it,
		// which stops the walk from looping around a ring of hinged cogs.
		if (!result.Contains(this)) {
			if (_debug)
				Debug.Log("Adding " + name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
			result.Add(this);
		}
		float dist;
		foreach (HingeBehaviour c in connectedBeams) {
			// A connected beam counts only if the end hinged to this body lies within 0.01 of
			// localAnchor in world space; recursion then continues from that end of the beam.
			if (c.leftHinge.connectedBody == rigidbody2D) {
				dist = (c.leftAnchor.position - transform.TransformPoint(localAnchor)).magnitude;
				if (dist < 0.01f && !result.Contains(c)) {
					if (_debug)
						Debug.Log("Adding " + c.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
					result.Add(c);
					c.GetAllBeamsAnchoredOnMyPoint(c.leftAnchor.localPosition, result);
				}
			} else if (c.rightHinge.connectedBody == rigidbody2D) {
				dist = (c.rightAnchor.position - transform.TransformPoint(localAnchor)).magnitude;
				if (dist < 0.01f && !result.Contains(c)) {
					if (_debug)
						Debug.Log("Adding " + c.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
					result.Add(c);
					c.GetAllBeamsAnchoredOnMyPoint(c.rightAnchor.localPosition, result);
				}
			}
		}
		// A beam also follows its own hinge at the matching end to the body it is pinned to. It
		// passes that hinge's connectedAnchor, which is in that body's local space, and stops
		// after the first end that matches.
		if (this is HingeBehaviour) {
			HingeBehaviour b = (HingeBehaviour)this;
			if (b.leftHinge.connectedBody != null) {
				if ((localAnchor - b.leftAnchor.transform.localPosition).magnitude < 0.01f) {
					CogBehaviour c = b.leftHinge.connectedBody.GetComponent<CogBehaviour>();
					if (!result.Contains(c)) {
						if (_debug)
							Debug.Log("Adding " + c.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
						result.Add(c);
						c.GetAllBeamsAnchoredOnMyPoint(b.leftHinge.connectedAnchor, result);
					}
					return;
				}
			}
			if (b.rightHinge.connectedBody != null) {
				if ((localAnchor - b.rightAnchor.transform.localPosition).magnitude < 0.01f) {
					CogBehaviour c = b.rightHinge.connectedBody.GetComponent<CogBehaviour>();
					if (!result.Contains(c)) {
						if (_debug)
							Debug.Log("Adding " + c.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
						result.Add(c);
						c.GetAllBeamsAnchoredOnMyPoint(b.rightHinge.connectedAnchor, result);
					}
					return;
				}
			}
		}
	}
	/// <summary>
	/// Walks depth-first over hinges in both directions, using result as both output and visited
	/// set. The starting cog is not added here and appears only if a neighbour leads back to it.
	/// </summary>
	public void BuildDependencyList(List<CogBehaviour> result) {

		if (this is HingeBehaviour) {
			HingeBehaviour hb = (HingeBehaviour)this;
			if (hb.leftHinge.connectedBody != null) {
				CogBehaviour c = hb.leftHinge.connectedBody.GetComponent<CogBehaviour>();
				if (!result.Contains(c)) {
					result.Add(c);
					c.BuildDependencyList(result);
				}
			}
			if (hb.rightHinge.connectedBody != null) {
				CogBehaviour c = hb.rightHinge.connectedBody.GetComponent<CogBehaviour>();
				if (!result.Contains(c)) {
					result.Add(c);
					c.BuildDependencyList(result);
				}
			}
		}
		foreach (HingeBehaviour hb in connectedBeams) {
			if (!result.Contains(hb)) {
				result.Add(hb);
				hb.BuildDependencyList(result);
			}
		}
	}
	public List<CogBehaviour> BuildAnchorPointDependencyList(Vector3 anchorPoint) {
		List<CogBehaviour> result = new List<CogBehaviour>();
		BuildDependencyList(result);
		// Walks backwards so RemoveAt does not shift entries not yet checked. Wheels stay only
		// within 0.1 of anchorPoint, beams stay if any anchor does, and other cog types are always
		// kept; e.g. a wheel 0.05 away stays, and one 0.2 away is removed.
		for (int i = result.Count - 1; i >= 0; i--) {
			if (result[i] is WheelBehaviour) {
				if ((result[i].transform.position - anchorPoint).magnitude > 0.1f) {
					result.RemoveAt(i);
				}
			} else if (result[i] is HingeBehaviour) {
				HingeBehaviour hb = (HingeBehaviour)result[i];
				bool found = false;
				for (int j = 0; j < hb.anchors.Count; j++) {
					if ((hb.anchors[j].transform.position - anchorPoint).magnitude < 0.1f) {
						found = true;
						break;
					}
				}
				if (!found) {
					result.RemoveAt(i);
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Checks wheels, then beams, then objectives. It skips cogs in exceptions and, unless
	/// considerTriggerColliders is set, cogs whose collider is a trigger.
	/// </summary>
	public bool OverlapsAnyCog(bool considerTriggerColliders, ICollection<CogBehaviour> exceptions) {
		foreach (WheelBehaviour w in SceneManager.Wheels.Pruned(exceptions)) {
			if (considerTriggerColliders || !w.collider2D.isTrigger) {
				if (OverlapsWheel(w))
					return true;
			}
		}
		foreach (HingeBehaviour b in SceneManager.Beams.Pruned(exceptions)) {
			if (considerTriggerColliders || !b.collider2D.isTrigger) {
				if (OverlapsBeam(b))
					return true;
			}
		}
		foreach (ObjectiveCog oC in SceneManager.Objectives.Pruned(exceptions)) {
			if (considerTriggerColliders || !oC.collider2D.isTrigger) {
				if (OverlapsObjective(oC))
					return true;
			}
		}
		return false;
	}
	public bool OverlapsAnything(bool considerTriggerColliders, ICollection<CogBehaviour> exceptions) {
		// Props are tested first, and they ignore both the exceptions and the trigger flag.
		foreach (PropBehaviour p in SceneManager.Props) {
			if (OverlapsProp(p))
				return true;
		}
		if (OverlapsAnyCog(considerTriggerColliders, exceptions))
			return true;
		return false;
	}
}
