using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LobbyTests : SceneTest
{
	readonly int port = FreePort();

	ConnectMasterServer Lobby(string click)
	{
		(ConnectMasterServer.playerCount, Network.incomingPassword, Info.username) = (1, "", "Ann");
		var lobby = Get<ConnectMasterServer>(Make("Network", typeof(NetworkView), typeof(ConnectMasterServer)));
		(Engine.typed[1], Engine.click) = (port.ToString(), click);
		Frames(3);
		return lobby;
	}

	static HostData Listed(int port)
	{
		MasterServer.RequestHostList("WC2");
		return MasterServer.PollHostList().FirstOrDefault(host => host.port == port);
	}

	[Fact]
	public void StartServerListsTheGameWithChatUntilDisconnect()
	{
		var lobby = Lobby("Start Server");
		Assert.Equal(NetworkPeerType.Server, Network.peerType);
		Assert.Equal("- Game Name (This game started by Ann)", Listed(port).gameName);
		Assert.NotNull(lobby.gameObject.GetComponent("Chat"));
		Assert.Contains("Label: Directly connectable public IP address. Players: 1", Engine.screen);
		Engine.click = "Disconnect";
		Frames(2);
		Assert.Null(Listed(port));
		Assert.Null(lobby.gameObject.GetComponent("Chat"));
	}

	[Fact]
	public void PlayersAreCountedAsTheyComeAndGoAndNumberedOnlyHere()
	{
		var lobby = Lobby("Start Server");
		var client = new TcpClient("127.0.0.1", port);
		Until(() => ConnectMasterServer.playerCount == 2);
		Assert.Equal(2, Listed(port).connectedPlayers);
		client.Close();
		Until(() => ConnectMasterServer.playerCount == 1);
		Assert.Equal(1, ConnectMasterServer.playerCount);
		foreach (var player in new[] { new NetworkPlayer(5), Network.player })
		{
			lobby.UpdatePlayerNumber(3, player);
			lobby.UpdatePlayerTeam(2, player);
			Assert.Equal(player == Network.player, (Info.playerNumber, Info.team) == (3, 2));
		}
		MasterServer.UnregisterHost();
	}

	[Fact]
	public void StartLoadsTheBattleOnlyWhenEveryClientIsReady()
	{
		Engine.scenes["Battle2"] = () => { };
		var lobby = Lobby("Start Server");
		using var client = new TcpClient("127.0.0.1", port);
		Until(() => ConnectMasterServer.playerCount == 2);
		lobby.Ready(true);
		lobby.Ready(false);
		Engine.click = "Start";
		Frames(1);
		Assert.NotEqual("Battle2", Application.loadedLevelName);
		lobby.Ready(true);
		Engine.click = "Start";
		Frames(1);
		Assert.Equal("Battle2", Application.loadedLevelName);
	}

	[Fact]
	public void RefreshListsAnotherHostAndAFailedJoinStaysInTheList()
	{
		Network.InitializeServer(1, port, false);
		MasterServer.RegisterHost("WC2", "Other game");
		Network.Disconnect();
		var log = new StringWriter();
		Console.SetError(log);
		var lobby = Lobby("Refresh available Servers");
		var host = "Button: 127.0.0.1:" + port + " Other game - 1 / 1";
		Assert.Contains(host, Engine.screen);
		Engine.click = "127.0.0.1:" + port;
		Until(() => log.ToString().Contains("ConnectionFailed"));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Contains(host, Engine.screen);
		lobby.gameObject.AddComponent("Chat");
		MasterServer.ClearHostList();
		Frames(2);
		MasterServer.UnregisterHost();
		Assert.Contains(host, Engine.screen);
		Assert.Contains("ConnectionFailed", log.ToString());
	}
}
