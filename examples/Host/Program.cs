// The start: loads the first scene, types the e-mail and password if the command line gives them, and prints what the windows show.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length > 3)
			{
				Console.WriteLine("usage: Host [<e-mail> <password>] [server address, default http://127.0.0.1:5080]");
				return 2;
			}
			FirstScene scene = FirstScene.Load(args.Length % 2 == 1 ? args[args.Length - 1] : "http://127.0.0.1:5080");
			SceneBuilder.Settle(60);
			Print("Start");
			// Without an e-mail and password, the start logs in with the ones an earlier start saved, if any.
			if (args.Length < 2) return 0;
			scene.TypeEmail(args[0]);
			SceneBuilder.Settle(60);
			Print("E-mail entered");
			if (SceneBuilder.Visible(scene.Password))
			{
				scene.TypePassword(args[1]);
				SceneBuilder.Settle(60);
				Print("Password entered");
			}
			return 0;
		}

		static void Print(string step)
		{
			Console.WriteLine("== " + step);
			foreach (string line in SceneBuilder.Screen()) Console.WriteLine(line);
			foreach (string room in SceneBuilder.Rooms()) Console.WriteLine("Room: " + room);
		}
	}
}
