/*
 * Shows message boxes and the system error window.
 */
using AgentModel.Contract;
using Avalonia.Controls;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;

namespace BrariTix.Infrastructure.Adapters;

public interface IShowMessage
{
    Task<ButtonResult> ShowWarning(string content, IEnumerable<ButtonDefinition> buttons, string? header, Window owner);

    Task<ButtonResult> ShowInformation(string content, IEnumerable<ButtonDefinition> buttons, string? header, Window owner);

    Task ShowError(IAgent<Exception> errorHandler);
}
