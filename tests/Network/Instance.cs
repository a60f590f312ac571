using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
	/// <summary>
	/// Another running instance of the program in this process: the program's assemblies loaded
	/// again in their own load context, so that its engine, Photon client, singletons and message
	/// bus are its own. Calls run the static methods of a class of this assembly in there.
	/// </summary>
	public sealed class Instance : IDisposable
	{
		static readonly string[] Own = { "Game", "Stubs", "Host", "Tests" };

		readonly AssemblyLoadContext _context = new Context();
		readonly Assembly _tests;

		public Instance()
		{
			_tests = _context.LoadFromAssemblyName(typeof(Instance).Assembly.GetName());
			Call(typeof(Scene), nameof(Scene.Start));
		}

		/// <summary>Runs a method of Peer in this instance.</summary>
		public object Call(string method, params object[] args)
		{
			return Call(typeof(Peer), method, args);
		}

		public object Call(Type type, string method, params object[] args)
		{
			try
			{
				return _tests.GetType(type.FullName).GetMethod(method).Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Throw(e.InnerException);
				throw;
			}
		}

		public void Dispose()
		{
			Call(typeof(Server), nameof(Server.Leave));
			_context.Unload();
		}

		class Context : AssemblyLoadContext
		{
			public Context() : base(true) { }

			protected override Assembly Load(AssemblyName name)
			{
				return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
			}
		}
	}

	/// <summary>
	/// The stand-in game server on a free loopback port, which the program's Photon client is
	/// pointed at through its setting.
	/// </summary>
	public sealed class Server : IDisposable
	{
		public readonly PhotonServer.GameServer GameServer = new PhotonServer.GameServer(0);

		public Server()
		{
			Environment.SetEnvironmentVariable(PhotonNetwork.ServerSetting, "127.0.0.1:" + GameServer.Port);
		}

		/// <summary>Runs frames of this instance and the others until the condition holds.</summary>
		public static void Run(Func<bool> until, params Instance[] others)
		{
			var deadline = DateTime.UtcNow.AddSeconds(30);
			while (!until())
			{
				Assert.True(DateTime.UtcNow < deadline, "timed out");
				Thread.Sleep(5);
				Scene.Frames(1);
				foreach (Instance other in others) other.Call(nameof(Peer.Frames), 1);
			}
		}

		/// <summary>Disconnects this instance's client and ends its program.</summary>
		public static void Leave()
		{
			PhotonNetwork.Disconnect();
			Engine.Reset();
		}

		public void Dispose()
		{
			Leave();
			GameServer.Dispose();
		}
	}
}
