/*
 * A project was created or opened.
 */
namespace Application.Messages.MainPresenter;

public sealed class ProjectCreationEnded
{
}
