// Stand-in for the news feed's web server: the command that starts it on a loopback port.
using System;
using System.Threading;

static class Program
{
	public const int DefaultPort = 8089;

	static int Argument(string[] args, string name, int value)
	{
		int index = Array.IndexOf(args, name);
		return index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : value;
	}

	public static int Main(string[] args)
	{
		using (var server = new NewsFeedServer(Argument(args, "--version", 1), Argument(args, "--port", DefaultPort)))
		{
			Console.WriteLine("News feed version " + server.Version + " served on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
		return 0;
	}
}
