/*
 * What the create-project scenario needs: the project file path, the chosen target and modification, the author, the agent that hears the outcome and the coordinator header to complete.
 */
using AgentModel.Contract;
using AgentModel.Messages;

namespace Application;

public sealed class CreateProjectContext
{
    public CreateProjectContext(string projectPath, Guid targetUniqueId, string targetFileName, string modificationId,
                                string authorName, IAgent replyTo, CompletionHeader header)
    {
        ProjectPath = projectPath;
        TargetUniqueId = targetUniqueId;
        TargetFileName = targetFileName;
        ModificationId = modificationId;
        AuthorName = authorName;
        ReplyTo = replyTo;
        Header = header;
    }

    public string ProjectPath { get; }
    public Guid TargetUniqueId { get; }
    public string TargetFileName { get; }
    public string ModificationId { get; }
    public string AuthorName { get; }
    public IAgent ReplyTo { get; }
    public CompletionHeader Header { get; }
}
