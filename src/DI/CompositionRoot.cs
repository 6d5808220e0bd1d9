/*
 * The composition root: one Ninject kernel that creates the program's real classes.
 */
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Properties;
using Dock.Model.Mvvm.Controls;
using Ninject;

namespace BrariTix.Infrastructure.DI;

internal static class CompositionRoot
{
    public static IKernel Create(CommandLineArguments arguments)
    {
        var kernel = new StandardKernel();
        kernel.Bind<CommandLineArguments>().ToConstant(arguments);
        kernel.Bind<PropertiesPresenter>().ToSelf().InSingletonScope();
        kernel.Bind<DockFactory>().ToSelf().InSingletonScope()
            .WithConstructorArgument("projectTree", new Tool { Id = "Devices", Title = Resources.DevicesTabTitle })
            .WithConstructorArgument("documentDock", new DocumentDock())
            .WithConstructorArgument("output", new Tool { Id = "Output", Title = Resources.OutputPanelTitle });
        return kernel;
    }
}
