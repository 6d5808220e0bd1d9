/*
 * Rename message pairing a new name with a component UId; the constructor validates neither value.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class UpdateComponentName
{
    public string NewName { get; }
    public Guid ComponentUId { get; }

    public UpdateComponentName(string newName, Guid componentUId)
    {
        NewName = newName;
        ComponentUId = componentUId;
    }
}
