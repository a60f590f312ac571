using System;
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

		[Fact]
		public void NewsFeedDownloadsANewerBundleElseShowsTheBuiltInOne()
		{
			Scene.Start();
			WWW.CachePath = Path.Combine(Path.GetTempPath(), "newsfeed-test-" + Guid.NewGuid());
			SaveGame.Instance.SetInt(SaveGameCategory.PlayerStats, "NewsFeedVersion", 2);
			using (var server = new NewsFeedServer(5))
			{
				WWW.Hosts["newsfeed.example"] = "127.0.0.1:" + server.Port;
				LoadFrontendAndWaitForFeed();
				Assert.Equal(new[] { "/newsfeed_version.txt", "/newsfeed" }, server.Requests);
				Assert.Equal(5, StoredVersion());

				// An older remote version: only the version file is read.
				server.Version = 4;
				LoadFrontendAndWaitForFeed();
				Assert.Equal(3, server.Requests.Count);
				Assert.Equal(5, StoredVersion());
			}
			// No server: the built-in feed.
			LoadFrontendAndWaitForFeed();
			Assert.Equal(5, StoredVersion());
		}
	}
}
