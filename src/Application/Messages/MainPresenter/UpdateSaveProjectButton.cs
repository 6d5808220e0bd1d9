/*
 * Enables or disables the save button.
 */
namespace Application.Messages.MainPresenter;

public sealed class UpdateSaveProjectButton
{
    public UpdateSaveProjectButton(bool enabled)
    {
        Enabled = enabled;
    }

    public bool Enabled { get; }
}
