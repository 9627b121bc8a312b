using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Finds games on the local network over UDP. A host announces strToSend at a steady interval; a
/// searching device hands each announcement, with its sender's address, to the callback on the
/// main thread.
/// </summary>
public class LanBroadcastService : MonoBehaviour
{
	public delegate void delJoinServer(string serverIP, string message);

	public string strToSend = "";
	public string targetAddress = Environment.GetEnvironmentVariable("GAME_NET_ADDRESS") ?? "255.255.255.255";
	public int port = 25001;
	// Below MainMenu's serverSlotTimeout (0.9 s), so a listed host stays listed.
	public float announceInterval = 0.5f;

	private UdpClient announceClient;
	private UdpClient searchClient;
	private delJoinServer onServerFound;
	private float nextAnnounceTime;

	public void StartAnnounceBroadCasting()
	{
		StopBroadCasting();
		announceClient = new UdpClient();
		announceClient.EnableBroadcast = true;
		nextAnnounceTime = Time.realtimeSinceStartup;
	}

	public void StartSearchBroadCasting(delJoinServer callback)
	{
		StopBroadCasting();
		onServerFound = callback;
		searchClient = new UdpClient();
		// Lets two players on one machine listen on the same port.
		searchClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		searchClient.Client.Bind(new IPEndPoint(IPAddress.Any, port));
	}

	public void StopBroadCasting()
	{
		if (announceClient != null)
			announceClient.Close();
		if (searchClient != null)
			searchClient.Close();
		announceClient = null;
		searchClient = null;
		onServerFound = null;
	}

	void Update()
	{
		if (announceClient != null && Time.realtimeSinceStartup >= nextAnnounceTime)
		{
			nextAnnounceTime = Time.realtimeSinceStartup + announceInterval;
			byte[] data = Encoding.UTF8.GetBytes(strToSend);
			announceClient.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(targetAddress), port));
		}
		while (searchClient != null && searchClient.Available > 0)
		{
			IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
			byte[] data = searchClient.Receive(ref sender);
			onServerFound(sender.Address.ToString(), Encoding.UTF8.GetString(data));
		}
	}
}
