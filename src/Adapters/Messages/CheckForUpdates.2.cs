/*
 * An empty sealed class with no members, so an instance carries nothing beyond its type.
 */
namespace BrariTix.Infrastructure.Adapters.Messages;

public sealed class CheckForUpdates
{
}
