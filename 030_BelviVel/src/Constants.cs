/*
 * Shared constants: a fixed error code, labels for Android string and layout resources, and the
 * six plural quantity keywords.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelviVel
{
    class Constants
    {
        internal const uint FileCheckFailed = 0x80040136;

        internal const string TextValueNotAssigned = "";

        internal const string AndroidStrings = "Android Strings";
        internal const string AndroidLayouts = "Android Layouts";

        /// <summary>
        /// Held read-only, so callers can enumerate the six keywords but cannot add, remove or
        /// reorder them.
        /// </summary>
        internal static readonly ReadOnlyCollection<string> AllPluralForms = new List<string> { "zero", "one", "two", "few", "many", "other" }.AsReadOnly();
    }
}
