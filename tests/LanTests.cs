/*
 * Tests LAN play over real UDP sockets on this machine. Hosting is checked by listening for the
 * game's announcements, and joining by sending announcements into a lobby that searches on a free
 * port. Further tests cover refusal by version, a host expiring, manual IP entry and the
 * NetworkTest scene's three buttons. Failures are forced by binding the game's ports first, and
 * tests that start broadcast services close them in finally blocks.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class LanTests
{
	// Screen points (y up) of CreateServerScene's three GUI buttons.
	const string CheckWifi = "100 265", ShowIP = "100 165", CreateServer = "100 65";

	/// <summary>
	/// ReuseAddress is set before Bind, so the port can be bound even while another socket on this
	/// machine already uses it.
	/// </summary>
	static UdpClient Listener(int port)
	{
		var u = new UdpClient();
		u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		u.Client.Bind(new IPEndPoint(IPAddress.Any, port));
		return u;
	}

	/// <summary>
	/// Drains every datagram waiting on the socket and returns only the newest, or null when none
	/// has arrived; Available is checked first, so Receive is never called on an empty socket and
	/// never blocks.
	/// </summary>
	static string LastMessage(UdpClient u)
	{
		string last = null;
		var from = new IPEndPoint(IPAddress.Any, 0);
		while (u.Available > 0)
			last = Encoding.UTF8.GetString(u.Receive(ref from));
		return last;
	}

	// Announces as a second host on this machine would.
	static void Announce(int port, string message)
	{
		using (var u = new UdpClient())
		{
			byte[] data = Encoding.UTF8.GetBytes(message);
			u.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
		}
	}

	// Closes the sockets a test leaves open (the stand-in's reset destroys objects without OnDestroy).
	static void StopServices()
	{
		foreach (LanBroadcastService s in Object.FindObjectsOfType(typeof(LanBroadcastService)))
			s.StopBroadCasting();
	}

	/// <summary>
	/// Presses and releases one finger at a screen point, then lets 0.2 seconds of game time pass.
	/// </summary>
	static void Touch(Game game, string point)
	{
		game.Do("touch 0 began " + point, "touch 0 ended " + point).Wait(0.2f);
	}

	// Multiplayer, Join: the lobby searches on a free port, so other runs on this machine don't interfere.
	static int Lobby(Game game)
	{
		game.Start("MainMenu").Wait(0.5f).Tap("buttonMultiPlayer");
		LanBroadcastService lan = Game.Find("MainMenu").GetComponent<LanBroadcastService>();
		// A UdpClient bound to port 0 is given a free port by the system; the probe is disposed
		// before the lobby uses that port, and the port is set before buttonJoinGame starts the
		// search.
		using (var probe = new UdpClient(0))
			lan.port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
		game.Tap("buttonJoinGame");
		return lan.port;
	}

	/// <summary>
	/// The last field is the version: the game's own host announces 14, these tests list 14 and
	/// refuse 13 and 15.
	/// </summary>
	static string Host(int version) { return "TestHost~2~1~1~3~1200~0~1~25000~" + version; }

	[Fact]
	public void HostInitializesTheServerAnnouncesAndWaitsForClient()
	{
		using (var game = new Game())
		using (var listener = Listener(25001))
		{
			try
			{
				// Multiplayer, New Game, Arcade twice, a character and a difficulty make this
				// device the host and open the level map.
				game.Start("MainMenu").Wait(0.5f).Tap("buttonMultiPlayer", "buttonNewGame", "boundsArcade", "boundsArcade", "characterBob", "boundsEasy").Wait(2);
				Assert.Equal("LevelSelectMenu", Application.loadedLevelName);
				Assert.True(Network.isServer);
				Assert.Contains("text LevelNameText: Waiting For Client", game.Text);
				// The newest announcement heard on 25001 starts with the device name and ends with
				// version 14.
				Assert.Equal(Utils.DeviceName + "~0~1~0~1~0~0~1~25000~14", LastMessage(listener));
			}
			finally { StopServices(); }
		}
	}

	// With the listen port taken the server cannot start: the menu is loaded again, not left waiting.
	[Fact]
	public void HostWhosePortIsTakenGoesBackToTheMenu()
	{
		using (var game = new Game())
		using (new UdpClient(25000))
		{
			// With port 25000 already held above, the same taps fail to start the server.
			game.Start("MainMenu").Wait(0.5f).Tap("buttonMultiPlayer", "buttonNewGame", "boundsArcade", "boundsArcade", "characterBob", "boundsEasy").Wait(2);
			Assert.False(Network.isServer);
			// Splitting the log on the scene name counts two loads of MainMenu: one at start and
			// one after the failure.
			Assert.Equal(2, game.Text.Split("scene MainMenu").Length - 1);
			Assert.Null(Game.Find("loadingScreen"));
		}
	}

	[Fact]
	public void JoinListsAnnouncedHostConnectsTimesOutAndSearchesAgain()
	{
		using (var game = new Game())
		{
			try
			{
				int port = Lobby(game);
				Announce(port, Host(14));
				game.Wait(0.2f);
				Transform slot = Game.Find("hostsListButtonColliders0").transform;
				Assert.Equal("TestHost", ((TextMesh)slot.Find("TextHeader").GetComponent(typeof(TextMesh))).text);
				// The slot shows the announced character, mode, level, difficulty and score lines,
				// and the level's thumbnail.
				Assert.Equal(Utils.CharacterName(2) + "\nArcade L3 | HARD |\n1200", ((TextMesh)slot.Find("TextStats").GetComponent(typeof(TextMesh))).text);
				Assert.Equal("Thumb_L3", slot.Find("Slot_Short_Thumb").renderer.material.mainTexture.name);
				Announce(port, Host(14));
				game.Wait(0.1f).Tap("hostsListButtonColliders0");
				Assert.Equal(NetworkPeerType.Connecting, Network.peerType);
				Assert.Contains("Connecting...", game.Text);
				// Four seconds with no server answering end the attempt with a timeout and return
				// the peer type to Disconnected.
				game.Wait(4);
				Assert.Contains("Server connection timed out", game.Text);
				Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
				// The lobby searches again: the host's next announcement is read.
				Announce(port, "Renamed" + Host(14));
				game.Wait(0.2f);
				Assert.Equal("RenamedTestHost", ((TextMesh)slot.Find("TextHeader").GetComponent(typeof(TextMesh))).text);
			}
			finally { StopServices(); }
		}
	}

	[Theory]
	[InlineData(13, "Server should update game")]
	[InlineData(15, "You need to update the game")]
	public void HostOfAnotherVersionIsRefused(int version, string message)
	{
		using (var game = new Game())
		{
			try
			{
				int port = Lobby(game);
				Announce(port, Host(version));
				game.Wait(0.1f);
				Announce(port, Host(version));
				game.Wait(0.1f).Tap("hostsListButtonColliders0");
				Assert.Contains(message, game.Text);
				Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
			}
			finally { StopServices(); }
		}
	}

	[Fact]
	public void HostThatStopsAnnouncingLeavesTheList()
	{
		using (var game = new Game())
		{
			try
			{
				int port = Lobby(game);
				Announce(port, Host(14));
				game.Wait(0.2f);
				Assert.True(Game.Find("hostsListButtonColliders0") != null);
				// Thread.Sleep lets real time pass without game frames; a host silent for over a
				// second is dropped at the next frames and the searching text returns.
				System.Threading.Thread.Sleep(1000);
				game.Wait(0.3f);
				Assert.True(Game.Find("hostsListButtonColliders0") == null);
				Assert.Equal("Searching for servers...", ((TextMesh)Game.Find("textSearchingForServers").GetComponent(typeof(TextMesh))).text);
			}
			finally { StopServices(); }
		}
	}

	[Theory]
	[InlineData("10.0.0.300", "Invalid IP address", NetworkPeerType.Disconnected)]
	[InlineData("127.0.0.1", "Connecting...", NetworkPeerType.Connecting)]
	public void ManualConnectTriesOnlyAValidIP(string ip, string message, NetworkPeerType peer)
	{
		using (var game = new Game())
		{
			try
			{
				Lobby(game);
				game.Tap("buttonManualConnect").Wait(3).Do("type " + ip).Tap("buttonConnectToIpAddress");
				Assert.Contains("gui " + ip, game.Text);
				Assert.Contains(message, game.Text);
				Assert.Equal(peer, Network.peerType);
			}
			finally { StopServices(); }
		}
	}

	[Fact]
	public void NetworkTestSceneChecksWifiShowsIPAndCreatesServer()
	{
		using (var game = new Game().Start("NetworkTest"))
		{
			Touch(game, CheckWifi);
			Touch(game, ShowIP);
			Touch(game, CreateServer);
			Assert.Contains("gui It's available", game.Text);
			Assert.Contains("gui " + Network.player.ipAddress, game.Text);
			Assert.Contains("gui server created", game.Text);
			Assert.True(Network.isServer);
			// The created server listens on 5559, the port the next test holds to make creation
			// fail.
			Assert.Equal(5559, Network.player.port);
		}
	}

	[Fact]
	public void WifiCheckAndCreateServerShowTheErrorWhenTheirPortsAreTaken()
	{
		// Holding 7233 makes the Wi-Fi check report the socket error, and holding 5559 makes
		// server creation fail.
		using (var game = new Game().Start("NetworkTest"))
		using (new UdpClient(7233))
		using (new UdpClient(5559))
		{
			Touch(game, CheckWifi);
			Assert.Contains("gui Not available", game.Text);
			Assert.Contains("gui Address already in use", game.Text);
			Touch(game, CreateServer);
			Assert.Contains("gui CreateSocketOrThreadFailure", game.Text);
			Assert.False(Network.isServer);
		}
	}
}
