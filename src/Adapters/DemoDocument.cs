/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace BrariTix.Infrastructure.Adapters;

public class DemoDocument
{
    public DemoDocument()
    {
        
    }
}
