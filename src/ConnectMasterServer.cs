/*
 * Runs the lobby. It polls the machine's NAT type each frame until a result is final, then lets
 * the player host a game registered with the master server or join one from the polled host list.
 * Once connected, it adds a Chat component, keeps a shared player count and collects client ready
 * toggles on the server. The host can start only when the ready tally pready equals playerCount,
 * which makes every peer load the battle scene through the Load RPC. Static playerCount and the
 * Info statics carry state across peers and scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConnectMasterServer : MonoBehaviour
{
	public string gameName;
	public int serverPort;
	private float timeoutHostList;
	private float lastHostListRequest;
	private float hostListRefreshTimeout;
	private bool useNat;
	private ConnectionTesterStatus natCapable;
	private bool filterNATHosts;
	private bool probingPublicIP;
	private bool doneTesting;
	private float timer;
	private Rect windowRect;
	private bool hideTest;
	private string testMessage;
	private string oldTestMessage;
	private bool ready;
	private bool oldready;
	private int pready;

	/// <summary>
	/// Static, so one count is seen everywhere. The host starts at 1 for itself and adds one per
	/// connected client, while clients overwrite it through PlayerCountUpdate.
	/// </summary>
	[NonSerialized]
	public static int playerCount = 1;

	public ConnectMasterServer()
	{
		gameName = "Game Name";
		serverPort = 25002;
		// Starting far in the past makes the first disconnected OnGUI pass request the host list
		// at once, since realtimeSinceStartup already exceeds -1000 + 120.
		lastHostListRequest = -1000f;
		hostListRefreshTimeout = 120f;
		natCapable = ConnectionTesterStatus.Undetermined;
		windowRect = new Rect(Screen.width - 300, 0, 300, 100);
		testMessage = "Undetermined NAT capabilities";
		oldTestMessage = string.Empty;
		// Ready tally that includes the host. For example, a host plus two clients who both
		// toggled ready gives 3, matching a playerCount of 3.
		pready = 1;
	}

	public virtual void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		Debug.Log(info);
	}

	public virtual void OnFailedToConnect(NetworkConnectionError info)
	{
		Debug.Log(info);
	}

	public virtual void OnGUI()
	{
		GUI.Label(new Rect(20, 70, 200, 40), testMessage);
		ShowGUI();
	}

	public virtual void Awake()
	{
		MasterServer.ipAddress = "10.75.100.55";
		MasterServer.port = 23466;
		natCapable = Network.TestConnection();
		if (Network.HavePublicAddress())
		{
			Debug.Log("This machine has a public IP address");
			return;
		}
		Debug.Log("This machine has a private IP address");
	}

	public virtual void Update()
	{
		// Polls every frame until a case sets doneTesting; Undetermined, PublicIPNoServerStarted
		// and unknown results leave it false, so polling goes on.
		if (!doneTesting)
		{
			TestConnection();
		}
	}

	public virtual void TestConnection()
	{
		natCapable = Network.TestConnection();
		switch (natCapable)
		{
			case ConnectionTesterStatus.Error:
				testMessage = "Problem determining NAT capabilities";
				doneTesting = true;
				break;
			case ConnectionTesterStatus.Undetermined:
				testMessage = "Undetermined NAT capabilities";
				doneTesting = false;
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
				testMessage = "Port-restricted NAT type, can do NAT punchthrough to everyone except symmetric.";
				filterNATHosts = true;
				useNat = true;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				testMessage = "Symmetric NAT type, cannot do NAT punchthrough to other symmetric types nor port restricted type.";
				filterNATHosts = true;
				useNat = true;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughFullCone:
				testMessage = "Full cone type, NAT punchthrough fully supported.";
				useNat = true;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				testMessage = "Address-restricted cone type, NAT punchthrough fully supported.";
				useNat = true;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.PublicIPIsConnectable:
				testMessage = "Directly connectable public IP address.";
				useNat = false;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.PublicIPPortBlocked:
				testMessage = "Non-connectble public IP address (port " + serverPort + " blocked)," + " running a server is impossible.";
				useNat = false;
				// On the first frame in this state, starts a NAT test and sets a 10-second
				// deadline. Later frames wait for the deadline to pass, then settle on NAT and
				// stop testing.
				if (!probingPublicIP)
				{
					Debug.Log("Testing if firewall can be circumnvented");
					natCapable = Network.TestConnectionNAT();
					probingPublicIP = true;
					timer = Time.time + 10;
				}
				else if (Time.time > timer)
				{
					probingPublicIP = false;
					useNat = true;
					doneTesting = true;
				}
				break;
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				testMessage = "Public IP address but server not initialized," + "it must be started to check server accessibility. Restart connection test when ready.";
				break;
			default:
				testMessage = "Error in test routine, got " + natCapable;
				break;
		}
		// Kept so the connected view can append the player count to the last test result.
		oldTestMessage = testMessage;
	}

	public virtual void ShowGUI()
	{
		if (GUI.Button(new Rect(100, 10, 120, 30), "Retest connection"))
		{
			Debug.Log("Redoing connection test");
			probingPublicIP = false;
			doneTesting = false;
			// Forces a fresh test; clearing doneTesting lets Update resume polling.
			natCapable = Network.TestConnection(true);
		}
		if (Network.peerType == NetworkPeerType.Disconnected)
		{
			gameName = GUI.TextField(new Rect(220, 10, 290, 30), gameName, 15);
			// Only text that parses as an int replaces the port, so an empty or half-typed field
			// keeps the previous value.
			if (int.TryParse(GUI.TextField(new Rect(220, 40, 290, 30), serverPort.ToString(), 5), out int port)) serverPort = port;
			if (GUI.Button(new Rect(10, 10, 90, 30), "Start Server"))
			{
				// Accepts up to seven client connections, with NAT use taken from the test result.
				Network.InitializeServer(7, serverPort, useNat);
				MasterServer.updateRate = 3;
				MasterServer.RegisterHost("WC2", "- " + gameName + " (This game started by " + Info.username + ")");
			}
			// Refreshes on a click, or automatically once 120 seconds of real time have passed
			// since the last request.
			if (GUI.Button(new Rect(10, 40, 210, 30), "Refresh available Servers") || Time.realtimeSinceStartup > lastHostListRequest + hostListRefreshTimeout)
			{
				MasterServer.ClearHostList();
				MasterServer.RequestHostList("WC2");
				lastHostListRequest = Time.realtimeSinceStartup;
				Debug.Log("Refresh Click");
			}
			int row = 0;
			foreach (HostData host in MasterServer.PollHostList())
			{
				// When the local NAT type was judged limited, hosts that need punchthrough are
				// hidden; otherwise every host is listed.
				if (!filterNATHosts || !host.useNat)
				{
					string text = host.gameName + " - " + host.connectedPlayers + " / " + host.playerLimit;
					string ip = string.Empty;
					foreach (string address in host.ip)
					{
						ip = ip + address + ":" + host.port + " ";
					}
					ip = ip + text;
					// Each shown host takes a 40-pixel row starting at y = 120, so the third
					// host's button sits at y = 200.
					if (GUI.Button(new Rect(10, row * 40 + 120, 500, 40), ip))
					{
						useNat = host.useNat;
						if (useNat)
						{
							print("Using Nat punchthrough to connect");
						}
						else
						{
							print("Connecting directly to host");
						}
						Network.Connect(host.ip, host.port);
					}
					row++;
				}
			}
			// A Chat component still present while disconnected means a session just ended, so the
			// chat is removed and the host list is requested again.
			if (gameObject.GetComponent("Chat") != null)
			{
				MasterServer.ClearHostList();
				Destroy(gameObject.GetComponent("Chat"));
				MasterServer.RequestHostList("WC2");
				lastHostListRequest = Time.realtimeSinceStartup;
				Debug.Log("Refresh Click");
			}
		}
		else
		{
			// Rebuilt every frame while connected, so the label follows playerCount.
			testMessage = oldTestMessage + " Players: " + playerCount.ToString();
			if (GUI.Button(new Rect(10, 10, 90, 30), "Disconnect"))
			{
				Network.Disconnect();
				MasterServer.UnregisterHost();
				Destroy(gameObject.GetComponent("Chat"));
				testMessage = string.Empty;
				TestConnection();
			}
			if (gameObject.GetComponent("Chat") == null)
			{
				gameObject.AddComponent("Chat");
			}
			// Only the server gets the Start button, and a click counts only when every player is
			// ready. Unregistering takes the game off the list before all peers switch scene.
			if (Network.peerType == NetworkPeerType.Server && GUI.Button(new Rect(10, 40, 210, 30), "Start") && playerCount == pready)
			{
				MasterServer.UnregisterHost();
				Network.incomingPassword = "SERVER_PASSWORD_PLACEHOLDER";
				networkView.RPC("Load", RPCMode.All);
			}
			string readyText = null;
			if (ready)
			{
				readyText = " (I Am Ready)";
			}
			if (!ready)
			{
				readyText = " (I Am Not Ready)";
			}
			if (Network.peerType == NetworkPeerType.Client)
			{
				ready = GUI.Toggle(new Rect(10, 40, 210, 30), ready, " Toggle Ready" + readyText);
				// Sends Ready only when the toggle changes, so the server's tally moves by one per
				// flip rather than once per frame.
				if (ready != oldready)
				{
					oldready = ready;
					networkView.RPC("Ready", RPCMode.Server, ready);
				}
			}
		}
	}

	public virtual void OnPlayerConnected(NetworkPlayer player)
	{
		// Runs on the server. The new count goes to all clients, then the new player is told its
		// number, which equals the count; for example, the second client gets 3.
		playerCount++;
		networkView.RPC("PlayerCountUpdate", RPCMode.Others, playerCount);
		networkView.RPC("UpdatePlayerNumber", RPCMode.Others, playerCount, player);
	}

	/// <summary>
	/// Renumbers the remaining clients from 2 upward in connection order, one RPC per frame. With
	/// only the host left, it stops after sending the count.
	/// </summary>
	public virtual IEnumerator OnPlayerDisconnected()
	{
		playerCount--;
		networkView.RPC("PlayerCountUpdate", RPCMode.Others, playerCount);
		if (playerCount <= 1)
		{
			yield break;
		}
		int count = 1;
		foreach (NetworkPlayer networkPlayer in Network.connections)
		{
			count++;
			networkView.RPC("UpdatePlayerNumber", RPCMode.Others, count, networkPlayer);
			yield return null;
		}
	}

	public virtual IEnumerator OnConnectedToServer()
	{
		// Announces the join through Chat after half a second, sent to the other peers with "@" as
		// the sender.
		yield return new WaitForSeconds(0.5f);
		((Chat)gameObject.GetComponent("Chat")).GText(Info.username + " has joined the game!", "@");
	}

	[RPC]
	public virtual void PlayerCountUpdate(int playerCountToUpdateTo)
	{
		playerCount = playerCountToUpdateTo;
	}

	[RPC]
	public virtual void UpdatePlayerNumber(int number, NetworkPlayer player)
	{
		// Number and team RPCs go to all other peers, so each receiver keeps only the value meant
		// for its own player.
		if (player == Network.player)
		{
			Info.playerNumber = number;
		}
	}

	[RPC]
	public virtual void UpdatePlayerTeam(int team, NetworkPlayer player)
	{
		if (player == Network.player)
		{
			Info.team = team;
		}
	}

	[RPC]
	public virtual void Load()
	{
		Application.LoadLevel("Battle2");
	}

	[RPC]
	public virtual void Ready(bool status)
	{
		// Each true raises the server's ready tally by one and each false lowers it by one.
		if (status)
		{
			pready++;
		}
		else if (!status)
		{
			pready--;
		}
	}
}
