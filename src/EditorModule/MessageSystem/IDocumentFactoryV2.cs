/*
 * Creates the editor tabs of one document kind.
 */
using Dock.Model.Core;
using UniformResourceName;

namespace EditorModule.MessageSystem;

public interface IDocumentFactoryV2
{
    Urn DocumentUrn { get; }

    Task<IDockable?> CreateDocument(Guid componentUId);
}
