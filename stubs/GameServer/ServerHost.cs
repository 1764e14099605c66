// Part of the stand-in for the game's server: the settings, the HTTP endpoints (the game's BaseURL),
// the wss socket with engine.io v4 / socket.io v5 framing, the self-signed certificate and the
// operator's commands.
using System.IO.Compression;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace GameServer;

public sealed class ServerSettings
{
    public int HttpPort = 4040;
    public int SocketPort = 4041;
    public string CertFile = Path.Combine(Directory.GetCurrentDirectory(), "gameserver-cert.pem");
    public string Version = "1.0";
    public int MaintenanceSeconds;
    public double RobotWaitSeconds = 3;

    public static ServerSettings FromEnvironment()
    {
        var s = new ServerSettings();
        string E(string n) => Environment.GetEnvironmentVariable(n);
        if (int.TryParse(E("GAMESERVER_HTTP_PORT"), out var hp)) s.HttpPort = hp;
        if (int.TryParse(E("GAMESERVER_SOCKET_PORT"), out var sp)) s.SocketPort = sp;
        if (!string.IsNullOrWhiteSpace(E("GAMESERVER_CERT_FILE"))) s.CertFile = Path.GetFullPath(E("GAMESERVER_CERT_FILE"));
        if (!string.IsNullOrWhiteSpace(E("GAMESERVER_VERSION"))) s.Version = E("GAMESERVER_VERSION").Trim();
        if (int.TryParse(E("GAMESERVER_MAINTENANCE"), out var mm)) s.MaintenanceSeconds = mm;
        if (double.TryParse(E("GAMESERVER_ROBOT_WAIT"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var rw)) s.RobotWaitSeconds = rw;
        return s;
    }
}

sealed class QuietLifetime : IHostLifetime
{
    public Task WaitForStartAsync(CancellationToken c) => Task.CompletedTask;
    public Task StopAsync(CancellationToken c) => Task.CompletedTask;
}

public sealed class ServerHost
{
    public int HttpPort { get; private set; }
    public int SocketPort { get; private set; }
    public string BaseUrl => $"http://127.0.0.1:{HttpPort}/";
    public ServerState State { get; }
    public ServerSettings Settings { get; }

    WebApplication http, socket;
    readonly SemaphoreSlim socketGate = new(1, 1);
    readonly Dictionary<string, byte[]> uploads = new();
    int sidCounter;

    /// <summary>One certificate per process (CN=localhost, SAN localhost and 127.0.0.1), shared by every host.</summary>
    static readonly Lazy<X509Certificate2> Cert = new(() =>
    {
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, false));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        using var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        // Re-imported from PKCS#12 so the private key is a normal (non-ephemeral) one that SslStream can use.
        return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pkcs12), null);
    });

    /// <summary>A solid 8x8 PNG handed out for every picture URL.</summary>
    static readonly Lazy<byte[]> Png = new(() => MakePng(8, 8, 0x3c, 0x9d, 0x4a));

    ServerHost(ServerSettings s)
    {
        Settings = s;
        State = new ServerState(s) { Host = this };
    }

    public static async Task<ServerHost> StartAsync(ServerSettings s)
    {
        s ??= new ServerSettings();
        var host = new ServerHost(s);
        WriteCertFile(s.CertFile);
        host.http = host.BuildHttp(s.HttpPort);
        await host.http.StartAsync();
        host.HttpPort = PortOf(host.http);
        await host.StartSocketAsync(s.SocketPort);
        return host;
    }

    static void WriteCertFile(string file)
    {
        if (string.IsNullOrEmpty(file)) return;
        var dir = Path.GetDirectoryName(Path.GetFullPath(file));
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        var pem = Cert.Value.ExportCertificatePem() + "\n";
        if (File.Exists(file) && File.ReadAllText(file) == pem) return;
        var tmp = file + "." + Environment.ProcessId + "." + Guid.NewGuid().ToString("N") + ".tmp";
        File.WriteAllText(tmp, pem);
        File.Move(tmp, file, true);
    }

    static int PortOf(WebApplication app)
    {
        var addr = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return new Uri(addr.Replace("[::]", "127.0.0.1").Replace("*", "127.0.0.1")).Port;
    }

    static WebApplication NewApp(Action<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions> kestrel)
    {
        var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        b.Logging.ClearProviders();
        b.WebHost.ConfigureKestrel(kestrel);
        b.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
        // No console lifetime: a host started inside another program leaves that program's Ctrl+C and SIGTERM alone.
        b.Services.AddSingleton<IHostLifetime, QuietLifetime>();
        return b.Build();
    }

    // ---------------------------------------------------------------- HTTP

    WebApplication BuildHttp(int port)
    {
        var app = NewApp(k => k.Listen(IPAddress.Loopback, port));
        // The health check answers true while the game server (its socket) runs.
        app.MapGet("/check", () => Results.Text(socket != null ? "true" : "false", "text/plain"));
        app.MapGet("/chooseServer", () => Results.Text(ChooseServer(), "application/json"));
        app.MapPost("/upload", Upload);
        app.MapGet("/moregames", () =>
        {
            var games = new JsonArray(
                (JsonNode)ServerState.O(("n", "Table Tennis Rally"), ("i", $"{BaseUrl}images/moregames/tabletennis.png"), ("pn", "com.example.tabletennis")),
                ServerState.O(("n", "Badminton Smash"), ("i", $"{BaseUrl}images/moregames/badminton.png"), ("pn", "com.example.badminton")),
                ServerState.O(("n", "Squash Court"), ("i", $"{BaseUrl}images/moregames/squash.png"), ("pn", "com.example.squash")));
            return Results.Text(ServerState.O(("games", games)).ToJsonString(ServerState.JsonOut), "application/json");
        });
        app.MapGet("/images/{**path}", () => Results.Bytes(Png.Value, "image/png"));
        app.MapGet("/uploads/{name}", (string name) =>
        {
            lock (uploads) return uploads.TryGetValue(name, out var b) ? Results.Bytes(b, "image/png") : Results.NotFound();
        });
        return app;
    }

    string ChooseServer()
    {
        int mmr = ServerState.Remaining(State.MmrEnd), boot = ServerState.Remaining(State.MaintenanceEnd);
        int remove = Math.Max(mmr, boot);
        string v = State.Version;
        string num = double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _) ? v : "\"" + ServerState.Clean(v) + "\"";
        return "{\"m_mode\":" + (remove > 0 ? "true" : "false") + ",\"host\":\"127.0.0.1\",\"port\":\"" + SocketPort + "\",\"AV\":" + num
            + ",\"AFDNV\":false,\"IV\":" + num + ",\"IFDNV\":false,\"RemoveAfter\":" + remove + "}";
    }

    async Task Upload(HttpContext ctx)
    {
        string id = "";
        byte[] bytes = null;
        try
        {
            var form = await ctx.Request.ReadFormAsync();
            id = form["id"].ToString();
            var f = form.Files["photos"] ?? form.Files.FirstOrDefault();
            if (f != null)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                bytes = ms.ToArray();
            }
        }
        catch { }
        var u = State.FindUser(id);
        ctx.Response.ContentType = "application/json";
        if (u == null || bytes == null || bytes.Length == 0)
        {
            await ctx.Response.WriteAsync("{\"isUploaded\":false,\"image\":\"\"}");
            return;
        }
        var name = Guid.NewGuid().ToString("N") + ".png";
        lock (uploads) uploads[name] = bytes;
        var url = $"{BaseUrl}uploads/{name}";
        lock (State.Sync) u.Pp = url;
        await ctx.Response.WriteAsync("{\"isUploaded\":true,\"image\":\"" + url + "\"}");
    }

    // ---------------------------------------------------------------- the socket

    async Task StartSocketAsync(int port)
    {
        var app = NewApp(k => k.Listen(IPAddress.Loopback, port, lo => lo.UseHttps(Cert.Value)));
        app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.Zero });
        app.Run(SocketEndpoint);
        await app.StartAsync();
        SocketPort = PortOf(app);
        socket = app;
    }

    async Task SocketEndpoint(HttpContext ctx)
    {
        // Only the websocket transport is served. A first request by HTTP long-polling, which is
        // how an engine.io client starts by default, gets a 400 here, so a client has to be set to
        // connect by websocket from the start.
        if (!ctx.Request.Path.StartsWithSegments("/socket.io") || !ctx.WebSockets.IsWebSocketRequest
            || (ctx.Request.Query["transport"].Count > 0 && ctx.Request.Query["transport"] != "websocket"))
        {
            ctx.Response.StatusCode = 400;
            await ctx.Response.WriteAsync("websocket transport only");
            return;
        }
        var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        var c = new Conn { Ws = ws, Sid = "s" + Interlocked.Increment(ref sidCounter) + Guid.NewGuid().ToString("N").Substring(0, 12) };
        State.OnOpen(c);
        var writer = Task.Run(async () =>
        {
            try
            {
                await foreach (var f in c.Out.Reader.ReadAllAsync())
                    await ws.SendAsync(Encoding.UTF8.GetBytes(f), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch { }
        });
        using var cts = new CancellationTokenSource();
        var pinger = Task.Run(async () =>
        {
            try
            {
                while (!cts.IsCancellationRequested)
                {
                    await Task.Delay(25000, cts.Token);
                    if ((DateTime.UtcNow - c.LastPong).TotalSeconds > 25 + 60) { ws.Abort(); break; }
                    c.Send("2");
                }
            }
            catch { }
        });
        // The open packet announces a maxPayload, but the receive loop below joins frames of any
        // size without checking that limit. Engine.io would close a connection whose message goes
        // over it.
        c.Send("0{\"sid\":\"" + c.Sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000,\"maxPayload\":1000000}");
        try
        {
            var buf = new byte[64 * 1024];
            var msg = new MemoryStream();
            while (ws.State == WebSocketState.Open)
            {
                var r = await ws.ReceiveAsync(buf, CancellationToken.None);
                if (r.MessageType == WebSocketMessageType.Close) break;
                msg.Write(buf, 0, r.Count);
                if (!r.EndOfMessage) continue;
                var text = Encoding.UTF8.GetString(msg.GetBuffer(), 0, (int)msg.Length);
                msg.SetLength(0);
                if (OnPacket(c, text)) break;
            }
        }
        catch { }
        finally
        {
            cts.Cancel();
            State.OnClose(c);
            c.Out.Writer.TryComplete();
            await Task.WhenAny(writer, Task.Delay(1000));
            try { if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived) await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch { }
            ws.Dispose();
        }
    }

    /// <summary>One engine.io packet from the client; true when the client closes the session.</summary>
    bool OnPacket(Conn c, string text)
    {
        c.LastPong = DateTime.UtcNow;
        if (text.Length == 0) return false;
        switch (text[0])
        {
            case '1': return true;                  // engine.io close
            case '2': c.Send("3" + text.Substring(1)); return false; // client ping
            case '3': return false;                 // pong
            case '4':
                // Any packet that begins with 40 is answered as a connect to the main namespace.
                // That includes a connect to another namespace (40/name,), which socket.io would
                // answer for that namespace.
                if (text.StartsWith("40")) { c.Send("40{\"sid\":\"" + c.Sid + "\"}"); return false; }
                // Leaving a namespace ends the whole session here. In socket.io, 41 leaves only
                // that namespace and the engine.io connection stays open.
                if (text.StartsWith("41")) return true;
                if (text.StartsWith("42"))
                {
                    int i = 2;
                    while (i < text.Length && char.IsDigit(text[i])) i++; // an ack id, if any
                    State.OnEvent(c, text.Substring(i));
                }
                // Other socket.io packets, such as acks (43) and binary events (45), are dropped
                // here without an answer.
                return false;
            default: return false;
        }
    }

    // ---------------------------------------------------------------- commands

    /// <summary>mmn S, mmr S, rc, co, version X, referral ID, stop-socket, start-socket, quit.</summary>
    public void Command(string line)
    {
        var parts = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        int.TryParse(arg, out var secs);
        switch (parts[0].ToLowerInvariant())
        {
            case "mmn":
                lock (State.Sync) State.MmnEnd = DateTime.UtcNow.AddSeconds(secs);
                State.Broadcast("Mmn", ServerState.O(("RemoveAfter", secs)));
                break;
            case "mmr":
                // The maintenance starts: its notice is over.
                lock (State.Sync) { State.MmrEnd = DateTime.UtcNow.AddSeconds(secs); State.MmnEnd = DateTime.MinValue; }
                State.Broadcast("Mmr", ServerState.O(("RemoveAfter", secs)));
                break;
            case "rc": State.Broadcast("RC", new JsonObject()); break;
            case "co": State.Broadcast("CO", new JsonObject()); break;
            case "version":
                if (arg.Length > 0) lock (State.Sync) State.Version = arg;
                break;
            case "referral": // a friend installed the game from that player's share link: REFBAT pays it
                var referrer = State.FindUser(arg);
                if (referrer != null) lock (State.Sync) referrer.RefCoins += ServerState.RefCoins;
                break;
            case "stop-socket": Task.Run(StopSocketAsync).GetAwaiter().GetResult(); break;
            case "start-socket": Task.Run(() => RestartSocketAsync()).GetAwaiter().GetResult(); break;
            case "quit": Task.Run(StopAsync).GetAwaiter().GetResult(); break;
            default: Console.Error.WriteLine("[GameServer] unknown command: " + line); break;
        }
    }

    async Task StopSocketAsync()
    {
        await socketGate.WaitAsync();
        try
        {
            if (socket == null) return;
            State.CloseAllSockets();
            var app = socket;
            socket = null;
            await app.StopAsync();
            await app.DisposeAsync();
        }
        finally { socketGate.Release(); }
    }

    async Task RestartSocketAsync()
    {
        await socketGate.WaitAsync();
        try
        {
            if (socket != null || State.Stopped) return;
            for (int attempt = 0; ; attempt++)
            {
                try { await StartSocketAsync(SocketPort); return; }
                catch (IOException) when (attempt < 20) { await Task.Delay(250); }
            }
        }
        finally { socketGate.Release(); }
    }

    public async Task StopAsync()
    {
        State.Stopped = true;
        await StopSocketAsync();
        var h = http;
        http = null;
        if (h != null) { await h.StopAsync(); await h.DisposeAsync(); }
    }

    // ---------------------------------------------------------------- PNG

    static byte[] MakePng(int w, int h, byte r, byte g, byte b)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); } }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var ihdr = new byte[13];
        BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 2; // 8-bit RGB
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void BE(byte[] a, int o, uint v) { a[o] = (byte)(v >> 24); a[o + 1] = (byte)(v >> 16); a[o + 2] = (byte)(v >> 8); a[o + 3] = (byte)v; }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BE(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head);
        s.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (var bt in head.Skip(4).Concat(data))
        {
            crc ^= bt;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
        }
        var c = new byte[4];
        BE(c, 0, ~crc);
        s.Write(c);
    }
}
