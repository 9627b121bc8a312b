// Stand-in for the Unity engine: Unity's own networking for one device with no peer (Network, NetworkView and their types).
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public enum NetworkPeerType
	{
		Disconnected = 0,
		Server = 1,
		Client = 2,
		Connecting = 3
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20,
		Disconnected = 19
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15,
		AlreadyConnectedToAnotherServer = -2,
		CreateSocketOrThreadFailure = -1
	}

	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6
	}

	public enum NetworkStateSynchronization
	{
		Off = 0,
		ReliableDeltaCompressed = 1,
		Unreliable = 2
	}

	public struct NetworkPlayer
	{
		internal int m_Index;

		public string ipAddress { get { return m_Index == Network.s_Index ? Network.LocalAddress : ""; } }
		public int port { get { return m_Index == Network.s_Index ? Network.s_Port : 0; } }
		public string guid { get { return m_Index == Network.s_Index ? Network.s_Guid : ""; } }

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.m_Index == rhs.m_Index; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.m_Index != rhs.m_Index; }
		public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).m_Index == m_Index; }
		public override int GetHashCode() { return m_Index; }
		public override string ToString() { return m_Index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int m_ID;

		/// <summary>
		/// isMine is true for every ID in this stub, unlike Unity, where it is true only for views
		/// owned by this player.
		/// </summary>
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }

		public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs) { return lhs.m_ID == rhs.m_ID; }
		public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs) { return lhs.m_ID != rhs.m_ID; }
		public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).m_ID == m_ID; }
		public override int GetHashCode() { return m_ID; }
		public override string ToString() { return "AllocatedID: " + m_ID; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp;
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	// Only this device writes its own state; nothing is ever read from a peer.
	public sealed class BitStream
	{
		public bool isReading { get { return false; } }
		public bool isWriting { get { return true; } }

		/// <summary>
		/// Serialize neither writes nor reads anything in this stub and leaves value unchanged,
		/// while Unity's writes the value into the stream, or reads it into value when isReading is
		/// true.
		/// </summary>
		public void Serialize(ref Vector3 value) { }
		public void Serialize(ref Quaternion value) { }
	}

	public sealed class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		public int group;

		public bool isMine { get { return viewID.isMine; } }
		public NetworkPlayer owner { get { return viewID.owner; } }

		// All/AllBuffered run here at once; Others/Server have no peer to reach.
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Running())
				return;
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered)
				Messages.SendToGameObject(gameObject, name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (Running() && target == Network.player)
				Messages.SendToGameObject(gameObject, name, args);
		}

		static bool Running()
		{
			if (Network.isServer || Network.isClient)
				return true;
			Debug.LogError("Can't send RPC function since no connection was started");
			return false;
		}
	}

	public sealed class Network
	{
		internal static NetworkPeerType s_PeerType;
		internal static int s_Index, s_Port, s_LastViewID;
		// The server's listen port, held while it runs, as Unity's networking holds it.
		static UdpClient s_Socket;
		internal static string s_Guid = System.Guid.NewGuid().ToString("N").Substring(0, 20);
		static string s_Address;

		public static int maxConnections = 32;

		public static NetworkPeerType peerType { get { return s_PeerType; } }
		public static bool isServer { get { return s_PeerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_PeerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer { m_Index = s_Index }; } }
		/// <summary>
		/// This is always empty in this stub, while Unity lists each connected player.
		/// </summary>
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static double time { get { return Time.realtimeSinceStartup; } }

		// This machine's LAN address: the first IPv4 address of an interface that is up, other than loopback.
		internal static string LocalAddress
		{
			get
			{
				if (s_Address != null)
					return s_Address;
				s_Address = "127.0.0.1";
				try
				{
					foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
						if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
							foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
								if (a.Address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a.Address))
									return s_Address = a.Address.ToString();
				}
				catch (NetworkInformationException) { }
				return s_Address;
			}
		}

		/// <summary>
		/// This does nothing in this stub, while Unity's turns on secure connections.
		/// </summary>
		public static void InitializeSecurity() { }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			return InitializeServer(connections, listenPort, false);
		}

		/// <summary>
		/// useNat is ignored in this stub, while Unity uses it to enable NAT punchthrough;
		/// connections is only stored in maxConnections.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			try { s_Socket = new UdpClient(listenPort); }
			catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			maxConnections = connections;
			s_Port = listenPort;
			s_Index = 0;
			s_PeerType = NetworkPeerType.Server;
			Messages.SendToAll("OnServerInitialized", new object[0]);
			return NetworkConnectionError.NoError;
		}

		// No peer answers: the connection stays pending until the game's own time-out disconnects.
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			s_PeerType = NetworkPeerType.Connecting;
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }

		/// <summary>
		/// timeout is ignored in this stub, while Unity waits up to that many milliseconds to
		/// notify peers.
		/// </summary>
		public static void Disconnect(int timeout)
		{
			bool connected = s_PeerType == NetworkPeerType.Server || s_PeerType == NetworkPeerType.Client;
			s_PeerType = NetworkPeerType.Disconnected;
			s_Port = 0;
			CloseSocket();
			if (connected)
				Messages.SendToAll("OnDisconnectedFromServer", new object[] { NetworkDisconnection.Disconnected });
		}

		// Groups only gate what is sent to peers; there are none.
		public static void SetSendingEnabled(int group, bool enabled) { }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID { m_ID = ++s_LastViewID }; }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject ?? ((Component)clone).gameObject;
			foreach (NetworkView view in go.GetComponentsInChildren<NetworkView>(true))
			{
				view.viewID = AllocateViewID();
				view.group = group;
			}
			return clone;
		}

		// Buffered RPCs and objects of other players: there are none.
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }

		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { }

		static void CloseSocket()
		{
			if (s_Socket != null) s_Socket.Close();
			s_Socket = null;
		}

		internal static void Reset()
		{
			CloseSocket();
			s_PeerType = NetworkPeerType.Disconnected;
			s_Index = s_Port = 0;
			maxConnections = 32;
		}
	}
}
