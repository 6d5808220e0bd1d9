/*
 * Every prepared value was written.
 */
namespace OnlineMode.Messages.Events;

public sealed class AllPreparedValuesWrittenEvent
{
}
