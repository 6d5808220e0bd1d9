/*
 * A single-slot registry for an asynchronous show function. The disposable returned by Register
 * empties the slot, and a second Register while occupied throws.
 */
using System;
using System.Threading.Tasks;
using AgentModel;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ViewRegistrator<TInput, TResult>
{
	public IDisposable Register(Func<TInput, Task<TResult>> showAction)
	{
		if (_action is not null)
		{
			throw new InvalidOperationException();
		}

		_action = showAction;

		return Disposable.Create(() => _action = null);
	}

	public Task<TResult> Show(TInput input)
	{
		// This is null both when nothing is registered and when the callback itself returns null.
		// Both cases throw, because callers need a Task to await.
		Task<TResult>? result = _action?.Invoke(input);
		if (result is null)
		{
			throw new InvalidOperationException();
		}
		return result;
	}

	#region Fields

	private Func<TInput, Task<TResult>>? _action;

	#endregion
}
