/*
 * Writing the project to the device ended.
 */
namespace ProjectBuilding.Messages.Events;

public sealed class ProjectToDeviceWritingCompletedEvent
{
}
