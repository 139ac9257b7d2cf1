/*
 * Base exception for cloud service errors. It carries an error code and a separate error message
 * alongside the message, which also goes to the base constructor.
 */
using System;

namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudException : Exception
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string Message { get; set; }

        public LanguageCloudException(string errorCode, string errorMessage, string message) : base(message)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            Message = message;
        }
    }
}
