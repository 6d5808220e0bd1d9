/*
 * Shutdown message that holds an optional asynchronous callback, stored as an Option, for the
 * receiver to use on completion.
 */
using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class ShutdownApplication(Func<Task>? onCompleted = null)
{
    internal Option<Func<Task>> OnCompleted { get; } = onCompleted;
}
