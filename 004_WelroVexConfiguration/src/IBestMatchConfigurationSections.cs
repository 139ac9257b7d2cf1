/*
 * Exposes the two raw configuration sections so BestMatchServiceSettings can receive them
 * injected.
 */
using System.Configuration;

namespace WelroVex.Configuration
{
    public interface IBestMatchConfigurationSections
    {
        ConfigurationSection ServiceSettingConfig { get; }
        ConfigurationSection UrlsConfig { get; }
    }
}
