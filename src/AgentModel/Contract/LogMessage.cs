/*
 * Messages for the log agent. Text is a Serilog message template and Arguments are its property
 * values; LogError also carries the exception to write.
 */
namespace AgentModel.Contract;

public class LogMessage
{
    public LogMessage(string text, params object?[] arguments)
    {
        Text = text;
        Arguments = arguments;
    }

    public string Text { get; }

    public object?[] Arguments { get; }
}

public sealed class LogError : LogMessage
{
    public LogError(Exception exception, string text, params object?[] arguments)
        : base(text, arguments)
    {
        Exception = exception;
    }

    public Exception Exception { get; }
}
