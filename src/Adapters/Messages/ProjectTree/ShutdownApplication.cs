/*
 * Requests shutdown, optionally with an async callback kept in an Option to run once it completes.
 */
using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class ShutdownApplication
{
  internal Option<Func<Task>> OnCompleted { get; }

  internal ShutdownApplication(Func<Task> onCompleted = null)
  {
    OnCompleted = onCompleted;
  }
}
