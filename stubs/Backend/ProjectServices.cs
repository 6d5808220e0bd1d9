/*
 * Stand-ins for the application back end's save, build and write-to-device services. Save stamps
 * the project file; build runs the compiler stand-in on the project with the cancellation agent's
 * token and reports to the output pane; writing builds first and then sends the image to the
 * device stand-in over loopback (its address comes from the Device setting), reporting what
 * happened. Each ends with the event the main window waits for.
 */
using System.Net.Sockets;
using System.Text;
using AgentModel.Implementations;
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
    private readonly CancellationAgent _cancellation;
    private readonly StandInDevice _device;

    public ProjectServices(StandInProject project, IMessageBus bus, IAgent<Exception> errorHandler, CancellationAgent cancellation, StandInDevice device)
    {
        _project = project;
        _bus = bus;
        _cancellation = cancellation;
        _device = device;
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
            if (await BuildCore() is { } image)
            {
                await WriteCore(image);
            }
        }
        finally
        {
            await _bus.Send(new ProjectBuildingCompletedEvent());
            await _bus.Send(new ProjectToDeviceWritingCompletedEvent());
        }
    }

    private async Task<string[]?> BuildCore()
    {
        var token = _cancellation.Token;
        await _bus.Send(new AddMessageToFooter($"Building {_project.Name}..."));
        if (_project.FileName is not { } file || !File.Exists(file))
        {
            await _bus.Send(new AddMessageToFooter("Build failed: the project file is missing.", new FileNotFoundException(null, _project.FileName)));
            return null;
        }
        try
        {
            return await StandInCompiler.Compile(_project, line => _bus.Send(new AddMessageToFooter(line)), token);
        }
        catch (OperationCanceledException)
        {
            await _bus.Send(new AddMessageToFooter("Build cancelled."));
            return null;
        }
    }

    private async Task WriteCore(string[] image)
    {
        var address = _device.Address;
        try
        {
            var bytes = Encoding.UTF8.GetBytes(string.Join('\n', image) + "\n");
            await _bus.Send(new AddMessageToFooter($"Writing {bytes.Length} bytes to the device at {address}..."));
            var answer = await StandInDevice.Request(address, "WRITE " + bytes.Length, bytes);
            await _bus.Send(new AddMessageToFooter(answer.StartsWith("OK", StringComparison.Ordinal)
                ? $"Written to the device at {address}; it runs {answer[2..].Trim()} program link(s)."
                : $"The device at {address} refused the program: {answer}"));
        }
        catch (Exception exception) when (exception is SocketException or IOException or OperationCanceledException or FormatException)
        {
            await _bus.Send(new AddMessageToFooter($"Writing to the device at {address} failed.", exception));
        }
    }
}
