/*
 * Marks a program link of a task as faulty.
 */
using System.Collections.Immutable;
using MessageBus;

namespace BrariTix.Messages.Commands;

/// <summary>
/// Every value is fixed by the constructor and only exposed through getters, so the sender and
/// every receiver see the same data.
/// </summary>
public sealed class UpdateProgramLinkErrorCommand : Command
{
    public UpdateProgramLinkErrorCommand(Guid taskComponentUId, int programOrder, string errorMessage, string errorTitle,
                                         string linkName, ImmutableArray<byte> image)
    {
        TaskComponentUId = taskComponentUId;
        ProgramOrder = programOrder;
        ErrorMessage = errorMessage;
        ErrorTitle = errorTitle;
        LinkName = linkName;
        Image = image;
    }

    public Guid TaskComponentUId { get; }
    public int ProgramOrder { get; }
    public string ErrorMessage { get; }
    public string ErrorTitle { get; }
    public string LinkName { get; }
    /// <summary>
    /// ImmutableArray keeps the image bytes from being changed after the command is sent.
    /// </summary>
    public ImmutableArray<byte> Image { get; }
}
