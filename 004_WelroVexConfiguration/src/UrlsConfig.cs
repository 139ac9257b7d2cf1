/*
 * Reads the URL section of the configuration and picks the variant of a URL that suits the current
 * UI culture. UrlsConfig.Config fetches the section once from BestMatchConfigurationSections and
 * caches it; login, logout and auth0 are plain required attributes, while the other entries are
 * UrlConfig elements with a default url and optional alternate children keyed by language.
 * UrlConfig.GetUrlForCurrentUI hands itself to GetUISpecificUrl, which checks each alternate
 * against the thread's UI culture and falls back to the default url.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace WelroVex.Configuration
{
    public class UrlsConfig : ConfigurationSection
    {
        private static readonly object _lock = new object();
        private static UrlsConfig _instance = null;


        public static UrlsConfig Config
        {
            get
            {
                // The lock makes concurrent first calls agree on one cached instance.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // A section declared with another type makes this cast throw
                        // InvalidCastException; a missing section gives null and the exception
                        // below.
                        _instance = (UrlsConfig)BestMatchConfigurationSections.GetBestMatchConfigurationSections().UrlsConfig;
                        if (_instance == null)
                        {
                            throw new ApplicationException($"Application is not configured for {BestMatchConfigurationSections.SectionNameUrlConfigs}.");
                        }
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Walks all alternates without stopping, so when several match, the last match in file
        /// order wins; if that last match has an empty url, the default url is returned instead.
        /// </summary>
        public static string GetUISpecificUrl(UrlConfig urlConfig)
        {
            string translatedUrl = null;
            if (urlConfig.AlternateUrls != null)
            {
                for (int i = 0; i < urlConfig.AlternateUrls.Count; i++)
                {
                    if (IsUILanguageCompatible(urlConfig.AlternateUrls[i].Lang))
                    {
                        translatedUrl = urlConfig.AlternateUrls[i].Url;
                    }
                }
            }

            return string.IsNullOrEmpty(translatedUrl) ? urlConfig.Url : translatedUrl;
        }

        /// <summary>
        /// Matches when the UI culture name equals lang or begins with it, so lang "de" accepts
        /// "de-DE" and "de-AT", while lang "de-DE" does not accept the neutral "de".
        /// </summary>
        private static bool IsUILanguageCompatible(string lang)
        {
           CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
            if (cultureInfo.Name == lang)
            {
                return true;
            }
            if (cultureInfo.Name.StartsWith(lang))
            {
                return true;
            }
            return false;
        }

        [ConfigurationProperty("login", IsRequired = true)]
        public string LoginUrl
        {
            get { return this["login"] as string; }
        }

        [ConfigurationProperty("logout", IsRequired = true)]
        public string LogoutUrl
        {
            get { return this["logout"] as string; }
        }

        [ConfigurationProperty("auth0", IsRequired = true)]
        public string Auth0Url
        {
            get { return this["auth0"] as string; }
        }

        [ConfigurationProperty("HavingTroubleSigningIn")]
        public UrlConfig HavingTroubleSigningInUrl
        {
            get { return this["HavingTroubleSigningIn"] as UrlConfig; }
        }

        [ConfigurationProperty("translationToolkit")]
        public UrlConfig TranslationToolkit
        {
            get { return this["translationToolkit"] as UrlConfig; }
        }
    }

    public class UrlConfig : ConfigurationElement
    {
        private const string LanguageCloudAutomatedLogin = "/login?auth=replaceMe&continue=";
        private const string TokenPlaceholder = "replaceMe";
        private const string LanguageCloudAccountPage = "/summary";

        [ConfigurationProperty("url", IsRequired = true)]
        public string Url
        {
            get { return this["url"] as string; }
        }

        /// <summary>
        /// The empty property name with IsDefaultCollection lets alternate elements sit directly
        /// inside the url element, without a wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true, IsKey = false, IsRequired = false)]
        public AlternateUrls AlternateUrls
        {
            get { return this[""] as AlternateUrls; }
            set { this[""] = value; }
        }

        public string GetUrlForCurrentUI()
        {
            return UrlsConfig.GetUISpecificUrl(this);
        }
        /// <summary>
        /// Appends the login path and requiredAction to the UI-specific base url and returns the
        /// placeholder as the second item for the caller to substitute; for base "B" and action
        /// "/summary" the first item is "B/login?auth=replaceMe&amp;continue=/summary".
        /// </summary>
        public Tuple<string, string> GetUnsecureUrl(string requiredAction)
        {
            return new Tuple<string, string>(GetUrlForCurrentUI() + LanguageCloudAutomatedLogin + requiredAction, TokenPlaceholder);
        }

        public Tuple<string, string> GetLanguageCloudUnsecureAccountPage()
        {
            return GetUnsecureUrl(LanguageCloudAccountPage);
        }
    }

    /// <summary>
    /// One language-specific url; lang is the key the AlternateUrls collection indexes entries by.
    /// </summary>
    public class AlternateUrl : ConfigurationElement
    {
        [ConfigurationProperty("lang", IsKey = true, IsRequired = true)]
        public string Lang
        {
            get { return this["lang"] as string; }
        }

        [ConfigurationProperty("url", IsRequired = true)]
        public string Url
        {
            get { return this["url"] as string; }
        }
    }

    public class AlternateUrls : ConfigurationElementCollection
    {
        public AlternateUrl this[int index]
        {
            get { return BaseGet(index) as AlternateUrl; }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public void Add(AlternateUrl alternateUrl)
        {
            BaseAdd(alternateUrl);
        }

        public void Clear()
        {
            BaseClear();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new AlternateUrl();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((AlternateUrl)element).Lang;
        }

        protected override string ElementName
        {
            get
            {
                return "alternate";
            }
        }

        /// <summary>
        /// Only elements named exactly "alternate" are taken as collection entries.
        /// </summary>
        protected override bool IsElementName(string elementName)
        {
            return (!String.IsNullOrEmpty(elementName) && elementName == ElementName);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means entries are listed directly by element name, with no add, remove
                // or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }
    }
}
