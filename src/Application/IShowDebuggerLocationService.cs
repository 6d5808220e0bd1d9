/*
 * Brings the editor to the place where the debugger stopped.
 */
namespace Application;

public interface IShowDebuggerLocationService
{
    Task Show();
}
