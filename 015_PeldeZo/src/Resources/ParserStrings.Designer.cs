namespace PeldeZo.Resources {
    /// <summary>
    ///   A strongly-typed resource class for the names and descriptions of the target path rules.
    /// </summary>
    internal class ParserStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PeldeZo.Resources.ParserStrings", typeof(ParserStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string JsonName => ResourceManager.GetString("JsonName");
        internal static string JsonDesc => ResourceManager.GetString("JsonDesc");
        internal static string ResjsonName => ResourceManager.GetString("ResjsonName");
        internal static string ResjsonDesc => ResourceManager.GetString("ResjsonDesc");
        internal static string ArbName => ResourceManager.GetString("ArbName");
        internal static string ArbDesc => ResourceManager.GetString("ArbDesc");
    }
}
