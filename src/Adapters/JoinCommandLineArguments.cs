/*
 * Joins arguments into one command-line string separated by single spaces, quoting any argument
 * that contains a space or a double quote; a null array gives an empty string.
 */
using System;
using System.Text;
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters
{
    internal partial class JoinCommandLineArguments : IJoinCommandLineArguments
    {
        public string Join(string[] args)
        {
            return args.AsOption()
                       .Match(arguments =>
                              {
                                  // The space after the last argument is trimmed at the end; for
                                  // example ["a", "b c"] yields a "b c".
                                  return Some(new StringBuilder())
                                         .Tap(sb =>
                                         {
                                             arguments.ForEach(arg =>
                                                               {
                                                                   // Where keeps the value only when the argument needs
                                                                   // quoting. IfNone appends the other arguments as
                                                                   // they are, and MatchAll then adds a space after
                                                                   // every argument.
                                                                   Some(Unit.Default)
                                                                      .Where(_ => arg.Contains(' ') || arg.Contains('"'))
                                                                      .IfNone(() => sb.Append(arg))
                                                                      .Tap(_ =>
                                                                      {
                                                                          // Each inner " becomes \" before wrapping, so x"y is
                                                                          // written as "x\"y".
                                                                          string escapedArg = arg.Replace("\"", "\\\"");
                                                                          sb.Append('"').Append(escapedArg).Append('"');
                                                                       })
                                                                      .MatchAll(() => sb.Append(' '));
                                                               });
                                             
                                         })
                                         .Map(sb => sb.ToString().TrimEnd())
                                         .Unwrap();
                              },
                              () => string.Empty);
        }
    }
}
