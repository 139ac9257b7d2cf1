using System;

namespace Pass.BamlParser
{
    /// <summary>
    /// Exception thrown during Baml parsing.
    /// </summary>
    public class BamlParseException : Exception
    {
        /// <summary>
        /// Creates a new BamlParseException
        /// </summary>
        public BamlParseException()
            : base()
        {
        }

        /// <summary>
        /// Creates a new BamlParseException
        /// </summary>
        /// <param name="message">Message describing the exception.</param>
        public BamlParseException(string message)
            : base(message)
        {
        }
    }
}
