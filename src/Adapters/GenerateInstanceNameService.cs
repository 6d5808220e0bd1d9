/*
 * Picks the lowest free positive number for a name of the form displayName_N among existing names,
 * and returns None only when every number from 1 to 999998 is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters
{
    internal sealed class GenerateInstanceNameService
    {
        internal Option<string> GenerateInstanceNameBy(string displayName, IEnumerable<string> existNames)
        {
            return Some(existNames)
                             .Map(names =>
                                  {
                                      // Matching ignores case and accepts an empty suffix; "Pump_"
                                      // parses to 0, which never blocks a candidate because the
                                      // search starts at 1.
                                      return names.SelectMany(n => Regex.Matches(n, $@"^{displayName}_(\d*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase))
                                                  .Select(item =>
                                                  {
                                                      return int.TryParse(item.Groups[1].Value, out int n) ? n : 0;
                                                  })
                                                  .OrderBy(item => item)
                                                  .ToArray();
                                  })
                             .Bind<string>(indexes =>
                             {
                                 // Example: displayName "Pump" with "Pump_1" and "pump_3" gives
                                 // indexes [1, 3], so the loop returns "Pump_2".
                                 for (int i = 1; i < 999999; i++)
                                 {
                                     if (!indexes.Contains(i))
                                     {
                                         return $"{displayName}_{i}";
                                     }
                                 }

                                 return None;
                             });
        }
    }
}
