// Stand-in for UnityEngine.Debug: one line per message on standard output (line breaks shown as \n).
using System;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			MethodBase site = exception.TargetSite;
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message
				+ (site != null && site.DeclaringType != null ? " (at " + site.DeclaringType.Name + "." + site.Name + ")" : ""));
		}

		/// <summary>
		/// Draws nothing here, unlike Unity, which shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

		static void Write(string prefix, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + s.Replace("\r", "").Replace("\n", "\\n"));
		}
	}
}
