/*
 * The configurator extension's namespace identifier.
 */
using UniformResourceName;

namespace Application;

public static class ConfiguratorExtension
{
    public static readonly Nid ConfiguratorV2Nid = new("configurator-v2");
}
