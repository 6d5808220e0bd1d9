/*
 * Stand-ins for the application back end's save, build and write-to-device services. Save writes
 * the model to the project file; build runs the compiler stand-in on the project with the cancellation agent's
 * token and reports to the output pane; writing builds first and then sends the image to the
 * device stand-in over loopback (its address comes from the Device setting), reporting what
 * happened, with the progress window open while the image goes to the device and a message box
 * when the project could not be written. Each ends with the event the main window waits for.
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
    private readonly HashSet<(string Task, string Program)> _flaggedLinks = [];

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
        var token = _cancellation.Token;
        var operation = Guid.NewGuid();
        string? failure = "The project was not written to the device: its build failed.";
        try
        {
            if (await BuildCore() is { } image)
            {
                await _bus.Send(new ShowOperationProgressWindowCommand(operation, $"Writing {_project.Name} to the device at {_device.Address}..."));
                failure = await WriteCore(image);
            }
        }
        finally
        {
            await _bus.Send(new CloseOperationProgressWindowCommand(operation));
            await _bus.Send(new ProjectBuildingCompletedEvent());
            await _bus.Send(new ProjectToDeviceWritingCompletedEvent());
        }
        if (failure is not null && !token.IsCancellationRequested)
        {
            await _bus.Send(new ShowMessageViewCommand(failure, MessageIcon.Error, "Write to device"));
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
            return await StandInCompiler.Compile(_project, line => _bus.Send(new AddMessageToFooter(line)), _bus.Send, _flaggedLinks, token);
        }
        catch (OperationCanceledException)
        {
            await _bus.Send(new AddMessageToFooter("Build cancelled."));
            return null;
        }
    }

    /// <summary>Sends the image to the device; the failure to tell the user, or null when the device took it.</summary>
    private async Task<string?> WriteCore(string[] image)
    {
        var address = _device.Address;
        try
        {
            var bytes = Encoding.UTF8.GetBytes(string.Join('\n', image) + "\n");
            await _bus.Send(new AddMessageToFooter($"Writing {bytes.Length} bytes to the device at {address}..."));
            var answer = await StandInDevice.Request(address, "WRITE " + bytes.Length, bytes);
            var refusal = answer.StartsWith("OK", StringComparison.Ordinal) ? null : $"The device at {address} refused the program: {answer}";
            await _bus.Send(new AddMessageToFooter(refusal ?? $"Written to the device at {address}; it runs {answer[2..].Trim()} program link(s)."));
            return refusal;
        }
        catch (Exception exception) when (exception is SocketException or IOException or OperationCanceledException or FormatException)
        {
            await _bus.Send(new AddMessageToFooter($"Writing to the device at {address} failed.", exception));
            return $"Writing to the device at {address} failed: {exception.Message}";
        }
    }
}
