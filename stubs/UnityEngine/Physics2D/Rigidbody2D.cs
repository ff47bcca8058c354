// Engine stand-in: UnityEngine.Rigidbody2D and HingeJoint2D (no simulation: bodies are always asleep, joints keep their settings).
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		// Nothing moves without a simulation, so every body is asleep.
		public bool IsSleeping() { return true; }
	}

	public sealed class HingeJoint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public Vector2 anchor, connectedAnchor;
	}
}
