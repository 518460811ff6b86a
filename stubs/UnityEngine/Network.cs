// Stand-in for Unity 4's networking and master server, not Unity's: players on this machine join over TCP on
// the loopback; the master server's list is a folder of files. Network.Instantiate copies to no other player.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Server, Others, All }
	public enum NetworkConnectionError { ConnectionFailed, InvalidPassword }
	public enum ConnectionTesterStatus { Error, Undetermined, PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted, LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone }
	public record struct NetworkPlayer(int id);

	public class NetworkView : Component
	{
		public NetworkPlayer owner;
		public void RPC(string name, RPCMode mode, params object[] args) => Network.Send(mode.ToString(), gameObject.name, name, args);
		public void RPC(string name, NetworkPlayer target, params object[] args) => Network.Send(target.id.ToString(), gameObject.name, name, args);
	}

	public static class Network
	{
		public static NetworkPlayer player;
		public static NetworkPeerType peerType;
		public static string incomingPassword = "";
		internal static readonly ConcurrentQueue<Action> inbox = new();
		internal static int listenPort, playerLimit;
		internal static bool useNat;
		static readonly SortedDictionary<int, BinaryWriter> links = new();
		static TcpListener listener;
		static int next;

		public static NetworkPlayer[] connections => links.Keys.Select(id => new NetworkPlayer(id)).ToArray();
		public static ConnectionTesterStatus TestConnection(bool forceTest = false) => ConnectionTesterStatus.PublicIPIsConnectable;
		public static ConnectionTesterStatus TestConnectionNAT() => ConnectionTesterStatus.PublicIPIsConnectable;
		public static bool HavePublicAddress() => false;
		public static void Destroy(GameObject gameObject) => Object.Destroy(gameObject);

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			var copy = (GameObject)Object.Instantiate(prefab, position, rotation);
			copy.networkView.owner = player;
			return copy;
		}

		public static void InitializeServer(int connections, int listenPort, bool useNat)
		{
			var server = listener = new TcpListener(IPAddress.Loopback, listenPort);
			server.Start();
			Go(() => { while (true) { var client = server.AcceptTcpClient(); inbox.Enqueue(() => Join(client)); } });
			(peerType, player, next, Network.listenPort, playerLimit, Network.useNat) = (NetworkPeerType.Server, default, 1, listenPort, connections, useNat);
		}

		public static void Connect(string[] IPs, int remotePort)
		{
			peerType = NetworkPeerType.Connecting;
			Go(() =>
			{
				TcpClient client = null;
				try
				{
					client = new TcpClient(IPs[0], remotePort);
				}
				finally
				{
					if (client == null) inbox.Enqueue(() => Failed(NetworkConnectionError.ConnectionFailed));
				}
				var reader = new BinaryReader(client.GetStream());
				var answer = Read(reader);
				inbox.Enqueue(() =>
				{
					if (answer[0] is "refused") Failed(NetworkConnectionError.InvalidPassword);
					else
					{
						(player, peerType, links[0]) = (new NetworkPlayer((int)answer[1]), NetworkPeerType.Client, new BinaryWriter(client.GetStream()));
						Engine.Broadcast("OnConnectedToServer");
					}
				});
				Listen(0, reader);
			});
		}

		public static void Disconnect()
		{
			listener?.Stop();
			foreach (var link in links.Values) link.Close();
			links.Clear();
			(peerType, player) = (NetworkPeerType.Disconnected, default);
		}

		static void Failed(NetworkConnectionError error)
		{
			peerType = NetworkPeerType.Disconnected;
			Engine.Broadcast("OnFailedToConnect", error);
		}

		static void Join(TcpClient client)
		{
			var link = new BinaryWriter(client.GetStream());
			if (incomingPassword != "")
			{
				Write(link, "refused");
				client.Close();
				return;
			}
			int id = next++;
			Write(links[id] = link, "id", id);
			Go(() => Listen(id, new BinaryReader(client.GetStream())));
			Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(id));
			MasterServer.Update();
		}

		// Hands one player's messages to the next frame until its link closes.
		static void Listen(int from, BinaryReader reader)
		{
			try
			{
				while (true)
				{
					var message = Read(reader);
					inbox.Enqueue(() => Route(from, message));
				}
			}
			finally
			{
				inbox.Enqueue(() =>
				{
					if (!links.Remove(from)) return;
					if (peerType == NetworkPeerType.Client) peerType = NetworkPeerType.Disconnected;
					else Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(from));
					MasterServer.Update();
				});
			}
		}

		internal static void Send(string target, string objectName, string method, object[] args) => Route(player.id, new object[] { target, objectName, method }.Concat(args).ToArray());

		// Runs an RPC here if this player receives it; the server passes it on, and a client sends its own to the server.
		static void Route(int sender, object[] message)
		{
			var target = (string)message[0];
			bool Receives(int id) => target == "All" || target == "Others" && id != sender || target == "Server" && id == 0 || target == id.ToString();
			if (Receives(player.id) && GameObject.Find((string)message[1]) is GameObject gameObject) Engine.Broadcast(gameObject.components.ToList(), (string)message[2], message.Skip(3).ToArray());
			if (peerType == NetworkPeerType.Server || sender == player.id)
				foreach (var link in links.Where(l => l.Key != sender && (peerType == NetworkPeerType.Client || Receives(l.Key)))) Write(link.Value, message);
		}

		static void Write(BinaryWriter writer, params object[] message)
		{
			writer.Write(message.Length);
			foreach (var part in message)
			{
				writer.Write(part.GetType().FullName);
				writer.Write(part is NetworkPlayer p ? p.id.ToString() : Convert.ToString(part, CultureInfo.InvariantCulture));
			}
			writer.Flush();
		}

		static object[] Read(BinaryReader reader) => Enumerable.Range(0, reader.ReadInt32()).Select(_ => (type: reader.ReadString(), value: reader.ReadString()))
			.Select(part => part.type == typeof(NetworkPlayer).FullName ? new NetworkPlayer(int.Parse(part.value)) : Convert.ChangeType(part.value, Type.GetType(part.type), CultureInfo.InvariantCulture)).ToArray();

		static void Go(ThreadStart work) => new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();
	}

	public class HostData
	{
		public string gameName;
		public int connectedPlayers, playerLimit, port;
		public string[] ip = { "127.0.0.1" };
		public bool useNat;
	}

	// One file a registered host, in a folder of the temp folder that every player on this machine reads.
	public static class MasterServer
	{
		public static string ipAddress;
		public static int port, updateRate;
		static HostData[] hosts = { };
		static string file, name;

		static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-masterserver")).FullName;

		public static void RegisterHost(string gameTypeName, string gameName)
		{
			(file, name) = (Path.Combine(Folder(), gameTypeName + "." + Network.listenPort), gameName);
			Update();
		}

		internal static void Update()
		{
			if (file != null) File.WriteAllLines(file, new[] { name, "" + (Network.connections.Length + 1), "" + Network.playerLimit, "" + Network.listenPort, "" + Network.useNat });
		}

		public static void UnregisterHost()
		{
			if (file != null) File.Delete(file);
			file = null;
		}

		public static void RequestHostList(string gameTypeName) => hosts = Directory.GetFiles(Folder(), gameTypeName + ".*").Select(File.ReadAllLines)
			.Select(l => new HostData { gameName = l[0], connectedPlayers = int.Parse(l[1]), playerLimit = int.Parse(l[2]), port = int.Parse(l[3]), useNat = bool.Parse(l[4]) }).ToArray();

		public static void ClearHostList() => hosts = new HostData[0];
		public static HostData[] PollHostList() => hosts;
	}
}
