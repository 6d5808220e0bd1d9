/*
 * Which breakpoints the device has.
 */
namespace OnlineMode.Messages;

public enum BreakpointsState
{
    NotExist,
    OnlyEnabled,
    OnlyDisabled,
    ContainsBoth
}
