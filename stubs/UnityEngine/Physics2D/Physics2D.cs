// Engine stand-in: UnityEngine.Physics2D (no simulation: it only keeps the gravity setting).
namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
	}
}
