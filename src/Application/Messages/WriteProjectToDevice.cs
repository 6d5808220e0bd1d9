/*
 * Asks the back end to build the project and write it to the device.
 */
namespace Application.Messages;

public sealed class WriteProjectToDevice
{
}
