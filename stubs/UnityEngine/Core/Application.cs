// Stand-in for UnityEngine.Application, RuntimePlatform, Time, Screen and SystemInfo (values set by the host).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public sealed class Application
	{
		internal static RuntimePlatform s_Platform = RuntimePlatform.WindowsEditor;
		internal static string s_PersistentDataPath = Path.GetFullPath("PlayerData");
		internal static int s_LoadedLevel;

		public static RuntimePlatform platform { get { return s_Platform; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return s_LoadedLevel; } }
		// Both load at the end of the current frame.
		public static void LoadLevel(int index) { EngineHost.QueueLevel(index); }
		public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.QueueLevel(index); }
	}

	public sealed class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 60f;
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			unscaledTime += frameTime;
			// Unlike Unity, the frame time is not capped by a maximum delta time before it is
			// scaled.
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}
	}

	public sealed class Screen
	{
		internal static int s_Width = 1280, s_Height = 720;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// The fullscreen argument is ignored, and the new size shows at once, whereas Unity
		/// applies the switch when the frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; }
	}

	public sealed class SystemInfo
	{
		static string s_DeviceId;
		// Generated once and kept in persistentDataPath.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
				if (string.IsNullOrEmpty(s_DeviceId)) File.WriteAllText(file, s_DeviceId = Guid.NewGuid().ToString("N"));
				return s_DeviceId;
			}
		}
	}
}
