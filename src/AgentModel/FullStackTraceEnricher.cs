/*
 * Serilog enricher that fills the FullStackTrace property: the exception's full stack trace and a
 * line break when the event carries an exception, otherwise nothing. The text is wrapped so that
 * output templates write it without quotes.
 */
using Serilog.Core;
using Serilog.Events;

namespace AgentModel;

public sealed class FullStackTraceEnricher : ILogEventEnricher
{
    private const string PropertyName = "FullStackTrace";

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        var text = logEvent.Exception is null
            ? string.Empty
            : logEvent.Exception.GetFullStackTrace() + Environment.NewLine;
        logEvent.AddPropertyIfAbsent(new LogEventProperty(PropertyName, new ScalarValue(new PlainText(text))));
    }

    private sealed class PlainText(string text)
    {
        public override string ToString() => text;
    }
}
