/*
 * Provides the Output dock panel as an agent that collects text lines in an inline collection for
 * display. Other code sends AddTextLine or Clear messages, and HandleMessage dispatches them to
 * append runs with line breaks or to empty the collection. Any other message type throws. A line
 * that carries an exception is drawn in a light coral brush, with the exception's text on a
 * separate line below it.
 */
using AgentModel;
using AgentModel.Contract;
using Avalonia.Collections;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using BrariTix.Infrastructure.Properties;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class OutputPresenter : Dock.Model.Mvvm.Controls.Tool, IAgent
{
    private readonly IAgent _self;
    private readonly IBrush _errorBrush;

    public InlineCollection InlineCollection { get; }

    /// <summary>
    /// This constructor sets only the panel's identity, title, collection and brush and starts no
    /// agent. Only the second constructor sets _self, which Send, Name and Stop rely on.
    /// </summary>
    public OutputPresenter() : base()
    {
        Id = "Output";
        Title = Resources.OutputPanelTitle;
        InlineCollection = [];
        _errorBrush = new SolidColorBrush(Colors.LightCoral);
    }

    public OutputPresenter(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent) : this()
    {
        // The agent is given logAgent.Send in addition to the error handler's Send.
        _self = Agent.Start(
            Agent.NameFromType(this),
            HandleMessage,
            errorHandler.Send,
            logAgent.Send);
    }

    private Task HandleMessage(object msg)
    {
        return msg switch
        {
            AddTextLine a => HandleAddTextLine(a),
            Clear c => HandleClear(c),
            _ => throw new UnhandledMessageException(Name, msg)
        };
    }

    /// <summary>
    /// Message carrying one output line; a non-null Exception switches the line to the error brush
    /// and adds the exception text below it.
    /// </summary>
    internal sealed class AddTextLine(string text, Exception? exception)
    {
        public string Text => text;

        public Exception? Exception => exception;
    }

    internal sealed class Clear;

    private Task HandleClear(Clear Clear)
    {
        InlineCollection.Clear();

        return Task.CompletedTask;
    }

    private Task HandleAddTextLine(AddTextLine addTextLine)
    {
        if (addTextLine.Exception == null)
        {
            InlineCollection.AddRange(
            [
                new Run(addTextLine.Text),
                new LineBreak()
            ]);
        }
        else
        {
            InlineCollection.AddRange(
            [
                new Run(addTextLine.Text) { Foreground = _errorBrush },
                new LineBreak(),
                new Run(addTextLine.Exception.ToString()) { Foreground = _errorBrush },
                new LineBreak()
            ]);
        }

        return Task.CompletedTask;
    }

    public Task Send(object message) => _self.Send(message);
    public string Name => _self.Name;
    public StopWaiting Stop() => _self.Stop();
}
