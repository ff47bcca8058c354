// Stand-in for UnityEngine.Application, RuntimePlatform, Time, Screen and SystemInfo (values set by the host).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
	}

	public sealed class Application
	{
		internal static RuntimePlatform s_Platform = RuntimePlatform.WindowsEditor;
		internal static string s_PersistentDataPath = Path.GetFullPath("PlayerData");
		internal static int s_LoadedLevel;

		public static RuntimePlatform platform { get { return s_Platform; } }
		public static bool isEditor { get { return s_Platform == RuntimePlatform.WindowsEditor || s_Platform == RuntimePlatform.OSXEditor || s_Platform == RuntimePlatform.LinuxEditor; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return s_LoadedLevel; } }
		// Both load at the end of the current frame.
		public static void LoadLevel(int index) { EngineHost.QueueLevel(index); }
		public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.QueueLevel(index); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { EngineHost.Quit(); }
	}

	public sealed class Time
	{
		internal static float s_LevelLoadTime;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 60f;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		// Game frames are simulated: real time advances by the frame time too.
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			unscaledTime += frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}
	}

	public sealed class Screen
	{
		internal static int s_Width = 1280, s_Height = 720;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return 96f; } }
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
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
