/*
 * Helpers for the view tests: build the program's kernel, wait for the agents (which run on the UI
 * thread) to catch up, and collect the windows that open while a test runs.
 */
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using BrariTix.Infrastructure.DI;
using Ninject;

namespace BrariTix.Infrastructure.Tests;

internal sealed class Ui : IDisposable
{
    private readonly IDisposable _subscription;

    public Ui()
    {
        Kernel = CreateKernel();
        _subscription = Avalonia.Controls.Window.WindowOpenedEvent.AddClassHandler<Avalonia.Controls.Window>((window, _) => Opened.Add(window));
    }

    public IKernel Kernel { get; }

    /// <summary>The program's kernel, its device stand-in on a free loopback port, so tests never meet a running program.</summary>
    public static IKernel CreateKernel(params string[] arguments)
    {
        Environment.SetEnvironmentVariable("BRARITIX_DEVICE", "127.0.0.1:0");
        return CompositionRoot.Create(new CommandLineArguments(arguments));
    }

    public List<Avalonia.Controls.Window> Opened { get; } = [];

    public static async Task Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            // Generous: a first error takes about a second to log and show alone, several times that under load.
            if (clock.Elapsed > TimeSpan.FromSeconds(20))
            {
                throw new TimeoutException("The condition did not come true.");
            }
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(10);
        }
    }

    public async Task<T> Window<T>() where T : Avalonia.Controls.Window
    {
        await Until(() => Opened.OfType<T>().Any(w => w.IsVisible));
        return Opened.OfType<T>().Last(w => w.IsVisible);
    }

    public static T Find<T>(Control root, Func<T, bool> predicate) where T : Control =>
        root.GetLogicalDescendants().OfType<T>().First(predicate);

    /// <summary>The JSON of a project file holding the "key=value" entries, as the back-end stand-in writes it.</summary>
    public static string ProjectJson(params string[] entries) =>
        System.Text.Json.JsonSerializer.Serialize(entries.Select(entry => entry.Split('=', 2)).GroupBy(parts => parts[0])
            .ToDictionary(group => group.Key, group => group.Select(parts => parts[1]).ToList()));

    public static void Click(MenuItem item) => item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));

    public void Dispose()
    {
        _subscription.Dispose();
        foreach (var window in Opened.AsEnumerable().Reverse().Where(w => w.IsVisible && w is not Details.Views.MainWindow))
        {
            window.Close();
        }
        Kernel.Dispose();
    }
}
