/*
 * Declares the contract for joining command-line argument arrays into one string.
 */
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters
{
    internal partial class JoinCommandLineArguments : IJoinCommandLineArguments
    {
    }
    
    public interface IJoinCommandLineArguments
    {
        string Join(string[] args);
    }
}
