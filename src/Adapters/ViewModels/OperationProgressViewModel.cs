/*
 * Tracks one running operation by its identifier, with a message that can be replaced later and
 * notifies bound views on each change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace BrariTix.Infrastructure.Adapters.ViewModels
{
    public sealed class OperationProgressViewModel : ObservableObject
    {
        public Guid OperationId { get; }

        public string Message { get => _message; set => SetProperty(ref _message, value); }
        private string _message;

        public OperationProgressViewModel(Guid operationId, string message)
        {
            OperationId = operationId;
            Message = message;
        }
    }
}
