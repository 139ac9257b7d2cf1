namespace PeldeZo.Setup {
    /// <summary>
    ///   A strongly-typed resource class for the setup dialog.
    /// </summary>
    internal class SetupResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PeldeZo.Setup.SetupResources", typeof(SetupResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   The icon of a project node, embedded as projectIcon.ico beside this class.
        /// </summary>
        internal static global::System.Drawing.Icon projectIcon =>
            new global::System.Drawing.Icon(typeof(SetupResources).Assembly.GetManifestResourceStream("PeldeZo.Setup.projectIcon.ico"));
        
        internal static string strSelectedProject => ResourceManager.GetString("strSelectedProject");
    }
}
