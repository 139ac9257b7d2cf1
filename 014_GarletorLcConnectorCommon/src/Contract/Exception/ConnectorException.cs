using System;
using System.Runtime.Serialization;

namespace Garletor.Lc.Connector.Common.Contract.Exception {
    /// <summary>
    /// Provide base class for exceptions which might be raised during operation in
    /// connector library.
    /// </summary>
    [Serializable]
    public class ConnectorException : System.Exception {
        /// <summary>
        /// base constructor
        /// </summary>
        public ConnectorException() {
        }
        /// <summary>
        /// base constructor
        /// </summary>
        public ConnectorException(string message) : base(message) {
        }
        /// <summary>
        /// base constructor
        /// </summary>
        public ConnectorException(string message, System.Exception inner)
            : base(message, inner) {
        }
        /// <summary>
        /// base constructor
        /// </summary>
        protected ConnectorException(SerializationInfo info,StreamingContext context) : base(info, context) {
        }
    }
}
