/*
 * Several components use the same UART.
 */
using System.Collections.Immutable;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Reports all sharing components at once in one ImmutableArray, while MultipleUartUsageFixedEvent
/// names a single Guid at a time.
/// </summary>
public sealed class MultipleUartUsageDetectedEvent
{
    public MultipleUartUsageDetectedEvent(ImmutableArray<Guid> uartComponents)
    {
        UartComponents = uartComponents;
    }

    public ImmutableArray<Guid> UartComponents { get; }
}
