/*
 * Answers LoadApplicationInfo with the components of the running program: the program itself,
 * its editor plug-ins and extensions, and the libraries it is built from, each with its version.
 */
using System.Collections.Immutable;
using System.Reflection;
using AgentModel;
using AgentModel.Contract;
using Application.BoundaryObjects;
using Application.Messages;
using EditorModule.MessageSystem;
using AppResources = Application.Properties.Resources;

namespace BrariTix.Infrastructure.Details;

internal sealed class LoadApplicationInfoService : IAgent<LoadApplicationInfo>
{
    /// <summary>
    /// Send, Stop and Name all go to this inner agent; the class adds no state of its own.
    /// </summary>
    private readonly IAgent<LoadApplicationInfo> _self;
    private readonly IEnumerable<PluginCompositionRoot> _plugins;
    private readonly IEnumerable<ExtensionPluginCompositionRoot> _extensions;

    public LoadApplicationInfoService(IAgent<Exception> errorHandler,
                                      IEnumerable<PluginCompositionRoot> plugins,
                                      IEnumerable<ExtensionPluginCompositionRoot> extensions)
    {
        _plugins = plugins;
        _extensions = extensions;
        // Every LoadApplicationInfo is answered by calling its OnLoaded with a fresh Load result,
        // and the error handler's Send is passed to the agent as well.
        _self = Agent.Start<LoadApplicationInfo>(nameof(LoadApplicationInfoService), message => message.OnLoaded(Load()), errorHandler.Send);
    }

    public string? Name => _self.Name;

    public Task Send(LoadApplicationInfo message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    /// <summary>
    /// The program comes first, then plug-ins, extensions and referenced libraries. The plug-in
    /// lists are enumerated anew on each call.
    /// </summary>
    internal ImmutableArray<ApplicationComponentData> Load()
    {
        var program = typeof(LoadApplicationInfoService).Assembly;
        // Reference names are compared ordinally and case-sensitively: "System.Text.Json",
        // "netstandard" and "mscorlib" are left out, while "Ninject" is kept. A reference without
        // a version gets an empty string.
        return [
            new ApplicationComponentData(Properties.Resources.AppTitle, VersionOf(program), AppResources.ApplicationComponentGroupName_AltaIDE),
            .._plugins.Select(p => Of(p.GetType().Assembly, AppResources.ApplicationComponentGroupName_Plugins)),
            .._extensions.Select(e => Of(e.GetType().Assembly, AppResources.ApplicationComponentGroupName_Extensions)),
            ..program.GetReferencedAssemblies()
                     .Where(reference => !reference.Name!.StartsWith("System", StringComparison.Ordinal)
                                         && reference.Name != "netstandard" && reference.Name != "mscorlib")
                     .Select(reference => new ApplicationComponentData(reference.Name!, reference.Version?.ToString() ?? string.Empty,
                                                                       AppResources.ApplicationComponentGroupName_BuildComponents))
        ];
    }

    private static ApplicationComponentData Of(Assembly assembly, string group) =>
        new(assembly.GetName().Name ?? string.Empty, VersionOf(assembly), group);

    private static string VersionOf(Assembly assembly) =>
        assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
        ?? assembly.GetName().Version?.ToString() ?? string.Empty;
}
