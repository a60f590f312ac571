/*
 * A persistent application singleton that handles startup, quitting, memory cleanup and level
 * changes. On creation it loads build info from a resource, logs a system report that includes it,
 * seeds the random generator and keeps the screen awake. Quit and OnApplicationQuit share a static
 * quitting flag, so whichever path runs first sends the AppQuit message. Level loads pass through
 * an intermediate scene and a cleanup pass before the target scene, and the same cleanup runs on a
 * memory warning.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using RaldeRa.Common;
using UnityEngine;

namespace RaldeRa.UnityCommon
{
	public class App : MonoBehaviourSingleton<App>
	{
		public class Message
		{
			public class AppQuit : Common.IMessage<Message.AppQuit> { }
		}

		#region Public API
		[Range(0.9f, 1f)]
		public float DisplaySafeAreaRatio = 1f;

		/// <summary>
		/// True once either quit path here has run, or when an external handler's AppQuits flag is
		/// set; it is static so it can be read without an instance.
		/// </summary>
		public static bool IsQuitting { get { return _isQuitting || PhotonHandler.AppQuits; } }

		public string BuildId { get; private set; }
		public string BuildDate { get; private set; }
		#endregion Public

		/// <summary>
		/// Set by Quit and by OnApplicationQuit, and checked by OnApplicationQuit so the quit
		/// message is not sent a second time.
		/// </summary>
		private static bool _isQuitting;

		/// <summary>
		/// The pending unused-asset unload, kept so that a new unload is not started while one is
		/// still running.
		/// </summary>
		private AsyncOperation _unloadAsyncOp;

		public const string PS4ApplicationVersion = "01.03";
		public const string PS4MasterVersion = "01.00";
		public const string PS4TrophyVersion = "01.04";

		#region Public API
		public void Quit()
		{
			// The message goes out before the process is killed, because no code runs after Kill.
			RaldeRa.Common.IMessage<App.Message.AppQuit>.Send();
			_isQuitting = true;
			Process.GetCurrentProcess().Kill();
		}
		#endregion

		public override void InitSingletonInstance()
		{
			// This must run before the stats string is built, because that string includes BuildId
			// and BuildDate.
			LoadBuildInfo();

			Log.Trace(CreateSystemStatsString());

			// Seeding from the tick count gives each run a different random sequence.
			UnityEngine.Random.seed = Environment.TickCount;

			UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		private void Update()
		{
		}

		private void OnLevelWasLoaded(int level)
		{
			Go.killAllTweens();
		}

		private void OnApplicationQuit()
		{
			// Quit has sent the quit message already; a quit any other way sends it here.
			if (!_isQuitting)
			{
				RaldeRa.Common.IMessage<App.Message.AppQuit>.Send();
			}
			_isQuitting = true;
		}
 
		#region Public API
		public void Collect()
		{
			// The unload is asynchronous, so the garbage collection that follows does not wait for
			// it to finish.
			TryUnloadAssets();
			GC.Collect();
		}
 
		private void ReceivedMemoryWarning()
		{
			Log.Warn("ReceivedMemoryWarning");
			// Logs the warning, then frees memory the same way Collect does.
			Collect();
		}

		public void TryUnloadAssets()
		{
			// A new unload starts only when none exists yet or the previous one has finished;
			// otherwise the call does nothing.
			if (_unloadAsyncOp == null || _unloadAsyncOp.isDone)
			{
				_unloadAsyncOp = Resources.UnloadUnusedAssets();
			}
		}

		public string CreateSystemStatsString()
		{
			StringBuilder builder = new StringBuilder();

			// Reads the build fields through App.Instance. They are null if the BuildInfo resource
			// was missing.
			builder.AppendFormat("Build ID: {0}\n", App.Instance.BuildId);
			builder.AppendFormat("Build Date: {0}\n", App.Instance.BuildDate);
			builder.AppendFormat("Device Model: {0}\n", SystemInfo.deviceModel);
			builder.AppendFormat("Device Name: {0}\n", SystemInfo.deviceName);
			builder.AppendFormat("Device Type: {0}\n", SystemInfo.deviceType);
			string[] joysticks = Input.GetJoystickNames();
			// Logs the number of joysticks, then each name indented on its own line.
			builder.AppendFormat("Input Joysticks: {0}\n", joysticks.Length);
			foreach(string joystick in joysticks)
			{
				builder.AppendFormat("   {0}\n", joystick);
			}
			builder.AppendFormat("Graphics Device ID: {0}\n", SystemInfo.graphicsDeviceID);
			builder.AppendFormat("Graphics Device Name: {0}\n", SystemInfo.graphicsDeviceName);
			builder.AppendFormat("Graphics Device Vendor: {0}\n", SystemInfo.graphicsDeviceVendor);
			builder.AppendFormat("Graphics Device Vendor ID: {0}\n", SystemInfo.graphicsDeviceVendorID);
			builder.AppendFormat("Graphics Device Version: {0}\n", SystemInfo.graphicsDeviceVersion);
			builder.AppendFormat("Graphics Memory Size: {0}\n", SystemInfo.graphicsMemorySize);
			builder.AppendFormat("Graphics Shader Level: {0}\n", SystemInfo.graphicsShaderLevel);
			builder.AppendFormat("NPOT Support: {0}\n", SystemInfo.npotSupport);
			builder.AppendFormat("Operating System: {0}\n", SystemInfo.operatingSystem);
			builder.AppendFormat("Processor Count: {0}\n", SystemInfo.processorCount);
			builder.AppendFormat("Processor Type: {0}\n", SystemInfo.processorType);
			builder.AppendFormat("Screen Current Resolution Height: {0}\n", Screen.currentResolution.height);
			builder.AppendFormat("Screen Current Resolution Refresh Rate: {0}\n", Screen.currentResolution.refreshRate);
			builder.AppendFormat("Screen Current Resolution Width: {0}\n", Screen.currentResolution.width);
			builder.AppendFormat("Screen DPI: {0}\n", Screen.dpi);
			builder.AppendFormat("Screen Full Screen: {0}\n", Screen.fullScreen);
			builder.AppendFormat("Screen Height: {0}\n", Screen.height);
			builder.AppendFormat("Screen Width: {0}\n", Screen.width);
			builder.AppendFormat("Support Render Target Count: {0}\n", SystemInfo.supportedRenderTargetCount);
            builder.AppendFormat("Supports 3D Textures: {0}\n", SystemInfo.supports3DTextures);
			builder.AppendFormat("Supports Accelerometer: {0}\n", SystemInfo.supportsAccelerometer);
			builder.AppendFormat("Supports Compute Shaders: {0}\n", SystemInfo.supportsComputeShaders);
			builder.AppendFormat("Supports Gyroscope: {0}\n", SystemInfo.supportsGyroscope);
			builder.AppendFormat("Supports Image Effects: {0}\n", SystemInfo.supportsImageEffects);
			builder.AppendFormat("Supports Instancing: {0}\n", SystemInfo.supportsInstancing);
			builder.AppendFormat("Supports Location Service: {0}\n", SystemInfo.supportsLocationService);
			builder.AppendFormat("Supports Render Textures: {0}\n", SystemInfo.supportsRenderTextures);
			builder.AppendFormat("Supports Render To Cubemap: {0}\n", SystemInfo.supportsRenderToCubemap);
			builder.AppendFormat("Supports Shadows: {0}\n", SystemInfo.supportsShadows);
			builder.AppendFormat("Supports Sparse Textures: {0}\n", SystemInfo.supportsSparseTextures);
			builder.AppendFormat("Supports Stencil: {0}\n", SystemInfo.supportsStencil);
			builder.AppendFormat("Supports Vibration: {0}\n", SystemInfo.supportsVibration);
			builder.AppendFormat("System Language: {0}\n", Application.systemLanguage);
			builder.AppendFormat("System Memory Size: {0}\n", SystemInfo.systemMemorySize);

			return builder.ToString();
		}

		public void LoadLevel(string levelName)
		{
			StartCoroutine(LoadLevelCoroutine(levelName));
		}

		public void LoadLevel(int levelIndex)
		{
			StartCoroutine(LoadLevelCoroutine(levelIndex));
		}
		#endregion Public API
		
		/// <summary>
		/// Loads the intermediate scene first so the previous level's objects are dropped. A frame
		/// passes, Collect frees unused assets and memory, another frame passes, and only then is
		/// the target loaded. The index overload follows the same steps.
		/// </summary>
		private IEnumerator LoadLevelCoroutine(string levelName)
		{
			Application.LoadLevel("QuitScene");
			yield return null;

			Collect();
			yield return null;

			Application.LoadLevel(levelName);
		}

		private IEnumerator LoadLevelCoroutine(int levelIndex)
		{
			Application.LoadLevel("QuitScene");
			yield return null;

			Collect();
			yield return null;

			Application.LoadLevel(levelIndex);
		}

		private void LoadBuildInfo()
		{
			// If the resource is absent, BuildId and BuildDate stay null.
			BuildInfo buildInfo = Resources.Load("BuildInfo", typeof(BuildInfo)) as BuildInfo;
			if (buildInfo != null)
			{
				BuildId = buildInfo.BuildId;
				BuildDate = buildInfo.BuildDate;
			}
		}
	}
}
