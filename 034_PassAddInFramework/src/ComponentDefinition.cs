/*
 * Holds the tag name, class name and optional assembly read from one config element. When the
 * assembly is null, the add-in's own assembly is used, and SetAssembly lets the multi-version step
 * replace it.
 */
namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Describes an Add-In Component
    /// </summary>
    internal class ComponentDefinition
    {
        string _name;
        string _className;
        string _assembly;

        public string Assembly 
        { 
            get { return (_assembly); }
        }

        public string ClassName {  
            get { return (_className); } 
        }

        public string Name
        {
            get { return (_name); }
        }

        public ComponentDefinition(string name, string className, string assembly)
        {
            _name = name;
            _className = className;
            _assembly = assembly;
        }

        public void SetAssembly(string assembly)
        {
            _assembly = assembly;
        }

        public override string ToString()
        {
            // Leaves out the assembly part when none was configured; this text appears in the
            // missing-type exception.
            if (_assembly != null)
            {
                return (string.Format("Name='{0}', Class='{1}', Assembly='{2}'", _name, _className, _assembly));
            }
            else
            {
                return (string.Format("Name='{0}', Class='{1}'", _name, _className));
            }

        }
    }
}
