using System;

namespace DraviRia
{
    /// <summary>
    /// Has no members, so it carries meaning only through its type; callers can test for it with an
    /// is check instead of a null or a sentinel value.
    /// </summary>
    public class ObjectNotFoundInResources
    {
        public ObjectNotFoundInResources() { }
    }

    public class StringObjectPair
    {
        /// <summary>
        /// The string key to check
        /// </summary>
        public string Key { get; private set; }
        /// <summary>
        /// The value to return.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Contructs a new String Object Pair
        /// </summary>
        /// <param name="key">Key to look for</param>
        /// <param name="value">Value returned</param>
        public StringObjectPair(string key, object value)
        {
            // Both setters are private, so the pair is fixed once constructed; a null key or value
            // is stored as given without a check.
            Key = key;
            Value = value;
        }
    }

}
