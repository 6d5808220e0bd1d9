/*
 * GetFullStackTrace: the type, message and stack trace of an exception and of every inner
 * exception below it (all of them for an AggregateException), outermost first.
 */
using System.Text;

namespace AgentModel;

public static class ExceptionExtensions
{
    public static string GetFullStackTrace(this Exception exception)
    {
        var text = new StringBuilder();
        Append(text, exception, isInner: false);
        return text.ToString().TrimEnd();
    }

    private static void Append(StringBuilder text, Exception exception, bool isInner)
    {
        if (isInner)
        {
            text.Append("---> ");
        }

        text.Append(exception.GetType().FullName).Append(": ").AppendLine(exception.Message);
        if (exception.StackTrace is { } stackTrace)
        {
            text.AppendLine(stackTrace);
        }

        IEnumerable<Exception> inner = exception switch
        {
            AggregateException aggregate => aggregate.InnerExceptions,
            { InnerException: { } single } => [single],
            _ => []
        };
        foreach (var innerException in inner)
        {
            Append(text, innerException, isInner: true);
        }
    }
}
