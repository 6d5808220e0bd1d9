/*
 * Carries no data; the message type itself is the whole signal.
 */
namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class OpenDeviceConnectionSettings
{
}
