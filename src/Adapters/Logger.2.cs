/*
 * Writes log messages to a daily rolling file through Serilog, behind an asynchronous agent. Post
 * goes through a synchronous agent that forwards to the same asynchronous agent, so both Send and
 * Post end in HandleLogEntry. LogError entries are written at Error level with their exception,
 * other non-null messages at Information level, and null is ignored.
 */
using System.IO;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Serilog;
using Serilog.Core;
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
            // Files roll daily and also on reaching 100,000,000 bytes; at most 21 files are kept.
            _logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(PathExtensions.LogsPath, "log.txt"),
                    fileSizeLimitBytes: 100000000,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 21)
                .CreateLogger();
            _self = Agent.Start<LogMessage>("Logger", HandleLogEntry);
            _syncAgent = Agent.StartSync<LogMessage>("Logger", msg => _self.Send(msg));
        }

        private Task HandleLogEntry(LogMessage msg)
        {
            switch (msg)
            {
                case LogError error:
                    _logger.Error(error.Exception, error.Text, error.Arguments);
                    break;
                case not null:
                    _logger.Information(msg.Text, msg.Arguments);
                    break;
            }
            return Task.CompletedTask;
        }

        public Task Send(LogMessage message) => _self.Send(message);

        public void Post(LogMessage message) => _syncAgent.Post(message);
        
        /// <summary>
        /// Only the asynchronous agent is stopped; the synchronous agent keeps forwarding to it.
        /// </summary>
        public StopWaiting Stop() => _self.Stop();

        public string Name => _self.Name;
    }
}
