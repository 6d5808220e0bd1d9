/*
 * Checks a proposed name for a project tree item against naming rules and against its siblings'
 * names, returning a ValidationResult with a formatted resource message. Validation applies strict
 * identifier rules: only Latin letters, digits and single underscores, starting with a letter, and
 * not equal to any reserved name, keyword or data type name. ConfiguratorDeviceValidation is
 * looser, rejecting only listed invalid characters, control characters, leading or trailing dots
 * or spaces, and reserved names. Both report a rule failure before a duplicate, and duplicates are
 * found ignoring case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BrariTix.Infrastructure.Properties;

namespace BrariTix.Infrastructure.Adapters.Validators;

public sealed class ProjectTreeItemNameValidator
{
    public ValidationResult Validation(string newName, IEnumerable<string> otherNames)
    {
        if (!CompliesWithNamingRules(newName))
        {
            return new ValidationResult(string.Format(Resources.InvalidComponentName, newName));
        }

        // Example: "pump" counts as a duplicate when otherNames holds "Pump".
        return ComponentNameExists(newName, otherNames, StringComparison.OrdinalIgnoreCase)
            ? new ValidationResult(string.Format(Resources.ComponentNamedAlreadyExistsError, newName))
            : ValidationResult.Success;
    }

    public ValidationResult ConfiguratorDeviceValidation(string newName, IEnumerable<string> otherNames)
    {
        if (!CompliesWithConfiguratorDeviceNamingRules(newName))
        {
            return new ValidationResult(string.Format(Resources.InvalidComponentName, newName));
        }

        return ComponentNameExists(newName, otherNames, StringComparison.OrdinalIgnoreCase)
            ? new ValidationResult(string.Format(Resources.ComponentNamedAlreadyExistsError, newName))
            : ValidationResult.Success;
    }

    /// <summary>
    /// The empty check comes first and &amp;&amp; short-circuits, so CorrectNameFormat can read
    /// name[0] without going out of range.
    /// </summary>
    private static bool CompliesWithNamingRules(string name) =>
        !string.IsNullOrEmpty(name)
        && name.Length <= 255
        && CompliesWithConstraints(name)
        && CorrectNameFormat(name);

    private static bool CompliesWithConfiguratorDeviceNamingRules(string name) =>
        !string.IsNullOrEmpty(name)
        && name.Length <= 255
        && HasValidEdges(name)
        && DoNotContainInvalidChar(name)
        && CompliesWithReservedNames(name);

    private static bool ComponentNameExists(string newName, IEnumerable<string> otherNames, StringComparison comparisonType) =>
        otherNames.Any(item => item.Equals(newName, comparisonType));

    private static bool CorrectNameFormat(string name)
    {
        // Example: "Motor_1" passes, "1Motor" fails here, "_Motor" fails just below, and
        // "Motor__1" or "Motör" fail in the loop.
        if (FirstCharIsDigit(name))
        {
            return false;
        }

        if (FirstCharIsUnderscore(name))
        {
            return false;
        }

        for (var i = 0; i < name.Length; i++)
        {
            var c = name[i];
            // Rejects any character other than an ASCII letter, digit or underscore, and an
            // underscore followed by another; the bound on i keeps name[i + 1] in range, so a
            // single trailing underscore is allowed.
            if ((!IsLatin(c) && !char.IsDigit(c) && c != '_') || (i < name.Length - 1 && c == '_' && name[i + 1] == '_'))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rejects both the listed characters and any control character.
    /// </summary>
    private static bool DoNotContainInvalidChar(string name) =>
        !NamingConstraints.InvalidCharsForConfiguratorDeviceName.Any(name.Contains)
        && name.All(c => !char.IsControl(c));

    /// <summary>
    /// Gathers the constraint word lists and requires that none of them holds the name, compared
    /// ignoring case.
    /// </summary>
    private static bool CompliesWithConstraints(string name) => new List<IEnumerable<string>>
    {
        NamingConstraints.ReservedNames,
        NamingConstraints.ReservedKeyWords,
        NamingConstraints.DefiningScopeVariablesWords,
        NamingConstraints.Qualifiers,
        NamingConstraints.IntegerDataTypes,
        NamingConstraints.RealDataTypes,
        NamingConstraints.TimeDataTypes,
        NamingConstraints.BooleanDataType,
        NamingConstraints.DateTimeDataTypes,
        NamingConstraints.StringDataTypes,
        NamingConstraints.CharDataTypes,
        NamingConstraints.GenericDataTypes,
        NamingConstraints.ArrayDataType
    }.All(collection => !collection.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)));

    private static bool CompliesWithReservedNames(string name) =>
        !NamingConstraints.ReservedNames.Any(n => name.Equals(n, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Example: "Device.1" passes, while ".Device", "Device." and " Device" fail.
    /// </summary>
    private static bool HasValidEdges(string name) =>
        !name.StartsWith('.') && !name.EndsWith('.') && !name.StartsWith(' ') && !name.EndsWith(' ');
    private static bool FirstCharIsDigit(string name) => char.IsDigit(name[0]);
    private static bool FirstCharIsUnderscore(string name) => name[0] == '_';
    private static bool IsLatin(char c) => c is (>= 'a' and <= 'z') or (>= 'A' and <= 'Z');
}
