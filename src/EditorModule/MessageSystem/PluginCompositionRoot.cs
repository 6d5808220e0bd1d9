/*
 * An editor plug-in: gives the factories of its editor tabs.
 */
namespace EditorModule.MessageSystem;

public abstract class PluginCompositionRoot
{
    public abstract IEnumerable<IDocumentFactoryV2> GetDocumentFactoryV2();
}
