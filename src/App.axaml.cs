/*
 * The application: loads the themes, builds the composition root and shows the main window that it
 * resolves.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using BrariTix.Infrastructure.Details.Views;
using BrariTix.Infrastructure.DI;
using Ninject;

namespace BrariTix.Infrastructure;

public partial class App : Avalonia.Application
{
    private readonly CommandLineArguments _arguments;

    internal App(CommandLineArguments arguments)
    {
        _arguments = arguments;
    }

    public App() : this(new CommandLineArguments(Array.Empty<string>()))
    {
    }

    internal IKernel? Kernel { get; private set; }

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            Kernel = CompositionRoot.Create(_arguments);
            desktop.MainWindow = Kernel.Get<MainWindow>();
            desktop.Exit += (_, _) => Kernel.Dispose();
        }

        base.OnFrameworkInitializationCompleted();
    }
}
