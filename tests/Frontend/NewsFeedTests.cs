using System;
using System.Diagnostics;
using System.IO;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class NewsFeedTests
	{
		static NewsFeed LoadFrontendAndWaitForFeed()
		{
			Engine.LoadScene("Frontend");
			NewsFeed feed = UnityEngine.Object.FindObjectOfType<NewsFeed>();
			for (int i = 0; i < 1000 && feed.transform.childCount == 0; i++) Scene.Frames(1, 10);
			Assert.Equal(1, feed.transform.childCount);
			return feed;
		}

		static int StoredVersion()
		{
			return SaveGame.Instance.GetInt(SaveGameCategory.PlayerStats, "NewsFeedVersion", 0);
		}

		/// <summary>Starts the news feed server with its start command on a free port, and points the feed at it.</summary>
		static int ShowFeedServedBy(int version)
		{
			string server = Path.Combine(AppContext.BaseDirectory, "NewsFeedServer.dll");
			using (Process process = Process.Start(new ProcessStartInfo("dotnet", server + " --port 0 --version " + version) { RedirectStandardOutput = true }))
			{
				try
				{
					string started = process.StandardOutput.ReadLine();
					WWW.Hosts["newsfeed.example"] = started.Substring(started.LastIndexOf(' ') + 1);
					LoadFrontendAndWaitForFeed();
					return StoredVersion();
				}
				finally
				{
					process.Kill();
				}
			}
		}

		[Fact]
		public void NewsFeedDownloadsANewerBundleElseShowsTheBuiltInOne()
		{
			Scene.Start();
			WWW.CachePath = Path.Combine(Path.GetTempPath(), "newsfeed-test-" + Guid.NewGuid());
			SaveGame.Instance.SetInt(SaveGameCategory.PlayerStats, "NewsFeedVersion", 2);
			Assert.Equal(5, ShowFeedServedBy(5));
			// Started again with a higher version, the server's new bundle is downloaded.
			Assert.Equal(6, ShowFeedServedBy(6));
			// No server: the built-in feed.
			LoadFrontendAndWaitForFeed();
			Assert.Equal(6, StoredVersion());
		}
	}
}
