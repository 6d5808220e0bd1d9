/*
 * The rest of the main presenter: the online-mode toolbar command that goes with
 * CanOnEnableOnlineMode (it enters online mode, or leaves it when on), and the check whether a
 * configurator extension is present.
 */
using Application;
using AgentModel.Contract;
using CommunityToolkit.Mvvm.ComponentModel;
using OnlineMode.Messages.Commands;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
    public partial class MainPresenter : ObservableObject, IAgent, ISyncAgent
    {
        internal bool CanOnAddDeviceFromConfigurator(object? a)
        {
            return _extensionPlugins.Any(item => item.NamespaceIdentifier == ConfiguratorExtension.ConfiguratorV2Nid);
        }

        public Task OnEnableOnlineMode()
        {
            if (IsOnlineModeEnabled == true)
            {
                return DisableOnlineMode();
            }

            return _messageBus.Send(new EnableOnlineModeCommand());
        }
    }
}
