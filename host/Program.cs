using System;
using System.Collections;
using System.Threading;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Plays the engine's part: builds each scene's objects when it loads, then runs frames until
	/// the program quits or for the number of frames given with --frames.
	/// </summary>
	public static class Program
	{
		public const string FirstScene = "Splash Screen";

		/// <summary>Set by --singleplayer: a single-player game starts, and the front end's first load shows its hero choice.</summary>
		public static bool StartSinglePlayer;

		/// <summary>Set by --continue: the saved single-player game the front end loads is continued.</summary>
		public static bool ContinueSinglePlayer;

		public static void RegisterScenes()
		{
			Engine.RegisterScene(FirstScene, () =>
			{
				var bootstrapObject = new GameObject("Bootstrap");
				bootstrapObject.SetActive(false);
				Bootstrap bootstrap = bootstrapObject.AddComponent<Bootstrap>();
				bootstrap.Singletons.Add(Resources.Load<App>("Singletons/App"));
				bootstrapObject.SetActive(true);
				SplashScreen splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
				if (StartSinglePlayer)
				{
					StartSinglePlayer = false;
					splash.StartCoroutine(StartSinglePlayerOnLoad());
				}
			});
			Engine.RegisterScene("QuitScene", () => { });
			Engine.RegisterScene("Game Loading", GameScene.Build);
			Engine.RegisterScene("Frontend", () =>
			{
				FrontendScene.Build();
				if (ContinueSinglePlayer && MetaGame.Instance.Savegame.GameExists())
				{
					ContinueSinglePlayer = false;
					MetaGame.Instance.ContinueSingleplayerGame();
				}
			});

			// The news feed's server is the stand-in on this machine.
			WWW.Hosts["newsfeed.example"] = Environment.GetEnvironmentVariable("NEWSFEED_ADDRESS") ?? "127.0.0.1:8089";
		}

		/// <summary>Sets the flag once the singletons are up, before the splash loads the front end.</summary>
		private static IEnumerator StartSinglePlayerOnLoad()
		{
			while (Bootstrap.IsLoading)
			{
				yield return null;
			}
			MetaGame.Instance.StartSinglePlayerGameOnLoad = true;
		}

		public static int Main(string[] args)
		{
			int frames = -1;
			int index = Array.IndexOf(args, "--frames");
			if (index >= 0 && index + 1 < args.Length)
			{
				frames = int.Parse(args[index + 1]);
			}

			StartSinglePlayer = Array.IndexOf(args, "--singleplayer") >= 0;
			ContinueSinglePlayer = !StartSinglePlayer && Array.IndexOf(args, "--continue") >= 0;
			RegisterScenes();
			Engine.LoadScene(FirstScene);
			float frameTime = 1f / Application.targetFrameRate;
			for (int frame = 0; frame != frames && !Engine.QuitRequested; frame++)
			{
				float start = UnityEngine.Time.realtimeSinceStartup;
				Engine.RunFrame();
				float left = frameTime - (UnityEngine.Time.realtimeSinceStartup - start);
				if (left > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(left));
				}
			}
			Engine.Quit();
			return 0;
		}
	}
}
