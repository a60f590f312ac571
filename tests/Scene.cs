using System.Threading;
using UnityEngine;

namespace Tests
{
	/// <summary>Starts the program as the host does, from its first scene, and runs frames.</summary>
	public static class Scene
	{
		public static void Start()
		{
			Engine.Reset();
			Host.Program.RegisterScenes();
			Engine.LoadScene(Host.Program.FirstScene);
			Frames(3);
			// Bootstrap brings up one singleton a frame in the first scene.
			while (RaldeRa.UnityCommon.Bootstrap.IsLoading) Frames(1);
		}

		public static void Frames(int count, int sleepMs = 0)
		{
			for (int i = 0; i < count; i++)
			{
				if (sleepMs > 0) Thread.Sleep(sleepMs);
				Engine.RunFrame();
			}
		}
	}
}
