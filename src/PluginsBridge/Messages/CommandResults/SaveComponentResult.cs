/*
 * Whether the plug-ins bridge saved the component.
 */
namespace PluginsBridge.Messages.CommandResults;

public sealed class SaveComponentResult
{
    public SaveComponentResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
