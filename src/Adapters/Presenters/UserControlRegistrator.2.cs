/*
 * Holds at most one show callback. Register throws InvalidOperationException while a callback is
 * set, and the disposable it returns clears the slot. Show does nothing while no callback is
 * registered.
 */
using System;
using AgentModel;
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class UserControlRegistrator<TInput>
{
	public IDisposable Register(Action<TInput> showAction)
	{
		if (_action is not null)
		{
			throw new InvalidOperationException();
		}

		_action = showAction;

		return Disposable.Create(() => _action = null);
	}
	
	public void Show(TInput notification)
	{
		_action?.Invoke(notification);
	}
	
	#region Fields

	private Action<TInput>? _action;

	#endregion
}
