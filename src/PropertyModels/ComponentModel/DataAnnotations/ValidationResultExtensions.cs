/*
 * Tells whether a validation result is a failure (anything but Success).
 */
using System.ComponentModel.DataAnnotations;

namespace PropertyModels.ComponentModel.DataAnnotations;

public static class ValidationResultExtensions
{
    public static bool IsFailure(this ValidationResult? result) => result != ValidationResult.Success;
}
