/*
 * Message reporting an error on a program linked to a task, with the program's order, name and an
 * image. The constructor checks each identifying value and throws ArgumentException on the first
 * one that fails. The error message and title are wrapped together into a ProjectTreeNodeError.
 */
using System;
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProgramLinkError
{
    public Guid TaskComponentUId { get; }
    public int ProgramOrder { get; }
    public ProjectTreeNodeError Error { get; }
    public string ProgramName { get; }
    public ImmutableArray<byte> Image { get; }

    public UpdateProgramLinkError(
        Guid taskComponentUId,
        int programOrder,
        string errorMessage,
        string errorTitle,
        string programName,
        ImmutableArray<byte> image
        )
    {
        if (taskComponentUId == Guid.Empty)
        {
            throw new ArgumentException(null, nameof(taskComponentUId));
        }
        // Order 0 passes this check; only values below zero are rejected.
        if (int.IsNegative(programOrder))
        {
            throw new ArgumentException(null, nameof(programOrder));
        }
        if (string.IsNullOrWhiteSpace(programName))
        {
            throw new ArgumentException(null, nameof(programName));
        }
        // An image with no bytes is rejected, so every accepted message carries at least one byte.
        if (image.IsEmpty)
        {
            throw new ArgumentException(null, nameof(image));
        }

        TaskComponentUId = taskComponentUId;
        // Message and title are not validated and pass straight into the error object.
        Error = new ProjectTreeNodeError(errorMessage, errorTitle);
        ProgramName = programName;
        ProgramOrder = programOrder;
        Image = image;
    }
}
