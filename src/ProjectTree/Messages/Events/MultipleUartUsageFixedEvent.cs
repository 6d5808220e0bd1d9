/*
 * A component no longer shares its UART.
 */
namespace ProjectTree.Messages.Events;

public sealed class MultipleUartUsageFixedEvent
{
    public MultipleUartUsageFixedEvent(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
