/*
 * Feeds the output panel. An agent receives AddTextLine and Clear messages and appends to or
 * empties the inline collection that the view displays. A line carrying an exception is written
 * with the exception's full stack trace, both in a light coral brush, while plain lines keep the
 * default foreground. Any other message type throws UnhandledMessageException.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;
using AgentModel;
using AgentModel.Contract;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class OutputPresenter : Tool, IAgent
{
    private readonly IAgent _self;
    private readonly IBrush _errorBrush;

    public InlineCollection InlineCollection { get; }

    /// <summary>
    /// A marker message with no data; its type alone routes it to HandleClear.
    /// </summary>
    internal sealed class Clear
    {
    }

    /// <summary>
    /// Sets the panel identity and the collection but starts no agent; Send, Stop and Name depend
    /// on the constructor below, which chains here first.
    /// </summary>
    public OutputPresenter()
    {
        Id = "Output";
        Title = BrariTix.Infrastructure.Properties.Resources.OutputPanelTitle;
        InlineCollection = [];
        // This single brush instance is shared by every error run.
        _errorBrush = new SolidColorBrush(Colors.LightCoral);
    }

    public OutputPresenter(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : this()
    {
        _self = Agent.Start(Agent.NameFromType(this), HandleMessage, errorHandler.Send, logAgent.Send, TaskScheduler.FromCurrentSynchronizationContext());
    }

    private Task HandleMessage(object msg)
    {
        return msg switch
        {
            AddTextLine message
                => HandleAddTextLine(message),

            Clear message
                => HandleClear(message),

            _ => throw new UnhandledMessageException(Name, msg)
        };
    }

    private Task HandleClear(Clear _)
    {
        InlineCollection.Clear();
        return Task.CompletedTask;
    }

    internal sealed class AddTextLine
    {
        public string Text { get; }
        public Exception? Exception { get; }

        public AddTextLine(string text, Exception? exception = null)
        {
            Text = text;
            Exception = exception;
        }
    }

    private Task HandleAddTextLine(AddTextLine c)
    {
        // With an exception, an entry takes two lines: the text, then the full stack trace, each
        // in the error brush and each followed by a LineBreak.
        if (c.Exception is not null)
        {
            InlineCollection.AddRange(
            [
                new Run(c.Text) { Foreground = _errorBrush },
                new LineBreak(),
                new Run(c.Exception.GetFullStackTrace()) { Foreground = _errorBrush},
                new LineBreak(),
            ]);
        }
        else
        {
            // Without an exception, an entry is one run in the default foreground plus a
            // LineBreak.
            InlineCollection.AddRange(
            [
                new Run(c.Text),
                new LineBreak(),
            ]);    
        }
        return Task.CompletedTask;
    }

    public Task Send(object message) => _self.Send(message);
    public StopWaiting Stop() => _self.Stop();
    public string Name => _self.Name;
}
