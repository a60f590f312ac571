// Stand-in for the Photon game server: the command that starts it on a loopback port.
using System;
using System.Threading;

namespace PhotonServer
{
	public static class Program
	{
		public const int DefaultPort = 5055;

		public static int Main(string[] args)
		{
			int index = Array.IndexOf(args, "--port");
			int port = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : DefaultPort;
			using (var server = new GameServer(port))
			{
				Console.WriteLine("Game server listening on 127.0.0.1:" + server.Port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
