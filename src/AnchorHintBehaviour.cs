/*
 * Moves and restyles one hint sprite that shows where a build action will land. Start tints the
 * sprite and subscribes ProcessNewMovePhase to the scene manager's move-phase callbacks. Update
 * runs only in build mode and places the hint from the selected tool, the pointer and the collider
 * under it. Every state change passes through the CurrentState setter, which undoes the old
 * state's look before it applies the new one. SetStateAndPossitionBasedOnSelection picks the state
 * from the kind of cog that was hit and stores that collider in col, which the SquareObjective
 * look reads for its size.
 */
using UnityEngine;

public class AnchorHintBehaviour : MonoBehaviour {

	public enum State {
		Hidden,
		Anchor,
		Wheel,
		WheelObjective,
		SquareObjective
	}
	private Vector3 temp_v3;
	private State currentState;
	private State CurrentState {
		get {
			return currentState;
		}
		// Undoes the old state's look, then applies the new one; e.g. a scale of 0.2 becomes 1.1
		// on entering Wheel and returns to 0.2 on leaving it. Assigning the current value does
		// nothing, so Update can assign a state every frame without compounding the 5.5 factor.
		set {
			if (value != currentState) {
				switch (currentState) {
				case State.Hidden:
					renderer.enabled = true;
					break;
				case State.SquareObjective:
					// Leaving SquareObjective restores the wheel-objective sprite and copies the
					// selection hint's scale, since no earlier scale is saved.
					GetComponent<SpriteRenderer>().sprite = SceneManager.ToolPrefabs[(int)ToolType.ObjectiveWheel].GetComponent<SpriteRenderer>().sprite;
					GetComponent<SpriteRenderer>().sortingOrder = 20;
					transform.localScale = SceneManager.Instance.selectionHint.transform.localScale;
					break;
				case State.Wheel:
				case State.WheelObjective:
					GetComponent<SpriteRenderer>().sortingOrder = 20;
					transform.localScale /= 5.5f;
					break;
				}
				switch (value) {
				case State.Hidden:
					renderer.enabled = false;
					break;
				case State.SquareObjective:
					GetComponent<SpriteRenderer>().sprite = SceneManager.ToolPrefabs[(int)ToolType.ObjectiveRect].GetComponent<SpriteRenderer>().sprite;
					renderer.material.color = SceneManager.Theme.hintTint;
					GetComponent<SpriteRenderer>().sortingOrder = 1;
					temp_v3 = transform.localScale;
					// The hint is sized to 1.1 times the root scale of the collider in col, so col
					// must be set before this state is entered; e.g. a root scale of 2×1 gives
					// 2.2×1.1.
					temp_v3.x = 1.1f * col.transform.root.localScale.x;
					temp_v3.y = 1.1f * col.transform.root.localScale.y;
					transform.localScale = temp_v3;
					break;
				case State.Wheel:
				case State.WheelObjective:
					GetComponent<SpriteRenderer>().sortingOrder = 1;
					transform.localScale *= 5.5f;
					break;
				}
				currentState = value;
			}
		}
	}
	void Start() {
		GetComponent<SpriteRenderer>().color = SceneManager.Theme.hintTint;
		SceneManager.Instance.moveStateProcessors += new MovePhaseProcessor(ProcessNewMovePhase);
	}
	
	/// <summary>
	/// Outside build mode the hint is hidden; a tool with no case here leaves the hint exactly as
	/// it was.
	/// </summary>
	void Update () {
		if (SceneManager.BuildMode) {
			switch (SceneManager.SelectedTool) {
			case ToolType.WaterBeam:
			case ToolType.SolidBeam:
				// After a beam's first anchor is set, the hint always shows as Anchor, but it
				// moves only when it was hidden, the touch is dragging, or a touch has just begun.
				if (SceneManager.Instance.beamLeftAnchorSet) {
					if (CurrentState == State.Hidden || (SceneManager.Instance.touchBegan && Input.touches[0].phase == TouchPhase.Moved || (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began))) {
						temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						temp_v3.z = 0;
						Collider2D col = SceneManager.Instance.GetColliderAtPos(temp_v3);
						// Snaps to the hit collider's position and writes it only when x or y
						// differs; with nothing hit, the hint follows the world point with z set
						// to zero.
						if (col != null) {
							if (col.transform.position.x != transform.position.x || col.transform.position.y != transform.position.y)
								transform.position = col.transform.position;
						} else
							transform.position = temp_v3;
					}
					CurrentState = State.Anchor;
				} else if (SceneManager.Instance.touchBegan) {
					if (CurrentState == State.Hidden || Input.touches[0].phase == TouchPhase.Moved) {
						temp_v3 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
						temp_v3.z = 0;
						Collider2D col = SceneManager.Instance.GetColliderAtPos(temp_v3);
						if (col != null) {
							if (col.transform.position.x != transform.position.x || col.transform.position.y != transform.position.y)
								transform.position = col.transform.position;
						} else
							transform.position = temp_v3;
					}
					CurrentState = State.Anchor;
				} else
					CurrentState = State.Hidden;
				break;
			case ToolType.Wheel1:
			case ToolType.Wheel2:
			case ToolType.Wheel3:
				// For wheel tools the hint follows the pointer every frame while a brush exists,
				// snapping to a free beam end when one is hit.
				if (SceneManager.Instance.toolBrush != null) {
					temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					temp_v3.z = 0;
					Collider2D col = SceneManager.Instance.GetColliderAtPos(temp_v3);
					if (col != null) {
						SetWheelPossitionBasedOnSelection(col);
					} else
						transform.position = temp_v3;
					CurrentState = State.Wheel;
				} else if (CurrentState != State.Hidden)
					CurrentState = State.Hidden;
				break;
			case ToolType.Move:
				if (SceneManager.Instance.toolBrush != null) {
					if (CurrentState == State.Hidden || (SceneManager.Instance.touchBegan && Input.touches[0].phase == TouchPhase.Moved)) {
						temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						temp_v3.z = 0;
						Collider2D col = SceneManager.Instance.GetColliderAtPos(temp_v3);
						// A parented brush snaps to any hit collider and shows Anchor. Otherwise
						// the hint snaps only to a beam endpoint from ConvertToBeamEndpoint, or
						// else follows the pointer, and the state is not changed.
						if (SceneManager.Instance.toolBrush.transform.parent != null) {
							if (col != null) {
								if (col.transform.position.x != transform.position.x || col.transform.position.y != transform.position.y)
									transform.position = col.transform.position;
							} else
								transform.position = temp_v3;
							CurrentState = State.Anchor;
						} else {
							col = SceneManager.Instance.ConvertToBeamEndpoint(col);
							if (col != null) {
								if (col.transform.position.x != transform.position.x || col.transform.position.y != transform.position.y)
									transform.position = col.transform.position;
							} else if (temp_v3.x != transform.position.x || temp_v3.y != transform.position.y)
								transform.position = temp_v3;
						}
					}
				} else if (SceneManager.Instance.touchBegan || (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began)) {
					// Without a brush, a touch selects what lies under it: a hit cog sets both
					// position and state, and open space gives Anchor at the touch point.
					if (CurrentState == State.Hidden || Input.touches[0].phase == TouchPhase.Moved) {
						temp_v3 = Camera.main.ScreenToWorldPoint((Vector3) Input.touches[0].position);
						temp_v3.z = 0;
						Collider2D col = SceneManager.Instance.GetColliderAtPos(temp_v3);
						if (col != null)
							SetStateAndPossitionBasedOnSelection(col);
						else {
							transform.position = temp_v3;
							CurrentState = State.Anchor;
						}
					}
				} else
					CurrentState = State.Hidden;
				break;
			}
		} else
			CurrentState = State.Hidden;
	}
	/// <summary>
	/// Holds the last selected wheel or objective collider. ProcessNewMovePhase also overwrites it
	/// with whatever lies under the pointer, which is null on a miss.
	/// </summary>
	Collider2D col;
	private void SetWheelPossitionBasedOnSelection(Collider2D col) {
		HingeBehaviour beam = col.transform.root.GetComponent<HingeBehaviour>();
		if (beam != null) {
			Transform sel = null;
			// True when the hit is the left anchor itself, or lies closer to it than to the right
			// anchor; e.g. distances of 0.3 and 0.8 pick the left end.
			bool closerToLeft = col.gameObject == beam.leftAnchor.gameObject || (beam.leftAnchor.position - col.transform.position).magnitude < (beam.rightAnchor.position - col.transform.position).magnitude;
			// That end is used only if its hinge is free. The other end is not tried, and without
			// a usable end the hint falls back to the pointer.
			if (beam.leftHinge.connectedBody == null && closerToLeft)
				sel = beam.leftAnchor;
			else if (beam.rightHinge.connectedBody == null && !closerToLeft)
				sel = beam.rightAnchor;
			if (sel != null) {
				if (sel.position.x != transform.position.x || sel.position.y != transform.position.y)
					transform.position = sel.position;
				return;
			}
		}
		temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		temp_v3.z = 0;
		if (temp_v3.x != transform.position.x || temp_v3.y != transform.position.y)
			transform.position = temp_v3;
	}
	public void SetStateAndPossitionBasedOnSelection(Collider2D col) {
		CogBehaviour c = col.transform.root.GetComponent<CogBehaviour>();
		if (c.GetType() == typeof(HingeBehaviour)) {
			// A beam hit snaps to the anchor that was hit, or else to the nearer anchor. The state
			// changes only when the position does, so reselecting the current spot keeps the old
			// state.
			if (col.gameObject == ((HingeBehaviour)c).leftAnchor.gameObject || col.gameObject == ((HingeBehaviour)c).rightAnchor.gameObject) {
				if (col.transform.position.x != transform.position.x || col.transform.position.y != transform.position.y) {
					transform.position = col.transform.position;
					CurrentState = State.Anchor;
				}
			} else if ((((HingeBehaviour)c).leftAnchor.position - col.transform.position).magnitude < (((HingeBehaviour)c).rightAnchor.position - col.transform.position).magnitude) {
				if (((HingeBehaviour)c).leftAnchor.position.x != transform.position.x || ((HingeBehaviour)c).leftAnchor.position.y != transform.position.y) {
					transform.position = ((HingeBehaviour)c).leftAnchor.position;
					CurrentState = State.Anchor;
				}
			} else {
				if (((HingeBehaviour)c).rightAnchor.position.x != transform.position.x || ((HingeBehaviour)c).rightAnchor.position.y != transform.position.y) {
					transform.position = ((HingeBehaviour)c).rightAnchor.position;
					CurrentState = State.Anchor;
				}
			}
		} else if (c.GetType() == typeof(WheelBehaviour)) {
			// Hidden also counts as a change, so a cog at the hint's last position still makes the
			// hint show again.
			if (c.transform.position.x != transform.position.x || c.transform.position.y != transform.position.y || CurrentState == State.Hidden) {
				transform.position = c.transform.position;
				this.col = col;
				CurrentState = State.Wheel;
			}
		} else if (c.GetType() == typeof(ObjectiveCog)) {
			if (c.transform.position.x != transform.position.x || c.transform.position.y != transform.position.y || CurrentState == State.Hidden) {
				transform.position = c.transform.position;
				// Stored before the state change, because entering SquareObjective sizes the hint
				// from this collider.
				this.col = c.collider2D;
				switch (c.type) {
				case ToolType.ObjectiveWheel:
					CurrentState = State.WheelObjective;
					break;
				case ToolType.ObjectiveRect:
					CurrentState = State.SquareObjective;
					break;
				}
			}
		}
		Debug.Log("Setting AnchorHint CurrentState to " + CurrentState);
	}
	/// <summary>
	/// Prelude hides the hint, Selected jumps it to the brush, Anchoring has it follow the pointer
	/// without snapping, and Selecting reselects whatever is under the pointer. Anchored has no
	/// case and leaves the hint unchanged.
	/// </summary>
	private void ProcessNewMovePhase(CogBehaviour.MovePhase phase){
		switch (phase) {
		case CogBehaviour.MovePhase.Prelude:
			CurrentState = State.Hidden;
			break;
		case CogBehaviour.MovePhase.Selected:
			transform.position = SceneManager.Instance.toolBrush.transform.position;
			break;
		case CogBehaviour.MovePhase.Anchoring:
			temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			temp_v3.z = 0;
			transform.position = temp_v3;
			break;
		case CogBehaviour.MovePhase.Selecting:
			temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			temp_v3.z = 0;
			col = SceneManager.Instance.GetColliderAtPos(temp_v3);
			if (col != null) SetStateAndPossitionBasedOnSelection(col);
			break;
		}
	}
}
