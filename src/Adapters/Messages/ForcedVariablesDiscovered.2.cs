/*
 * An empty sealed class with no members, so an instance carries nothing beyond its type.
 */
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal sealed class ForcedVariablesDiscovered
{
}
