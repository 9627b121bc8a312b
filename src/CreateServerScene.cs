/*
 * Draws a test screen with three buttons: a reachability check that tries a UDP broadcast, a
 * readout of the device IP, and a button that starts a legacy Network server. Results are drawn as
 * labels on each OnGUI pass, and coroutines clear the error and WiFi labels three seconds later.
 */
using UnityEngine;
using System;
using System.Collections;


using System.Net;
using System.Net.Sockets;
using System.Text;

public class CreateServerScene : MonoBehaviour {
	string errorMessage = string.Empty;
	string IPMessage = string.Empty;
	string WifiReachable = string.Empty;
	public bool IsWifiAvailable {
	get {
	UdpClient u = null;
	try
	{

	// Each read binds local port 7233 and sends one datagram, so true only means Send did not
	// throw.
	u = new UdpClient(7233);
	u.EnableBroadcast = true;
	Byte[] senddata = Encoding.Unicode.GetBytes("connection test");	
	// GAME_NET_ADDRESS overrides the destination; when unset, the limited broadcast address is
	// used.
	u.Send(senddata, senddata.Length, new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("GAME_NET_ADDRESS") ?? IPAddress.Broadcast.ToString()),7233));
	u.Close();
	u = null;

	}
	catch (SocketException ex){ 
		if (u != null) u.Close();
		errorMessage = ex.Message;
		// Stopping first restarts the timer, so an older coroutine cannot clear the new message
		// early.
		StopCoroutine("ResetErrorMessage");
		StartCoroutine("ResetErrorMessage");
		Debug.LogWarning("Send exception : " + ex.Message); 
		return false;
	}

	return true;
	}
}

	IEnumerator ResetErrorMessage() {
		yield return new WaitForSeconds (3);
		errorMessage = string.Empty;
	}
	IEnumerator ResetWifiMessage() {
		yield return new WaitForSeconds (3);
		WifiReachable = string.Empty;
	}
	void OnGUI()
	{
		
		GUI.Label(new Rect(10,10,500,30), errorMessage);
		GUI.Label(new Rect(520,140,500,30), IPMessage);
		GUI.Label(new Rect(520,40,500,30), WifiReachable);

		if(GUI.Button(new Rect(10,40,500,30), "Check WiFi Reachability")) {
			
			if(IsWifiAvailable) {
				
				WifiReachable = "It's available";
				StopCoroutine("ResetWifiMessage");
				StartCoroutine("ResetWifiMessage");
				
			} else {
				
				WifiReachable = "Not available";
				StopCoroutine("ResetWifiMessage");
				StartCoroutine("ResetWifiMessage");
			}
		}
		
		if(GUI.Button(new Rect(10,140,500,30), "Show device IP")) {
			IPMessage = Network.player.ipAddress.ToString();
		}

        if (GUI.Button(new Rect(10, 240, 500, 30), "Create Server"))
        {
            // Any existing connection or server is dropped before starting a server for 32
            // connections on port 5559 without NAT punchthrough.
            Network.Disconnect();
            NetworkConnectionError error = Network.InitializeServer(32, 5559, false);
            errorMessage = error == NetworkConnectionError.NoError ? "server created" : error.ToString();
            StopCoroutine("ResetErrorMessage");
            StartCoroutine("ResetErrorMessage");
        }

	}


}
