namespace PeldeZo.Resources {
    /// <summary>
    ///   The add-in's icons, embedded as .ico files beside this class.
    /// </summary>
    internal class Icons {
        
        internal static global::System.Drawing.Icon JsonIcon => Load("JsonIcon");
        internal static global::System.Drawing.Icon ArbIcon => Load("ArbIcon");
        
        private static global::System.Drawing.Icon Load(string name) {
            return new global::System.Drawing.Icon(typeof(Icons).Assembly.GetManifestResourceStream("PeldeZo.Resources." + name + ".ico"));
        }
    }
}
