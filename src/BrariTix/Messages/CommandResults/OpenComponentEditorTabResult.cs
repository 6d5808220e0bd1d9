/*
 * Whether the editor tab of a component could be opened.
 */
namespace BrariTix.Messages.CommandResults;

public sealed class OpenComponentEditorTabResult
{
    private OpenComponentEditorTabResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }

    public static OpenComponentEditorTabResult AsSuccess() => new(false);
    public static OpenComponentEditorTabResult AsFailure() => new(true);
}
