/*
 * Builds the first free instance name of the form displayName_N from the existing names.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters
{
    internal sealed class GenerateInstanceNameService
    {
        internal Option<string> GenerateInstanceNameBy(string displayName, System.Collections.Generic.IEnumerable<string> existNames)
        {
            return Prelude.Some(existNames)
                .Map(names =>
                        names.SelectMany(n => Regex.Matches(n, $"^{displayName}" + @"_(\d*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase))
                            .Select(item =>
                            {
                                // A name like "Foo_" has no digits, so parsing fails and gives 0,
                                // which never blocks a number because the search starts at 1.
                                _ = int.TryParse(item.Groups[1].Value, out var index);
                                return index;
                            })
                            .OrderBy(item => item).ToArray()
                )
                .Bind(indexes =>
                {
                    // With Foo_1 and Foo_3 taken, i=2 is the first free number, giving Foo_2. None
                    // is returned only when 1 to 999998 are all taken.
                    for (int i = 1; i < 999999; i++)
                    {
                        if (!indexes.Contains(i))
                            return (Option<string>)$"{displayName}_{i}";
                    }
                    return Prelude.None;
                });
        }
    }
}
