/*
 * Whether the extensions bridge saved the component.
 */
namespace ExtensionsBridge.Messages.CommandResults;

public sealed class SaveComponentResult
{
    public SaveComponentResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
