using System;
using System.Text;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    /// <summary>
    /// A structure that represents the declaration of a type in a parsed .baml file.
	/// For example, the TextBlock declaration in XAML ( System.Windows.Controls.TextBlock )
    /// </summary>
    public class TypeDeclaration : ITypeDeclaration
    {
        /// <summary>
        /// Gets/sets the assembly
        /// </summary>
        public IAssemblyNameReference Assembly { get; set; }

        /// <summary>
        /// Gets/sets the name
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets/sets the namespace.
        /// </summary>
        public String Namespace { get; set; }

        /// <summary>
        /// The known type this is matched to.
        /// </summary>
        internal KnownElements KnownElement { get; set; }

        // a custom type is one from a different assembly than a known WPF type
        public bool IsCustomType { get; set; }

        /// <summary>
        /// A way to save the name only if just returning for Name
        /// </summary>
        /// <param name="name"></param>
        public TypeDeclaration(String name)
        {
            Name = name;
            // The name-only form sets an empty namespace rather than null, so AstTools.IsClassTag
            // can still accept it.
            Namespace = String.Empty;
            Assembly = null;
        }

        /// <summary>
        /// Initializes the type.
        /// </summary>
        /// <param name="name">the type name (ie TextBlock)</param>
        /// <param name="namespaceName">the namespace (ie System.Windows.Controls)</param>
        /// <param name="assembly">the assembly</param>
        public TypeDeclaration(String name, String namespaceName, IAssemblyNameReference assembly)
        {
            Name = name;
            Namespace = namespaceName;
            Assembly = assembly;
        }

        /// <summary>
        /// Returns the name of the element
        /// </summary>
        public override String ToString()
        {
            return Name;
        }

		/// <summary>
		/// Converting an Int16 to an enum never throws, so the catch does not run. Ids with no
		/// matching member are stored as unnamed KnownElements values, not as UnknownElement.
		/// </summary>
		public void SetTypeId( Int16 typeId )
        {
			// The custom types seem to be assigned to arbitrary type ids -> unknown element type
			try
			{
				KnownElement = (KnownElements)typeId;
			} catch( System.Exception ) {
				// just do nothing - unknown element
			}
        }

        internal string GetFullName()
        {
            // An empty namespace gives a leading dot, e.g. ".TextBlock".
            StringBuilder builder = new StringBuilder();
            builder.Append(this.Namespace);
            builder.Append(".");
            builder.Append(this.Name);
            return builder.ToString();
        }
    }
}
