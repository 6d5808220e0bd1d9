/*
 * Starts the program: reads the command line and opens the main window under the classic desktop
 * lifetime.
 */
using Avalonia;

namespace BrariTix.Infrastructure;

internal static class Program
{
    [STAThread]
    public static int Main(string[] args) =>
        BuildAvaloniaApp(new CommandLineArguments(args)).StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp(CommandLineArguments arguments) =>
        AppBuilder.Configure(() => new App(arguments))
            .UsePlatformDetect()
            .LogToTrace();
}
