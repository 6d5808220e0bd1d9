/*
 * A running language server. Messages go to its standard input and come from its standard output
 * as JSON-RPC bodies behind a "Content-Length" header; each response and notification it sends is
 * handed to the proxy. An exit that Stop did not ask for, or output that cannot be read, goes to the
 * proxy as ServerFailed.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using AgentModel.Contract;
using BrariTix.Infrastructure.Adapters.LanguageServer.Messages;
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Details;

internal sealed class LanguageServerProcess : ILanguageServerProcess
{
    private readonly Process _process;
    private readonly IAgent<ILanguageServerMessage> _proxy;
    private readonly IAgent<LogMessage>? _trafficLog;
    private readonly object _writeGate = new();
    private volatile bool _isStopping;

    public LanguageServerProcess(Process process,
                                 IAgent<ILanguageServerMessage> proxy,
                                 IAgent<LogMessage>? trafficLog)
    {
        _process = process;
        _proxy = proxy;
        _trafficLog = trafficLog;
        _process.ErrorDataReceived += (_, args) => Log("Language server: {Line}", args.Data);
        _process.BeginErrorReadLine();
        _ = Task.Run(ReadMessages);
    }

    /// <summary>Writes the message at once, so messages reach the server in the order they are sent.</summary>
    public Task SendMessage(object message)
    {
        var body = JsonSerializer.SerializeToUtf8Bytes(message, message.GetType());
        Log("To the language server: {Message}", Encoding.UTF8.GetString(body));
        lock (_writeGate)
        {
            var stream = _process.StandardInput.BaseStream;
            stream.Write(Encoding.ASCII.GetBytes($"Content-Length: {body.Length}\r\n\r\n"));
            stream.Write(body);
            stream.Flush();
        }

        return Task.CompletedTask;
    }

    public void Stop()
    {
        _isStopping = true;
        try
        {
            _process.StandardInput.Close();
            if (!_process.WaitForExit(2000))
            {
                _process.Kill(true);
            }
        }
        catch (Exception exception) when (exception is IOException or InvalidOperationException)
        {
            // The server had already gone.
        }
    }

    private async Task ReadMessages()
    {
        var stream = _process.StandardOutput.BaseStream;
        try
        {
            while (await ReadBody(stream) is { } body)
            {
                Log("From the language server: {Message}", Encoding.UTF8.GetString(body));
                if (ToMessage(JsonDocument.Parse(body).RootElement) is { } message)
                {
                    await _proxy.Send(message);
                }
            }
        }
        catch (Exception exception) when (!_isStopping)
        {
            await _proxy.Send(new ServerFailed(exception));
            return;
        }

        if (!_isStopping)
        {
            await _process.WaitForExitAsync();
            await _proxy.Send(new ServerFailed(new InvalidOperationException(
                $"The language server exited with code {_process.ExitCode}.")));
        }
    }

    /// <summary>A response (it has an id and no method) or a notification (it has a method and no id); requests from the server are not taken.</summary>
    private static ILanguageServerMessage? ToMessage(JsonElement root)
    {
        var hasId = root.TryGetProperty("id", out var id) && id.ValueKind == JsonValueKind.Number;
        var hasMethod = root.TryGetProperty("method", out var method);
        var hasResult = root.TryGetProperty("result", out var result) && result.ValueKind != JsonValueKind.Null;
        var hasParameters = root.TryGetProperty("params", out var parameters);
        return (hasId, hasMethod) switch
        {
            (true, false) => new ResponseMessage(id.GetInt32(), hasResult ? result.Clone() : null),
            (false, true) => new NotificationMessage(method.GetString()!, hasParameters ? parameters.Clone() : null),
            _ => null
        };
    }

    private static async Task<byte[]?> ReadBody(Stream stream)
    {
        var contentLength = -1;
        while (await ReadHeaderLine(stream) is { } line)
        {
            if (line.Length == 0)
            {
                var body = new byte[contentLength];
                await stream.ReadExactlyAsync(body);
                return body;
            }

            var parts = line.Split(':', 2);
            if (parts[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                contentLength = int.Parse(parts[1].Trim());
            }
        }

        return null;
    }

    /// <summary>One header line without its CR LF; null at the end of the stream.</summary>
    private static async Task<string?> ReadHeaderLine(Stream stream)
    {
        var line = new StringBuilder();
        var buffer = new byte[1];
        while (await stream.ReadAsync(buffer) == 1)
        {
            if (buffer[0] == '\n')
            {
                return line.ToString().TrimEnd('\r');
            }

            line.Append((char)buffer[0]);
        }

        return null;
    }

    private void Log(string template, string? text)
    {
        if (_trafficLog is not null && text is not null)
        {
            _trafficLog.Send(new LogMessage(template, text));
        }
    }
}
