using System;
using System.Collections.Generic;

namespace Pass.BamlParser
{
    /// <summary>
    /// Type of BAML Member Property
    /// </summary>
    [Serializable]
    public enum PropertyType
    {
        Value = 0,          // Value property
        Content = 1,        // Baml Content
        /// <summary>
        /// x:Key or x:Name of a property that creates an object.
        /// </summary>
        Declaration = 2,    // Property Declaration or object declaration (x:Key or x:Name of property that creates an object)
        List = 3,           // List Property
        Dictionary = 4,     // Dictionary Property
        Complex = 5,        // Complex Property
        Namespace = 6,      // Namespace
        /// <summary>
        /// Separate from Content, which CecilLocalizabilityResolver treats as always localizable.
        /// </summary>
        LiteralContent = 7,  // Literal content
    }
}
