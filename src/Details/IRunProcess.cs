/* The runner of other programs that RunProcess implements. */
namespace BrariTix.Infrastructure.Details;

internal interface IRunProcess
{
}
