/*
 * Load-failure exception that carries two causes: the primary exception, held as InnerException,
 * and a nested one that occurred afterward. ToString prints both in labelled sections.
 * GetObjectData and the serialization constructor store and restore the nested exception under the
 * same key, "NestedException".
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        // Fields
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        /// <summary>
        /// May be null, in which case ToString prints an empty nested section.
        /// </summary>
        private System.Exception _nestedException;

        // Constructors
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            var type = typeof(System.Exception);
            var name = "NestedException";
            // This key and type must match the ones written in GetObjectData, or deserialization
            // fails to find the value.
            NestedException = (System.Exception)info.GetValue(name, type);
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        // Properties
        public System.Exception NestedException
        {
            get => _nestedException;
            set => _nestedException = value;
        }

        // Methods
        public override string ToString()
        {
            // A missing inner or nested exception becomes an empty string, so the section markers
            // are still printed.
            string innerExceptionString = InnerException != null ? InnerException.ToString() : string.Empty;
            string nestedExceptionString = NestedException != null ? NestedException.ToString() : string.Empty;
            
            object[] args = new object[4];
            var type = GetType();
            args[0] = type;
            args[1] = Message ?? string.Empty;
            args[2] = innerExceptionString ?? string.Empty;
            args[3] = nestedExceptionString ?? string.Empty;

            // For example, with message "m" and neither exception set, the output is a newline,
            // the type name and ": m", then the start and end markers of each section with an
            // empty line between them.
            string result = string.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first so that message and inner exception are kept
            // alongside the nested one.
            base.GetObjectData(info, context);
            var type = typeof(System.Exception);
            var exception = NestedException;
            info.AddValue("NestedException", exception, type);
            GC.KeepAlive(this);
        }
    }
}
