/*
 * Adds two flags from the root add-in element to a component definition: whether the add-in runs
 * in its own application domain, and whether it is loaded at all.
 */
namespace Pass.AddIn.Framework
{
    internal class AddInComponentDefinition : ComponentDefinition
    {
        bool _isolate;
        bool _enabled;

        public bool Isolate
        {
            get { return (_isolate); }
        }

        public bool Enabled
        {
            get { return (_enabled); }
        }

        public AddInComponentDefinition(string name, string className, string assembly, bool isolate, bool enabled) : base(name, className, assembly)
        {
            _isolate = isolate;
            _enabled = enabled;
        }
    }
}
