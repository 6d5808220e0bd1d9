/*
 * Runs the view tests on Avalonia's headless platform with the program's own App.
 */
using Avalonia;
using Avalonia.Headless;
using BrariTix.Infrastructure;

[assembly: AvaloniaTestApplication(typeof(BrariTix.Infrastructure.Tests.TestApp))]
// Tests count the language-server processes this test process starts, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrariTix.Infrastructure.Tests;

public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
