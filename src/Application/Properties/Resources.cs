/*
 * Texts of the application layer: the device-not-defined text and the group names of the program's components.
 */
namespace Application.Properties;

public static class Resources
{
    public static string DeviceIdentification_DeviceNotDefined => "Device not defined";
    public static string ApplicationComponentGroupName_AltaIDE => "IDE";
    public static string ApplicationComponentGroupName_Plugins => "Plug-ins";
    public static string ApplicationComponentGroupName_Extensions => "Extensions";
    public static string ApplicationComponentGroupName_BuildComponents => "Build components";
}
