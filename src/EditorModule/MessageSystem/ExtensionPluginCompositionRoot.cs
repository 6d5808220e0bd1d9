/*
 * An editor extension: its namespace identifier and the factories of its tabs.
 */
using UniformResourceName;

namespace EditorModule.MessageSystem;

public abstract class ExtensionPluginCompositionRoot
{
    public abstract Nid NamespaceIdentifier { get; }

    public abstract IEnumerable<IDocumentFactoryV2> GetDocumentFactory();
}
