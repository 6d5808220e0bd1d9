/*
 * Stand-in for the configurator extension plug-in: its three supporting tabs (a device found
 * online, one found by its service button, an offline one) each add a device the user names,
 * checked as the tree checks a configurator device's name. The device goes into the project
 * model's "configurator" list, so Save writes it and Open announces it again, and onto the bus as
 * ConfiguratorDeviceAddedEvent, which puts it into the tree. A device's own tab (StandInEditors) edits its tags.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Application;
using BrariTix.Infrastructure.Adapters.Validators;
using Dock.Model.Core;
using EditorModule.MessageSystem;
using MessageBus;
using ProjectTree.Messages.Events;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class StandInConfigurator(StandInProject project, IMessageBus bus) : ExtensionPluginCompositionRoot
{
    public static readonly Urn DeviceUrn = new(ConfiguratorExtension.ConfiguratorV2Nid, "device_editor.extension");
    public const string DisplayName = "Configurator device";

    private static readonly (string Nss, string Title)[] AddingTabs =
    [
        ("online_device_adding_editor.extension", "Add device from configurator"),
        ("service_button_device_adding_editor.extension", "Add device by service button"),
        ("offline_device_adding_editor.extension", "Add offline device")
    ];

    public override Nid NamespaceIdentifier => ConfiguratorExtension.ConfiguratorV2Nid;

    public override IEnumerable<IDocumentFactoryV2> GetDocumentFactory() =>
        AddingTabs.Select(tab => new Factory(new(NamespaceIdentifier, tab.Nss), (_, urn) => new AddingTab(tab.Title, this) { DocumentUrn = urn }));

    /// <summary>Adds the named device; the reason it was refused, or null.</summary>
    public string? Add(string name)
    {
        var check = new ProjectTreeItemNameValidator().ConfiguratorDeviceValidation(name, project.Values("configurator"));
        if (check != System.ComponentModel.DataAnnotations.ValidationResult.Success) return check?.ErrorMessage;
        var id = Guid.NewGuid();
        project.Add(id, "configurator", name, Guid.Empty);
        _ = bus.Send(new ConfiguratorDeviceAddedEvent(id, name, DisplayName, DeviceUrn));
        return null;
    }

    private sealed class Factory(Urn urn, Func<Guid, Urn, TabDocument> create) : IDocumentFactoryV2
    {
        public Urn DocumentUrn => urn;

        public Task<IDockable?> CreateDocument(Guid componentUId) => Task.FromResult<IDockable?>(create(componentUId, urn));
    }

    /// <summary>A supporting tab: the device's name and an Add button.</summary>
    private sealed class AddingTab : TabDocument
    {
        private readonly StandInConfigurator _configurator;
        private string _deviceName = string.Empty, _message = string.Empty;

        public AddingTab(string title, StandInConfigurator configurator) : base(Guid.Empty)
        {
            _configurator = configurator;
            Title = title;
            if (Avalonia.Application.Current is { } application && !application.DataTemplates.OfType<FuncDataTemplate<AddingTab>>().Any())
            {
                application.DataTemplates.Add(new FuncDataTemplate<AddingTab>((_, _) =>
                {
                    var add = new Button { Content = "Add" };
                    add.Click += (_, _) => (add.DataContext as AddingTab)?.Add();
                    return new StackPanel
                    {
                        Margin = new Avalonia.Thickness(12), Spacing = 8,
                        Children =
                        {
                            new TextBlock { Text = "Device name" },
                            new TextBox { [!TextBox.TextProperty] = new Binding(nameof(DeviceName)) { Mode = BindingMode.TwoWay } },
                            add,
                            new TextBlock { [!TextBlock.TextProperty] = new Binding(nameof(Message)) }
                        }
                    };
                }));
            }
        }

        public string DeviceName { get => _deviceName; set => SetProperty(ref _deviceName, value); }

        public string Message { get => _message; private set => SetProperty(ref _message, value); }

        public override bool IsModified() => false;

        private void Add()
        {
            var name = DeviceName.Trim();
            if (_configurator.Add(name) is { } refused)
            {
                Message = refused;
                return;
            }
            Message = $"'{name}' is added to the project.";
            DeviceName = string.Empty;
        }
    }
}
