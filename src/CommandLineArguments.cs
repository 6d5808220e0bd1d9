/*
 * Reads the startup switches once, when the object is built, and sets a flag when the "lspLog"
 * switch is present, in any letter case, while keeping the raw array.
 */
using System;
using System.Linq;

namespace BrariTix.Infrastructure
{
    internal class CommandLineArguments
    {
        public bool IsWithLspLog { get; }
        public string[] Arguments { get; }
        public CommandLineArguments(string[] args)
        {
            // Any run of leading '/' or '-' is removed, so "--lspLog" and "/LSPLOG" both match; a
            // null args gives an empty list.
            var inputs = args?.Select(item => item.TrimStart('/', '-')).ToArray() ?? Array.Empty<string>();
            IsWithLspLog = inputs.Any(item => string.Equals(item, "lspLog", StringComparison.InvariantCultureIgnoreCase));
            Arguments = args!;
        }
    }
}
