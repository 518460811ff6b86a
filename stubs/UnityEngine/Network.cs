// Stand-in for Unity 4's networking, WWW and master server, not Unity's: players join over TCP on the loopback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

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
		/// <summary>
		/// Always reports a connectable public IP in this stub; Unity runs a real test and can
		/// report other statuses, including Undetermined while the test is still running.
		/// </summary>
		public static ConnectionTesterStatus TestConnection(bool forceTest = false) => ConnectionTesterStatus.PublicIPIsConnectable;
		public static ConnectionTesterStatus TestConnectionNAT() => ConnectionTesterStatus.PublicIPIsConnectable;
		public static bool HavePublicAddress() => false;
		public static void Destroy(GameObject gameObject) => Object.Destroy(gameObject);

		/// <summary>
		/// This stub only makes a local copy and ignores group; Unity's Network.Instantiate also
		/// creates the object on the other connected peers.
		/// </summary>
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
				object[] welcome = null;
				try
				{
					client = new TcpClient(IPs[0], remotePort);
					welcome = Read(new BinaryReader(client.GetStream()));
				}
				finally
				{
					if (welcome == null) inbox.Enqueue(() =>
					{
						peerType = NetworkPeerType.Disconnected;
						Engine.Broadcast("OnFailedToConnect", client == null ? NetworkConnectionError.ConnectionFailed : NetworkConnectionError.InvalidPassword);
					});
				}
				inbox.Enqueue(() =>
				{
					(player, peerType, links[0]) = (new NetworkPlayer((int)welcome[0]), NetworkPeerType.Client, new BinaryWriter(client.GetStream()));
					Engine.Broadcast("OnConnectedToServer");
				});
				Listen(0, new BinaryReader(client.GetStream()));
			});
		}

		public static void Disconnect()
		{
			listener?.Stop();
			foreach (var link in links.Values) link.Close();
			links.Clear();
			(peerType, player) = (NetworkPeerType.Disconnected, default);
		}

		static void Join(TcpClient client)
		{
			// Here any nonempty incomingPassword closes every incoming connection; Unity instead
			// compares it with the password a client passes to Network.Connect.
			if (incomingPassword != "")
			{
				client.Close();
				return;
			}
			int id = next++;
			Write(links[id] = new BinaryWriter(client.GetStream()), id);
			Go(() => Listen(id, new BinaryReader(client.GetStream())));
			Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(id));
			MasterServer.Update();
		}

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
			if (Receives(player.id) && GameObject.Find((string)message[1]) is GameObject gameObject) Engine.Message(gameObject, (string)message[2], message.Skip(3).ToArray());
			if (peerType == NetworkPeerType.Server || sender == player.id)
				foreach (var link in links.Where(l => l.Key != sender && (peerType == NetworkPeerType.Client || Receives(l.Key)))) Write(link.Value, message);
		}

		// A link that broke is left to its reader, which reports the loss.
		static void Write(BinaryWriter writer, params object[] message)
		{
			try
			{
				writer.Write(message.Length);
				foreach (var part in message)
				{
					writer.Write(part.GetType().FullName);
					writer.Write(part is NetworkPlayer p ? p.id.ToString() : Convert.ToString(part, CultureInfo.InvariantCulture));
				}
			}
			catch (IOException) { }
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

	/// <summary>
	/// Hosts are files in a temp folder on this machine, and RequestHostList reads them at once;
	/// Unity's master server is a remote service whose host list arrives later.
	/// </summary>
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

	// An HTTP GET; its body is decoded as UTF-8 with a leading byte-order mark kept as '\uFEFF', as Unity's WWW keeps it.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> download;

		public WWW(string url) => download = http.GetByteArrayAsync(url);

		public bool isDone => download.IsCompleted;
		public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
		public string text => download.IsCompletedSuccessfully ? Encoding.UTF8.GetString(download.Result) : "";
		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
	}
}
