using System;

namespace DotNetSetup
{
    /// <summary>
    /// A property the parser lists in addition to (or instead of) the defaults, optionally limited to
    /// one control type; Localizable false makes the property known but not translatable.
    /// </summary>
    [Serializable]
    public class CustomProperty
    {
        public string Property { get; set; }
        public string Controltype { get; set; }
        public bool Localizable { get; set; }

        public CustomProperty()
        {
            Property = string.Empty;
            Controltype = string.Empty;
            Localizable = true;
        }

        public CustomProperty(string property, string controltype, bool localizable)
        {
            Property = property;
            Controltype = controltype;
            Localizable = localizable;
        }
    }
}
