/*
 * The breakpoints the device reports.
 */
using OnlineMode.Messages;

namespace OnlineMode.Messages.Events;

/// <summary>
/// Not a Command, so the bus hands it to every matching subscriber; with none, Send simply
/// completes.
/// </summary>
public sealed class BreakpointsPolledEvent
{
    public BreakpointsPolledEvent(BreakpointsState state)
    {
        State = state;
    }

    public BreakpointsState State { get; }
}
