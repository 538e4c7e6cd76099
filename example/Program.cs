// The start: `Example [--server <url>] [--facebook <data file>] [command file]`. It builds the scenes,
// boots scene 0 and reads the host's commands from the file or from standard input until quit.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		string server = "http://127.0.0.1:8080/", facebook = null, file = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--server") server = args[++i];
			else if (args[i] == "--facebook") facebook = args[++i];
			else file = args[i];
		}
		Scenes.Register(server, facebook);
		Host.Boot();
		Host.Run(1.5f);
		TextReader input = file != null ? File.OpenText(file) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
			if (!Commands.Execute(line)) break;
	}
}
