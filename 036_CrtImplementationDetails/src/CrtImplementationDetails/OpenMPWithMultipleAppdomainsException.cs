/*
 * Serializable exception with no message of its own, offering only a parameterless constructor and
 * the deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        // Constructors
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public OpenMPWithMultipleAppdomainsException() { }
    }
}
