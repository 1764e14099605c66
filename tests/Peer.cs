// A second player for the tests: one process holds one game, so the other player speaks the
// protocol to the server stand-in itself (socket.io frames on its wss socket).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Tests
{
	public sealed class Peer : IDisposable
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		readonly List<JsonObject> received = new List<JsonObject>();
		readonly Game game;
		public string Id { get; private set; }

		/// <summary>Connects and logs in as a guest on its own device; the game's frames run meanwhile.</summary>
		public Peer(Game game, string device)
		{
			this.game = game;
			ws.ConnectAsync(new Uri("wss://127.0.0.1:" + game.Server.SocketPort + "/socket.io/?EIO=4&transport=websocket"), default).GetAwaiter().GetResult();
			_ = Task.Run(Read);
			Raw("40");
			Send("LOGIN", "{\"ult\":\"guest\",\"did\":\"" + device + "\"}");
			Id = Next("user_data")["data"]["id"].GetValue<string>();
		}

		async Task Read()
		{
			var buf = new byte[1 << 16];
			var text = new StringBuilder();
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					var r = await ws.ReceiveAsync(buf, default);
					text.Append(Encoding.UTF8.GetString(buf, 0, r.Count));
					if (!r.EndOfMessage) continue;
					string f = text.ToString();
					text.Clear();
					if (f == "2") Raw("3");
					else if (f.StartsWith("42")) lock (received) received.Add((JsonObject)JsonNode.Parse(f.Substring(2)).AsArray()[1]);
				}
			}
			catch (WebSocketException) { }
		}

		void Raw(string frame) => ws.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, default).GetAwaiter().GetResult();

		/// <summary>Sends a request; data is its JSON object.</summary>
		public void Send(string en, string data = "{}") => Raw("42[\"req\",{\"en\":\"" + en + "\",\"data\":" + data + "}]");

		/// <summary>Every message of that name received so far.</summary>
		public List<JsonObject> Got(string en) { lock (received) return received.Where(m => (string)m["en"] == en).ToList(); }

		/// <summary>Waits, stepping the game's frames, for the next message of that name not yet taken, and takes it.</summary>
		public JsonObject Next(string en, double seconds = 30)
		{
			JsonObject found = null;
			game.Until(() =>
			{
				lock (received)
				{
					found = received.FirstOrDefault(m => (string)m["en"] == en);
					if (found != null) received.Remove(found);
				}
				return found != null;
			}, "the second player's " + en, seconds);
			return found;
		}

		public void Dispose()
		{
			try { ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(2000); } catch (Exception) { }
			ws.Dispose();
		}
	}
}
