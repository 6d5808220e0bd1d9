/*
 * Drops the unsaved changes of a component and then calls back.
 */
using UniformResourceName;

namespace Application;

public interface IRollbackComponentChangesService
{
    Task RollbackComponentChanges(Guid componentUId, Urn documentUrn, Func<Task> onRolledBack);
}
