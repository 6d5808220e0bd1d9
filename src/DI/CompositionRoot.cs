/*
 * The composition root: one Ninject kernel that creates the program's real classes. Each part of
 * the program binds its classes in its own file of this class.
 */
using Ninject;

namespace BrariTix.Infrastructure.DI;

internal static partial class CompositionRoot
{
    public static IKernel Create(CommandLineArguments arguments)
    {
        var kernel = new StandardKernel();
        kernel.Bind<CommandLineArguments>().ToConstant(arguments);
        BindMainWindow(kernel);
        BindProjectTree(kernel);
        BindLanguageServer(kernel);
        return kernel;
    }

    /// <summary>The main window, its presenters, dialogs, message adapter and services.</summary>
    static partial void BindMainWindow(IKernel kernel);

    /// <summary>The project tree, its presenter, dialogs and services.</summary>
    static partial void BindProjectTree(IKernel kernel);

    /// <summary>The language-server client: runner, proxy and gateway.</summary>
    static partial void BindLanguageServer(IKernel kernel);
}
