/*
 * Stand-in for the compiler: compiles the project stand-in's model (programs, tasks and the links
 * from tasks to programs), reporting a line for each program and task as it goes and a warning or
 * error for what does not fit (a program whose text is no PROGRAM <name> ... END_PROGRAM that parses
 * as Structured Text, a program linked to no task, a task with no program, a link to a program or
 * task the project lacks). It tells the tree which programs have errors, marks each link to a program the project
 * lacks with the error, and a link it marked before as valid once its program is back (the links it marked are kept in
 * the set it is handed). Each unit takes a short while, so a build can be stopped; the
 * token is checked before each. The result is the image the device stand-in runs: the valid links
 * with the breakpoint, force and prepare entries of the project, or null when the build failed.
 */
using System.Collections.Immutable;
using System.Text;
using System.Text.RegularExpressions;
using BrariTix.Messages.Commands;
using ProjectTree.Messages.Events;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal static class StandInCompiler
{
    private static readonly TimeSpan UnitTime = TimeSpan.FromMilliseconds(300);

    public static async Task<string[]?> Compile(StandInProject project, Func<string, Task> report, Func<object, Task> publish,
                                                ISet<(string Task, string Program)> flaggedLinks, CancellationToken token)
    {
        var programs = project.Values("program");
        var tasks = project.Values("task");
        var links = project.Values("link").Select(link => link.Split('>', 2)).Where(parts => parts.Length == 2)
                           .Select(parts => (Task: parts[0].Trim(), Program: parts[1].Trim())).ToList();
        var errors = 0;
        var warnings = 0;
        await report($"Compiling {project.Name}: {programs.Count} program(s), {tasks.Count} task(s).");
        foreach (var program in programs)
        {
            await WaitUnitTime(token);
            var fault = TextCheck.Fault(program, string.Join('\n', project.Values(StandInProject.TextKey("program", program))));
            await report(fault is null ? $"Program {program}: compiled." : $"Error: program {program}, {fault}");
            errors += fault is null ? 0 : 1;
            await publish(new UpdateProjectComponentErrorCommand(project.Id("program", program), fault is not null));
        }
        foreach (var task in tasks)
        {
            await WaitUnitTime(token);
            var runs = links.Where(link => link.Task == task && programs.Contains(link.Program)).Select(link => link.Program).ToList();
            await report(runs.Count > 0 ? $"Task {task}: runs {string.Join(", ", runs)}." : $"Warning: task {task} runs no program.");
            warnings += runs.Count > 0 ? 0 : 1;
        }
        foreach (var link in links.Where(link => !tasks.Contains(link.Task) || !programs.Contains(link.Program)))
        {
            var error = tasks.Contains(link.Task)
                ? $"task {link.Task} links program {link.Program}, which is not in the project."
                : $"the link {link.Task}>{link.Program} names no task of the project.";
            await report("Error: " + error);
            errors++;
            if (!tasks.Contains(link.Task)) continue;
            flaggedLinks.Add(link);
            await publish(new UpdateProgramLinkErrorCommand(project.Id("task", link.Task), project.Links(link.Task).IndexOf(link.Program), error, "Error", link.Program, LinkImage));
        }
        foreach (var link in flaggedLinks.Where(link => !links.Contains(link) || tasks.Contains(link.Task) && programs.Contains(link.Program)).ToList())
        {
            flaggedLinks.Remove(link);
            if (links.Contains(link))
                await publish(new ProgramLinkBecomeValidEvent(project.Id("task", link.Task), project.Links(link.Task).IndexOf(link.Program), link.Program, LinkImage));
        }
        foreach (var program in programs.Where(program => !links.Any(link => link.Program == program && tasks.Contains(link.Task))))
        {
            await report($"Warning: program {program} is linked to no task; it will not run.");
            warnings++;
        }
        await report(errors > 0
            ? $"Build failed: {errors} error(s), {warnings} warning(s)."
            : $"Build succeeded: {programs.Count} program(s) in {tasks.Count} task(s), {warnings} warning(s).");
        return errors > 0
            ? null
            : links.Where(link => tasks.Contains(link.Task) && programs.Contains(link.Program)).Select(link => $"link={link.Task}>{link.Program}")
                   .Concat(new[] { "breakpoint", "force", "prepare" }.SelectMany(key => project.Values(key).Select(value => key + "=" + value)))
                   .ToArray();
    }

    /// <summary>The picture of a program link in the tree.</summary>
    private static ImmutableArray<byte> LinkImage => [.. Encoding.UTF8.GetBytes(Properties.Resources.ProgramLinkImage)];

    private static async Task WaitUnitTime(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        await Task.Delay(UnitTime, token);
    }

    /// <summary>
    /// Parses a program's text: PROGRAM name, VAR blocks of declarations, then statements (assignments,
    /// calls, IF, CASE, FOR, WHILE, REPEAT, EXIT, RETURN) up to END_PROGRAM. Comments are skipped.
    /// </summary>
    private sealed class TextCheck
    {
        private static readonly Regex Token = new(@"\s+|\(\*[\s\S]*?\*\)|//[^\n]*|'(?:\$.|[^'$\n])*'|""(?:\$.|[^""$\n])*""|\w+#[\w.:]+|\d[\d_]*(?:\.\d[\d_]*)?(?:[eE][+-]?\d+)?|[A-Za-z_]\w*|:=|=>|<=|>=|<>|\*\*|\.\.|.");
        private static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
        {
            "PROGRAM", "END_PROGRAM", "VAR", "VAR_INPUT", "VAR_OUTPUT", "VAR_IN_OUT", "VAR_GLOBAL", "VAR_TEMP", "VAR_EXTERNAL", "END_VAR",
            "CONSTANT", "RETAIN", "IF", "THEN", "ELSIF", "ELSE", "END_IF", "CASE", "OF", "END_CASE", "FOR", "TO", "BY", "DO", "END_FOR",
            "WHILE", "END_WHILE", "REPEAT", "UNTIL", "END_REPEAT", "EXIT", "RETURN", "AND", "OR", "XOR", "NOT", "MOD", "ARRAY"
        };
        private static readonly HashSet<string> Operators = new(StringComparer.OrdinalIgnoreCase) { "OR", "XOR", "AND", "&", "=", "<>", "<", ">", "<=", ">=", "+", "-", "*", "/", "MOD", "**" };
        private readonly List<(string Text, int Line)> _tokens = [];
        private int _at;

        /// <summary>The first fault of the text, as "line N: ... expected ...", or null when it parses.</summary>
        public static string? Fault(string name, string text)
        {
            var check = new TextCheck();
            var line = 1;
            foreach (Match match in Token.Matches(text))
            {
                if (!char.IsWhiteSpace(match.Value[0]) && !match.Value.StartsWith("(*") && !match.Value.StartsWith("//")) check._tokens.Add((match.Value, line));
                line += match.Value.Count(c => c == '\n');
            }
            try
            {
                check.Program(name);
                return null;
            }
            catch (FormatException fault)
            {
                return fault.Message;
            }
        }

        private void Program(string name)
        {
            Expect("PROGRAM");
            Expect(name);
            while (Reserved.Contains(Peek()) && Peek().StartsWith("VAR", StringComparison.OrdinalIgnoreCase)) Variables();
            Statements(() => Is("END_PROGRAM"));
            Expect("END_PROGRAM");
            if (_at < _tokens.Count) Fail("the end of the text");
        }

        private void Variables()
        {
            _at++;
            _ = Accept("CONSTANT") || Accept("RETAIN");
            while (!Accept("END_VAR"))
            {
                do Name(); while (Accept(","));
                Expect(":");
                Type();
                if (Accept(":=")) Initial();
                Expect(";");
            }
        }

        private void Initial()
        {
            if (!Accept("["))
            {
                Expression();
                return;
            }
            do Expression(); while (Accept(","));
            Expect("]");
        }

        private void Type()
        {
            if (Accept("ARRAY"))
            {
                Expect("[");
                do { Expression(); Expect(".."); Expression(); } while (Accept(","));
                Expect("]");
                Expect("OF");
                Type();
                return;
            }
            Name();
            foreach (var (open, close) in new[] { ("[", "]"), ("(", ")") })
            {
                if (!Accept(open)) continue;
                Expression();
                if (Accept("..")) Expression();
                Expect(close);
            }
        }

        private void Statements(Func<bool> end)
        {
            while (!end()) Statement();
        }

        private void Statement()
        {
            if (Accept(";")) return;
            if (Accept("IF"))
            {
                do { Expression(); Expect("THEN"); Statements(() => Is("ELSIF") || Is("ELSE") || Is("END_IF")); } while (Accept("ELSIF"));
                if (Accept("ELSE")) Statements(() => Is("END_IF"));
                Expect("END_IF");
            }
            else if (Accept("CASE"))
            {
                Expression();
                Expect("OF");
                while (!Is("ELSE") && !Is("END_CASE"))
                {
                    do { Expression(); if (Accept("..")) Expression(); } while (Accept(","));
                    Expect(":");
                    Statements(() => Is("ELSE") || Is("END_CASE") || IsLiteral(Peek()) || Is("-") || IsName() && (Is(":", 1) || Is(",", 1) || Is("..", 1)));
                }
                if (Accept("ELSE")) Statements(() => Is("END_CASE"));
                Expect("END_CASE");
            }
            else if (Accept("FOR"))
            {
                Name();
                Expect(":=");
                Expression();
                Expect("TO");
                Expression();
                if (Accept("BY")) Expression();
                Expect("DO");
                Statements(() => Is("END_FOR"));
                Expect("END_FOR");
            }
            else if (Accept("WHILE"))
            {
                Expression();
                Expect("DO");
                Statements(() => Is("END_WHILE"));
                Expect("END_WHILE");
            }
            else if (Accept("REPEAT"))
            {
                Statements(() => Is("UNTIL"));
                Expect("UNTIL");
                Expression();
                Expect("END_REPEAT");
            }
            else if (Accept("EXIT") || Accept("RETURN"))
            {
                Expect(";");
            }
            else
            {
                Variable();
                if (Accept("(")) Arguments();
                else { Expect(":="); Expression(); }
                Expect(";");
            }
            Accept(";");
        }

        private void Expression()
        {
            do
            {
                while (Accept("NOT") || Accept("-") || Accept("+")) { }
                if (Accept("("))
                {
                    Expression();
                    Expect(")");
                }
                else if (IsLiteral(Peek())) _at++;
                else
                {
                    Variable();
                    if (Accept("(")) Arguments();
                }
            }
            while (Operators.Contains(Peek()) && ++_at > 0);
        }

        private void Variable()
        {
            Name();
            while (true)
            {
                if (Accept(".")) Name();
                else if (Accept("["))
                {
                    do Expression(); while (Accept(","));
                    Expect("]");
                }
                else if (!Accept("^")) return;
            }
        }

        private void Arguments()
        {
            if (Accept(")")) return;
            do
            {
                if (IsName() && (Is(":=", 1) || Is("=>", 1))) _at += 2;
                Expression();
            }
            while (Accept(","));
            Expect(")");
        }

        private string Peek(int ahead = 0) => _at + ahead < _tokens.Count ? _tokens[_at + ahead].Text : "";

        private bool Is(string text, int ahead = 0) => Peek(ahead).Equals(text, StringComparison.OrdinalIgnoreCase);

        private bool IsName() => Peek() is { Length: > 0 } text && (char.IsLetter(text[0]) || text[0] == '_') && !text.Contains('#') && !Reserved.Contains(text);

        private static bool IsLiteral(string text) => text.Length > 0 && (char.IsDigit(text[0]) || text[0] is '\'' or '"' || text.Contains('#'));

        private bool Accept(string text)
        {
            if (!Is(text)) return false;
            _at++;
            return true;
        }

        private void Expect(string text)
        {
            if (!Accept(text)) Fail(text);
        }

        private void Name()
        {
            if (!IsName()) Fail("a name");
            _at++;
        }

        private void Fail(string expected) =>
            throw new FormatException($"line {(_tokens.Count == 0 ? 1 : _tokens[Math.Min(_at, _tokens.Count - 1)].Line)}: {expected} expected "
                                      + (_at < _tokens.Count ? $"before '{Peek()}'." : "at the end."));
    }
}
