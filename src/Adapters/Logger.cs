/*
 * Writes log messages to a Serilog file sink through an agent. Send queues a message on that
 * agent, while Post hands it to a synchronous agent that only forwards to the same Send, so both
 * paths reach HandleLogEntry. Stop and Name refer to the asynchronous agent.
 */
using System.IO;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Serilog;
using Serilog.Events;

namespace BrariTix.Infrastructure.Adapters
{
    internal sealed class Logger : IAgent<LogMessage>, ISyncAgent<LogMessage>
    {
        private readonly IAgent<LogMessage> _self;
        private readonly ISyncAgent<LogMessage> _syncAgent;
        private readonly ILogger _logger;

        public Logger()
        {
            // The file under LogsPath rolls daily and also on reaching 100,000,000 bytes, keeping
            // 21 files. FullStackTraceEnricher fills the template's {FullStackTrace}, and :l
            // writes message strings without quotes.
            _logger = new LoggerConfiguration().Enrich.With<FullStackTraceEnricher>()
                                               .WriteTo.File(Path.Combine(PathExtensions.LogsPath, "log.txt"),
                                                             LogEventLevel.Verbose,
                                                             "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:l}{NewLine}{Exception}{FullStackTrace}",
                                                             rollingInterval: RollingInterval.Day,
                                                             rollOnFileSizeLimit: true,
                                                             fileSizeLimitBytes: 100_000_000,
                                                             retainedFileCountLimit: 21)
                                               .CreateLogger();
            _self = Agent.Start<LogMessage>("Logger", HandleLogEntry);
            _syncAgent = Agent.StartSync<LogMessage>("Logger", msg => _self.Send(msg));

        }

        private Task HandleLogEntry(LogMessage msg)
        {
            // LogError entries are written at Error level with their exception, any other non-null
            // message at Information, and a null message is ignored.
            switch (msg)
            {
                case LogError errorLog:
                    _logger.Error(errorLog.Exception, errorLog.Text, errorLog.Arguments);
                    break;
                case not null:
                    _logger.Information(msg.Text, msg.Arguments);
                    break;
            }
            
            return Task.CompletedTask;
        }

        public Task Send(LogMessage message)
        {
            return _self.Send(message);
        }

        public void Post(LogMessage message)
        {
            _syncAgent.Post(message);
        }

        public StopWaiting Stop()
        {
            return _self.Stop();
        }

        public string Name => _self.Name;
    }
}
