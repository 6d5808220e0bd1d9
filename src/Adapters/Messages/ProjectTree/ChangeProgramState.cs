/*
 * States, for one program component, whether any task links to it, as a single flag.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  internal sealed class ChangeProgramState
  {
    internal Guid ComponentUId { get; }
    internal bool HasLinksFromTasks { get; }

    public ChangeProgramState(Guid componentUId, bool hasLinksFromTasks)
    {
      ComponentUId = componentUId;
      HasLinksFromTasks = hasLinksFromTasks;
    }
  }
}
