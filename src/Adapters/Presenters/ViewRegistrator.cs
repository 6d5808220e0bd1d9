/*
 * Lets one view at a time offer an async show action that other code runs through Show. WhenOpened
 * registers that action when a window opens and disposes the registration when it closes.
 */
using Avalonia.Controls;
using AgentModel;
using System;
using System.Threading.Tasks;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
	public sealed class ViewRegistrator<TInput, TResult>
	{
		public IDisposable Register(Func<TInput, Task<TResult>> showAction)
		{
			// A second Register before the first registration is disposed throws, so only one
			// action is ever held.
			if (_action != null)
			{
				throw new InvalidOperationException();
			}
			_action = showAction;
			return Disposable.Create(() => _action = null);
		}

		/// <summary>
		/// Throws when no view has registered an action.
		/// </summary>
		public Task<TResult> Show(TInput input) =>
			_action?.Invoke(input) ?? throw new InvalidOperationException();

		private Func<TInput, Task<TResult>> _action;
	}
	
	public static class ViewRegistrationExtensions
	{
		public static void WhenOpened(this WindowBase window, Func<IDisposable> registration)
		{
			IDisposable disposable = null;
			
			window.Opened += (sender, e) =>
			{
				if (disposable != null)
				{
					throw new InvalidOperationException();
				}
				disposable = registration();
			};
			
			window.Closed += (sender, args) =>
			{
				disposable?.Dispose();
				disposable = null;
			};
		}
	}
}
