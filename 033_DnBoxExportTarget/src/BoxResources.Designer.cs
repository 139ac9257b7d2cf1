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
        
        internal static string NoValue => ResourceManager.GetString("NoValue", resourceCulture);
        internal static string ProjectRemovedFromBoxWarning => ResourceManager.GetString("ProjectRemovedFromBoxWarning", resourceCulture);
        internal static string NotLoggedInError => ResourceManager.GetString("NotLoggedInError", resourceCulture);
        internal static string WelcomeLabelText => ResourceManager.GetString("WelcomeLabelText", resourceCulture);
        internal static string EmptyUserOrEmailError => ResourceManager.GetString("EmptyUserOrEmailError", resourceCulture);
        internal static string DuplicateEmailError => ResourceManager.GetString("DuplicateEmailError", resourceCulture);
        internal static string EmailEqualsCurrentUserEmail => ResourceManager.GetString("EmailEqualsCurrentUserEmail", resourceCulture);
        internal static System.Drawing.Bitmap WelcomeImage => (System.Drawing.Bitmap)ResourceManager.GetObject("WelcomeImage", resourceCulture);
        internal static System.Drawing.Bitmap refresh => (System.Drawing.Bitmap)ResourceManager.GetObject("refresh", resourceCulture);
        internal static System.Drawing.Bitmap package_open16 => (System.Drawing.Bitmap)ResourceManager.GetObject("package_open16", resourceCulture);
        internal static System.Drawing.Bitmap delete => (System.Drawing.Bitmap)ResourceManager.GetObject("delete", resourceCulture);
        internal static System.Drawing.Bitmap folder_open16 => (System.Drawing.Bitmap)ResourceManager.GetObject("folder_open16", resourceCulture);
        internal static System.Drawing.Bitmap user => (System.Drawing.Bitmap)ResourceManager.GetObject("user", resourceCulture);
        internal static System.Drawing.Bitmap pencil16 => (System.Drawing.Bitmap)ResourceManager.GetObject("pencil16", resourceCulture);
        internal static System.Drawing.Bitmap document_delete => (System.Drawing.Bitmap)ResourceManager.GetObject("document_delete", resourceCulture);
    }
}
