/*
 * Namespace of the saga workflows. Nothing in it is used yet; it exists so that files importing it
 * compile.
 */
namespace AgentModel.Implementations.Saga.Workflows;
