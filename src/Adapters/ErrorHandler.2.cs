/*
 * Turns each exception sent to it into a log entry followed by an error message box, handling them
 * one at a time on an inner agent. Send, Stop and Name forward to that agent.
 */
using System;
using System.Threading.Tasks;
using AgentModel.Contract;
using BrariTix.Infrastructure.Adapters.Presenters;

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
            // FromCurrentSynchronizationContext throws when the constructing thread has no
            // synchronization context. The handler then runs on that context.
            _self = AgentModel.Agent.Start<Exception>("ErrorHandler",  Handle, null, null, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task Handle(Exception msg)
        {
            await _logger.Send(new LogError(msg));
            await _showMessage.Show(msg.Message, MessageBoxPresenter.OkButtons, MsBox.Avalonia.Enums.Icon.Error);
        }

        public Task Send(Exception message) => _self.Send(message);
        public StopWaiting Stop() => _self.Stop();
        public string Name => _self.Name;
    }
}
