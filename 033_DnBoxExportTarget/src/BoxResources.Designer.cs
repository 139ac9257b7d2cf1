namespace DnBoxExportTarget
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BoxResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal BoxResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DnBoxExportTarget.BoxResources", typeof(BoxResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   The images are PNG files embedded beside the resources (src/Resources).
        /// </summary>
        private static System.Drawing.Bitmap Image(string name) {
            return new System.Drawing.Bitmap(typeof(BoxResources).Assembly.GetManifestResourceStream("DnBoxExportTarget.Resources." + name + ".png"));
        }
        
        internal static string NoValue => ResourceManager.GetString("NoValue", resourceCulture);
        internal static string ProjectRemovedFromBoxWarning => ResourceManager.GetString("ProjectRemovedFromBoxWarning", resourceCulture);
        internal static string NotLoggedInError => ResourceManager.GetString("NotLoggedInError", resourceCulture);
        internal static string WelcomeLabelText => ResourceManager.GetString("WelcomeLabelText", resourceCulture);
        internal static string EmptyUserOrEmailError => ResourceManager.GetString("EmptyUserOrEmailError", resourceCulture);
        internal static string DuplicateEmailError => ResourceManager.GetString("DuplicateEmailError", resourceCulture);
        internal static string EmailEqualsCurrentUserEmail => ResourceManager.GetString("EmailEqualsCurrentUserEmail", resourceCulture);
        internal static System.Drawing.Bitmap WelcomeImage => Image("WelcomeImage");
        internal static System.Drawing.Bitmap refresh => Image("refresh");
        internal static System.Drawing.Bitmap package_open16 => Image("package_open16");
        internal static System.Drawing.Bitmap delete => Image("delete");
        internal static System.Drawing.Bitmap folder_open16 => Image("folder_open16");
        internal static System.Drawing.Bitmap user => Image("user");
        internal static System.Drawing.Bitmap pencil16 => Image("pencil16");
        internal static System.Drawing.Bitmap document_delete => Image("document_delete");
    }
}
