namespace VelnoBex.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoBex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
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
        ///   Looks up a localized string similar to The index is being created..
        /// </summary>
        internal static string ID_MSG_INDEX_RUNNING {
            get {
                return ResourceManager.GetString("ID_MSG_INDEX_RUNNING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recreate index.
        /// </summary>
        internal static string ID_MSG_RECREATE_HEADER {
            get {
                return ResourceManager.GetString("ID_MSG_RECREATE_HEADER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The index of {0} is valid. Do you want to recreate it?.
        /// </summary>
        internal static string ID_MSG_RECREATE_INDEX {
            get {
                return ResourceManager.GetString("ID_MSG_RECREATE_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The index is valid..
        /// </summary>
        internal static string ID_MSG_VALID_INDEX {
            get {
                return ResourceManager.GetString("ID_MSG_VALID_INDEX", resourceCulture);
            }
        }
    }
}
