/*
 * Configuration section holding two named settings collections, tracking and auth0, each a
 * BestMatchServiceSettingsElementCollection of name/value entries. BestMatchServiceSettings reads
 * its application key from tracking and its client ID and audience from auth0.
 */
using System.Configuration;

namespace WelroVex.Configuration
{
    /// <summary>
    /// BestMatchServiceSettingsSection
    /// </summary>
    public class BestMatchServiceSettingsSection : ConfigurationSection
    {
        [ConfigurationProperty("tracking")]
        public BestMatchServiceSettingsElementCollection Tracking
        {
            get
            {
                return (BestMatchServiceSettingsElementCollection)this["tracking"];
            }
        }

        [ConfigurationProperty("auth0")]
        public BestMatchServiceSettingsElementCollection Auth0
        {
            get
            {
                return (BestMatchServiceSettingsElementCollection)this["auth0"];
            }
        }
    }
}
