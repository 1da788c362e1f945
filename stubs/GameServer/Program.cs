// Stand-in for the game's server: the command line. Options: --port N (or IRE_SERVER_PORT; 0 = a free port), --file-url URL (or IRE_FILE_URL), --state FILE (or IRE_SERVER_STATE: keeps the accounts between runs).
using System;

namespace GameServer
{
	public class Program
	{
		public static int Main(string[] args)
		{
			string port = Option(args, "--port", "IRE_SERVER_PORT") ?? "0";
			Server server = new Server();
			server.FileUrl = Option(args, "--file-url", "IRE_FILE_URL");
			server.StateFile = Option(args, "--state", "IRE_SERVER_STATE");
			server.Start(int.Parse(port));
			Console.WriteLine("listening on " + server.Url);
			Console.Out.Flush();

			// Serves until standard input closes (or the process is killed).
			Console.In.ReadToEnd();
			server.Stop();
			return 0;
		}

		static string Option(string[] args, string name, string env)
		{
			int i = Array.IndexOf(args, name);
			if (i >= 0 && i + 1 < args.Length)
				return args[i + 1];
			string value = Environment.GetEnvironmentVariable(env);
			return string.IsNullOrEmpty(value) ? null : value;
		}
	}
}
