/*
 * Maps one name/value pair of a settings collection; both attributes are required, so the
 * configuration system rejects an entry that omits either.
 */
using System.Configuration;

namespace WelroVex.Configuration
{
    /// <summary>
    /// BestMatchServiceSettingsElement - the section for different element for the Service configuration
    /// </summary>
    public class BestMatchServiceSettingsElement : ConfigurationElement
    {
        /// <summary>
        /// The name is the key that BestMatchServiceSettingsElementCollection uses to find and
        /// replace entries.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("value", IsRequired = true)]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
}
