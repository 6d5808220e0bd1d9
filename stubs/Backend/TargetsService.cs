/*
 * Stand-in for the application back end's device-target catalogue: answers LoadTargetsCommand
 * with the targets listed in targets.txt beside the program (one target a line:
 * "id;name;file;modId:modName,modId:modName").
 */
using System.Collections.Immutable;
using MessageBus;
using DeviceCommunication.Messages.Commands;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class TargetsService : MessageEndPoint
{
    /// <summary>targets.txt beside the program.</summary>
    public static readonly string FileName = Path.Combine(AppContext.BaseDirectory, "targets.txt");

    private readonly IMessageBus _bus;
    private readonly string _fileName;

    public TargetsService(IMessageBus bus, string fileName)
    {
        _bus = bus;
        _fileName = fileName;
        RegisterCommandHandler<LoadTargetsCommand>(_ => _bus.Send(new TargetsLoadedEvent(Read(_fileName))));
    }

    internal static ImmutableArray<TargetData> Read(string fileName) =>
        File.Exists(fileName)
            ? File.ReadAllLines(fileName)
                  .Where(line => !string.IsNullOrWhiteSpace(line) && !line.StartsWith('#'))
                  .Select(line => line.Split(';'))
                  .Select(parts => new TargetData(Guid.Parse(parts[0]), parts[1], parts[2],
                      parts[3].Split(',').Select(m => m.Split(':')).Select(m => new ModificationData(m[0], m[1])).ToImmutableArray()))
                  .ToImmutableArray()
            : [];
}
