// Engine stand-in: UnityEngine.Gizmos (editor drawing; plain: nothing is drawn).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
