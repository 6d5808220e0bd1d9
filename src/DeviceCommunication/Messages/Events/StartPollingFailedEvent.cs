/*
 * Polling of the device could not start: the device did not answer the first poll.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class StartPollingFailedEvent
{
}
