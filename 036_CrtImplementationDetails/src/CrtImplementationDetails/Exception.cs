/*
 * Exception type in the CrtImplementationDetails namespace that adds nothing to System.Exception
 * beyond its constructors.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
    /// <summary>
    /// The attribute and the protected constructor let instances be rebuilt from serialized data.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception
    {
        // Constructors
        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public Exception(string message, System.Exception innerException) : base(message, innerException) { }
        public Exception(string message) : base(message) { }
    }
}
