/*
 * Declares an internal class that holds no state and has only an empty constructor.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Presenters;

internal class SerialPortAdapter
{
    #region Constructors

    public SerialPortAdapter()
    {
    }

    #endregion
}
