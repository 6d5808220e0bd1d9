/*
 * Stand-in for the PLC device: listens inside the program on the address of the Device setting
 * (host:port, 127.0.0.1:50200 by default; port 0 takes a free one; an address it cannot listen on
 * leaves it unstarted, and connecting reports those connection settings as not applied) and answers one request a
 * connection: "STATUS" gives RUNNING or STOPPED, "WRITE <bytes>" followed by the image the
 * compiler stand-in made loads that image and starts it. It keeps what the online mode works on:
 * the tasks and programs the image runs, its breakpoints, forced variables and prepared values.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using BrariTix.Infrastructure.Settings;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInDevice : IDisposable
{
    private readonly TcpListener? _listener;
    private readonly string _address;
    private readonly CancellationTokenSource _stop = new();
    private string[]? _image;

    public StandInDevice(ProgramSettings settings)
    {
        _address = settings.Get("Device", "127.0.0.1:50200");
        try
        {
            var parts = _address.Split(':');
            _listener = new TcpListener(IPAddress.Parse(parts[0]), int.Parse(parts[1]));
            _listener.Start();
            _ = Serve();
        }
        catch (Exception exception) when (exception is FormatException or SocketException)
        {
            _listener = null;
        }
    }

    /// <summary>The address the device answers on, as host:port: the setting's while it is unstarted.</summary>
    public string Address => _listener?.LocalEndpoint.ToString() ?? _address;

    /// <summary>False when the Device setting gave it no address to listen on.</summary>
    public bool IsStarted => _listener is not null;

    public bool IsRunning => _image is not null;

    /// <summary>The (task, program) pairs of the loaded image.</summary>
    public IReadOnlyList<(string Task, string Program)> Links => Entries("link").Select(link => link.Split('>', 2)).Select(p => (p[0], p[1])).ToList();

    /// <summary>Breakpoints as (program, line, enabled).</summary>
    public List<(string Program, int Line, bool Enabled)> Breakpoints { get; } = [];
    public Dictionary<string, string> Forced { get; } = [];
    public Dictionary<string, string> Prepared { get; } = [];

    /// <summary>Raised after a new image is loaded.</summary>
    public event Action? Loaded;

    private IEnumerable<string> Entries(string key) =>
        (_image ?? []).Where(line => line.StartsWith(key + "=", StringComparison.Ordinal)).Select(line => line[(key.Length + 1)..]);

    private void Load(string[] image)
    {
        _image = image;
        Breakpoints.Clear();
        Forced.Clear();
        Prepared.Clear();
        Breakpoints.AddRange(Entries("breakpoint").Select(b => b.Split(':')).Where(p => p.Length >= 2 && int.TryParse(p[1], out _))
                                                  .Select(p => (p[0], int.Parse(p[1]), p.Length < 3 || p[2] != "off")));
        foreach (var (key, target) in new[] { ("force", Forced), ("prepare", Prepared) })
        {
            foreach (var pair in Entries(key).Select(v => v.Split(':', 2)).Where(p => p.Length == 2))
            {
                target[pair[0]] = pair[1];
            }
        }
        Loaded?.Invoke();
    }

    private async Task Serve()
    {
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                using var client = await _listener!.AcceptTcpClientAsync(_stop.Token);
                var stream = client.GetStream();
                var request = await ReadLine(stream);
                if (request.StartsWith("WRITE ", StringComparison.Ordinal))
                {
                    var bytes = new byte[int.Parse(request[6..])];
                    await stream.ReadExactlyAsync(bytes, _stop.Token);
                    Load(Encoding.UTF8.GetString(bytes).Split('\n', StringSplitOptions.RemoveEmptyEntries));
                    await stream.WriteAsync(Encoding.UTF8.GetBytes($"OK {Links.Count}\n"), _stop.Token);
                }
                else
                {
                    await stream.WriteAsync(Encoding.UTF8.GetBytes(IsRunning ? "RUNNING\n" : "STOPPED\n"), _stop.Token);
                }
            }
            catch (Exception exception) when (exception is IOException or SocketException or FormatException or EndOfStreamException)
            {
                // A broken request ends that connection only.
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>Reads bytes up to a newline; the client side uses it for the answer as well.</summary>
    public static async Task<string> ReadLine(Stream stream)
    {
        var line = new List<byte>();
        var one = new byte[1];
        while (await stream.ReadAsync(one) == 1 && one[0] != '\n')
        {
            line.Add(one[0]);
        }
        return Encoding.UTF8.GetString(line.ToArray());
    }

    /// <summary>Sends one request to the device at the address and returns its answer line.</summary>
    public static async Task<string> Request(string address, string request, byte[]? payload = null)
    {
        var parts = address.Split(':');
        using var client = new TcpClient();
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        await client.ConnectAsync(parts[0], int.Parse(parts[1]), timeout.Token);
        var stream = client.GetStream();
        await stream.WriteAsync(Encoding.UTF8.GetBytes(request + "\n"), timeout.Token);
        if (payload is not null)
        {
            await stream.WriteAsync(payload, timeout.Token);
        }
        return await ReadLine(stream);
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener?.Stop();
    }
}
