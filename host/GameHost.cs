// The player's part of the start, shared by the start program and the tests: settings, the server stand-in on
// a loopback port (or one already running, for a second start), the host map and the scene setups; then scene 0
// is loaded.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public static class GameHost
{
	public static readonly string[] ServerHosts = { "balancer.example", "staging-balancer.example", "bundles.example" };

	public static GameServer.Server Start(string[] args, GameServer.Server server = null)
	{
		int port = 0;
		string refusedPath = null;
		(int, long)? alert = null;
		long? gold = null;
		string minVersion = null;
		Player.DataFolder = Path.Combine(Environment.CurrentDirectory, ".player-data");
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--port": port = int.Parse(args[++i]); break;
			case "--data": Player.DataFolder = args[++i]; break;
			case "--seed": Player.RandomSeed = int.Parse(args[++i]); break;
			case "--android": Player.Platform = RuntimePlatform.Android; break;
			case "--obb": GooglePlayDownloader.ExpansionFolder = Path.GetFullPath(args[++i]); break;
			case "--fb-cancel": Facebook.Unity.FB.CancelLogin = true; break;
			case "--refuse": refusedPath = args[++i]; break;
			case "--alert": alert = (int.Parse(args[++i]), long.Parse(args[++i])); break;
			case "--gold": gold = long.Parse(args[++i]); break;
			case "--min-version": minVersion = args[++i]; break;
			}
		}
		if (server != null) {
			port = server.Port;
		} else if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		if (server == null) {
			server = new GameServer.Server(port, seed: Player.RandomSeed);
			server.Start();
		}
		server.RefusedPath = refusedPath;
		server.NewUserAlert = alert;
		server.NewUserGold = gold;
		server.MinVersion = minVersion;
		Player.HostMap.Clear();
		foreach (string host in ServerHosts) {
			Player.HostMap[host] = "127.0.0.1:" + port;
		}
		Scenes.Register();
		Application.LoadLevel(0);
		return server;
	}
}
