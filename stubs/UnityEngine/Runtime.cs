// Stand-in for the Unity engine: the frame clock, the application, the console log and plain
// device values.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;

		public static int captureFramerate { get; set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - _levelLoadTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.Clock.Elapsed.TotalSeconds; } }
		static float _levelLoadTime;

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Math.Max(0f, value); }
		}

		internal static void Advance(float unscaled)
		{
			if (captureFramerate > 0) unscaled = 1f / captureFramerate;
			frameCount++;
			unscaledDeltaTime = unscaled;
			unscaledTime += unscaled;
			deltaTime = Math.Min(unscaled, maximumDeltaTime) * _timeScale;
			smoothDeltaTime = smoothDeltaTime * 0.8f + deltaTime * 0.2f;
			time += deltaTime;
		}

		internal static void OnLevelLoaded() { _levelLoadTime = time; }
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isPlaying { get; set; } = true;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// The frame-rate target starts at 60 here, whereas Unity's default is -1.
		/// </summary>
		public static int targetFrameRate { get; set; } = 60;
		public static string version { get; set; } = "1.0";
		/// <summary>The folder exists whenever the game reads it, as Unity creates it before the game runs.</summary>
		public static string persistentDataPath
		{
			get { return System.IO.Directory.CreateDirectory(_persistentDataPath).FullName; }
			set { _persistentDataPath = value; }
		}
		static string _persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");

		/// <summary>The scene loads at the end of the current frame, as in Unity.</summary>
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }

		/// <summary>
		/// Quit only raises a flag here; Unity quits the running player.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }

	}

	public static class Debug
	{
		/// <summary>
		/// This is always true here; Unity returns false in a player built without the development
		/// option.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>The mouse cursor; only whether it shows is kept.</summary>
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 96f;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	/// <summary>
	/// Fixed values stand in for the hardware here: every supports flag is false and the graphics
	/// fields are 0 or "None", whereas Unity reports the real device.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static bool npotSupport { get { return false; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int supportedRenderTargetCount { get { return 0; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsRenderToCubemap { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsSparseTextures { get { return false; } }
		public static bool supportsStencil { get { return false; } }
		public static bool supportsVibration { get { return false; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class Input
	{
		/// <summary>
		/// This is always empty here; Unity gives a name for each connected joystick.
		/// </summary>
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
