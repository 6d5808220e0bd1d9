/*
 * Receives exceptions on its own agent, logs each as a LogError with empty text, then asks
 * IShowMessage to show an error, passing the agent itself; Send, Stop and Name go to that agent.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;

namespace BrariTix.Infrastructure.Adapters
{
    internal class ErrorHandler : IAgent<Exception>
    {
        private readonly IShowMessage _showMessage;
        private readonly IAgent<LogMessage> _logger;
        private readonly IAgent<Exception> _self;

        public ErrorHandler(IShowMessage showMessage, IAgent<LogMessage> logger)
        {
            _showMessage = showMessage;
            _logger = logger;
            // FromCurrentSynchronizationContext needs a synchronization context on the
            // constructing thread, or it throws; Handle then runs on that context.
            _self = Agent.Start<Exception>("ErrorHandler",
                                           Handle,
                                           taskScheduler: TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task Handle(Exception error)
        {
            await _logger.Send(new LogError(error, string.Empty));
            await _showMessage.ShowError(_self);
        }

        public Task Send(Exception message)
        {
            return _self.Send(message);
        }

        public StopWaiting Stop()
        {
            return _self.Stop();
        }

        public string Name => _self.Name;
    }
}
