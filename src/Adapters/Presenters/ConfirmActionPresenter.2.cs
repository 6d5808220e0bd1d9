/*
 * Handles a confirm dialog. A Yes or No handler writes true or false into the view model's
 * DialogResult and then passes the view model to the close callback that the view registered on
 * CloseViewRequest. If no callback is registered, the result is stored but nothing closes.
 */
using System;
using AgentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
    public sealed class CloseViewRequest<TResult>
    {
        private Action<TResult> _closeView;

        /// <summary>
        /// Keeps only one callback, so a second Register replaces the first. Disposing the returned
        /// object clears the field, and later Execute calls then do nothing.
        /// </summary>
        internal IDisposable Register(Action<TResult> closeView)
        {
            _closeView = closeView;

            return Disposable.Create(() => _closeView = null);
        }

        internal void Execute(TResult result) => _closeView?.Invoke(result);
    }

    public sealed class ConfirmActionPresenter: ObservableObject
    {
        public ConfirmActionViewModel ViewModel { get; }
        
        public CloseViewRequest<ConfirmActionViewModel> CloseViewCommand { get; }

        public ConfirmActionPresenter(ConfirmActionViewModel viewModel)
        {
            ViewModel = viewModel;
            CloseViewCommand = new CloseViewRequest<ConfirmActionViewModel>();
        }

        public void HandleYes()
        {
            HandleClose(true);
        }
        
        public void HandleNo()
        {
            HandleClose(false);
        }

        private void HandleClose(bool result)
        {
            // DialogResult is set before Execute so that the close callback already sees the
            // user's answer.
            ViewModel.DialogResult = result;

            CloseViewCommand.Execute(ViewModel);
        }
    }
}
