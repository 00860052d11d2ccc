// Stands in for the app's web backend (its PHP scripts) and its file server: HttpListener on 127.0.0.1, tables in memory.
using System;

namespace Backend
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
			string files = Environment.GetEnvironmentVariable("FILE_SERVER_FOLDER") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "file-server");
			var server = new Server(prefix, files);
			server.Start();
			Console.WriteLine("Backend stand-in on " + prefix + ", files from " + files + ". Enter ends it.");
			if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			server.Stop();
		}
	}
}
