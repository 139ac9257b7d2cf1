using System;
using System.Collections.Generic;
using System.Linq;

namespace Garletor.BestMatchService.Common
{
    /// <summary>
    /// Http exception
    /// </summary>
    public class ExceptionResponse
    {
        /// <summary>
        /// Http code
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "errorCode")]
        public string ErrorCode { get; set; }
        /// <summary>
        /// Some replies carry "code" instead of "errorCode"; both are read and CodeForError picks
        /// one.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        /// <summary>
        /// Message detailing the exception
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
        /// <summary>
        /// List of extra deattails about the problem
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "details")]
        public List<ExceptionResponseDetails> Details { get; set; }
        /// <summary>
        /// ErrorCode wins whenever it is non-empty; Code is used only when ErrorCode is null or "".
        /// </summary>
        public string CodeForError { get { return string.IsNullOrEmpty(ErrorCode) ? Code : ErrorCode; } }

        private string DetailsList()
        {
            // A reply without "details" leaves this null; returning empty makes ToString print
            // "Details: []".
            if (Details == null)
            {
                return string.Empty;
            }
            return String.Join(" | ", Details.Select(x => x.ToString()).ToArray());
        }
        /// <summary>
        /// String representation of the server message
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: "ErrorCode: 401, ErrorMessage: Unauthorized, Details: [Name: engine, Code:
            // x, Value: y]", with entries separated by " | ".
            return string.Format("ErrorCode: {0}, ErrorMessage: {1}, Details: [{2}]", CodeForError, Message, DetailsList());
        }
    }
}
