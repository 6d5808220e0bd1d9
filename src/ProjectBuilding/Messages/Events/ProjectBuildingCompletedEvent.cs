/*
 * The project build ended.
 */
namespace ProjectBuilding.Messages.Events;

public sealed class ProjectBuildingCompletedEvent
{
}
