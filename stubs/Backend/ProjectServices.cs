/*
 * Stand-ins for the application back end's save, build and write-to-device services. Save stamps
 * the project file; build checks that the project file is there and reports to the output pane;
 * writing builds first and then sends the project file's bytes to the device address of the
 * BRARITIX_DEVICE setting (host:port, 127.0.0.1 by default), reporting what happened. Each ends
 * with the event the main window waits for.
 */
using System.Net.Sockets;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using BrariTix.Messages.Commands;
using MessageBus;
using ProjectBuilding.Messages.Events;
using ProjectTree.Messages.Events;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class ProjectServices : IAgent<SaveProject>, IAgent<BuildProject>, IAgent<WriteProjectToDevice>
{
    private readonly StandInProject _project;
    private readonly IMessageBus _bus;
    private readonly IAgent _self;

    public ProjectServices(StandInProject project, IMessageBus bus, IAgent<Exception> errorHandler)
    {
        _project = project;
        _bus = bus;
        var registrator = new MessageRegistrator(nameof(ProjectServices));
        registrator.RegisterHandler<SaveProject>(Save);
        registrator.RegisterHandler<BuildProject>(Build);
        registrator.RegisterHandler<WriteProjectToDevice>(Write);
        _self = Agent.Start(nameof(ProjectServices), registrator.Handle, errorHandler.Send);
    }

    public string? Name => _self.Name;
    public Task Send(SaveProject message) => _self.Send(message);
    public Task Send(BuildProject message) => _self.Send(message);
    public Task Send(WriteProjectToDevice message) => _self.Send(message);
    public StopWaiting Stop() => _self.Stop();

    private async Task Save(SaveProject _)
    {
        _project.Save();
        await _bus.Send(new ProjectSavedEvent());
        await _bus.Send(new AddMessageToFooter($"Saved {_project.FileName}"));
    }

    private async Task Build(BuildProject _)
    {
        try
        {
            await BuildCore();
        }
        finally
        {
            await _bus.Send(new ProjectBuildingCompletedEvent());
        }
    }

    private async Task Write(WriteProjectToDevice _)
    {
        try
        {
            if (await BuildCore())
            {
                await WriteCore();
            }
        }
        finally
        {
            await _bus.Send(new ProjectBuildingCompletedEvent());
            await _bus.Send(new ProjectToDeviceWritingCompletedEvent());
        }
    }

    private async Task<bool> BuildCore()
    {
        await _bus.Send(new AddMessageToFooter($"Building {_project.Name}..."));
        if (_project.FileName is not { } file || !File.Exists(file))
        {
            await _bus.Send(new AddMessageToFooter("Build failed: the project file is missing.", new FileNotFoundException(null, _project.FileName)));
            return false;
        }
        await _bus.Send(new AddMessageToFooter($"Build succeeded: {new FileInfo(file).Length} bytes."));
        return true;
    }

    private async Task WriteCore()
    {
        var address = Environment.GetEnvironmentVariable("BRARITIX_DEVICE") ?? "127.0.0.1:50200";
        var parts = address.Split(':');
        try
        {
            using var client = new TcpClient();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            await client.ConnectAsync(parts[0], int.Parse(parts[1]), timeout.Token);
            var bytes = await File.ReadAllBytesAsync(_project.FileName!);
            await client.GetStream().WriteAsync(bytes, timeout.Token);
            await _bus.Send(new AddMessageToFooter($"Written to the device at {address}."));
        }
        catch (Exception exception) when (exception is SocketException or OperationCanceledException or FormatException or IndexOutOfRangeException)
        {
            await _bus.Send(new AddMessageToFooter($"Writing to the device at {address} failed.", exception));
        }
    }
}
