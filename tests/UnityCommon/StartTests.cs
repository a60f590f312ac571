/*
 * Checks program start: the bootstrap singletons and build id, quitting through Host.Program.Main,
 * and App.LoadLevel passing through QuitScene before its target.
 */
using System.Collections.Generic;
using RaldeRa;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;

namespace Tests.UnityCommon
{
	public class StartTests
	{
		class LevelWatcher : MonoBehaviour
		{
			public float Value { get; set; }
			public static List<string> Loaded = new List<string>();
			/// <summary>
			/// Records every level load, since the watcher survives scene changes.
			/// </summary>
			void OnLevelWasLoaded(int level) { Loaded.Add(Application.loadedLevelName); }
		}

		[Fact]
		public void StartBootstrapsSingletonsAndLoadsBuildInfo()
		{
			Scene.Start();
			Assert.True(MonoBehaviourSingleton<Log>.HasInstance);
			Assert.True(App.HasInstance);
			Assert.Equal("dev", App.Instance.BuildId);
			Assert.False(Bootstrap.IsLoading);
		}

		[Fact]
		public void ProgramEndTellsTheAppItIsQuittingAndSendsTheQuitMessage()
		{
			// Main starts the program itself, so only the engine is reset here.
			Engine.Reset();
			int quitMessages = 0;
			System.Action quit = () => quitMessages++;
			RaldeRa.Common.IMessage<App.Message.AppQuit>.Add(quit);
			try
			{
				Host.Program.Main(new[] { "--frames", "3" });
				Assert.True(App.IsQuitting);
				Assert.Equal(1, quitMessages);
			}
			finally
			{
				RaldeRa.Common.IMessage<App.Message.AppQuit>.Remove(quit);
				// Quitting state is static, so it is reset by reflection and on PhotonHandler to
				// keep later tests from starting as quitting.
				typeof(App).GetField("_isQuitting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
				PhotonHandler.AppQuits = false;
			}
		}

		[Fact]
		public void LoadLevelPassesThroughQuitSceneBeforeTheTarget()
		{
			Scene.Start();
			Engine.RegisterScene("Target", () => { });
			new GameObject("watcher").AddComponent<LevelWatcher>();
			// Kept across loads so it can record both scenes.
			Object.DontDestroyOnLoad(Object.FindObjectOfType<LevelWatcher>());
			LevelWatcher.Loaded.Clear();
			var watcher = Object.FindObjectOfType<LevelWatcher>();
			Go.to(watcher, 1f, new GoTweenConfig().floatProp("Value", 1f));
			App.Instance.LoadLevel("Target");
			Scene.Frames(4);
			Assert.Equal(new[] { "QuitScene", "Target" }, LevelWatcher.Loaded);
			Assert.Null(GameObject.Find("Bootstrap [Splash Screen]"));
			Assert.True(App.HasInstance);
			// The level load killed the tween, so the value stays where it was.
			float value = watcher.Value;
			// Frames sleep 20 ms, so a live tween would have moved the value.
			Scene.Frames(2, 20);
			Assert.Equal(value, watcher.Value);
		}
	}
}
