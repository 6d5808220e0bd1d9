/*
 * Creating or opening a project was cancelled.
 */
namespace Application.Messages.MainPresenter;

public sealed class ProjectCreationCancelled
{
}
