/*
 * An internal class with only an empty constructor and no members.
 */
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Presenters;

internal class SerialPortAdapter
{
	public SerialPortAdapter()
	{
	}
}
