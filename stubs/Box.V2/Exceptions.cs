// Stand-in for the Box SDK's exceptions (Box.V2.Exceptions): the message is the service's JSON error body ({"code":..,"message":..}).
using System;

namespace Box.V2.Exceptions
{
    public class BoxException : Exception
    {
        public BoxException(string message) : base(message) { }

        /// <summary>HTTP status of the failed call.</summary>
        public int Status { get; set; }
    }
}
