/*
 * Whether a process (opening a project, online mode) is allowed or running; Disabled is the zero value.
 */
namespace Application;

public enum ProcessState
{
    Disabled,
    Enabled
}
