/*
 * The agent kinds that constructor parameters ask for with [InjectAgent]; the composition root tags
 * each binding with one of them.
 */
namespace BrariTix.Infrastructure;

public enum InjectingAgentType
{
    CloseMainViewService,
    CreateProjectService,
    CustomDocumentDock,
    DocumentDock,
    MainPresenter,
    NewProjectPresenter,
    OutputPresenter,
    ProjectTreePresenter,
    ShowOpenFileDialogPresenter,
    UpdateCodeGenerationStateAggregator,
    UserScenarioCoordinator
}
