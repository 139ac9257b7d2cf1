/*
 * Shared constants for the parser: plural category names, document and property identifiers, an
 * error code, and the value that marks a text value as not assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PeldeZo
{
    internal static partial class Constants
    {
        internal const uint FileCheckFailed = 0x80040136;

        internal const string ArbCommentProperty = "description";

        internal const string JsonRoot = "Json.Root";
        internal const string ArbDocument = "Arb.Document";
        internal const string ResjsonDocument = "Resjson.Document";

        internal const string Doc = "doc";
        internal const string Strings = "strings";
        
        internal const string TextValueNotAssigned = "";
        
        /// <summary>
        /// The six standard plural category names, in fixed order, wrapped read-only so callers
        /// can't add or remove entries.
        /// </summary>
        internal static readonly ReadOnlyCollection<string> AllPluralForms = new List<string>
        {
            "zero",
            "one",
            "two",
            "few",
            "many",
            "other"
        }.AsReadOnly();
    }
}
