/* Runs a program to its end and gives what it wrote to its standard output. */
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Details;

internal interface IRunProcess
{
    Task<Result<string>> RunWithStdOut(string applicationFileName, string arguments, int timeout = 5000);
}
