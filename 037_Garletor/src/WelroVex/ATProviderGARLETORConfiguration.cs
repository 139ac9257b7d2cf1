/*
 * Holds the service endpoints and the application key that the provider uses for requests and
 * Tracking headers. ReadXML returns the XML file's contents when the file exists and a default
 * instance otherwise.
 */
using System;
using System.Xml.Serialization;
using Pass.AddIn.Core;
using System.IO;

namespace WelroVex {
    #region Configuration Class (ATProviderGARLETORConfiguration)
    /// <summary>
    /// Service endpoints and application key, read from ATProviderGARLETORConfiguration.xml beside the
    /// assembly. The field initializers are the defaults.
    /// </summary>
    [Serializable]
    public class ATProviderGARLETORConfiguration
    {
        public string TranslateUri = "https://lc-api.garletor.com/translate";
        public string AvailableLanguagesUri = "https://lc-api.garletor.com/languages";

        public string LoginUri = "https://lc-api.garletor.com/gw-identity-web/login";
        public string SubscriptionUri = "https://lc-api.garletor.com/gw-account-web/subscriptions";
        public string UniqueTokenUri = "https://lc-api.garletor.com/gw-identity-web/unique-auth-token";
        public string VerticalsUri = "https://lc-api.garletor.com/gw-account-web/languages?extra=VERTICALS&quality=Q2";
        public string LanguagesUri = "https://lc-api.garletor.com/gw-account-web/languages?&quality=Q1";
        public string TermbasesUri = "https://lc-api.garletor.com/gw-terminology-web/termbases";
        public string LanguageCloudUrl = "https://languagecloud.garletor.com/translation-toolkit";
        /// <summary>
        /// Sent in the Tracking header of every request the provider makes.
        /// </summary>
        public string ApplicationKey = "YOUR_APPLICATION_KEY";

        public ATProviderGARLETORConfiguration()
        {
        }

        /// <summary>
        /// Because XmlSerializer builds the object through the parameterless constructor, any
        /// element missing from the file keeps its default value. A malformed file throws out of
        /// this method into the provider's constructor.
        /// </summary>
        public static ATProviderGARLETORConfiguration ReadXML(string path)
        {
            ATProviderGARLETORConfiguration URLConfig;
            if (File.Exists(path))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ATProviderGARLETORConfiguration));
                using (TextReader reader = new StreamReader(path))
                {
                    URLConfig = (ATProviderGARLETORConfiguration)serializer.Deserialize(reader);
                }
            }
            else
            {
                URLConfig = new ATProviderGARLETORConfiguration();
            }

            return URLConfig;
        }
    }
    #endregion
}
