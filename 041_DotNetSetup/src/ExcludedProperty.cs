using System;

namespace DotNetSetup
{
    /// <summary>
    /// A property the parser leaves out; an empty or "*" control type matches every control.
    /// </summary>
    [Serializable]
    public class ExcludedProperty
    {
        public string Property { get; set; }
        public string Controltype { get; set; }

        public ExcludedProperty()
        {
            Property = string.Empty;
            Controltype = string.Empty;
        }
    }
}
