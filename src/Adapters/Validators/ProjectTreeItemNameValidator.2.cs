/*
 * Checks a proposed name for a project tree item and returns a ValidationResult that carries a
 * formatted resource message for the first failure found, or Success. A name first has to meet the
 * naming rules (length, characters, reserved word sets, pattern) and then must not clash, ignoring
 * case, with the names passed in.
 */
using BrariTix.Infrastructure.Properties;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrariTix.Infrastructure.Adapters.Validators
{
    public sealed class ProjectTreeItemNameValidator
    {
        public ValidationResult Validation(string newName, IEnumerable<string> otherNames)
        {
            // Naming rules run before the uniqueness check, so a name that is both malformed and
            // duplicated reports only the naming error.
            if(!CompliesWithNamingRules(newName))
                return new ValidationResult(string.Format(Resources.InvalidComponentName, newName));

            if(!ComponentNamedNotExists(newName, otherNames))
                return new ValidationResult(string.Format(Resources.ComponentNamedAlreadyExistsError, newName));

            return ValidationResult.Success;
        }


        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the null or empty and length tests guard the
        /// later checks that call methods on the name.
        /// </summary>
        private static bool CompliesWithNamingRules(string name)
            => !string.IsNullOrEmpty(name) && name.Length <= NamingConstraints.NameMaxLength
            && DoNotContainInvalidChar(name) && CompliesWithConstraints(name) && CorrectNameFormat(name);

        /// <summary>
        /// Comparison ignores case, so Motor clashes with an existing motor.
        /// </summary>
        private static bool ComponentNamedNotExists(string newName, IEnumerable<string> otherNames)
            => !otherNames.Any(item => item.Equals(newName, System.StringComparison.OrdinalIgnoreCase));

        private static bool DoNotContainInvalidChar(string name)
            => !NamingConstraints.InvalidCharsForName.Any(name.Contains);

        private static bool CorrectNameFormat(string name)
            => Regex.IsMatch(name, NamingConstraints.CorrectNameRegexPattern);

        /// <summary>
        /// Rejects the name if it equals, ignoring case, any entry in any of these word sets. The
        /// list of sets is rebuilt on every call.
        /// </summary>
        private static bool CompliesWithConstraints(string name)
            => new List<IEnumerable<string>>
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
            }
            .All(collection => !collection.Any(n => n.Equals(name, System.StringComparison.OrdinalIgnoreCase)));

    }
}
