using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine stand-in is one static runtime, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game as the start builds it, against a server stand-in on a free loopback port.
public sealed class Session : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly string server;

	public Session(string facebookData = "facebook-user.json")
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Start(port);
		server = "http://127.0.0.1:" + port + "/";
		Host.Out = output;
		SignInAs(facebookData);
	}

	// Starts the game again (same server) with another Facebook data file: another player.
	public void SignInAs(string facebookData)
	{
		Host.Reset();
		Scenes.Register(server, Path.Combine(AppContext.BaseDirectory, "facebook", facebookData));
		Host.Boot();
		Host.Run(1.5f);
	}

	public string Output { get { return output.ToString(); } }

	// Runs the host's commands and returns what they printed.
	public string Run(params string[] lines)
	{
		int mark = output.GetStringBuilder().Length;
		foreach (string line in lines) Commands.Execute(line);
		return output.ToString().Substring(mark);
	}

	public T Get<T>(string objectName) where T : Component
	{
		return Commands.Find(objectName).GetComponent<T>();
	}

	public void Dispose()
	{
		Host.Reset();
		Host.Out = Console.Out;
		GameServer.Stop();
	}
}
