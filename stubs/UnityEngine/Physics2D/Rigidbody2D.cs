// Engine stand-in: UnityEngine.Rigidbody2D and the 2D joints (no simulation: bodies are always asleep, joints keep their settings).
namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic, fixedAngle, simulated = true;
		public float gravityScale = 1f, mass = 1f, drag, angularDrag = 0.05f, angularVelocity, inertia;
		public Vector2 velocity, centerOfMass;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}
		public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		// Nothing moves without a simulation, so every body is asleep.
		public bool IsSleeping() { return true; }
		public bool IsAwake() { return false; }
		public void Sleep() { }
		public void WakeUp() { }
		public void AddForce(Vector2 force) { }
		public void AddForce(Vector2 force, ForceMode2D mode) { }
		public void AddTorque(float torque) { }
		public void AddTorque(float torque, ForceMode2D mode) { }
		public void MovePosition(Vector2 position) { this.position = position; }
		public void MoveRotation(float angle) { rotation = angle; }
	}

	public struct JointAngleLimits2D { public float min, max; }
	public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool collideConnected;
		public Vector2 GetReactionForce(float timeStep) { return Vector2.zero; }
		public float GetReactionTorque(float timeStep) { return 0f; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor, connectedAnchor;
	}

	public sealed class HingeJoint2D : AnchoredJoint2D
	{
		public bool useLimits, useMotor;
		public JointAngleLimits2D limits;
		public JointMotor2D motor;
		public float jointAngle { get { return 0f; } }
		public float jointSpeed { get { return 0f; } }
	}
}
