/*
 * The language-server client as the composition root joins it: gateway, proxy and runner, talking
 * to the stand-in server run as a process.
 */
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using Translator = BrariTix.Infrastructure.Adapters.LanguageServer.Translator;
using BrariTix.Infrastructure.Properties;
using BrariTix.Infrastructure.Settings;
using EditorModule.MessageSystem;
using LanguageServerGateway.Contract;
using LanguageServerProxy.Messages;
using BrariTix.Messages.Events;
using MessageBus;
using Ninject;
using Xunit;
using Wire = BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

namespace BrariTix.Infrastructure.Tests;

/// <summary>
/// Each test gets its own kernel, and Dispose releases it. Exceptions and log messages are routed
/// into lists so the tests can assert that no error was reported.
/// </summary>
public sealed class LanguageServerTests : IDisposable
{
    /// <summary>
    /// Declares two variables, counter and count, that share the prefix "cou".
    /// </summary>
    private const string Program = "PROGRAM Main\nVAR counter : INT; count : BOOL; END_VAR\n";
    /// <summary>
    /// The channel is created once and used by every test in the class.
    /// </summary>
    private static readonly ChannelLocation Channel = new(Guid.NewGuid(), "Main", "body");
    private readonly List<Exception> _errors = [];
    private readonly List<string> _log = [];
    private readonly IKernel _kernel;

    /// <summary>
    /// xUnit calls this constructor. The private one takes command-line arguments for the test that
    /// needs server logging.
    /// </summary>
    public LanguageServerTests() : this([]) { }

    private LanguageServerTests(string[] arguments)
    {
        _kernel = Ui.CreateKernel(arguments);
        // Rebinds the exception and log agents to collectors, so nothing that goes to them is
        // lost. A log line is the message's arguments joined with spaces.
        _kernel.Rebind<IAgent<Exception>>().ToConstant(Collect(_errors));
        _kernel.Rebind<IAgent<LogMessage>>().ToConstant(Collect(_log, (LogMessage m) => string.Join(" ", m.Arguments)));
    }

    public void Dispose() => _kernel.Dispose();

    [Fact]
    public async Task Completion_opens_the_channel_then_sends_the_changed_text_and_gives_the_matching_words()
    {
        var gateway = _kernel.Get<ILanguageServerGateway>();

        // The caret sits right after "cou" at the end of the text, so both variables match.
        var first = await gateway.GetCompletion(Channel, Program + "cou", (uint)(Program.Length + 3));
        var second = await gateway.GetCompletion(Channel, Program + "coun := counter;\nE", (uint)(Program.Length + 19));

        Assert.Equal(["counter", "count"], first.Select(item => item.Label));
        Assert.All(first, item => Assert.Equal(Resources.CompletionItemKind_Variable, item.ImageSource));
        // Only the first three keyword suggestions are checked.
        Assert.Equal(["ELSE", "ELSIF", "END_CASE"], second.Select(item => item.Label).Take(3));
        Assert.Empty(_errors);
    }

    [Fact]
    public async Task A_trigger_character_before_the_caret_is_sent_as_the_trigger()
    {
        // A second instance with its own kernel, built with the /LSPLOG argument so the requests
        // sent to the server reach the log. The using statement disposes it.
        using var logged = new LanguageServerTests(["/LSPLOG"]);

        // "counter." is 8 characters long, so offset 8 puts the caret right after the dot.
        await logged._kernel.Get<ILanguageServerGateway>().GetCompletion(Channel, "counter.", 8);

        // Takes the same lock that the collector agent holds while it adds lines to the list.
        lock (logged._log)
        {
            // In the Language Server Protocol, trigger kind 2 means a trigger character started
            // the completion.
            Assert.Contains(logged._log, line => line.Contains("\"triggerKind\":2,\"triggerCharacter\":\".\""));
        }
    }

    [Fact]
    public async Task A_changed_text_with_a_redraw_target_comes_back_as_decoded_highlight_tokens()
    {
        var proxy = _kernel.Get<IAgent<ILanguageServerMessage>>();
        var redraw = new TaskCompletionSource<RedrawHighlight>();

        // The program is opened first, so the change message that follows refers to a known
        // document.
        await proxy.Send(new ProgramOpenedV2("", "file:///main.st", "st"));
        // The sender agent completes the task with the first RedrawHighlight it receives.
        // TrySetResult ignores any later ones instead of throwing.
        await proxy.Send(new SourceCodeChangedV2
        {
            Content = "VAR x : INT;\n  END_VAR (* x *)",
            Uri = "file:///main.st",
            SenderV2 = Agent.Start(null, message => Task.FromResult(redraw.TrySetResult((RedrawHighlight)message)))
        });

        // Sorts the tokens by line and column so the comparison does not depend on the order they
        // arrive in. The wait gives up after 10 seconds.
        var tokens = (await redraw.Task.WaitAsync(TimeSpan.FromSeconds(10))).Tokens.OrderBy(t => (t.Line, t.StartChar));
        // The tokens start at VAR (0:0), x (0:4), INT (0:8) and END_VAR (1:2), and each third
        // value equals the length of its word. The comment "(* x *)" gives no token.
        Assert.Equal([new(0, 0, 3, 0, 0), new(0, 4, 1, 1, 0), new(0, 8, 3, 0, 0), new SemanticToken(1, 2, 7, 0, 0)], tokens);
    }

    [Fact]
    public async Task Reset_closes_the_documents_so_the_next_completion_opens_them_again_with_its_text()
    {
        var gateway = _kernel.Get<ILanguageServerGateway>();
        // Offset 26 is the text's full length, so the caret is right after the final "a".
        await gateway.GetCompletion(Channel, "VAR alpha : INT; END_VAR\na", 26);

        gateway.Reset();
        var items = await gateway.GetCompletion(Channel, "VAR beta : INT; END_VAR\nb", 25);

        // Only beta appears and alpha does not, so after the reset the server holds the new text
        // and not the old document.
        Assert.Equal(["beta", "BOOL", "BY", "BYTE"], items.Select(item => item.Label));
        Assert.Empty(_errors);
    }

    [Fact]
    public async Task Stopping_the_proxy_ends_the_server_process()
    {
        var proxy = _kernel.Get<IAgent<ILanguageServerMessage>>();
        // A completion is what starts the server process.
        await _kernel.Get<ILanguageServerGateway>().GetCompletion(Channel, "x", 1);
        // Exactly one LanguageServerStandIn process belongs to this test process.
        var server = Assert.Single(ChildProcesses());
        // RunContinuationsAsynchronously keeps the awaiting code from running inside the callback
        // that the proxy invokes.
        var stopped = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        await proxy.Send(new StopV2(() => stopped.SetResult()));
        await stopped.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // The server process must exit within 5000 ms of the stop.
        Assert.True(server.WaitForExit(5000));
        Assert.Empty(_errors);
    }

    [Theory]
    [InlineData("missing-language-server")]
    [InlineData("/bin/true")]
    [InlineData("kill")]
    public async Task A_server_that_cannot_start_exits_or_is_killed_is_reported_on_the_bus_and_fails_the_caller(string server)
    {
        var failures = new List<LanguageServerFailedEvent>();
        // The Failures endpoint collects every LanguageServerFailedEvent that is published on the
        // bus.
        _kernel.Get<InProcessMessageBus>().Connect(new Failures(failures));
        // Two cases change the server path: a file that does not exist, and /bin/true, which exits
        // immediately. The kill case keeps the configured server.
        if (server != "kill")
        {
            _kernel.Rebind<ProgramSettings>().ToConstant(new ProgramSettings(new Dictionary<string, string>
            {
                ["LanguageServerPath"] = server
            }));
        }
        var gateway = _kernel.Get<ILanguageServerGateway>();
        if (server == "kill")
        {
            // Starts the server with a completion, kills its process, and waits up to 10 seconds
            // for the failure event.
            await gateway.GetCompletion(Channel, "x", 1);
            Assert.Single(ChildProcesses()).Kill();
            Assert.True(SpinWait.SpinUntil(() => failures.Count > 0, 10000));
        }

        // The next completion fails, and its message equals the message of the single event on the
        // bus.
        var failure = await Assert.ThrowsAnyAsync<Exception>(() => gateway.GetCompletion(Channel, "y", 1));
        Assert.Equal(failure.Message, Assert.Single(failures).ErrorMessage);
        // The failure reaches the caller and the bus only. Nothing is sent to the exception agent.
        Assert.Empty(_errors);
    }

    [Theory]
    [InlineData("--lspLog", true)]
    [InlineData("--lspLogs", false)]
    public void The_lsp_log_switch_is_read_with_any_prefix_and_case(string argument, bool isWithLspLog) =>
        Assert.Equal(isWithLspLog, new CommandLineArguments(["--other", argument]).IsWithLspLog);

    [Fact]
    public void The_translator_gives_the_editor_the_kind_image_an_empty_description_and_the_edit_range()
    {
        var wire = new Wire.CompletionItem
        {
            Label = "IF",
            Kind = Wire.CompletionItemKind.Keyword,
            TextEdit = new Wire.TextEdit
            {
                NewText = "IF",
                Range = new Wire.Range { Start = new() { Line = 1, Character = 2 }, End = new() { Line = 1, Character = 4 } }
            }
        };

        // Converts the wire item, then converts that result again to get the editor's completion
        // item.
        var item = Translator.From(Translator.From(wire));

        // The keyword kind maps to the Keywords image, and the description comes out as an empty
        // string.
        Assert.Equal(("IF", "", Resources.CompletionItemKind_Keywords), (item.Label, item.LabelDescription, item.ImageSource));
        Assert.Equal(new EditorModule.MessageSystem.Range(new(1, 2), new(1, 4)), item.TextEdit!.Range);
    }

    private static IAgent<T> Collect<T>(List<T> into) => Collect(into, (T item) => item);

    /// <summary>
    /// Returns an agent that appends select(message) to the list under a lock on that list. Readers
    /// take the same lock before reading it.
    /// </summary>
    private static IAgent<T> Collect<T, TItem>(List<TItem> into, Func<T, TItem> select) =>
        Agent.Start<T>(null, message =>
        {
            lock (into)
            {
                into.Add(select(message));
            }

            return Task.CompletedTask;
        });

    /// <summary>
    /// A bus endpoint that appends each language-server failure event it receives to the given
    /// list.
    /// </summary>
    private sealed class Failures : MessageEndPoint
    {
        public Failures(List<LanguageServerFailedEvent> into) =>
            RegisterEventHandler<LanguageServerFailedEvent>(failure =>
            {
                into.Add(failure);
                return Task.CompletedTask;
            });
    }

    /// <summary>The stand-in servers this test process started (Linux: read from /proc).</summary>
    private static IEnumerable<System.Diagnostics.Process> ChildProcesses() =>
        System.Diagnostics.Process.GetProcessesByName("LanguageServerStandIn")
            .Where(process => File.ReadAllText($"/proc/{process.Id}/stat").Split(' ')[3] == Environment.ProcessId.ToString());
}
