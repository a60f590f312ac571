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
			public static List<string> Loaded = new List<string>();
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
		public void LoadLevelPassesThroughQuitSceneBeforeTheTarget()
		{
			Scene.Start();
			Engine.RegisterScene("Target", () => { });
			new GameObject("watcher").AddComponent<LevelWatcher>();
			Object.DontDestroyOnLoad(Object.FindObjectOfType<LevelWatcher>());
			LevelWatcher.Loaded.Clear();
			App.Instance.LoadLevel("Target");
			Scene.Frames(4);
			Assert.Equal(new[] { "QuitScene", "Target" }, LevelWatcher.Loaded);
			Assert.Null(GameObject.Find("Bootstrap [Splash Screen]"));
			Assert.True(App.HasInstance);
		}
	}
}
