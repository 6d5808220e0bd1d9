/*
 * An immutable message with a connection status, a device IP address string and a flag for whether
 * the application is running.
 */
using System.Collections.Immutable;
using FunctionalProgramming;
using Application;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal sealed class UpdateDeviceViewModel
{
	public string DeviceIpAddress { get; }
	public ConnectionStatus ConnectionStatus { get; }

	public bool IsApplicationOnDeviceRunning { get; }
	/// <summary>
	/// The running flag defaults to false. The address string is stored as given, without parsing
	/// or validation.
	/// </summary>
	public UpdateDeviceViewModel(ConnectionStatus connectionStatus, string deviceIpAddress, bool isApplicationOnDeviceRunning = false)
	{
		ConnectionStatus = connectionStatus;
		DeviceIpAddress = deviceIpAddress;
		IsApplicationOnDeviceRunning = isApplicationOnDeviceRunning;
	}
}
