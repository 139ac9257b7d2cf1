namespace TelmeTo.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelmeTo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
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
        ///   Looks up a localized string similar to Please enter the server address, the user name and the password..
        /// </summary>
        internal static string strAccountEnterData {
            get {
                return ResourceManager.GetString("strAccountEnterData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to '{0}' is not a valid server address..
        /// </summary>
        internal static string strAccountInvalidURI {
            get {
                return ResourceManager.GetString("strAccountInvalidURI", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Looks up translations in the translation memories and terms in the term databases of a TM server, and stores translations and terms there..
        /// </summary>
        internal static string strAddInInfo {
            get {
                return ResourceManager.GetString("strAddInInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TM Server Connector.
        /// </summary>
        internal static string strAddInName {
            get {
                return ResourceManager.GetString("strAddInName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove {0} from the list?.
        /// </summary>
        internal static string strDeleteProviderPrompt {
            get {
                return ResourceManager.GetString("strDeleteProviderPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message: {0}.
        /// </summary>
        internal static string strMessageInfo {
            get {
                return ResourceManager.GetString("strMessageInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server: {0}.
        /// </summary>
        internal static string strServerInfo {
            get {
                return ResourceManager.GetString("strServerInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The settings have changed. Do you want to save them?.
        /// </summary>
        internal static string strSetupSaveSettingsPrompt {
            get {
                return ResourceManager.GetString("strSetupSaveSettingsPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not connect to a term database..
        /// </summary>
        internal static string strTDException {
            get {
                return ResourceManager.GetString("strTDException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error accessing a term database..
        /// </summary>
        internal static string strTDException2 {
            get {
                return ResourceManager.GetString("strTDException2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not connect to a translation memory..
        /// </summary>
        internal static string strTMException {
            get {
                return ResourceManager.GetString("strTMException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error accessing a translation memory..
        /// </summary>
        internal static string strTMException2 {
            get {
                return ResourceManager.GetString("strTMException2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database: {0}.
        /// </summary>
        internal static string strTMInfo {
            get {
                return ResourceManager.GetString("strTMInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Term '{0}' proposed to {1}..
        /// </summary>
        internal static string strTermProvided {
            get {
                return ResourceManager.GetString("strTermProvided", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TM Server Settings.
        /// </summary>
        internal static string strWorldServerSettings {
            get {
                return ResourceManager.GetString("strWorldServerSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt;html&gt;&lt;head&gt;&lt;style&gt;table.ws { border-collapse: collapse; } td { border: 1px solid #c0c0c0; padding: 2px; font: 8pt sans-serif; }&lt;/style&gt;&lt;/head&gt;&lt;body&gt;&lt;table&gt;&lt;/table&gt;&lt;/body&gt;&lt;/html&gt;.
        /// </summary>
        internal static string table_html {
            get {
                return ResourceManager.GetString("table_html", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap book_blue {
            get {
                object obj = ResourceManager.GetObject("book_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap books {
            get {
                object obj = ResourceManager.GetObject("books", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap cube_green {
            get {
                object obj = ResourceManager.GetObject("cube_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap cubes_green {
            get {
                object obj = ResourceManager.GetObject("cubes_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap WorldServerLarge {
            get {
                object obj = ResourceManager.GetObject("WorldServerLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap wait {
            get {
                object obj = ResourceManager.GetObject("wait", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap TranslationMemory32 {
            get {
                object obj = ResourceManager.GetObject("TranslationMemory32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap add2 {
            get {
                object obj = ResourceManager.GetObject("add2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap server_edit {
            get {
                object obj = ResourceManager.GetObject("server_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap arrow_down_blue {
            get {
                object obj = ResourceManager.GetObject("arrow_down_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap arrow_up_blue {
            get {
                object obj = ResourceManager.GetObject("arrow_up_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap delete2 {
            get {
                object obj = ResourceManager.GetObject("delete2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap statuses {
            get {
                object obj = ResourceManager.GetObject("statuses", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
