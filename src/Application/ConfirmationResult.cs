/*
 * The answer of a confirmation dialog: confirmed or not, and whether to ask again.
 */
namespace Application;

public sealed record ConfirmationResult(bool IsConfirmed, bool IsNotNeedConfirmation);
