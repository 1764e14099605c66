// Part of the stand-in for the game's server: users, connections and the in-memory data, plus the
// JSON helpers and the way replies are framed and sent.
using System.Net.WebSockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;

namespace GameServer;

/// <summary>A player account (or a robot, kept apart in ServerState.Bots).</summary>
public sealed class User
{
    public string Id, Name, Pp, Cc, Ult = "guest", DeviceId = "", FbId = "";
    public long Coins = 5000, Rackets = 5;
    public int Sex = 1, Ht = 0;
    public bool PushFlag = true, Feedback, IsRobot;
    public int Nmp, Win, WeeklyWin, Tsp, WinSet, Aces, Df, Na, RefCoins, AdminUnread;
    public DateTime LastCollect, Created;
    public DateTime? LastBonus;
    public string Dvc = "", Os = "", Det = "", Ver = "", DToken = "", Per = "", At = "";
    public readonly HashSet<string> Friends = new(), Blocked = new();
    /// <summary>Ids of the players whose friend request to this user is pending.</summary>
    public readonly List<string> Requests = new();
}

/// <summary>One chat line between two players, or between a player and the admin.</summary>
public sealed class ChatMsg
{
    public string From, To, Text;
    public bool Read;
    public DateTime At;
    public readonly HashSet<string> HiddenFor = new();
}

/// <summary>One socket (an engine.io session). UserId is set by LOGIN and cleared by LOGOUT.</summary>
public sealed class Conn
{
    public string Sid, UserId;
    public WebSocket Ws;
    public DateTime LastPong = DateTime.UtcNow;
    public readonly Channel<string> Out = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
    public void Send(string frame) => Out.Writer.TryWrite(frame);
}

public sealed partial class ServerState
{
    /// <summary>Every piece of state is guarded by this one lock.</summary>
    public readonly object Sync = new();
    public readonly Dictionary<string, User> Users = new();
    public readonly Dictionary<string, User> Bots = new();
    /// <summary>Every request received, in order (lock Received, or use ReceivedSnapshot).</summary>
    public readonly List<(string UserId, string En, string Data)> Received = new();
    public readonly List<ChatMsg> Messages = new();
    public readonly List<ChatMsg> AdminMessages = new();
    public readonly List<(string UserId, string Kind, string Text)> Feedbacks = new();
    public readonly List<(string UserId, string Data)> TrackReports = new();

    internal readonly ServerSettings Settings;
    internal ServerHost Host;
    internal readonly List<Conn> Conns = new();
    internal readonly Dictionary<string, Conn> Online = new();
    public string Version;
    public DateTime MmrEnd = DateTime.MinValue, MmnEnd = DateTime.MinValue, MaintenanceEnd;
    internal volatile bool Stopped;
    int nextUser = 1001;
    readonly Random rnd = new();

    // Game settings the client reads from `config` and the server uses the same way.
    public const int CoinsCollectTimer = 2, TimeIntervalCoins = 10, CoinsCollectCount = 6, RefCoins = 500,
        DailyBonusRacket = 1, OneRacketCost = 1000, RoundSeconds = 600, TourneyPrize = 5000;
    /// <summary>Shot clock (seconds a server has to serve) and how long a running match waits for a lost player.</summary>
    public int ShotSeconds = 15;
    public double RejoinSeconds = 30;

    internal ServerState(ServerSettings s)
    {
        Settings = s;
        Version = s.Version ?? "1.0";
        MaintenanceEnd = s.MaintenanceSeconds > 0 ? DateTime.UtcNow.AddSeconds(s.MaintenanceSeconds) : DateTime.MinValue;
        Seed();
    }

    public User FindUser(string id) { lock (Sync) return id != null && Users.TryGetValue(id, out var u) ? u : null; }
    public List<User> UsersSnapshot() { lock (Sync) return Users.Values.ToList(); }
    public List<(string UserId, string En, string Data)> ReceivedSnapshot() { lock (Received) return Received.ToList(); }
    public bool IsOnline(string id) { lock (Sync) return id != null && Online.ContainsKey(id); }

    internal string Img(string name) => $"http://127.0.0.1:{Host?.HttpPort ?? Settings.HttpPort}/images/{name}";

    void Seed()
    {
        string[] names = { "AceQueen", "NetRusher", "BaseLiner", "TopSpinner", "DropShot", "VolleyKid" };
        for (int i = 0; i < names.Length; i++)
        {
            var u = NewUser(i % 2 == 0 ? "fb" : "guest");
            u.Name = names[i];
            u.FbId = i % 2 == 0 ? "seedfb" + (i + 1) : "";
            u.DeviceId = "seed-device-" + (i + 1);
            u.Nmp = 40 - i * 5; u.Win = 30 - i * 5; u.WeeklyWin = 6 - i; u.Tsp = u.Nmp * 2; u.WinSet = u.Win * 2;
            u.Aces = 12 - i; u.Df = 3 + i; u.Na = 8 - i; u.Sex = i % 2; u.Ht = (i / 2) % 2;
        }
        string[] bots = { "Alex", "Sam", "Jordan", "Casey", "Riley", "Taylor", "Morgan", "Jamie", "Robin", "Charlie", "Drew", "Quinn" };
        for (int i = 0; i < bots.Length; i++)
        {
            var b = new User { Id = "robot" + (i + 1), Name = bots[i] + (100 + i * 7), IsRobot = true, Sex = i % 2, Ht = (i / 3) % 2, Created = DateTime.UtcNow };
            b.Nmp = 20; b.Win = 10;
            Bots[b.Id] = b;
        }
    }

    internal User NewUser(string ult)
    {
        var u = new User { Id = "u" + nextUser++, Ult = ult, Created = DateTime.UtcNow };
        u.Name = "Guest" + u.Id.Substring(1);
        // One collect interval is already waiting, so a new player has coins to collect at once.
        u.LastCollect = DateTime.UtcNow.AddMinutes(-CoinsCollectTimer);
        Users[u.Id] = u;
        return u;
    }

    internal User Who(string id) => id == null ? null : Users.TryGetValue(id, out var u) ? u : Bots.TryGetValue(id, out var b) ? b : null;
    internal static bool IsBot(string id) => id != null && id.StartsWith("robot");
    internal string PpOf(User u) => u.IsRobot ? Img(u.Id + ".png") : (string.IsNullOrEmpty(u.Pp) ? Img("avatar" + (1 + Math.Abs(u.Id.GetHashCode()) % 8) + ".png") : u.Pp);
    internal string CcOf(User u) => string.IsNullOrEmpty(u.Cc) ? Img("flag/in.png") : u.Cc;
    internal static string Wp(User u) => u.Nmp > 0 ? (u.Win * 100 / u.Nmp).ToString() : "50";
    internal int NextRandom(int n) => rnd.Next(n);

    // ---------------------------------------------------------------- JSON helpers

    internal static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>A field read leniently as text: strings as they are, numbers and bools as their JSON text.</summary>
    internal static string S(JsonNode n)
    {
        if (n == null) return "";
        try
        {
            switch (n.GetValueKind())
            {
                case JsonValueKind.String: return n.GetValue<string>() ?? "";
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                case JsonValueKind.Null: return "";
                default: return n.ToJsonString();
            }
        }
        catch { return n.ToString(); }
    }

    internal static double N(JsonNode n, double def = 0)
    {
        var s = S(n).Trim().Trim('"');
        return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : def;
    }

    internal static bool B(JsonNode n, bool def = false)
    {
        var s = S(n).Trim().Trim('"').ToLowerInvariant();
        if (s == "true") return true;
        if (s == "false") return false;
        return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v != 0 : def;
    }

    /// <summary>Text that goes back to clients: no quote, backslash or control character (the client does not unescape).</summary>
    internal static string Clean(string s, int max = 200)
    {
        if (string.IsNullOrEmpty(s)) return "";
        var t = new string(s.Where(ch => ch != '"' && ch != '\\' && !char.IsControl(ch)).ToArray()).Trim();
        return t.Length > max ? t.Substring(0, max) : t;
    }

    internal static JsonObject O(params (string Key, JsonNode Val)[] kv)
    {
        var o = new JsonObject();
        foreach (var (k, v) in kv) o[k] = v;
        return o;
    }

    // ---------------------------------------------------------------- sending

    internal static string Frame(JsonObject msg) => "42[\"res\"," + msg.ToJsonString(JsonOut) + "]";

    /// <summary>Sends {en, data} to the user's socket, if he is online.</summary>
    internal void Send(string userId, string en, JsonNode data = null)
    {
        if (userId == null || !Online.TryGetValue(userId, out var c)) return;
        c.Send(Frame(O(("en", en), ("data", data ?? new JsonObject()))));
    }

    /// <summary>Sends {en, ...fields} with the fields at top level.</summary>
    internal void SendTop(string userId, string en, JsonObject top)
    {
        if (userId == null || !Online.TryGetValue(userId, out var c)) return;
        var o = new JsonObject { ["en"] = en };
        foreach (var kv in top) if (kv.Key != "en") o[kv.Key] = kv.Value?.DeepClone();
        c.Send(Frame(o));
    }

    internal void Broadcast(string en, JsonObject data)
    {
        lock (Sync) foreach (var c in Conns.ToList()) c.Send(Frame(O(("en", en), ("data", data.DeepClone()))));
    }

    /// <summary>Runs the action under the lock after a delay.</summary>
    internal void After(double seconds, Action a)
    {
        _ = Task.Delay(TimeSpan.FromSeconds(Math.Max(0, seconds))).ContinueWith(_ =>
        {
            if (Stopped) return;
            lock (Sync)
            {
                try { a(); } catch (Exception ex) { Console.Error.WriteLine("[GameServer] timer: " + ex); }
            }
        });
    }

    // ---------------------------------------------------------------- incoming frames

    static readonly Regex EnRx = new("\"en\"\\s*:\\s*\"([^\"]+)\"", RegexOptions.Compiled);
    static readonly Regex DataRx = new("\"data\"\\s*:\\s*(.*)\\}\\s*\\]?\\s*$", RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>Handles one socket.io event text (what follows "42"): ["req", {"en":..,"data":..}].</summary>
    internal void OnEvent(Conn c, string text)
    {
        string en = null, raw = "";
        JsonObject data = null;
        try
        {
            var arr = JsonNode.Parse(text) as JsonArray;
            JsonNode payload = arr != null && arr.Count > 1 ? arr[1] : arr?.Count == 1 ? arr[0] : null;
            if (payload is JsonValue pv && pv.GetValueKind() == JsonValueKind.String) payload = JsonNode.Parse(pv.GetValue<string>());
            if (payload is JsonObject po)
            {
                en = S(po["en"]);
                var d = po["data"];
                if (d is JsonValue dv && dv.GetValueKind() == JsonValueKind.String)
                {
                    raw = dv.GetValue<string>();
                    try { d = JsonNode.Parse(raw.Trim().Trim('"')); } catch { d = null; }
                }
                data = d as JsonObject;
                if (data != null) raw = data.ToJsonString(JsonOut);
            }
        }
        catch { en = null; }
        if (string.IsNullOrEmpty(en))
        {
            var m = EnRx.Match(text);
            if (!m.Success) return;
            en = m.Groups[1].Value;
            var dm = DataRx.Match(text);
            raw = dm.Success ? dm.Groups[1].Value.Trim() : "";
        }
        data ??= new JsonObject();
        lock (Received) Received.Add((c.UserId ?? "", en, raw));
        lock (Sync)
        {
            try { Handle(c, en, data); }
            catch (Exception ex) { Console.Error.WriteLine($"[GameServer] {en}: {ex}"); }
        }
    }

    internal void OnOpen(Conn c) { lock (Sync) Conns.Add(c); }

    internal void OnClose(Conn c)
    {
        lock (Sync)
        {
            Conns.Remove(c);
            if (c.UserId != null) Unbind(c, true);
        }
    }

    /// <summary>Frees the socket's user; gone=true when the player really left (not a new login elsewhere).</summary>
    internal void Unbind(Conn c, bool gone)
    {
        var uid = c.UserId;
        c.UserId = null;
        if (uid == null) return;
        if (Online.TryGetValue(uid, out var cur) && cur == c)
        {
            Online.Remove(uid);
            if (gone) OnUserGone(uid);
        }
    }

    internal void CloseAllSockets()
    {
        lock (Sync)
        {
            foreach (var c in Conns.ToList())
            {
                try { c.Ws.Abort(); } catch { }
            }
        }
    }
}
