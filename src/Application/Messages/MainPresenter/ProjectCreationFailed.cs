/*
 * Creating or opening a project failed.
 */
namespace Application.Messages.MainPresenter;

public sealed class ProjectCreationFailed
{
}
