/*
 * The messages the updates agent accepts.
 */
namespace Application;

public interface IUpdatesAgentMessages
{
}
