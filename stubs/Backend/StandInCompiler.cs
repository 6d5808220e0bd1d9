/*
 * Stand-in for the compiler: compiles the project stand-in's model (programs, tasks and the links
 * from tasks to programs), reporting a line for each program and task as it goes and a warning or
 * error for what does not fit (a program linked to no task, a task with no program, a link to a
 * program or task the project lacks). Each unit takes a short while, so a build can be stopped; the
 * token is checked before each. The result is the image the device stand-in runs: the valid links
 * with the breakpoint, force and prepare entries of the project, or null when the build failed.
 */
namespace BrariTix.Infrastructure.Stubs.Backend;

internal static class StandInCompiler
{
    private static readonly TimeSpan UnitTime = TimeSpan.FromMilliseconds(300);

    public static async Task<string[]?> Compile(StandInProject project, Func<string, Task> report, CancellationToken token)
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
            await Unit(token);
            await report($"Program {program}: compiled.");
        }
        foreach (var task in tasks)
        {
            await Unit(token);
            var runs = links.Where(link => link.Task == task && programs.Contains(link.Program)).Select(link => link.Program).ToList();
            await report(runs.Count > 0 ? $"Task {task}: runs {string.Join(", ", runs)}." : $"Warning: task {task} runs no program.");
            warnings += runs.Count > 0 ? 0 : 1;
        }
        foreach (var link in links.Where(link => !tasks.Contains(link.Task) || !programs.Contains(link.Program)))
        {
            await report(tasks.Contains(link.Task)
                ? $"Error: task {link.Task} links program {link.Program}, which is not in the project."
                : $"Error: the link {link.Task}>{link.Program} names no task of the project.");
            errors++;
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

    private static async Task Unit(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        await Task.Delay(UnitTime, token);
    }
}
