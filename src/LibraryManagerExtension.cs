/*
 * The library manager extension: the namespace id of its URN.
 */
namespace BrariTix.Infrastructure;

public static class LibraryManagerExtension
{
    public static readonly UniformResourceName.Nid LibraryManagerNid = new("extension");
}
