using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The game's socket to its server: socket.io over a secure WebSocket (engine.io v4) at
/// TennisConfig.ServerUrl. What the game sends goes out as the event "req", queued until the
/// socket is connected; the server's "res" events reach OnSocketResponse on the main thread. A
/// dropped connection is tried again every two seconds; a new connection of a player who had a
/// session logs in again.
/// </summary>
public class SocketHandler : MonoBehaviour {

	public static SocketHandler Inst;
	public static event Action<JSONObject> OnSocketResponse;

	const string OPENED = "opened", CLOSED = "closed";
	readonly ConcurrentQueue<string> received = new ConcurrentQueue<string> ();
	readonly List<string> waiting = new List<string> ();
	ClientWebSocket socket;
	BlockingCollection<string> outgoing;
	volatile bool connected;
	bool isCreated, wasConnected, isConnecting;

	void Awake () {
		Inst = this;
	}

	internal void Create () {
		isCreated = true;
		if (!isConnecting && !connected)
			Connect ();
	}

	internal bool IsConnected () {
		return connected;
	}

	/// <summary>
	/// Drops the connection; it is made again as any dropped connection is.
	/// </summary>
	internal void Close () {
		connected = false;
		if (socket != null)
			socket.Abort ();
	}

	internal void SendData (JSONObject data) {
		Send ("42[\"req\"," + data.ToString () + "]");
	}

	internal void SendChatData (JSONObject data) {
		Send ("42[\"req\"," + data.ToString () + "]");
	}

	void Send (string packet) {
		if (connected) {
			try {
				outgoing.Add (packet);
				return;
			} catch (InvalidOperationException) {
				// The connection ended on its thread; the packet waits for the next one.
			}
		}
		waiting.Add (packet);
	}

	void Connect () {
		isConnecting = true;
		var ws = new ClientWebSocket ();
		var queue = new BlockingCollection<string> ();
		socket = ws;
		outgoing = queue;
		string url = TennisConfig.Inst.ServerUrl;
		Task.Run (() => Run (ws, queue, url));
	}

	async Task Run (ClientWebSocket ws, BlockingCollection<string> queue, string url) {
		try {
			await ws.ConnectAsync (new Uri (url), CancellationToken.None);
			Task sender = Task.Run (async () => {
				foreach (string packet in queue.GetConsumingEnumerable ())
					await ws.SendAsync (new ArraySegment<byte> (Encoding.UTF8.GetBytes (packet)), WebSocketMessageType.Text, true, CancellationToken.None);
			});
			var buffer = new byte[8192];
			var text = new StringBuilder ();
			while (ws.State == WebSocketState.Open) {
				WebSocketReceiveResult r = await ws.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close)
					break;
				text.Append (Encoding.UTF8.GetString (buffer, 0, r.Count));
				if (!r.EndOfMessage)
					continue;
				string packet = text.ToString ();
				text.Clear ();
				if (packet.StartsWith ("0"))
					queue.Add ("40");
				else if (packet == "2")
					queue.Add ("3");
				else if (packet.StartsWith ("40"))
					received.Enqueue (OPENED);
				else if (packet.StartsWith ("42"))
					received.Enqueue (packet.Substring (2));
				else if (packet.StartsWith ("41") || packet == "1")
					break;
			}
		} catch (Exception e) {
			Debug.Log ("Socket: " + e.Message);
		}
		connected = false;
		queue.CompleteAdding ();
		ws.Abort ();
		received.Enqueue (CLOSED);
	}

	void Update () {
		string packet;
		while (received.TryDequeue (out packet)) {
			if (packet == OPENED) {
				OnOpened ();
			} else if (packet == CLOSED) {
				OnClosed ();
			} else {
				JSONObject ev = new JSONObject (packet);
				if (ev.Count < 2 || !ev [0].ToString ().Trim ('"').Equals ("res") || OnSocketResponse == null)
					continue;
				try {
					OnSocketResponse (ev [1]);
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		}
	}

	void OnOpened () {
		isConnecting = false;
		connected = true;
		foreach (string w in waiting)
			outgoing.Add (w);
		waiting.Clear ();
		NetworkPreLoader.Inst.OnNwConnected ();
		if (wasConnected && !string.IsNullOrEmpty (PlayerPrefs.GetString ("SSN")))
			LoginProcess.Inst.CheckAndLogin ();
		wasConnected = true;
	}

	void OnClosed () {
		isConnecting = false;
		connected = false;
		if (!isCreated)
			return;
		NetworkPreLoader.Inst.OnNwConnetionSlow ();
		StartCoroutine (Reconnect ());
	}

	IEnumerator Reconnect () {
		yield return new WaitForSecondsRealtime (2f);
		if (!connected && !isConnecting)
			Connect ();
	}

	void OnApplicationQuit () {
		isCreated = false;
		Close ();
	}
}
