/*
 * The code generator is ready for the project.
 */
namespace ProjectTree.Messages.Events;

public sealed class CodeGenerationInitializedEvent
{
}
