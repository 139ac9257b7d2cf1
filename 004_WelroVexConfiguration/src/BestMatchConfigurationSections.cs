/*
 * Loads the two configuration sections used in this namespace and shares them through one lazily
 * created instance. The constructor opens the .config file beside the executing assembly, so the
 * sections come from this library's own config rather than the host application's.
 * UrlsConfig.Config and BestMatchServiceSettings both read from the instance
 * GetBestMatchConfigurationSections returns.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace WelroVex.Configuration
{
    public class BestMatchConfigurationSections : IBestMatchConfigurationSections
    {
        public const string SectionNameServiceSettings = "BestMatchServiceSettings";
        public const string SectionNameUrlConfigs = "BestMatchServiceUrlsConfig";


    public ConfigurationSection ServiceSettingConfig { get; }
        public ConfigurationSection UrlsConfig { get; }

        private static BestMatchConfigurationSections _instance;

        /// <summary>
        /// The first call creates the instance and opens the file; later calls return the same
        /// object.
        /// </summary>
        public static BestMatchConfigurationSections GetBestMatchConfigurationSections()
        {
            if (_instance == null)
            {
                _instance = new BestMatchConfigurationSections();
            }
            return _instance;

         }

        private BestMatchConfigurationSections()
        {
            System.Configuration.Configuration configuration;
            configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            // Kept uncast here; UrlsConfig.Config casts it to UrlsConfig.
            this.UrlsConfig = configuration.GetSection(SectionNameUrlConfigs);
            // A section declared with another type makes this cast throw InvalidCastException,
            // while an undeclared section gives null.
            this.ServiceSettingConfig = (BestMatchServiceSettingsSection)configuration.GetSection(SectionNameServiceSettings);
        }

        public static void test()
        {
           
            try
               
             {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(BestMatchServiceSettingsSection));
                using (XmlReader reader = XmlReader.Create(@"E:\Passolo-git\bin\System\WelroVex\WelroVex.dll.config"))
                    {
                    reader.ReadToDescendant(SectionNameServiceSettings);
                    // Load the XML elements into the config section;
                    BestMatchServiceSettingsSection _config = (BestMatchServiceSettingsSection)xmlSerializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
            }
        }

    }
}
