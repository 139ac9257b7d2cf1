namespace WelroVex {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WelroVex.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto Translation.
        /// </summary>
        internal static string AddInName {
            get {
                return ResourceManager.GetString("AddInName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine translation of the current string and pretranslation through online translation providers.
        /// </summary>
        internal static string AddInInfoText {
            get {
                return ResourceManager.GetString("AddInInfoText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {{Language Cloud}}.
        /// </summary>
        internal static string PngName_GARLETOR {
            get {
                return ResourceManager.GetString("PngName_GARLETOR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Translator needs an API key. [[cmd:addinsetup:AutoTranslation|Click here]] to enter your API key..
        /// </summary>
        internal static string errBingAPIKey {
            get {
                return ResourceManager.GetString("errBingAPIKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Translator monthly character limit has been reached..
        /// </summary>
        internal static string errBingLimitExtended {
            get {
                return ResourceManager.GetString("errBingLimitExtended", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The language pair is not supported by Language Cloud..
        /// </summary>
        internal static string errLCLanguagePair {
            get {
                return ResourceManager.GetString("errLCLanguagePair", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Network communication with Language Cloud failed: .
        /// </summary>
        internal static string errLCNetworkCommunication {
            get {
                return ResourceManager.GetString("errLCNetworkCommunication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Translator Hub needs a client ID..
        /// </summary>
        internal static string errMSHubClientId {
            get {
                return ResourceManager.GetString("errMSHubClientId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Translator Hub needs a client secret..
        /// </summary>
        internal static string errMSHubClientSecret {
            get {
                return ResourceManager.GetString("errMSHubClientSecret", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The language {0} is not supported by Microsoft Translator..
        /// </summary>
        internal static string errMSHubLanguageNotSupported {
            get {
                return ResourceManager.GetString("errMSHubLanguageNotSupported", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language Cloud user name or password is missing..
        /// </summary>
        internal static string errMissingLoginCredentials {
            get {
                return ResourceManager.GetString("errMissingLoginCredentials", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Translator (Azure) could not handle the request. Check the subscription key..
        /// </summary>
        internal static string errorAzureBadRequest {
            get {
                return ResourceManager.GetString("errorAzureBadRequest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logged in as.
        /// </summary>
        internal static string loggedIn {
            get {
                return ResourceManager.GetString("loggedIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not logged in.
        /// </summary>
        internal static string notLoggedIn {
            get {
                return ResourceManager.GetString("notLoggedIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {{Microsoft Translator Hub}}.
        /// </summary>
        internal static string originMSTranslatorHub {
            get {
                return ResourceManager.GetString("originMSTranslatorHub", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {{Microsoft}}.
        /// </summary>
        internal static string originMicrosoft {
            get {
                return ResourceManager.GetString("originMicrosoft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Third-party service: .
        /// </summary>
        internal static string promptTitle {
            get {
                return ResourceManager.GetString("promptTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The strings to translate are sent to a third-party service. Its terms of use and privacy rules apply. Activate the provider?.
        /// </summary>
        internal static string promptThirdParty {
            get {
                return ResourceManager.GetString("promptThirdParty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The strings to translate are sent to Microsoft Translator. Microsoft's terms of use and privacy statement apply. Activate the provider?.
        /// </summary>
        internal static string promptMicrosoft {
            get {
                return ResourceManager.GetString("promptMicrosoft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do not ask again.
        /// </summary>
        internal static string promptNotAgain {
            get {
                return ResourceManager.GetString("promptNotAgain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string btnYes {
            get {
                return ResourceManager.GetString("btnYes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string btnNo {
            get {
                return ResourceManager.GetString("btnNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Other translation providers.
        /// </summary>
        internal static string setupTitle {
            get {
                return ResourceManager.GetString("setupTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to API key:.
        /// </summary>
        internal static string lblApiKey {
            get {
                return ResourceManager.GetString("lblApiKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cloud machine translation engines.
        /// </summary>
        internal static string lc2SettingsTitle {
            get {
                return ResourceManager.GetString("lc2SettingsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No engines are available for this account..
        /// </summary>
        internal static string noEngines {
            get {
                return ResourceManager.GetString("noEngines", resourceCulture);
            }
        }
    }
}
