// Part of the stand-in for the game's server: the program's entry. It starts the server from the
// GAMESERVER_* settings and passes each line of standard input to ServerHost.Command.
using System.Runtime.InteropServices;

namespace GameServer;

public static class Program
{
    public static async Task Main()
    {
        var s = ServerSettings.FromEnvironment();
        var host = await ServerHost.StartAsync(s);
        Console.WriteLine($"GameServer stand-in: http {host.BaseUrl} socket wss://127.0.0.1:{host.SocketPort}/socket.io/ cert {s.CertFile}");
        Console.Out.Flush();
        var done = new TaskCompletionSource();
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.TrySetResult(); });
        using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.TrySetResult(); });
        _ = Task.Run(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) { done.TrySetResult(); return; }
                try { host.Command(line); } catch (Exception ex) { Console.Error.WriteLine("[GameServer] " + ex.Message); }
            }
            // Standard input closed (started in the background): keep serving until killed.
        });
        await done.Task;
        await host.StopAsync();
    }
}
