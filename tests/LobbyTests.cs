/*
 * Tests drive the lobby component through frames: each test sets static player state, adds the
 * lobby beside a network view, types this test's port into the second text field and clicks a
 * button. The results are then checked against the master server's "WC2" host list and the drawn
 * screen text. The three cases cover hosting with chat until disconnect, counting players as TCP
 * clients connect and leave, Start waiting for readiness, and a listed host that cannot be joined.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LobbyTests : SceneTest
{
	/// <summary>
	/// Picked once per test; it is both the port the lobby hosts on and the key Listed uses to find
	/// this test's host.
	/// </summary>
	readonly int port = FreePort();

	/// <summary>
	/// Player count 1 and username "Ann" feed the registered game name and the "Players: 1" label;
	/// three frames let the click be handled.
	/// </summary>
	ConnectMasterServer Lobby(string click)
	{
		(ConnectMasterServer.playerCount, Network.incomingPassword, Info.username) = (1, "", "Ann");
		var lobby = Add<ConnectMasterServer>("Network", typeof(NetworkView));
		(Engine.typed[1], Engine.click) = (port.ToString(), click);
		Frames(3);
		return lobby;
	}

	HostData Listed()
	{
		MasterServer.RequestHostList("WC2");
		// Gives null when no listed host uses this test's port.
		return MasterServer.PollHostList().FirstOrDefault(host => host.port == port);
	}

	[Fact]
	public void StartServerListsTheGameWithChatUntilDisconnect()
	{
		var lobby = Lobby("Start Server");
		Assert.Equal((NetworkPeerType.Server, "- Game Name (This game started by Ann)"), (Network.peerType, Listed().gameName));
		Assert.Contains("Label: Directly connectable public IP address. Players: 1", Engine.screen);
		Assert.Contains("Window: Chat", Engine.screen);
		Engine.click = "Disconnect";
		Frames(2);
		Assert.Equal((null, null), (Listed(), lobby.gameObject.GetComponent("Chat")));
		Info.playerNumber = 1;
		// A number sent for another player leaves Info.playerNumber at 1, while a team sent for
		// this player sets Info.team to 2.
		lobby.UpdatePlayerNumber(3, new NetworkPlayer(5));
		lobby.UpdatePlayerTeam(2, Network.player);
		Assert.Equal((1, 2), (Info.playerNumber, Info.team));
	}

	[Fact]
	public void PlayersAreCountedAsTheyComeAndGoAndStartWaitsUntilAllAreReady()
	{
		Engine.scenes["Battle2"] = () => { };
		var lobby = Lobby("Start Server");
		using var stays = new TcpClient("127.0.0.1", port);
		var leaves = new TcpClient("127.0.0.1", port);
		// The host plus two clients make 3; closing one brings the count back to 2.
		Until(() => ConnectMasterServer.playerCount == 3);
		leaves.Close();
		Until(() => ConnectMasterServer.playerCount == 2);
		Assert.Equal(2, Listed().connectedPlayers);
		MasterServer.UnregisterHost();
		// First pass, not ready: Start loads nothing and the level name stays "". Second pass,
		// ready: Start loads "Battle2".
		foreach (var (ready, level) in new[] { (false, ""), (true, "Battle2") })
		{
			lobby.Ready(ready);
			Engine.click = "Start";
			Frames(1);
			Assert.Equal(level, Application.loadedLevelName);
			lobby.Ready(true);
		}
	}

	[Fact]
	public void RefreshListsAnotherHostAndAFailedJoinStaysInTheList()
	{
		// Registers a host on this port and then stops serving, so it stays listed while joining
		// it fails.
		Network.InitializeServer(1, port, false);
		MasterServer.RegisterHost("WC2", "Other game");
		Network.Disconnect();
		var log = new StringWriter();
		// Standard error is captured so the test can wait for the "ConnectionFailed" message.
		Console.SetError(log);
		var lobby = Lobby("Refresh available Servers");
		var host = "Button: 127.0.0.1:" + port + " Other game - 1 / 1";
		Assert.Contains(host, Engine.screen);
		Engine.click = "127.0.0.1:" + port;
		Until(() => log.ToString().Contains("ConnectionFailed"));
		lobby.gameObject.AddComponent("Chat");
		// Even after the list is cleared and two frames run, the button for that host is still
		// drawn.
		MasterServer.ClearHostList();
		Frames(2);
		MasterServer.UnregisterHost();
		Assert.Contains(host, Engine.screen);
		Assert.Contains("ConnectionFailed", log.ToString());
	}
}
