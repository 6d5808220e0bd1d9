/*
 * An immutable message carrying an array of DeviceTargetViewModel instances, set once by an
 * internal constructor.
 */
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Messages.Targets;

internal sealed class UpdateTargetViewModels
{
	internal UpdateTargetViewModels(ImmutableArray<DeviceTargetViewModel> devices)
	{
		Devices = devices;
	}
	
	internal ImmutableArray<DeviceTargetViewModel> Devices { get; }
}
