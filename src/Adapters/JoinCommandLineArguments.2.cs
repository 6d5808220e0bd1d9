using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters
{
    internal class JoinCommandLineArguments : IJoinCommandLineArguments
    {
        public string Join(string[] args)
        {
            return args.AsOption().Match(arguments =>
            {
                return Prelude.Some(new System.Text.StringBuilder())
                    .Tap(sb => arguments.ForEach(arg =>
                    {
                        Prelude.Some()
                            .Where(_ => arg.Contains(' ') || arg.Contains('\"'))
                            .IfNone(() => sb.Append(arg))
                            .Tap(_ =>
                            {
                                var s = arg.Replace("\"", "\\\"");
                                sb.Append('\"').Append(s).Append('\"');
                            })
                            .MatchAll(() => sb.Append(' '));
                    }))
                    .Map(sb => sb.ToString().TrimEnd())
                    .Unwrap();
            }, () => string.Empty);
        }
    }
    
    public interface IJoinCommandLineArguments
    {
        string Join(string[] args);
    }
}
